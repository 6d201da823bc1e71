/*
 * Declares a static method, ScrollView_setContentH, with an empty body.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class ScrollViewHepler
{
    public static void ScrollView_setContentH()
    {
    }
}
