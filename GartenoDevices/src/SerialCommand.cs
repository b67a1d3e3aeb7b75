namespace Garteno.Devices
{
    /// <summary>
    /// Base of the serial commands: writes its two-byte frame to the rig's port.
    /// </summary>
    class SerialCommand : Command
    {
        private readonly byte[] frame;

        public SerialCommand(SerialDevice device, byte[] frame) : base(device)
        {
            this.frame = frame;
        }

        /// <summary>
        /// Writes the frame only: the rig answers with its own messages, which SerialController
        /// handles.
        /// </summary>
        public override bool Execute()
        {
            WriteBufferToPort();
            return true;
        }

        protected void WriteBufferToPort()
        {
            (device as SerialDevice).Port.Write(frame, 0, frame.Length);
        }

        /// <summary>
        /// Reads the two-byte reply. Throws TimeoutException when the rig stays silent.
        /// </summary>
        protected void ReadFromPort(out byte first, out byte second)
        {
            var port = (device as SerialDevice).Port;
            first = (byte)port.ReadByte();
            second = (byte)port.ReadByte();
        }
    }
}
