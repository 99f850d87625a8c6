// Stand-in for DOTween (DG.Tweening) (Unity can't run here): tweens interpolate over scaled game time, ticked each frame
// by the hidden plugin object (StandIns.PluginRunner); a tween whose target is destroyed is killed quietly.
using System;
using StandIns;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only two curves exist in this stub; DOTween's Ease offers many more, numbered differently.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad
    }

    public class Tweener
    {
        public TweenCallback onComplete;

        private readonly UnityEngine.Object _target;
        private readonly bool _hasTarget;
        private readonly float _duration;
        private readonly Action<float> _apply;
        private Ease _ease = Ease.OutQuad;
        private float _elapsed;
        private bool _active = true;

        internal Tweener(UnityEngine.Object target, float duration, Action<float> apply)
        {
            _target = target;
            _hasTarget = target is not null;
            _duration = duration;
            _apply = apply;
            PluginRunner.Instance.Tweens.Add(this);
        }

        public Tweener SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        // Kill(true) jumps to the end and calls onComplete, as DOTween does; Kill() just stops.
        public void Kill(bool complete = false)
        {
            if (!_active) return;
            if (complete)
            {
                Finish();
            }
            else
            {
                Stop();
            }
        }

        // Waits until the tween completes or is killed.
        public WaitWhile WaitForCompletion()
        {
            return new WaitWhile(() => _active);
        }

        internal void Tick(float deltaTime)
        {
            if (!_active) return;
            if (_hasTarget && _target == null)
            {
                Stop();
                return;
            }
            _elapsed += deltaTime;
            if (_duration <= 0f || _elapsed >= _duration)
            {
                Finish();
                return;
            }
            var t = _elapsed / _duration;
            _apply(_ease == Ease.Linear ? t : t * (2f - t));
        }

        private void Finish()
        {
            Stop();
            if (!_hasTarget || _target != null) _apply(1f);
            onComplete?.Invoke();
        }

        private void Stop()
        {
            _active = false;
            PluginRunner.Instance.Tweens.Remove(this);
        }
    }

    public static class DOTween
    {
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            var start = getter();
            return new Tweener(null, duration, t => setter(start + (endValue - start) * t));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform transform, Vector3 endValue, float duration)
        {
            var start = transform.localPosition;
            return new Tweener(transform, duration, t => transform.localPosition = new Vector3(
                start.x + (endValue.x - start.x) * t,
                start.y + (endValue.y - start.y) * t,
                start.z + (endValue.z - start.z) * t));
        }

        // The scale swings by the punch and settles back where it started.
        public static Tweener DOPunchScale(this Transform transform, Vector3 punch, float duration)
        {
            var start = transform.localScale;
            return new Tweener(transform, duration, t =>
            {
                // The swing is a fixed two sine cycles that fade linearly; DOTween's DOPunchScale
                // instead takes a vibrato count (10 by default) and an elasticity.
                var k = t >= 1f ? 0f : MathF.Sin(t * MathF.PI * 4f) * (1f - t);
                transform.localScale = new Vector3(start.x + punch.x * k, start.y + punch.y * k, start.z + punch.z * k);
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOColor(this Graphic graphic, Color endValue, float duration)
        {
            var start = graphic.color;
            return new Tweener(graphic, duration, t => graphic.color = new Color(
                start.r + (endValue.r - start.r) * t,
                start.g + (endValue.g - start.g) * t,
                start.b + (endValue.b - start.b) * t,
                start.a + (endValue.a - start.a) * t));
        }
    }
}
