// Stand-in for the WeakEvent library, which no reachable registry serves; written from the app's
// calls. Only WeakEventSource<TEventArgs> with Subscribe, Unsubscribe and Raise is used.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WeakEvent
{
    /// <summary>
    /// An event source that doesn't keep its subscribers alive: each handler's target is held
    /// weakly (a static handler, which has no target, is held as it is), and Raise calls the
    /// handlers whose targets are still alive, in the order they subscribed, dropping the rest.
    /// </summary>
    public class WeakEventSource<TEventArgs>
    {
        private readonly List<WeakHandler> _handlers = new List<WeakHandler>();

        public void Subscribe(EventHandler<TEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (_handlers)
            {
                foreach (EventHandler<TEventArgs> h in handler.GetInvocationList())
                {
                    _handlers.Add(new WeakHandler(h));
                }
            }
        }

        /// <summary>
        /// Removes the last subscription of the same method on the same target, as -= does on an
        /// ordinary event.
        /// </summary>
        public void Unsubscribe(EventHandler<TEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (_handlers)
            {
                foreach (EventHandler<TEventArgs> h in handler.GetInvocationList())
                {
                    int i = _handlers.FindLastIndex(w => w.Matches(h));
                    if (i >= 0)
                    {
                        _handlers.RemoveAt(i);
                    }
                }
            }
        }

        public void Raise(object sender, TEventArgs args)
        {
            var live = new List<EventHandler<TEventArgs>>();
            lock (_handlers)
            {
                _handlers.RemoveAll(w =>
                {
                    var h = w.GetHandler();
                    if (h != null)
                    {
                        live.Add(h);
                    }
                    return h == null;
                });
            }

            // Called outside the lock, so a handler may subscribe or unsubscribe.
            foreach (var h in live)
            {
                h(sender, args);
            }
        }

        private sealed class WeakHandler
        {
            private readonly EventHandler<TEventArgs> _static;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;

            public WeakHandler(EventHandler<TEventArgs> handler)
            {
                _method = handler.Method;
                if (handler.Target == null)
                {
                    _static = handler;
                }
                else
                {
                    _target = new WeakReference(handler.Target);
                }
            }

            public bool Matches(EventHandler<TEventArgs> handler) =>
                handler.Method == _method &&
                (_static != null ? handler.Target == null : ReferenceEquals(_target.Target, handler.Target));

            /// <summary>
            /// The handler bound to its target again, or null once the target has been collected.
            /// </summary>
            public EventHandler<TEventArgs> GetHandler()
            {
                if (_static != null)
                {
                    return _static;
                }

                var target = _target.Target;
                return target == null
                    ? null
                    : (EventHandler<TEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<TEventArgs>), target, _method);
            }
        }
    }
}
