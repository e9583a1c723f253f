using Breeze2.Support;
using Breeze2.ViewModels.Notifications;
using Serilog;
using CyviVex.Controls;
using CyviVex.NamedPipes;
using CyviVex.Notifications;
using CyviVex.Remoting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Breeze2.Controller.Actions;
using AsyncCommand = CyviVex.Common.AsyncCommand;
using InstructionAction = CyviVex.NamedPipes.InstructionAction;

namespace Breeze2.Controller
{
	/// <summary>
	/// Owns the toast helper process and its pipe. When toasts are not in the Windows 10 format
	/// every field but the action receiver and the startup toast stays unset and the public methods
	/// must not touch the pipe.
	/// </summary>
	public class UwpController : IFlowHandler, IDisposable
	{
		/// <summary>
		/// Passed to CreateProcess so the helper is not forced into any job the client itself runs
		/// in; it is then placed in its own JobObject below.
		/// </summary>
		private const uint CREATE_BREAKAWAY_FROM_JOB = 0x01000000;
		private const uint CREATE_NO_WINDOW = 0x08000000;

		private readonly FlowServer _server;
		private PipeWrapper _pipe;
		/// <summary>
		/// Toast clicks arrive on the pipe's thread, so every use takes a lock on the register.
		/// </summary>
		private readonly Dictionary<string, Bread> _register = new Dictionary<string, Bread>();
		private readonly TaskCompletionSource<object> _closedTCS = new TaskCompletionSource<object>();
		private readonly TaskCompletionSource<bool> _haveStartedMessage = new TaskCompletionSource<bool>();
		private readonly IActionReceiver _actionReceiver;

		/// <summary>
		/// The toast whose click started the app (--startup-toast), as its AppStartupSummary gives
		/// it; null once opened.
		/// </summary>
		private string _startupToast;

		private System.Diagnostics.Process _process;
		private JobObject _jobObject;
		private bool _closing;
		private bool _disposed;

		/// <summary>
		/// Evaluated once per instance; when true the constructor returns before creating the
		/// server or the helper process.
		/// </summary>
		private readonly bool _disabled = ToastRack.Format != ToastFormat.Windows10;

		public UwpController(IActionReceiver actionReceiver, string suffix, Options opts)
		{
			_actionReceiver = actionReceiver;
			_startupToast = opts.StartupToast;
			if (_disabled)
			{
				return;
			}

			_server = new FlowServer(new Logger(Log.Debug), PipePrefix.UWPFlow, suffix, 8);
			_server.RegisterAndRun(Flows.Toast, new AsyncFlowHandlerWrapper(this));

			SetupUwp(suffix, opts);
		}

		/// <summary>
		/// Runs for the lifetime of one pipe connection. A read failure ends the loop, after which
		/// no further toast callbacks arrive.
		/// </summary>
		public async Task HandleFlow(string args, PipeWrapper pipe)
		{
			_pipe = pipe;

			while (true)
			{
				if (_disposed)
				{
					return;
				}

				Instruction instruction;
				try
				{
					instruction = await _pipe.ReadJson<Instruction>();
				}
				catch (IOException e)
				{
					Log.Information("NamedPipe threw exception whilst reading, toast will not work: " + e.Message);
					break;
				}

				// Dispatcher.CurrentDispatcher is the dispatcher of whichever thread resumes after
				// the await, not necessarily the UI thread.
				Dispatcher.CurrentDispatcher.Invoke(() => MessageCallback(instruction));
			}
		}

		public class SettingsWrapper
		{
			[JsonConverter(typeof(StringEnumConverter))]
			public UserInteractionMode UserInteractionMode { get; set; }
		}

		private void MessageCallback(Instruction instruction)
		{
			switch (instruction.Action)
			{
				case InstructionAction.Started:
					Log.Information("Got Started message from UWP process");
					// SetResult throws if a second Started message arrives on the same instance.
					_haveStartedMessage.SetResult(true);
					Dispatcher.CurrentDispatcher.Invoke(async () => { await UpdateTabletMode();});
					break;
				case InstructionAction.Toast:
					// Invoke with an async lambda returns at the first await, so the callback is
					// not awaited here and its exceptions are not observed by this loop.
					Dispatcher.CurrentDispatcher.Invoke(async () => { await ToastCallback(instruction.Argument); });
					break;
				case InstructionAction.SettingsChange:
					var settings = JsonConvert.DeserializeObject<SettingsWrapper>(instruction.Argument);
					Dispatcher.CurrentDispatcher.Invoke(async () =>
					{
						await _actionReceiver.Post(new GlobalSettingsAction
						{
							UserInteractionMode = settings.UserInteractionMode
						});
					});
					break;
				case InstructionAction.Exit:
				case InstructionAction.HideToast:
				case InstructionAction.CompletedAction:
					Log.Warning($"Got unexpected UWP instruction {instruction.Action}");
					break;
				default:
					Log.Warning($"Unknown UWP instruction {instruction.Action}");
					break;
			}
		}

		/// <summary>
		/// Runs the callback for the clicked action, forgets the toast and echoes the toast back to
		/// the helper. Unknown or already squashed ids are ignored.
		/// </summary>
		private async Task ToastCallback(string msg)
		{
			var incoming = Bread.FromJson(msg);
			bool found;
			Bread bread;
			lock (_register)
			{
				found = _register.TryGetValue(incoming.Id, out bread);
			}
			if (!found)
			{
				Log.Information("No bread found for (" + incoming.ShortId + ")");
				return;
			}
			Log.Information($"Got toast {incoming.Action} cb for ({incoming.ShortId})");
			var cb = bread.Callback(incoming.Action);
			if (cb != null)
			{
				await cb.ExecuteAsync(null);
			}
			// Removed only after the callback finishes, so a repeated click during it finds the
			// toast still registered.
			lock (_register)
			{
				_register.Remove(bread.Id);
			}
			Log.Information($"Sending completion of {incoming.Action} cb for ({incoming.ShortId})");
			await SendInstruction(new Instruction
			{
				Action = InstructionAction.CompletedAction,
				Argument = incoming.ToJson()
			});
		}

		/// <summary>
		/// Opens what the toast that started the app names, as a click on a live toast of the renderer
		/// does: its chat, the meetings of today for a meeting, the recent calls for a missed call.
		/// That toast was shown by an earlier run, so none of its callbacks is registered here. Runs
		/// once; the main controller calls it once the app shows.
		/// </summary>
		public async Task OpenStartupToast()
		{
			var toast = string.IsNullOrEmpty(_startupToast) ? null : Bread.FromJson(_startupToast);
			_startupToast = null;
			if (toast == null)
			{
				return;
			}
			Log.Information("Opening the toast that started the app");
			if (toast.ConversationIdValid)
			{
				await _actionReceiver.Post(new SelectChatAction { ConversationId = toast.ConversationId, View = ControllerView.Recents });
			}
			else if (toast.MeetingIdValid)
			{
				await _actionReceiver.Post(new SwitchViewAction { View = ControllerView.Home });
			}
			else if (toast.CallParticipantUidValid)
			{
				await _actionReceiver.Post(new SwitchViewAction { View = ControllerView.RecentCalls });
			}
		}

		private void SetupUwp(string suffix, Options opts)
		{
			var procInfo = new Support.Win32Process.ProcessInformation();
			var startInfo = new Support.Win32Process.StartupInfo();

			int pid = System.Diagnostics.Process.GetCurrentProcess().Id;
			var baseDir = AppDomain.CurrentDomain.BaseDirectory;
			var exe = System.IO.Path.Combine(baseDir, "CyviVex.UWP.exe");
            // The executable path and the base directory are quoted; a suffix containing spaces
            // would split into several arguments.
            var cmd = new List<string>
			{
				"\"" + exe + "\"",
				"--pipe-suffix", suffix,
				"--proc-id", pid.ToString()
			};
			if (opts.NonDefaultBaseDir)
			{
				cmd.Add("--base-dir");
				cmd.Add(CbreezeController.QuoteArgument(opts.BaseDir));
			}

			var created = Support.Win32Process.CreateProcess(
				exe, string.Join(" ", cmd),
				IntPtr.Zero, IntPtr.Zero, false,
				CREATE_BREAKAWAY_FROM_JOB | CREATE_NO_WINDOW,
				IntPtr.Zero, ".", ref startInfo, out procInfo);

			if (!created)
			{
				Log.Error($"Failed to create CyviVex.UWP.exe process, err: {Marshal.GetLastWin32Error():X}");
				Log.Error("Toast will not work!");
				return;
			}

			// Watching through Process lets Exited complete _closedTCS whether or not shutdown was
			// requested.
			_process = System.Diagnostics.Process.GetProcessById(procInfo.dwProcessId);
			_process.EnableRaisingEvents = true;
			_process.Exited += HandleUWPExit;
			Log.Information("Started CyviVex.UWP.exe");

			_jobObject = new JobObject();
			var added = _jobObject.AddProcess(procInfo.hProcess);
			if (!added)
			{
				Log.Error($"Failed to add CyviVex.UWP.exe to job, err: {Marshal.GetLastWin32Error():X}");
			}

			Support.Win32Process.CloseHandle(procInfo.hThread);
			Support.Win32Process.CloseHandle(procInfo.hProcess);
		}

		/// <summary>
		/// Drops the instruction silently if the helper has not reported Started within one second,
		/// or has already exited.
		/// </summary>
		private async Task SendInstruction(Instruction ins)
		{
			// Tolerate not having received the startUp message as instructions may be received ahead of that.
			await Task.WhenAny(_haveStartedMessage.Task, Task.Delay(1000));
			if (!_haveStartedMessage.Task.IsCompleted)
			{
				return;
			}

			// If this race condition is lost then we'll fail to write (pipe disconnected) and that is caught.
			if (_closedTCS.Task.IsCompleted)
			{
				return;
			}

			try
			{
				await _pipe.WriteJson(ins);
			}
			catch (InvalidOperationException)
			{
				Log.Warning("Could not send instruction to UWP process, pipe disconnected");
			}
		}

		/// <summary>
		/// Removes every registered toast this one would replace before adding it, so the register
		/// keeps one entry per live toast.
		/// </summary>
		private void RegisterAndSquash(Bread bread)
		{
			var squashables = _register.Where(k => bread.WouldSquash(k.Value)).ToList();

			var squashed = false;
			foreach (var sq in squashables)
			{
				Log.Information("Pushing toast (" + bread.ShortId + "), squashes (" + sq.Value.ShortId + ")");
				_register.Remove(sq.Key);
				squashed = true;
			}

			if (!squashed)
			{
				Log.Debug("Pushing toast (" + bread.ShortId + ")");
			}

			// Add throws if the id is already registered, so GenerateId must give each send a
			// fresh id.
			_register.Add(bread.Id, bread);
		}

		public async Task SendToast(Bread bread)
		{
			bread.GenerateId();
			lock (_register)
			{
				RegisterAndSquash(bread);
			}

			if (bread.Tag.Length >= 64)
			{
				Log.Warning($"Toast ({bread.ShortId}) has tag length {bread.Tag.Length} - things may break...");
			}
			var instruction = new Instruction
			{
				Action = InstructionAction.Toast,
				Argument = bread.ToJson()
			};
			await SendInstruction(instruction);
		}

		public async Task HideToast(HideToastDetails hide)
		{
			var instruction = new Instruction()
			{
				Action = InstructionAction.HideToast,
				Argument = hide.ToJson()
			};
			await SendInstruction(instruction);
		}

		public async Task UpdateTabletMode()
		{
			if (_disabled)
			{
				return;
			}

			// This is always correct when sent, even if it might be out of date when received.
			var instruction = new Instruction()
			{
				Action = InstructionAction.SettingsChange,
			};
			await SendInstruction(instruction);
		}

		/// <summary>
		/// Waits at most one second for the helper to exit; after that the method returns either
		/// way and only the log differs.
		/// </summary>
		public async Task AwaitUWPClosed()
		{
			if (_closedTCS.Task.IsCompleted)
			{
				Log.Information("UWP already defenestrated");
				return;
			}

			await SendInstruction(new Instruction
			{
				Action = InstructionAction.Exit
			});
			// Set after the Exit send so the exit handler logs an expected shutdown rather than a
			// crash.
			_closing = true;

			await Task.WhenAny(_closedTCS.Task, Task.Delay(1000));
			if (_closedTCS.Task.IsCompleted)
			{
				Log.Information("UWP closed gracefully");
			}
			else
			{
				Log.Warning("UWP closed gracefully (probably)");
			}
		}

		private void HandleUWPExit(object sender, EventArgs args)
		{
			if (!_closing)
			{
				Log.Information($"Oh no! UWP defenestrated itself! Toast will not work. Exit code 0x{_process.ExitCode:X}");
			}
			// TrySetResult since Exited may fire after the close task is already done.
			_closedTCS.TrySetResult(null);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			_disposed = true;
			// Disposing the server ends future pipe flows; the helper process and job object are
			// left to the job's own lifetime.
			if (disposing)
			{
				_server?.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
