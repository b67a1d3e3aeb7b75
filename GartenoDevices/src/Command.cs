namespace Garteno.Devices
{
    /// <summary>
    /// One step run by a CommandProcessor on its own thread.
    /// </summary>
    public abstract class Command
    {
        protected Device device;

        protected Command(Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// Returns false when the device is busy; the processor then runs the command again.
        /// </summary>
        public abstract bool Execute();
    }
}
