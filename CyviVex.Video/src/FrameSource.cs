using System.Collections.Generic;
using System.Runtime.InteropServices;
using Serilog;

namespace CyviVex.Video
{
    /// <summary>
    /// The frames of one stream, taken from the images pool of the video adjunct. There is one
    /// source a stream, shared by every view that shows it, until ClearStreams.
    /// </summary>
    public class FrameSource
    {
        private static readonly Dictionary<Stream, FrameSource> _sources = new Dictionary<Stream, FrameSource>();

        /// <summary>
        /// Fills image with the newest frame of the stream and takes a pool reference on it;
        /// returns false, leaving image as it was, when the stream has no frame.
        /// </summary>
        [DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_get_frame", CallingConvention = CallingConvention.Cdecl)]
        static extern bool GetPoolImage(Stream stream, bool haveLayoutCounter, uint layoutCounter, ref ExportedImage image);

        [DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_release_frame", CallingConvention = CallingConvention.Cdecl)]
        static extern void ReleasePoolImage(ref ExportedImage image);

        public static FrameSource FromStream(Stream stream)
        {
            if (!_sources.TryGetValue(stream, out var source))
            {
                source = new FrameSource(stream);
                _sources[stream] = source;
            }

            return source;
        }

        public static void ClearStreams()
        {
            _sources.Clear();
        }

        private int? _ignoredStreamId;
        private uint _lastSerial;
        private uint _forgottenSerial;

        private FrameSource(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; }

        /// <summary>
        /// The pool's id of the stream that the last frame came from; 0 until a frame has come.
        /// </summary>
        public int StreamId { get; private set; }

        /// <summary>
        /// The smart layout that the view is placed for. While it is set, the adjunct holds back
        /// frames composed for a later layout.
        /// </summary>
        public uint? LayoutCounter { get; set; }

        /// <summary>
        /// Frames from the pool stream with this id are dropped from now on.
        /// </summary>
        public void IgnoreStreamId(int streamId)
        {
            _ignoredStreamId = streamId;
        }

        /// <summary>
        /// The frame handed out last, and any older one, is not handed out again.
        /// </summary>
        public void ForgetLastFrame()
        {
            _forgottenSerial = _lastSerial;
        }

        /// <summary>
        /// Returns the newest frame, which the caller releases with DecRef, or null when there is
        /// none to show. The same frame is returned until a newer one arrives.
        /// </summary>
        public Frame GetFrame()
        {
            var image = new ExportedImage();
            if (!GetPoolImage(Stream, LayoutCounter.HasValue, LayoutCounter ?? 0, ref image))
            {
                return null;
            }

            if (image.StreamId == _ignoredStreamId || image.Serial <= _forgottenSerial)
            {
                ReleasePoolImage(ref image);
                return null;
            }

            StreamId = image.StreamId;
            _lastSerial = image.Serial;
            return new Frame(image);
        }

        /// <summary>
        /// A frame that holds one reference in the pool, so the pool does not reuse its planes
        /// until DecRef.
        /// </summary>
        public class Frame
        {
            internal Frame(ExportedImage image)
            {
                Image = image;
            }

            public ExportedImage Image { get; }

            public void DecRef(string reason)
            {
                Log.Verbose("Frame {Serial} released ({Reason})", Image.Serial, reason);
                var image = Image;
                ReleasePoolImage(ref image);
            }
        }
    }
}
