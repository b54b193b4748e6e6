// Stand-in for Xamarin.Forms animations: Easing, Animation, Animate/AbortAnimation (run in real time on a timer, so an
// animation used as a wait lasts as long as asked), and the view extensions (TranslateTo, FadeTo...) that set the final value.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface IAnimatable
    {
        void BatchBegin();
        void BatchCommit();
    }

    public class Easing
    {
        private readonly Func<double, double> _f;
        public Easing(Func<double, double> easingFunc) { _f = easingFunc; }
        public double Ease(double v) => _f(v);
        public static implicit operator Easing(Func<double, double> func) => new Easing(func);

        public static readonly Easing Linear = new Easing(x => x);
        public static readonly Easing SinOut = new Easing(x => Math.Sin(x * Math.PI * 0.5));
        public static readonly Easing SinIn = new Easing(x => 1 - Math.Cos(x * Math.PI * 0.5));
        public static readonly Easing SinInOut = new Easing(x => -Math.Cos(Math.PI * x) / 2 + 0.5);
        public static readonly Easing CubicIn = new Easing(x => x * x * x);
        public static readonly Easing CubicOut = new Easing(x => Math.Pow(x - 1, 3) + 1);
        public static readonly Easing CubicInOut = new Easing(x => x < 0.5 ? Math.Pow(x * 2, 3) / 2 : (Math.Pow((x - 1) * 2, 3) + 2) / 2);
        public static readonly Easing SpringIn = new Easing(x => x * x * ((1.70158 + 1) * x - 1.70158));
        public static readonly Easing SpringOut = new Easing(x => (x - 1) * (x - 1) * ((1.70158 + 1) * (x - 1) + 1.70158) + 1);
    }

    public class Animation : System.Collections.IEnumerable
    {
        private readonly Action<double> _step;
        private readonly double _start, _end;
        private readonly Easing _easing;
        private readonly Action _finished;
        private readonly List<(double begin, double end, Animation animation)> _children = new List<(double, double, Animation)>();

        public Animation() : this(null) { }

        public Animation(Action<double> callback, double start = 0, double end = 1, Easing easing = null, Action finished = null)
        {
            _step = callback; _start = start; _end = end; _easing = easing ?? Easing.Linear; _finished = finished;
        }

        public void Add(double beginAt, double finishAt, Animation animation) => _children.Add((beginAt, finishAt, animation));

        public System.Collections.IEnumerator GetEnumerator() => _children.Select(c => c.animation).GetEnumerator();

        public Animation Insert(double beginAt, double finishAt, Animation animation) { Add(beginAt, finishAt, animation); return this; }

        internal void Apply(double progress)
        {
            _step?.Invoke(_start + (_end - _start) * _easing.Ease(progress));
            foreach (var c in _children)
            {
                double span = c.end - c.begin;
                double local = span <= 0 ? (progress >= c.begin ? 1 : 0) : Math.Min(1, Math.Max(0, (progress - c.begin) / span));
                c.animation.Apply(local);
            }
        }

        internal void Finish()
        {
            foreach (var c in _children)
                c.animation.Finish();
            _finished?.Invoke();
        }

        public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            AnimationExtensions.Run(owner, name, rate, length, easing, Apply, (v, c) => { if (!c) Finish(); finished?.Invoke(v, c); }, repeat);
        }
    }

    public static class AnimationExtensions
    {
        private sealed class Running
        {
            public Timer Timer;
            public Action<double, bool> Finished;
            public double Last;
        }

        private static readonly Dictionary<(IAnimatable, string), Running> Animations = new Dictionary<(IAnimatable, string), Running>();

        // Steps the animation on the main thread at its rate until its length has passed; then calls finished (or repeats).
        internal static void Run(IAnimatable owner, string name, uint rate, uint length, Easing easing, Action<double> step, Action<double, bool> finished, Func<bool> repeat)
        {
            AbortAnimation(owner, name);
            easing ??= Easing.Linear;
            var key = (owner, name);
            var running = new Running { Finished = finished };
            var clock = Stopwatch.StartNew();
            int tick = (int)Math.Max(rate, 50);
            lock (Animations)
                Animations[key] = running;
            running.Timer = new Timer(_ => Device.BeginInvokeOnMainThread(() =>
            {
                lock (Animations)
                    if (!Animations.TryGetValue(key, out var r) || r != running)
                        return;
                double p = length == 0 ? 1 : Math.Min(1, clock.ElapsedMilliseconds / (double)length);
                running.Last = easing.Ease(p);
                step(running.Last);
                if (p < 1)
                    return;
                if (repeat?.Invoke() == true)
                {
                    clock.Restart();
                    return;
                }
                lock (Animations)
                    Animations.Remove(key);
                running.Timer.Dispose();
                finished?.Invoke(running.Last, false);
            }), null, 0, tick);
        }

        public static void Animate(this IAnimatable self, string name, Animation animation, uint rate = 16, uint length = 250, Easing easing = null,
            Action<double, bool> finished = null, Func<bool> repeat = null) => animation.Commit(self, name, rate, length, easing, finished, repeat);

        public static void Animate(this IAnimatable self, string name, Action<double> callback, double start, double end, uint rate = 16, uint length = 250,
            Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
            => Run(self, name, rate, length, easing, p => callback(start + (end - start) * p), finished, repeat);

        public static void Animate(this IAnimatable self, string name, Action<double> callback, uint rate = 16, uint length = 250, Easing easing = null,
            Action<double, bool> finished = null, Func<bool> repeat = null)
            => Run(self, name, rate, length, easing, callback, finished, repeat);

        public static void Animate<T>(this IAnimatable self, string name, Func<double, T> transform, Action<T> callback, uint rate = 16, uint length = 250,
            Easing easing = null, Action<T, bool> finished = null, Func<bool> repeat = null)
            => Run(self, name, rate, length, easing, p => callback(transform(p)), (v, c) => finished?.Invoke(transform(v), c), repeat);

        public static bool AbortAnimation(this IAnimatable self, string handle)
        {
            Running r;
            lock (Animations)
            {
                if (!Animations.TryGetValue((self, handle), out r))
                    return false;
                Animations.Remove((self, handle));
            }
            r.Timer?.Dispose();
            r.Finished?.Invoke(r.Last, true);
            return true;
        }

        public static bool AnimationIsRunning(this IAnimatable self, string handle)
        {
            lock (Animations)
                return Animations.ContainsKey((self, handle));
        }

        internal static void AbortAll(IAnimatable self)
        {
            List<string> names;
            lock (Animations)
                names = Animations.Keys.Where(k => k.Item1 == self).Select(k => k.Item2).ToList();
            foreach (var n in names)
                AbortAnimation(self, n);
        }
    }

    public static class ViewExtensions
    {
        private static Task<bool> Done() => Task.FromResult(false);

        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        {
            view.TranslationX = x;
            view.TranslationY = y;
            return Done();
        }

        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) { view.Opacity = opacity; return Done(); }
        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) { view.Scale = scale; return Done(); }
        public static Task<bool> ScaleXTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) { view.ScaleX = scale; return Done(); }
        public static Task<bool> ScaleYTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) { view.ScaleY = scale; return Done(); }
        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) { view.Rotation = rotation; return Done(); }
        public static Task<bool> RelRotateTo(this VisualElement view, double drotation, uint length = 250, Easing easing = null) { view.Rotation += drotation; return Done(); }
        public static Task<bool> LayoutTo(this VisualElement view, Rect bounds, uint length = 250, Easing easing = null) { view.Layout(bounds); return Done(); }
        public static void CancelAnimations(this VisualElement view) => AnimationExtensions.AbortAll(view);
    }
}
