namespace Breeze2.Utils.DragDrop
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Interop;
    using System.Runtime.InteropServices.ComTypes;
    using System.Windows;
    using System.Collections.Generic;
    using IDataObject = System.Windows.IDataObject;
    using IComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

    /// <summary>
    ///  Interface and extensions for drag drop helper
    /// </summary>
    public static class DropTargetHelper
    {
        private static readonly IDropTargetHelper _helper = (IDropTargetHelper)new DragDropHelper();

        /// <summary>
        /// A target window should call this method from within its implementation of IDropTarget::DragEnter to indicate whether the IDataObject being dragged contains drop description data.
        /// </summary>
        /// <param name="window">The window that is trying to drag.</param>
        /// <param name="data">The IDataObject that was directly or indirectly passed to IDropTarget::DragEnter.</param>
        /// <param name="cursorOffset">Cursor offset of the drag</param>
        /// <param name="effect">The current value of the pdwEffect parameter of IDropTarget::DragEnter parameter.</param>
        public static void DragEnter(Window window, IDataObject data, Point cursorOffset, DragDropEffects effect)
        {
            data.SetDropDescription(DropImageType.NoImage);
            DragDropExtensions.DragEnter(_helper, window, data, cursorOffset, effect);
        }

        /// <summary>
        /// A target window should call this method from within its implementation of IDropTarget::DragOver
        /// </summary>
        /// <param name="cursorOffset">Cursor offset of the drag</param>
        /// <param name="effect">The current value of the pdwEffect parameter of IDropTarget::DragOver parameter.</param>
        public static void DragOver(Point cursorOffset, DragDropEffects effect)
        {
            DragDropExtensions.DragOver(_helper, cursorOffset, effect);
        }

        /// <summary>
        /// A target window should call this method from within its implementation of IDropTarget::DragLeave.
        /// </summary>
        public static void DragLeave()
        {
            try
            {
                _helper.DragLeave();
            }
            catch (COMException)
            {
            }
        }

        /// <summary>
        /// A target window should call this method from within its implementation of IDropTarget::Drop
        /// </summary>
        /// <param name="data">The IDataObject that was directly or indirectly passed to IDropTarget::Drop</param>
        /// <param name="cursorOffset">Cursor offset of the drag</param>
        /// <param name="effect">The current value of the pdwEffect parameter of IDropTarget::Drop parameter.</param>
        public static void Drop(IDataObject data, Point cursorOffset, DragDropEffects effect)
        {
            DragDropExtensions.Drop(_helper, data, cursorOffset, effect);
        }

        /// <summary>
        /// Show the drop description image
        /// </summary>
        /// <param name="show">Show or hide the image</param>
        public static void Show(bool show)
        {
            _helper.Show(show);
        }
    }

    /// <summary>
    /// Dragg Drop Extensions
    /// </summary>
    public static class DragDropExtensions
    {
        private const string DropDescriptionFormat = "DropDescription";

        /// <summary>
        /// To Win32 Point
        /// </summary>
        /// <param name="pt">Point that is to be converted.</param>
        /// <returns>Win 32 point.</returns>
        private static Win32Point ToWin32Point(this Point pt)
        {
            Win32Point point;
            point.x = (int)pt.X;
            point.y = (int)pt.Y;
            return point;
        }

        /// <summary>
        /// Register cpb format
        /// </summary>
        /// <param name="lpszFormatName">Format name</param>
        /// <returns>Value indicating success/failure of operation</returns>
        [DllImport("user32.dll")]
        private static extern uint RegisterClipboardFormat(string lpszFormatName);

        /// <summary>
        /// Fill format etc.
        /// </summary>
        /// <param name="format">Format description</param>
        /// <param name="tymed">TYMED</param>
        /// <param name="formatETC">Format ETC</param>
        private static void FillFormatETC(string format, TYMED tymed, out FORMATETC formatETC)
        {
            formatETC.cfFormat = (short)RegisterClipboardFormat(format);
            formatETC.dwAspect = DVASPECT.DVASPECT_CONTENT;
            formatETC.lindex = -1;
            formatETC.ptd = (IntPtr)0;
            formatETC.tymed = tymed;
        }

        /// <summary>
        /// Set drop description
        /// </summary>
        /// <param name="dataObject">Data object</param>
        /// <param name="dropDescription">Drag drop helper drop description</param>
        private static void SetDropDescription(this IDataObject dataObject, DropDescription dropDescription)
        {
            FORMATETC fmtetc;
            FillFormatETC(DropDescriptionFormat, TYMED.TYMED_HGLOBAL, out fmtetc);

            // allocate memory for dropdescription
            IntPtr pMem = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DropDescription)));
            try
            {
                Marshal.StructureToPtr(dropDescription, pMem, false);

                // cast dataobject to com dataobject
                IComDataObject comDataObject = (IComDataObject)dataObject;

                STGMEDIUM stgMedium;
                stgMedium.pUnkForRelease = null;
                stgMedium.tymed = TYMED.TYMED_HGLOBAL;
                stgMedium.unionmember = pMem;

                comDataObject.SetData(ref fmtetc, ref stgMedium, true);
            }
            catch (NotImplementedException)
            {
                Marshal.FreeHGlobal(pMem);
            }
            catch
            {
                Marshal.FreeHGlobal(pMem);
                throw;
            }
        }

        /// <summary>
        /// Set drop description
        /// </summary>
        /// <param name="dataObject">IData object</param>
        /// <param name="type">Drop image type</param>
        public static void SetDropDescription(this IDataObject dataObject, DropImageType type)
        {
            DropDescription dropDescription;
            dropDescription.type = (int)type;
            dropDescription.szMessage = null;
            dropDescription.szInsert = null;
            SetDropDescription(dataObject, dropDescription);
        }

        /// <summary>
        /// A target window should call this method from within its implementation of IDropTarget::DragEnter 
        /// to indicate whether the IDataObject being dragged contains drop description data.
        /// </summary>
        /// <param name="dropHelper">The IDropTargetHelper instance</param>
        /// <param name="window">The window that is to be the target of the drag.</param>
        /// <param name="data">The IDataObject that was directly or indirectly passed to IDropTarget::DragEnter.</param>
        /// <param name="cursorOffset">Cursor offset of the drag</param>
        /// <param name="effect">The current value of the pdwEffect parameter of IDropTarget::DragEnter parameter.</param>
        public static void DragEnter(this IDropTargetHelper dropHelper, Window window, IDataObject data, Point cursorOffset, DragDropEffects effect)
        {
            IntPtr hWnd = IntPtr.Zero;
            if (window != null)
            {
                hWnd = new WindowInteropHelper(window).Handle;
            }

            Win32Point offset = ToWin32Point(cursorOffset);
            try
            {
                dropHelper.DragEnter(hWnd, (IComDataObject)data, ref offset, (int)effect);
            }
            catch (COMException)
            {
            }
        }

        /// <summary>
        /// A target window should call this method from within its implementation of IDropTarget::DragOver
        /// </summary>
        /// <param name="dropHelper">The IDropTargetHelper instance</param>
        /// <param name="cursorOffset">Cursor offset of the drag</param>
        /// <param name="effect">The current value of the pdwEffect parameter of IDropTarget::DragOver parameter.</param>
        public static void DragOver(this IDropTargetHelper dropHelper, Point cursorOffset, DragDropEffects effect)
        {
            try
            {
                Win32Point offset = ToWin32Point(cursorOffset);
                dropHelper.DragOver(ref offset, (int)effect);
            }
            catch (COMException)
            {
            }
        }

        /// <summary>
        /// A target window should call this method from within its implementation of IDropTarget::Drop
        /// </summary>
        /// <param name="dropHelper">The IDropTargetHelper instance</param>
        /// <param name="data">The IDataObject that was directly or indirectly passed to IDropTarget::Drop</param>
        /// <param name="cursorOffset">Cursor offset of the drag</param>
        /// <param name="effect">The current value of the pdwEffect parameter of IDropTarget::Drop parameter.</param>
        public static void Drop(this IDropTargetHelper dropHelper, IDataObject data, Point cursorOffset, DragDropEffects effect)
        {
            try
            {
                Win32Point offset = ToWin32Point(cursorOffset);
                 dropHelper.Drop((IComDataObject)data, ref offset, (int)effect);
            }
            catch (COMException)
            {
            }
        }
    }

    /// <summary>
    /// The implementation of a DropSourceHelper functionality
    /// </summary>
    [ComVisible(true)]
    internal class DragDropEnumerator : IEnumFORMATETC
    {
        /// <summary>
        /// Success result.
        /// </summary>
        private const int S_OK = 0;

        /// <summary>
        /// Failure or partial success result.
        /// </summary>
        private const int S_FALSE = 1;

        /// <summary>
        /// A list of supported formats
        /// </summary>
        private readonly FORMATETC[] formats;

        /// <summary>
        /// Current index.
        /// </summary>
        private int currentIndex = 0;

        /// <summary>
        /// Initializes a new instance of the DragDropEnumerator class.
        /// </summary>
        /// <param name="storage">The interal storage of IDataObject</param>
        internal DragDropEnumerator(IList<KeyValuePair<FORMATETC, STGMEDIUM>> storage)
        {
            formats = new FORMATETC[storage.Count];
            for (int i = 0; i < formats.Length; i++)
            {
                formats[i] = storage[i].Key;
            }
        }

        /// <summary>
        /// Initializes a new instance of the DragDropEnumerator class.
        /// </summary>
        /// <param name="formats">The array of format descriptors</param>
        private DragDropEnumerator(FORMATETC[] formats)
        {
            this.formats = new FORMATETC[formats.Length];
            formats.CopyTo(this.formats, 0);
        }

        /// <summary>
        /// See <see cref="IEnumFORMATETC.Clone"/>
        /// </summary>
        /// <param name="newEnum">The newly created enumerator</param>
        public void Clone(out IEnumFORMATETC newEnum)
        {
            DragDropEnumerator newEnumerator = new DragDropEnumerator(this.formats);
            newEnumerator.currentIndex = this.currentIndex;

            newEnum = newEnumerator;
        }

        /// <summary>
        /// See <see cref="IEnumFORMATETC.Next"/>
        /// </summary>
        /// <param name="celt">The number of elements to fetch</param>
        /// <param name="rgelt">The format descriptions</param>
        /// <param name="pceltFetched">The number of descriptions fetched</param>
        /// <returns>S_OK if the number of requested items was correctly filled, S_FALSE otherwise.</returns>
        public int Next(int celt, FORMATETC[] rgelt, int[] pceltFetched)
        {
            // if pceltFetched is not null and has a valid value (length > 0
            // the calle will get the count of elements fetched in it.
            if (pceltFetched != null && pceltFetched.Length > 0)
            {
                pceltFetched[0] = 0;
            }

            if (celt <= 0 || rgelt == null || currentIndex >= this.formats.Length)
            {
                return S_FALSE;
            }

            if (celt != 1 && (pceltFetched == null || pceltFetched.Length < 1))
            {
                return S_FALSE;
            }

            if (rgelt.Length < celt)
            {
                throw new ArgumentException("The number of elements in the return array is less than the number of elements requested");
            }

            int itemsCopied = celt;

            for (int i = 0; this.currentIndex < this.formats.Length && itemsCopied > 0; i++, itemsCopied--, this.currentIndex++)
            {
                rgelt[i] = this.formats[this.currentIndex];
            }

            if (pceltFetched != null && pceltFetched.Length > 0)
            {
                pceltFetched[0] = celt - itemsCopied;
            }

            return itemsCopied == 0 ? S_OK : S_FALSE;
        }

        /// <summary>
        /// See <see cref="IEnumFORMATETC.Reset"/>
        /// </summary>
        /// <returns>Always returns S_OK</returns>
        public int Reset()
        {
            this.currentIndex = 0;

            return S_OK;
        }

        /// <summary>
        /// See <see cref="IEnumFORMATETC.Skip"/>
        /// </summary>
        /// <param name="celt">The number of elements to skip</param>
        /// <returns>S_OK if there are enough elements, S_FALSE otherwise</returns>
        public int Skip(int celt)
        {
            if (this.currentIndex + celt > this.formats.Length)
            {
                return S_FALSE;
            }

            this.currentIndex += celt;

            return S_OK;
        }
    }
}
