global using Tweener = ME.Tweener;
global using Ease = ME.Ease;

using System;
using System.Collections.Generic;
using UnityEngine;

namespace ME
{
    /*
     * Tween engine: a component whose Update advances its tweens.
     * The value passed to onUpdate is the eased value between from and to
     * (for Vector3/Quaternion tweens: the eased progress 0..1).
     */
    public class Tweener : MonoBehaviour
    {
        public bool ignoreTimeScale = true;

        private readonly List<Tween> tweens = new List<Tween>();

        public abstract class Tween
        {
            internal object tagObject;
            internal Func<float, float> easing = Ease.Linear;
            internal readonly List<Vector3> segments = new List<Vector3>(); // x: duration, y: from, z: to
            internal int cycles = 1; // 0 - endless
            internal bool reflected;
            internal bool removed;

            private int cycle;
            private int segment;
            private float time;

            internal abstract bool IsTargetAlive();
            internal abstract void Apply(float value);
            internal abstract void Complete();

            // Returns true when the tween is over
            internal bool Advance(float deltaTime)
            {
                time += deltaTime;
                var totalDuration = 0f;
                for (int i = 0; i < segments.Count; ++i) totalDuration += segments[i].x;
                if (totalDuration <= 0f) cycles = 1;

                while (true)
                {
                    var seg = segments[Index(segment)];
                    if (time < seg.x)
                    {
                        Evaluate(seg, time / seg.x);
                        return false;
                    }

                    time -= seg.x;
                    ++segment;
                    if (segment < segments.Count) continue;

                    ++cycle;
                    if (cycles > 0 && cycle >= cycles)
                    {
                        --cycle;
                        Evaluate(segments[Index(segments.Count - 1)], 1f);
                        return true;
                    }
                    segment = 0;
                }
            }

            // a reflected tween runs its backward cycles from the last segment to the first
            private int Index(int segment)
            {
                return reflected && cycle % 2 == 1 ? segments.Count - 1 - segment : segment;
            }

            private void Evaluate(Vector3 seg, float progress)
            {
                if (reflected && cycle % 2 == 1) progress = 1f - progress;
                Apply(seg.y + (seg.z - seg.y) * easing(progress));
            }
        }

        public class Tween<T> : Tween
        {
            private readonly T target;
            private readonly Action<T, float> setter;
            private Action<T, float> update;
            private Action<T> complete;

            internal Tween(T target, float duration, float from, float to, Action<T, float> setter)
            {
                this.target = target;
                this.setter = setter;
                segments.Add(new Vector3(duration, from, to));
            }

            public Tween<T> tag(object tag)
            {
                tagObject = tag;
                return this;
            }

            public Tween<T> ease(Func<float, float> easing)
            {
                this.easing = easing ?? Ease.Linear;
                return this;
            }

            public Tween<T> onUpdate(Action<T, float> callback)
            {
                update += callback;
                return this;
            }

            public Tween<T> onComplete(Action<T> callback)
            {
                complete += callback;
                return this;
            }

            public Tween<T> repeat(int count = 0)
            {
                cycles = Math.Max(0, count);
                return this;
            }

            public Tween<T> reflect()
            {
                reflected = true;
                return this;
            }

            // Goes on from the last target to the next one
            public Tween<T> addTarget(float duration, float to)
            {
                segments.Add(new Vector3(duration, segments[segments.Count - 1].z, to));
                return this;
            }

            internal override bool IsTargetAlive()
            {
                var unityObject = target as UnityEngine.Object;
                return (object)unityObject == null || unityObject != null;
            }

            internal override void Apply(float value)
            {
                if (setter != null) setter(target, value);
                if (update != null) update(target, value);
            }

            internal override void Complete()
            {
                if (complete != null) complete(target);
            }
        }

        public Tween<T> addTween<T>(T obj, float duration, float from, float to)
        {
            return Add(new Tween<T>(obj, duration, from, to, null));
        }

        public Tween<T> addTween<T>(T obj, float delay)
        {
            return Add(new Tween<T>(obj, delay, 0f, 1f, null));
        }

        public Tween<Transform> addTween(Transform obj, float duration, Vector3 from, Vector3 to)
        {
            return Add(new Tween<Transform>(obj, duration, 0f, 1f, (t, value) => t.localPosition = from + (to - from) * value));
        }

        public Tween<Transform> addTween(Transform obj, float duration, Quaternion from, Quaternion to)
        {
            return Add(new Tween<Transform>(obj, duration, 0f, 1f, (t, value) => t.localRotation = Quaternion.Slerp(from, to, value)));
        }

        public Tween<Transform> addTweenScaleXY(Transform obj, float duration, Vector3 to)
        {
            return addTweenScaleXY(obj, duration, obj.localScale, to);
        }

        public Tween<Transform> addTweenScaleXY(Transform obj, float duration, Vector3 from, Vector3 to)
        {
            return Add(new Tween<Transform>(obj, duration, 0f, 1f, (t, value) =>
            {
                var scale = from + (to - from) * value;
                t.localScale = new Vector3(scale.x, scale.y, t.localScale.z);
            }));
        }

        public Tween<Transform> addTweenZRotation(Transform obj, float duration, float to)
        {
            return addTweenZRotation(obj, duration, obj.localEulerAngles.z, to);
        }

        public Tween<Transform> addTweenZRotation(Transform obj, float duration, float from, float to)
        {
            return Add(new Tween<Transform>(obj, duration, from, to, (t, value) =>
            {
                var euler = t.localEulerAngles;
                euler.z = value;
                t.localEulerAngles = euler;
            }));
        }

        public void removeTweens(object tag)
        {
            if (tag == null) return;
            for (int i = 0; i < tweens.Count; ++i)
            {
                if (Equals(tweens[i].tagObject, tag)) tweens[i].removed = true;
            }
        }

        public bool hasTag(object tag)
        {
            for (int i = 0; i < tweens.Count; ++i)
            {
                var tween = tweens[i];
                if (!tween.removed && Equals(tween.tagObject, tag)) return true;
            }
            return false;
        }

        private Tween<T> Add<T>(Tween<T> tween)
        {
            tweens.Add(tween);
            return tween;
        }

        public void Update()
        {
            var deltaTime = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;

            // tweens added by callbacks start on the next frame
            var count = tweens.Count;
            for (int i = 0; i < count; ++i)
            {
                var tween = tweens[i];
                if (tween.removed) continue;
                if (!tween.IsTargetAlive())
                {
                    tween.removed = true;
                    continue;
                }
                if (tween.Advance(deltaTime))
                {
                    tween.removed = true;
                    tween.Complete();
                }
            }
            tweens.RemoveAll(t => t.removed);
        }
    }
}
