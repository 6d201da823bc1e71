/*
 * Fades a CanvasGroup's alpha to 1 or 0 after a delay using a DOTween sequence, and pauses the
 * sequence when the fade ends.
 */
using UnityEngine;
using DG.Tweening;

public static class DotweenHelper
{

    public static void Dotween_CG_Setactive(this CanvasGroup canvasGroup, bool active, float delayTime, float transitionTime = 0.5f)
    {
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(delayTime);
        seq.Append(canvasGroup.DOFade(active ? 1 : 0, transitionTime)).OnComplete(() =>
        {
            seq.Pause();
        });
    }
}
