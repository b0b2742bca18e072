/*
 * Flashes a hurt overlay: it makes the image fully opaque, then fades its alpha to 0 over
 * fadeTime.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ResetSFXColor : MonoBehaviour
{
    public float fadeTime = 0.5f;

    public void ResetColor()
    {
        Image image = GetComponent<Image>();
        Color color = image.color;
        color.a = 1f;
        image.color = color;
        image.DOFade(0f, fadeTime);
    }
}
