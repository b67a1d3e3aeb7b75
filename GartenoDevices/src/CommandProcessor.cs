using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Garteno.Devices
{
    /// <summary>
    /// Runs the posted commands one at a time, in order, on its own thread.
    /// </summary>
    public class CommandProcessor
    {
        private const int RetryPause = 100;
        private readonly BlockingCollection<Command> commands = new BlockingCollection<Command>();
        private Thread thread;

        public void Start()
        {
            thread = new Thread(Process) { IsBackground = true, Name = "CommandProcessor" };
            thread.Start();
        }

        /// <summary>
        /// A command posted after Stop is dropped: a device may still raise events while the last
        /// commands run.
        /// </summary>
        public void PostCommand(Command command)
        {
            try
            {
                commands.Add(command);
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Lets the commands already posted run, then ends the thread.
        /// </summary>
        public void Stop()
        {
            commands.CompleteAdding();
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }

        private void Process()
        {
            foreach (var command in commands.GetConsumingEnumerable())
            {
                // A busy device returns false: the command is tried again after a short pause.
                while (!command.Execute())
                {
                    Thread.Sleep(RetryPause);
                }
            }
        }
    }
}
