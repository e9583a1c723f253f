/*
 * Adds a Serilog sink, reached through the DebugConsole extension on WriteTo, that renders each
 * log event with a message template and writes it as one line to the debugger output. The default
 * template prints a millisecond timestamp, the level, the message and any exception.
 */
using System;
using System.IO;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;

namespace CyviVex.Common
{
	public static class DebugConsoleConfigurationExtensions
	{
		const string DefaultOutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level}] {Message}{Exception}";

		public static LoggerConfiguration DebugConsole
		(
			this LoggerSinkConfiguration sinkConfiguration,
			LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum,
			string outputTemplate = DefaultOutputTemplate,
			IFormatProvider formatProvider = null
		)
		{
			var formatter = new MessageTemplateTextFormatter( outputTemplate, formatProvider );
			return sinkConfiguration.Sink( new DebugConsoleSink( formatter ), restrictedToMinimumLevel );
		}
	}

	internal class DebugConsoleSink : ILogEventSink
	{
		private readonly ITextFormatter textFormatter;

		public DebugConsoleSink( ITextFormatter textFormatter )
		{
			this.textFormatter = textFormatter;
		}

		public void Emit( LogEvent logEvent )
		{
			var render = new StringWriter();
			textFormatter.Format( logEvent, render );
			// Debug.WriteLine is compiled only into DEBUG builds of this assembly, so release
			// builds emit nothing here.
			System.Diagnostics.Debug.WriteLine( render.ToString() );
		}
	}
}
