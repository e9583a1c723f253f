/*
 * Interop declarations for the Windows shell drag-image helper: a COM class created by its CLSID,
 * the IDropTargetHelper interface it is used through, and the structs and effect values passed to
 * it. A drop target forwards its drag enter, over, leave and drop events to the helper so the
 * shell draws the drag image.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Breeze2.Utils.DragDrop
{
    public enum DropImageType
    {
        /// <summary>
        /// Invalid is -1, and the next four mirror WPF DragDropEffects values so they convert
        /// directly; Label, Warning and NoImage follow at 6, 7 and 8.
        /// </summary>
        Invalid = -1,
        None = System.Windows.DragDropEffects.None,
        Copy = System.Windows.DragDropEffects.Copy,
        Move = System.Windows.DragDropEffects.Move,
        Link = System.Windows.DragDropEffects.Link,
        Label = 0x6,
        Warning = 0x7,
        NoImage = 0x8
    }

    /// <summary>
    /// Size 1044 is 4 bytes for type plus two 260-character UTF-16 buffers of 520 bytes each,
    /// matching the shell DROPDESCRIPTION layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 1044, CharSet = CharSet.Unicode)]
    public struct DropDescription
    {
        /// <summary>
        /// Holds a DropImageType value as an int.
        /// </summary>
        public int type;
        /// <summary>
        /// Marshalled as a fixed 260-character buffer, so longer strings are truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szMessage;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szInsert;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Win32Point
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Win32Size
    {
        public int cx;
        public int cy;
    }

    /// <summary>
    /// Has no StructLayout attribute, but C# structs default to sequential layout, so the fields
    /// marshal in this order.
    /// </summary>
    public struct ShDragImage
    {
        public Win32Size sizeDragImage;
        public Win32Point ptOffset;
        /// <summary>
        /// Handle to the bitmap of the drag image.
        /// </summary>
        public IntPtr hbmpDragImage;
        public int crColorKey;
    }
        
    /// <summary>
    /// The shell's drag-image helper object; created here and used through IDropTargetHelper.
    /// </summary>
    [ComImport]
    [Guid("4657278A-411B-11D2-839A-00C04FD918D0")]
    public class DragDropHelper
    {
    }

    /// <summary>
    /// Methods must stay in native vtable order, because an IUnknown-based interop interface binds
    /// by slot, not by name.
    /// </summary>
    [ComImport]
    [Guid("4657278B-411B-11D2-839A-00C04FD918D0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IDropTargetHelper
    {
        /// <summary>
        /// pt is passed by reference and effect as an int of DragDropEffects flags.
        /// </summary>
        void DragEnter(
            [In] IntPtr hwndTarget,
            [In][MarshalAs(UnmanagedType.Interface)] IDataObject dataObject,
            [In]ref Win32Point pt,
            [In]int effect
            );

        void DragLeave();

        void DragOver(
            [In]ref Win32Point pt,
            [In]int effect);

        void Drop(
            [In][MarshalAs(UnmanagedType.Interface)] IDataObject dataObject,
            [In]ref Win32Point pt,
            [In]int effect
            );

        /// <summary>
        /// Shows or hides the drag image.
        /// </summary>
        void Show(
            [In] bool show);
    }
}
