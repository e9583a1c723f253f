using System;
using System.Runtime.InteropServices;
using SharpDX.Direct3D11;

namespace CyviVex.Video
{
    /// <summary>
    /// HoldLastFrame is checked by VideoImage to keep the current picture, Off to blank it, and
    /// SelfView to mirror it.
    /// </summary>
    public enum Stream
    {
        Off = 0,
        HoldLastFrame = 1,
        SelfView = 2,
        Video = 3, // remote camera/webcam
        LocalPC = 4, // ours
        SharedPC = 5, // remote
        ConsultationVideo = 6, // remote
        ConsultationPC = 7, // remote
    }

    public enum RtpContentSource
    {
        SourceNotSet = 0,
        SourceRemote = 1,
        SourceLocal = 2
    }

    /// <summary>
    /// Only I420, with three separate planes, and D3D_NV12, with two planes in a shared texture,
    /// have upload paths in VideoImage.
    /// </summary>
    public enum ImageType
    {
        I420 = 3,
        D3D_NV12 = 28
    }

    /// <summary>
    /// Mirrors a native structure field for field with 4-byte packing; the order and sizes of the
    /// fields must stay as they are.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct ExportedImage
    {
        private IntPtr Image;
        // the points to images_pool.hpp ExportedImage::header
        // only owned by images_pool

        public int StreamId;

        /// <summary>
        /// VideoImage treats an unchanged serial as "nothing new to draw", and since its last drawn
        /// serial starts at 0, a zero serial is never drawn.
        /// </summary>
        public uint Serial;
        // "serial" is int generation counter, it is same as minSeq/maxSeq values
        // Consumers use "serial" to read data from the pool (read is atomic). It is not
        // the same thing as video frame numbering or counter that might be included in the image data.
        // the images pool guarantees that values "generated" by the consumer are monotonly increasing,
        // under any circumstances. In particular, a release or restart of underlying send/receive
        // stream(h264 filter etc) should not reset serial
        //
        // the special value of zero, which you will not see unless the app didn't conrol general
        // architecture well, means "invalid", otherwise double buffering image logic will break
        //
        public ImageType Format;
        // human readable type of image: I420, RGBA, YV12 etc
        // there is a possibility, that native memory contains more complex structures, in this case
        // this var will contain the type of root structure.

        public int Width;

        /// <summary>
        /// Width and Height are in pixels of the first plane; in I420 the chroma planes are half of
        /// each.
        /// </summary>
        public int Height;
        // actual geometry of data, which can be read via pointers

        [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 4)]
        public IntPtr[] Plane;

        /// <summary>
        /// Four slots to match the native layout, but I420 uses only the first three.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 4)]
        public Int32[] Pitch;
        // bytes per line in Plane buffers [3]
        // fills array with a marshal safe values (note: it is not aligment but the diff of real data line starts)

        private ImagePoolRef Ref;
        // reserved for image pool technical structure

        public IntPtr D3dTexture;
        // DirectX9 only texture pointer
    }

    /// <summary>
    /// Opaque handle layout for the pool; kept only so that ExportedImage has the same size as the
    /// native struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct ImagePoolRef
    {
        private IntPtr Name;

        private IntPtr Internal;

        private int Magic;
    }
}
