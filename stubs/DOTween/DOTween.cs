// Small working replacement for DOTween (namespace DG.Tweening), written from the library's calls:
// Transform.DOLocalMove, SetId, SetUpdate, OnComplete and DOTween.Kill. A tween moves localPosition
// linearly over its time, driven each frame by a component on a hidden GameObject.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal Transform target;
        internal Vector3 start, end;
        internal float duration, elapsed;
        internal object id;
        internal bool independentUpdate;
        internal TweenCallback onComplete;

        public Tween SetId(object id) { this.id = id; return this; }
        public Tween SetUpdate(bool isIndependentUpdate) { independentUpdate = isIndependentUpdate; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }

        // true once it is over
        internal bool Advance(float delta)
        {
            elapsed += delta;
            if (target == null)
            {
                return true;
            }
            // The move is linear, while DOTween's default ease is OutQuad, so positions between
            // start and end differ from the library's.
            target.localPosition = Vector3.Lerp(start, end, duration > 0 ? elapsed / duration : 1);
            if (elapsed < duration)
            {
                return false;
            }
            if (onComplete != null)
            {
                onComplete();
            }
            return true;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent driver;

        internal static Tween Add(Tween tween)
        {
            if (driver == null)
            {
                var go = new GameObject("[DOTween]");
                driver = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(tween);
            return tween;
        }

        // kills the tweens whose id or target is targetOrId; with complete, each ends first
        public static int Kill(object targetOrId, bool complete = false)
        {
            var killed = tweens.Where(t => Equals(t.id, targetOrId) || Equals(t.target, targetOrId)).ToList();
            foreach (var t in killed)
            {
                tweens.Remove(t);
                if (complete)
                {
                    t.Advance(t.duration);
                }
            }
            return killed.Count;
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            foreach (var t in DOTween.tweens.ToList())
            {
                if (DOTween.tweens.Contains(t) && t.Advance(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime))
                {
                    DOTween.tweens.Remove(t);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            // The start is read when the tween is made, whereas DOTween reads it when the tween
            // first starts, so a move made in between is lost here.
            return DOTween.Add(new Tween { target = target, start = target.localPosition, end = endValue, duration = duration });
        }
    }
}
