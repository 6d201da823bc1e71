using UnityEngine;

/// <summary>
/// 序列帧动画的图片,由ImageAni_Support从Resources中填充
/// </summary>
public class ImageAni : MonoBehaviour
{
    public int AnimationAmount;
    public Sprite[] animationSprites;
}
