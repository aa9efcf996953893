using System;

namespace commonUtils
{
    /// <summary>
    /// Runs an action on a value when disposed (once), so a using block can undo what was done to
    /// it: unlock, free, unsubscribe.
    /// </summary>
    public class DisposableWrapper<T> : IDisposable
    {
        private Action<T> onDispose;

        public DisposableWrapper(T value, Action<T> onDispose)
        {
            Value = value;
            this.onDispose = onDispose;
        }

        public T Value { get; private set; }

        public void Dispose()
        {
            var action = onDispose;
            onDispose = null;
            if (action != null)
                action(Value);
        }
    }

    public static class DisposableWrapperExtensions
    {
        public static DisposableWrapper<T> WhenOutOfScope<T>(this T value, Action<T> onDispose)
        {
            return new DisposableWrapper<T>(value, onDispose);
        }
    }
}
