using System;

namespace Garteno.ImageProcessing
{
    /// <summary>
    /// What the Hugin tools printed, and their exit code.
    /// </summary>
    public class HuginExitedEventArgs : EventArgs
    {
        public string Output { get; }
        public string Error { get; }
        public int ExitCode { get; }

        public HuginExitedEventArgs(string output, string error, int exitCode)
        {
            Output = output;
            Error = error;
            ExitCode = exitCode;
        }
    }
}
