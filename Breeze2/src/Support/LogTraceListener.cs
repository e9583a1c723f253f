/*
 * Collects trace output in a buffer until WriteLine, then writes the whole line to Serilog as one
 * warning and clears the buffer, so partial Write calls never appear as separate entries.
 */
using System.Diagnostics;
using System.Text;
using Serilog;

namespace Breeze2.Support
{
    public class LogTraceListener : TraceListener
    {
        private readonly StringBuilder _buffer = new StringBuilder();

        public override void Write(string message)
        {
            _buffer.Append(message);
        }

        public override void WriteLine(string message)
        {
            _buffer.Append(message);
            Log.Warning(_buffer.ToString());
            _buffer.Clear();
        }
    }
}
