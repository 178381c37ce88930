// Stand-in for osu!framework's transforms: each lands its end value at its end time, no in-between values.
using System.Reflection;
using osu.Framework.Graphics.Colour;
using osuTK;

namespace osu.Framework.Graphics.Transforms
{
    public interface ITransformable
    {
        void ClearTransforms(bool propagateChildren = false, string? targetMember = null);
    }

    public class Transform
    {
        private static long orders;

        public double StartTime, EndTime, LoopPeriod;
        public readonly string? TargetMember;
        internal readonly long Order = Interlocked.Increment(ref orders);
        private readonly Action apply;

        public Transform(double start, double end, string? targetMember, Action apply)
        {
            StartTime = start;
            EndTime = end;
            TargetMember = targetMember;
            this.apply = apply;
        }

        public void Apply() => apply();
    }

    public class TransformSequence<T> where T : Drawable
    {
        public delegate TransformSequence<T> Generator(T origin);

        internal readonly T Target;
        internal readonly double Start;
        internal double End;
        private readonly List<Transform> added = new List<Transform>();

        internal TransformSequence(T target, double start)
        {
            Target = target;
            Start = End = start;
        }

        internal TransformSequence(T target)
            : this(target, target.TransformStartTime)
        {
        }

        internal TransformSequence<T> Add(string? member, double duration, Action apply)
        {
            var t = new Transform(Start, Start + Math.Max(0, duration), member, apply);
            added.Add(t);
            End = Math.Max(End, t.EndTime);
            Target.AddTransform(t);
            return this;
        }

        public TransformSequence<T> Then(double delay = 0)
        {
            var next = new TransformSequence<T>(Target, End + delay);
            next.added.AddRange(added);
            return next;
        }

        /// <summary>Repeats every transform of this sequence forever.</summary>
        public TransformSequence<T> Loop(double pause = 0)
        {
            double first = added.Count == 0 ? Start : added.Min(t => t.StartTime);
            double period = End - first + pause;
            if (period <= 0) return this;

            foreach (var t in added)
            {
                t.LoopPeriod = period;
                Target.KeepTransform(t);
            }

            return this;
        }

        public TransformSequence<T> Loop(Generator childGenerator) => Loop(0, childGenerator);

        /// <summary>Runs the generator from the end of this sequence and repeats what it made forever.</summary>
        public TransformSequence<T> Loop(double pause, Generator childGenerator)
        {
            var recorded = new List<Transform>();
            var old = Target.Recording;
            Target.Recording = recorded;
            double end;
            using (Target.BeginAbsoluteSequence(End))
                end = childGenerator(Target).End;
            Target.Recording = old;

            double period = end - End + pause;
            if (period > 0)
                foreach (var t in recorded)
                    t.LoopPeriod = period;

            End = end;
            return this;
        }

        public TransformSequence<T> OnComplete(Action<T> function) => Add(null, End - Start, () => function(Target));

        public TransformSequence<T> Schedule(Action action) => Add(null, End - Start, action);

        public TransformSequence<T> Schedule<TData>(Action<TData> action, TData data) => Add(null, End - Start, () => action(data));

        public TransformSequence<T> Expire() => Add(null, End - Start, () => Target.Expire());
    }
}

namespace osu.Framework.Graphics
{
    using osu.Framework.Graphics.Transforms;

    public static class TransformableExtensions
    {
        private static TransformSequence<T> seq<T>(T d) where T : Drawable => new TransformSequence<T>(d);

        /// <summary>
        /// Every Easing argument in this file is accepted and then ignored. The engine interpolates
        /// each property from its current value to the target along the easing curve over the
        /// duration. Here the property keeps its old value until the end time, then jumps straight
        /// to the target.
        /// </summary>
        public static TransformSequence<T> FadeTo<T>(this T d, float alpha, double duration = 0, Easing easing = Easing.None) where T : Drawable => seq(d).FadeTo(alpha, duration, easing);
        public static TransformSequence<T> FadeIn<T>(this T d, double duration = 0, Easing easing = Easing.None) where T : Drawable => d.FadeTo(1, duration, easing);
        public static TransformSequence<T> FadeOut<T>(this T d, double duration = 0, Easing easing = Easing.None) where T : Drawable => d.FadeTo(0, duration, easing);
        public static TransformSequence<T> FadeColour<T>(this T d, ColourInfo colour, double duration = 0, Easing easing = Easing.None) where T : Drawable => seq(d).FadeColour(colour, duration, easing);
        public static TransformSequence<T> FlashColour<T>(this T d, ColourInfo colour, double duration, Easing easing = Easing.None) where T : Drawable => seq(d).FlashColour(colour, duration, easing);
        public static TransformSequence<T> MoveTo<T>(this T d, Vector2 pos, double duration = 0, Easing easing = Easing.None) where T : Drawable => seq(d).MoveTo(pos, duration, easing);
        public static TransformSequence<T> MoveToX<T>(this T d, float x, double duration = 0, Easing easing = Easing.None) where T : Drawable => seq(d).MoveToX(x, duration, easing);
        public static TransformSequence<T> MoveToY<T>(this T d, float y, double duration = 0, Easing easing = Easing.None) where T : Drawable => seq(d).MoveToY(y, duration, easing);
        public static TransformSequence<T> ScaleTo<T>(this T d, float scale, double duration = 0, Easing easing = Easing.None) where T : Drawable => seq(d).ScaleTo(scale, duration, easing);
        public static TransformSequence<T> ScaleTo<T>(this T d, Vector2 scale, double duration = 0, Easing easing = Easing.None) where T : Drawable => seq(d).ScaleTo(scale, duration, easing);
        public static TransformSequence<T> ResizeTo<T>(this T d, Vector2 size, double duration = 0, Easing easing = Easing.None) where T : Drawable => seq(d).ResizeTo(size, duration, easing);
        public static TransformSequence<T> ResizeWidthTo<T>(this T d, float width, double duration = 0, Easing easing = Easing.None) where T : Drawable => seq(d).ResizeWidthTo(width, duration, easing);
        public static TransformSequence<T> ResizeHeightTo<T>(this T d, float height, double duration = 0, Easing easing = Easing.None) where T : Drawable => seq(d).ResizeHeightTo(height, duration, easing);
        public static TransformSequence<T> RotateTo<T>(this T d, float rotation, double duration = 0, Easing easing = Easing.None) where T : Drawable => seq(d).RotateTo(rotation, duration, easing);

        public static TransformSequence<T> FadeTo<T>(this TransformSequence<T> s, float alpha, double duration = 0, Easing easing = Easing.None) where T : Drawable
            => s.Add(nameof(Drawable.Alpha), duration, () => s.Target.Alpha = alpha);

        public static TransformSequence<T> FadeIn<T>(this TransformSequence<T> s, double duration = 0, Easing easing = Easing.None) where T : Drawable => s.FadeTo(1, duration, easing);
        public static TransformSequence<T> FadeOut<T>(this TransformSequence<T> s, double duration = 0, Easing easing = Easing.None) where T : Drawable => s.FadeTo(0, duration, easing);

        public static TransformSequence<T> FadeColour<T>(this TransformSequence<T> s, ColourInfo colour, double duration = 0, Easing easing = Easing.None) where T : Drawable
            => s.Add(nameof(Drawable.Colour), duration, () => s.Target.Colour = colour);

        /// <summary>
        /// The engine applies the flash colour at once and then fades back to the earlier colour
        /// over the duration. This stub has no fade: the flash colour holds for the whole duration,
        /// and the colour read here is restored only at the end time.
        /// </summary>
        public static TransformSequence<T> FlashColour<T>(this TransformSequence<T> s, ColourInfo colour, double duration, Easing easing = Easing.None) where T : Drawable
        {
            var end = s.Target.Colour;
            s.Add(nameof(Drawable.Colour), 0, () => s.Target.Colour = colour);
            return s.Add(nameof(Drawable.Colour), duration, () => s.Target.Colour = end);
        }

        public static TransformSequence<T> MoveTo<T>(this TransformSequence<T> s, Vector2 pos, double duration = 0, Easing easing = Easing.None) where T : Drawable
            => s.Add(nameof(Drawable.Position), duration, () => s.Target.Position = pos);

        public static TransformSequence<T> MoveToX<T>(this TransformSequence<T> s, float x, double duration = 0, Easing easing = Easing.None) where T : Drawable
            => s.Add(nameof(Drawable.X), duration, () => s.Target.X = x);

        public static TransformSequence<T> MoveToY<T>(this TransformSequence<T> s, float y, double duration = 0, Easing easing = Easing.None) where T : Drawable
            => s.Add(nameof(Drawable.Y), duration, () => s.Target.Y = y);

        public static TransformSequence<T> ScaleTo<T>(this TransformSequence<T> s, float scale, double duration = 0, Easing easing = Easing.None) where T : Drawable
            => s.ScaleTo(new Vector2(scale), duration, easing);

        public static TransformSequence<T> ScaleTo<T>(this TransformSequence<T> s, Vector2 scale, double duration = 0, Easing easing = Easing.None) where T : Drawable
            => s.Add(nameof(Drawable.Scale), duration, () => s.Target.Scale = scale);

        public static TransformSequence<T> ResizeTo<T>(this TransformSequence<T> s, Vector2 size, double duration = 0, Easing easing = Easing.None) where T : Drawable
            => s.Add(nameof(Drawable.Size), duration, () => s.Target.Size = size);

        public static TransformSequence<T> ResizeWidthTo<T>(this TransformSequence<T> s, float width, double duration = 0, Easing easing = Easing.None) where T : Drawable
            => s.Add(nameof(Drawable.Width), duration, () => s.Target.Width = width);

        public static TransformSequence<T> ResizeHeightTo<T>(this TransformSequence<T> s, float height, double duration = 0, Easing easing = Easing.None) where T : Drawable
            => s.Add(nameof(Drawable.Height), duration, () => s.Target.Height = height);

        public static TransformSequence<T> RotateTo<T>(this TransformSequence<T> s, float rotation, double duration = 0, Easing easing = Easing.None) where T : Drawable
            => s.Add(nameof(Drawable.Rotation), duration, () => s.Target.Rotation = rotation);

        /// <summary>Sets a property or field (public or not) named <paramref name="member"/> by reflection.</summary>
        public static TransformSequence<T> TransformTo<T, TValue>(this TransformSequence<T> s, string member, TValue value, double duration = 0, Easing easing = Easing.None) where T : Drawable
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = s.Target.GetType(); type != null; type = type.BaseType)
            {
                var p = type.GetProperty(member, flags);
                if (p?.SetMethod != null) return s.Add(member, duration, () => p.SetValue(s.Target, value));

                var f = type.GetField(member, flags);
                if (f != null) return s.Add(member, duration, () => f.SetValue(s.Target, value));
            }

            throw new InvalidOperationException($"{s.Target.GetType().Name} has no member {member} to transform.");
        }
    }
}
