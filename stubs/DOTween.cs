// Stand-in for DOTween (DG.Tweening): Image.DOFade runs as a coroutine on the image itself.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tweener
    {
        internal bool unscaled;

        public Tweener SetUpdate(bool isIndependentUpdate)
        {
            unscaled = isIndependentUpdate;
            return this;
        }
    }

    public static class DOTweenModuleUI
    {
        /// <summary>
        /// Fades linearly, where DOTween eases with OutQuad by default and finishes at once on a
        /// zero duration.
        /// </summary>
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            Tweener tween = new Tweener();
            target.StartCoroutine(Fade(tween, target, endValue, duration));
            return tween;
        }

        static IEnumerator Fade(Tweener tween, Image target, float endValue, float duration)
        {
            float start = target.color.a;
            for (float elapsed = 0f; elapsed < duration;)
            {
                yield return null;
                elapsed += tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                Color color = target.color;
                color.a = start + (endValue - start) * Math.Min(1f, elapsed / duration);
                target.color = color;
            }
        }
    }
}
