using System;
using AlnoVik.Helpers;

namespace AlnoVik.Extensions
{
    public static class EventExtensions
    {
        /// <summary>
        /// Raises the event with the value wrapped in EventArgs&lt;T&gt;.
        /// </summary>
        public static void Invoke<T>(this EventHandler<EventArgs<T>> handler, object sender, T value)
        {
            handler?.Invoke(sender, new EventArgs<T>(value));
        }
    }
}
