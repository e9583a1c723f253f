/*
 * Drives rendering for every visible VideoImage from one shared listener. UpdateVisibility keeps a
 * static set of visible images, subscribes to RenderingEventManager when the set becomes non-empty
 * and unsubscribes when it empties. Each rendering event received then calls Render on every image
 * in the set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Linq;

namespace CyviVex.Video
{
    public class VideoManager : IWeakEventListener
    {
        private static VideoManager _manager;
        private static bool _attachedListener;
        private static readonly HashSet<VideoImage> _visibleVideoImages = new HashSet<VideoImage>();
        private TimeSpan _lastRender;

        public static void UpdateVisibility(VideoImage vi, bool visible)
        {
            if (_manager == null)
            {
                _manager = new VideoManager();
            }

            _manager.UpdateVisibilityInternal(vi, visible);
        }

        /// <summary>
        /// A HashSet ignores duplicate adds, so repeated visible notifications need no check.
        /// </summary>
        private void UpdateVisibilityInternal(VideoImage vi, bool visible)
        {
            if (visible)
            {
                _visibleVideoImages.Add(vi);
            }
            else if (_visibleVideoImages.Contains(vi))
            {
                _visibleVideoImages.Remove(vi);
            }

            if (_visibleVideoImages.Count > 0 && !_attachedListener)
            {
                RenderingEventManager.AddListener(this);
                _attachedListener = true;
                return;
            }

            if (_visibleVideoImages.Count == 0 && _attachedListener)
            {
                RenderingEventManager.RemoveListener(this);
                _attachedListener = false;
            }
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var render = e as RenderingEventArgs;
            // Rendering events can arrive more than once with the same RenderingTime; those
            // repeats are skipped so each image renders once per frame.
            if (render.RenderingTime == _lastRender)
            {
                return true;
            }

            _lastRender = render.RenderingTime;

            // A copy is iterated so the set can change during the pass without breaking the
            // enumeration.
            foreach (var image in _visibleVideoImages.ToList())
            {
                image.Render(sender, render);
            }

            return true;
        }
    }
}
