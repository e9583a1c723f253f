// Stand-in for the toast helper CyviVex.UWP.exe, a Windows notification host that is not part of
// this project and can't be had. Started by the app's UwpController, it connects back to the
// app's toast flow, reports Started, writes each toast it is asked to show or hide (and each
// finished toast action) to the console and to Logs\toast_log.txt under the base folder instead
// of showing it, answers the app's settings question with the machine's interaction mode (touch
// when Windows is in tablet mode), and exits on Exit or when the app's process ends.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using CyviVex.NamedPipes;
using CyviVex.Notifications;
using CyviVex.Remoting;
using Microsoft.Win32;
using Mono.Options;
using Newtonsoft.Json;

namespace CyviVex.Uwp
{
    public static class Program
    {
        private static string _log;

        public static int Main(string[] args)
        {
            string suffix = null, baseDir = null;
            var pid = 0;
            new OptionSet
            {
                { "pipe-suffix=", v => suffix = v },
                { "proc-id=", (int v) => pid = v },
                { "base-dir=", v => baseDir = v },
            }.Parse(args);
            baseDir = baseDir ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyviVex", "CyviVex");
            _log = Path.Combine(baseDir, "Logs", "toast_log.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(_log));

            Process app;
            try
            {
                app = Process.GetProcessById(pid);
            }
            catch (ArgumentException)
            {
                Write($"The app's process {pid} has ended");
                return 0;
            }
            var appExited = Task.Run(() => app.WaitForExit());
            return Run(suffix, appExited).GetAwaiter().GetResult();
        }

        private static void Write(string line)
        {
            line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + line;
            Console.WriteLine(line);
            File.AppendAllText(_log, line + Environment.NewLine);
        }

        private static async Task<int> Run(string suffix, Task appExited)
        {
            using (var client = new FlowClient(PipePrefix.UWPFlow, suffix))
            {
                PipeWrapper pipe = null;
                while (pipe == null)
                {
                    try
                    {
                        pipe = await client.ConnectAndNegotiate(Flows.Toast, null);
                    }
                    catch (TimeoutException)
                    {
                        if (appExited.IsCompleted)
                        {
                            return 0;
                        }
                        await Task.Delay(500);
                    }
                }
                await pipe.WriteJson(new Instruction { Action = InstructionAction.Started });
                Write("Started");

                while (true)
                {
                    var read = pipe.ReadJson<Instruction>();
                    if (await Task.WhenAny(read, appExited) == appExited)
                    {
                        Write("The app has ended");
                        return 0;
                    }
                    Instruction instruction;
                    try
                    {
                        instruction = await read;
                    }
                    catch (IOException)
                    {
                        Write("The app closed the toast flow");
                        return 0;
                    }
                    switch (instruction.Action)
                    {
                        case InstructionAction.Toast:
                            var bread = Bread.FromJson(instruction.Argument);
                            Write($"Toast {bread.Summary} in {Bread.GroupAsString(bread.Group)}: {bread.Heading} | {bread.Body}");
                            break;
                        case InstructionAction.HideToast:
                            var hide = HideToastDetails.FromJson(instruction.Argument);
                            Write($"Hide toasts in {Bread.GroupAsString(hide.Group)}{(hide.Tag == null ? "" : " tagged " + hide.Tag)}");
                            break;
                        case InstructionAction.CompletedAction:
                            var done = Bread.FromJson(instruction.Argument);
                            Write($"Toast {done.Summary}: {done.Action} handled");
                            break;
                        case InstructionAction.SettingsChange:
                            var touch = Equals(Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\ImmersiveShell", "TabletMode", 0), 1);
                            await pipe.WriteJson(new Instruction
                            {
                                Action = InstructionAction.SettingsChange,
                                Argument = JsonConvert.SerializeObject(new { UserInteractionMode = touch ? "Touch" : "Mouse" }),
                            });
                            break;
                        case InstructionAction.Exit:
                            Write("Exit");
                            return 0;
                    }
                }
            }
        }
    }
}
