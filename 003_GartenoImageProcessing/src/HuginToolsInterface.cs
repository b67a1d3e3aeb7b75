using System;
using System.Diagnostics;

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
        }

        public void StopStitching()
        {
            process.Close();
        }

        private void Process_Exited(object sender, EventArgs e)
        {
            // Waits for the last output lines, then reads stderr and the exit code before Close,
            // which releases them.
            process.WaitForExit();
            var err = process.StandardError.ReadToEnd();
            var exitcode = process.ExitCode;
            Exited.Invoke(sender, new HuginExitedEventArgs(output, err, exitcode));
            process.Close();
            // Cleared so the next run starts with empty output.
            output = "";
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
