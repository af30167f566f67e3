// Stand-in for DOTween: the one tween the scripts call, advanced by the engine stand-in's frames.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>Moves the colour to endValue over duration seconds.</summary>
        public static void DOColor(this Material material, Color endValue, float duration)
        {
            Color start = material.color;
            float elapsed = 0;
            Engine.tweens.Add(deltaTime =>
            {
                elapsed += deltaTime;
                float t = elapsed >= duration ? 1 : elapsed / duration;
                material.color = new Color(start.r + (endValue.r - start.r) * t, start.g + (endValue.g - start.g) * t,
                    start.b + (endValue.b - start.b) * t, start.a + (endValue.a - start.a) * t);
                return t >= 1;
            });
        }
    }
}
