using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Garteno.ImageProcessing
{

    public class HuginToolsInterface
    {
        private Process process = new Process();
        /// <summary>
        /// Empty default handlers keep Invoke from hitting a null delegate when nobody subscribed.
        /// </summary>
        public event EventHandler<HuginExitedEventArgs> Exited = (e, h) => { };
        public event EventHandler<HuginExitedEventArgs> OutputDataReceived = (e, h) => { };
        private string output = "";
        private Task<string> error;

        public HuginToolsInterface()
        {
            // Without this, Exited never fires and errors and exit code are never reported.
            process.EnableRaisingEvents = true;
            process.Exited += Process_Exited;
            process.OutputDataReceived += Process_OutputDataReceived;
        }

        public void StartStitching(string tempFolder, string outputFile)
        {
            string batLocation = "run_hugin_tools.bat";
            // cmd /c runs the batch script, resolved relative to the working directory.
            process.StartInfo = new ProcessStartInfo("cmd.exe", "/c " + batLocation + " " + QuoteArgument(tempFolder) + " " + QuoteArgument(outputFile))
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            process.Start();
            process.BeginOutputReadLine();
            // stderr is read while the tools run, so a full pipe never blocks them.
            error = process.StandardError.ReadToEndAsync();
        }

        /// <summary>
        /// Ends the tools' command interpreter, so no further tool starts. Exited reports the run
        /// once the tool that was running has ended. Does nothing when no stitch is running.
        /// </summary>
        public void StopStitching()
        {
            try
            {
                process.Kill();
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void Process_Exited(object sender, EventArgs e)
        {
            // Waits for the last output lines, then takes stderr and the exit code before Close,
            // which releases them.
            process.WaitForExit();
            var err = error.Result;
            var exitcode = process.ExitCode;
            var exited = new HuginExitedEventArgs(output, err, exitcode);
            // Ends the finished output read, so that the next run can begin its own.
            process.CancelOutputRead();
            process.Close();
            // Cleared so the next run starts with empty output.
            output = "";
            // Raised last, so that a handler may start the next run.
            Exited.Invoke(sender, exited);
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            output = output + "\n" + e.Data;
            Console.WriteLine(e.Data);
            OutputDataReceived.Invoke(sender, new HuginExitedEventArgs(e.Data, "", 0));
        }

        private static string QuoteArgument(string value)
        {
            // Embedded quotes are stripped so a value cannot end its quoting early; null becomes
            // "".
            return "\"" + (value ?? "").Replace("\"", "") + "\"";
        }
    }
}
