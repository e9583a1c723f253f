/*
 * Declares the named causes an attachment can fail with: a missing file, cloud or device storage
 * limits, a forbidden action or an oversized file.
 */
using System.IO;
using System.Windows;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CyviVex;
using CyviVex.ECAPI;
using Serilog;
using Breeze2.Views.Call;
using Breeze2.ViewModels.Notifications;
using CyviVex.Notifications;

using Path = System.IO.Path;
using System.Windows.Threading;
using Breeze2.ViewModels.Chat;
using Breeze2.ViewModels.ChatList;
using Newtonsoft.Json.Serialization;
using CyviVex.NamedPipes;
using CyviVex.Remoting;

namespace Breeze2.ViewModels.Chat
{
	public enum SpecificAttachmentError
	{
		/// <summary>
		/// None is the first member, so it is the enum's default value of zero.
		/// </summary>
		None,
		FileNotFound,
		NotEnoughCloudStorage,
		NotEnoughDeviceStorage,
		Forbidden,
		FileTooLarge
	}
}
