/*
 * Passes WPF's once-a-frame CompositionTarget.Rendering event on to listeners through the
 * WeakEventManager machinery. The static Add and Remove methods reach the manager that
 * CurrentManager finds or creates. WeakEventManager calls StartListening and StopListening to
 * attach and detach the static handler, and OnRendering hands each frame on.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace CyviVex.Video
{
    /// <summary>
    /// Weak event manager over CompositionTarget.Rendering: listeners receive WPF's
    /// RenderingEventArgs once a frame, and the static event does not keep them alive.
    /// </summary>
    public class RenderingEventManager : WeakEventManager
    {
        public static void AddListener(IWeakEventListener listener)
        {
            // The event is static, so listeners are filed under a null source, and the null source
            // in OnRendering's DeliverEvent must match it.
            CurrentManager.ProtectedAddListener(null, listener);
        }

        public static void RemoveListener(IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(null, listener);
        }

        protected override void StartListening(object source)
        {
            CompositionTarget.Rendering += OnRendering;
        }

        protected override void StopListening(object source)
        {
            CompositionTarget.Rendering -= OnRendering;
        }

        private void OnRendering(object sender, EventArgs e)
        {
            DeliverEvent(null, e);
        }

        private static RenderingEventManager CurrentManager
        {
            get
            {
                var manager = (RenderingEventManager) GetCurrentManager(typeof(RenderingEventManager));
                // When no manager is registered yet, one is created and registered so that later
                // calls reuse it.
                if (manager == null)
                {
                    manager = new RenderingEventManager();
                    SetCurrentManager(typeof(RenderingEventManager), manager);
                }

                return manager;
            }
        }
    }
}
