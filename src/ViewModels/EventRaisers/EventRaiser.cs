using System;

namespace LanvaRen.ViewModels.EventRaisers
{     
        /// <summary>
        /// Contains extensions to .NET events, enabling them for raising.
        /// </summary>
        public static class EventRaiser
        {
            #region Untyped Events
            /// <summary>
            /// Raises the specified event handler.
            /// </summary>
            /// <param name="handler">The event handler to raise.</param>
            /// <param name="sender">The sender of the event.</param>
            public static void Raise(this EventHandler handler, object sender)
            {
                // No arguments to pass, so just try to raise the event.
                if (handler != null)
                    handler(sender, EventArgs.Empty);
            }
            #endregion

            #region EventHandler<T>
            /// <summary>
            /// Raises the specified event handler.
            /// </summary>
            /// <typeparam name="T">The type of the event args.</typeparam>
            /// <param name="handler">The event handler to raise.</param>
            /// <param name="sender">The sender of the event.</param>
            /// <param name="value">The event argument value.</param>
            public static void Raise<T>(this EventHandler<EventArgs<T>> handler, object sender, T value)
            {
                // It's often useful to be able to raise events that have a T, instead of an EventArgs<T>.
                // This extension converts the T argument to an EventArgs<T> (which itself derives from EventArgs),
                //  and raises the event normally.

                if (handler != null)
                    handler(sender, new EventArgs<T>(value));
            }

            /// <summary>
            /// Raises the specified event handler.
            /// </summary>
            /// <typeparam name="T">The type of the event args.</typeparam>
            /// <param name="handler">The event handler to raise.</param>
            /// <param name="sender">The sender of the event.</param>
            /// <param name="value">The event argument value.</param>
            public static void Raise<T>(this EventHandler<T> handler, object sender, T value) where T : EventArgs
            {
                // Null check avoids a NullReferenceException when no handler is subscribed.
                if (handler != null)
                    handler(sender, value);
            }

            /// <summary>
            /// Raises the specified event handler.
            /// </summary>
            /// <typeparam name="T">The type of the event args.</typeparam>
            /// <param name="handler">The event handler to raise.</param>
            /// <param name="sender">The sender of the event.</param>
            /// <param name="value">The event argument value.</param>
            public static void Raise<T>(this EventHandler<EventArgs<T>> handler, object sender, EventArgs<T> value)
            {
                // Passes an already built EventArgs<T> through without wrapping it again.
                if (handler != null)
                    handler(sender, value);
            }
            #endregion
        }

        /// <summary>
        /// Contains generic event arguments that can be used to carry different kinds of data.
        /// </summary>
        public class EventArgs<T> : EventArgs
        {
            /// <summary>
            /// Creates a new instance of the EventArgs class.
            /// </summary>
            /// <param name="value">The value to associate with this event arg.</param>
            public EventArgs(T value)
            {
                // Private setter keeps the value fixed after construction.
                Value = value;
            }

            /// <summary>
            /// Gets the value associated with this event arg.
            /// </summary>
            /// <value>The value.</value>
            public T Value { get; private set; }
        }
}
