using System;

namespace Dk.Zentevia.Tax.Common
{
    public interface INotifier<T>
    {
        void Attach(Action<T> listener);
        void Detach();
        void Notify(T change);
    }

    /// <summary>
    /// Calls the attached listeners synchronously on the notifying thread; Detach removes them all.
    /// </summary>
    public class Notifier<T> : INotifier<T>
    {
        private Action<T> _listeners;

        public void Attach(Action<T> listener)
        {
            _listeners += listener;
        }

        public void Detach()
        {
            _listeners = null;
        }

        public void Notify(T change)
        {
            _listeners?.Invoke(change);
        }
    }
}
