/*
 * Converts a WPF Key into the character the current keyboard layout and modifier state produce,
 * for touch-tone input. The WPF key becomes a virtual key, then a scan code, and ToUnicode
 * combines both with the live keyboard state. A dead key or a key with no character gives the null
 * character.
 */
using System.Text;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Windows;
using CyviVex.Common;
using Breeze2.ViewModels.Call;

namespace Breeze2.Views.Call
{
	public class DTMFHelper
	{
		/// <summary>
		/// Uses the WPF KeyInterop class to convert a WPF Key to a Virtual Key, then uses native methods to convert to a unicode character.
		/// Can return \0 (null) on failure.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public static char GetCharFromKey(Key key)
		{
			char ch = '\0';

			int virtualKey = KeyInterop.VirtualKeyFromKey(key);
			byte[] keyboardState = new byte[256];
			// Taking the whole current keyboard state lets held modifiers such as shift take part
			// in the translation.
			GetKeyboardState(keyboardState);

			uint scanCode = MapVirtualKey((uint)virtualKey, MapType.MAPVK_VK_TO_VSC);
			// There is room for two UTF-16 units, but only the first is returned.
			StringBuilder stringBuilder = new StringBuilder(2);

			int result = ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
			// ToUnicode returns -1 for a dead key and 0 when nothing is produced, and both keep
			// the null character. A positive count takes the first unit written, for example '5'
			// for the D5 key with no modifiers on a US layout.
			switch (result)
			{
			case -1:
			case 0:
				break;
			default:
				ch = stringBuilder[0];
				break;
			}

			return ch;
		}

		[DllImport("user32.dll")]
		public static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwszBuff, int cchBuff, uint wFlags);

		[DllImport("user32.dll")]
		public static extern bool GetKeyboardState(byte[] lpKeyState);

		[DllImport("user32.dll")]
		public static extern uint MapVirtualKey(uint uCode, MapType uMapType);

		/// <summary>
		/// Translation modes passed to MapVirtualKey as uMapType.
		/// </summary>
		public enum MapType : uint
		{
			/// <summary>
			/// uCode is a virtual-key code and is translated into a scan code.
			/// If it is a virtual-key code that does not distinguish between left- and
			/// right-hand keys, the left-hand scan code is returned.
			/// If there is no translation, the function returns 0.
			/// </summary>
			MAPVK_VK_TO_VSC = 0x00,

			/// <summary>
			/// uCode is a scan code and is translated into a virtual-key code that
			/// does not distinguish between left- and right-hand keys. If there is no
			/// translation, the function returns 0.
			/// </summary>
			MAPVK_VSC_TO_VK = 0x01,

			/// <summary>
			/// uCode is a virtual-key code and is translated into an unshifted
			/// character value in the low-order word of the return value. Dead keys (diacritics)
			/// are indicated by setting the top bit of the return value. If there is no
			/// translation, the function returns 0.
			/// </summary>
			MAPVK_VK_TO_CHAR = 0x02,

			/// <summary>
			/// Windows NT/2000/XP: uCode is a scan code and is translated into a
			/// virtual-key code that distinguishes between left- and right-hand keys. If
			/// there is no translation, the function returns 0.
			/// </summary>
			MAPVK_VSC_TO_VK_EX = 0x03,
		}
	}
}
