using System;

namespace CyviVex.Notifications
{
    //
    // Wrapper class to let us pass a win32 HWND across as an AssociatedData object
    //
    public class WindowHandleWrapper
    {
        public IntPtr Handle { get; set; }
    }
}
