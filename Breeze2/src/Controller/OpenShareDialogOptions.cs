/*
 * Plain data holder for a call type, window position and call id, with public fields and no
 * checks.
 */
using CyviVex.ECAPI.Enums;
using CyviVex.NamedPipes;

namespace Breeze2.Controller
{
	public class OpenShareDialogOptions
	{
		public CallType CallType;
		public WindowPosition Position;
		public string CallId;
	}
}
