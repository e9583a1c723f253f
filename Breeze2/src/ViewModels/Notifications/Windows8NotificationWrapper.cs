using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Serilog;
using CyviVex.Notifications;

namespace Breeze2.ViewModels.Notifications
{
        /// <summary>
        /// A wrapper for Windows 8 toast notifications
        /// </summary>
        public class Windows8NotificationWrapper : IToastWrapper
        {
                /// <summary>
                /// Windows events have one parameter (an event code); these are the callbacks for those events
                /// </summary>
                /// <param name="arg">Callback parameter</param>
                [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
                public delegate void CallbackWithParam(int arg);

                /// <summary>
                /// Wrapped printing callback - logs the string
                /// </summary>
                [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
                public delegate void PrintCallback([MarshalAs(UnmanagedType.LPWStr)] string txt);

                /// <summary>
                /// Import external function - see CyviVex.Toast.cpp for implementation
                /// </summary>
                [DllImport("CyviVex.Toast.dll", CallingConvention = CallingConvention.Cdecl)]
                private static extern void
                ShowToast(
                        PrintCallback printCallback,
                        [MarshalAs(UnmanagedType.LPWStr)] string heading,
                        [MarshalAs(UnmanagedType.LPWStr)] string body,
                        [MarshalAs(UnmanagedType.FunctionPtr)] Action activated,
                        CallbackWithParam dismissed,
                        CallbackWithParam failed);

                /// <summary>
                /// Worked out once in the constructor; when true, Create does nothing at all.
                /// </summary>
                private readonly bool _dontMakeToasts;
                private bool IsW10VersionBadForToast()
                {
                            var W = Environment.OSVersion.Version;
                            // Builds above 17763 are skipped here; builds 17134 to 17763 still
                            // reach this wrapper only if it is built directly, since ToastRack
                            // picks the Windows10 path for them.
                            return W.Major == 10 && W.Build > 17763; // Windows 10 .. 18
                }

		// Only add/remove from this list on the main thread (sic)
                private readonly List<ToastCallbacks> _toastsOutstanding = new List<ToastCallbacks>();

                /// <summary>
                /// Constructor
                /// </summary>
                public Windows8NotificationWrapper()
                {
                        _dontMakeToasts = IsW10VersionBadForToast();
                }

		public void Print(string s)
		{
			Log.Warning($"Toast: {s}");
		}

                public void CleanupToast(ToastCallbacks toast)
                {
                        _toastsOutstanding.Remove(toast);
                }

                public void Create(Bread bread)
                {
                        // Toasts are not made on Windows 10 builds after 17763
                        if (_dontMakeToasts) return;

			var tc = new ToastCallbacks(bread.Activated, bread.Dismissed, this);
			// The entry keeps the three callback delegates reachable until a callback calls
			// CleanupToast, so the garbage collector cannot free them while native code still
			// holds pointers to them.
			_toastsOutstanding.Add(tc);
				
                        try
			{
                                // The delegates passed here are the ones held by tc, not fresh
                                // ones, so they live as long as the list entry does.
                                ShowToast(Print, bread.Heading, bread.Body, tc.Clicked, tc.Dismissed, tc.Failed);
                        }
                        catch (Exception ex)
                        {
				// delegate lifetimes are fun!
                                Log.Warning($"UniversalToastFactory.Create failed: {ex}");
                                // If the native call throws, no callback will arrive to remove the
                                // entry, so it is removed here.
                                CleanupToast(tc);
                        }
                }

                public ToastFormat Format { get { return ToastFormat.Windows8; } }
        }

	/// <summary>
	/// Holds the delegates handed to native code for one toast. Each callback runs its command and
	/// then removes this object from the wrapper's list, which is the point at which the delegates
	/// may be collected.
	/// </summary>
	public class ToastCallbacks
	{
		// Potential lifetime management bug - Universal calls the two first callbacks
		// to intentionally forget their callback pointers. Unfortunately, the pointers
		// in the Win32 lib will outlive the pointers that the CLR knows about. So we need
		// to delay forgetting this ourselves.
		// Solution - we hold on to the three delegates until the toast is finished with
		// by all callables, and then forget them.
		public Windows8NotificationWrapper.CallbackWithParam Dismissed { get; }
		public Windows8NotificationWrapper.CallbackWithParam Failed { get; }
		public Action Clicked { get; }

		private readonly ICommand _clicked;
		private readonly ICommand _dismissed;
		private readonly Windows8NotificationWrapper _toastFactory;

		public ToastCallbacks(ICommand clicked, ICommand dismissed, Windows8NotificationWrapper toastFactory)
		{
			_clicked = clicked;
			_dismissed = dismissed;
			_toastFactory = toastFactory;

			// Runs the clicked command when one was given, then cleans up; a null command only
			// skips the Execute.
			Clicked = () => {
				Print("clicked");
				if (_clicked != null) _clicked.Execute(null);
				Cleanup();
			};

			// The argument is a dismissal reason code: 0, 1 and 2 are logged by name, any other
			// value is logged as unknown. The dismissed command runs for every code.
			Dismissed = (arg) =>
			{
				switch (arg)
				{
					default: Print($"unknown dismissal reason {arg}"); break;
					case 0: Print("cancelled by user"); break;
					case 1: Print("hidden by app"); break;
					case 2: Print("timed out"); break;
				}
				if (_dismissed != null) _dismissed.Execute(null);
				Cleanup();
			};

			// No command is run on failure; the code is logged in hex and the entry is released.
			Failed = (arg) =>
			{
				Log.Error($"Toast: failed to show ({arg:X})");
				Cleanup();
			};
		}

		private void Cleanup()
                {
                        _toastFactory.CleanupToast(this);
                }

		private void Print(string s)
                {
                        _toastFactory.Print(s);
                }
	}
}
