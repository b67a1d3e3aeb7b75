/*
 * Base for all controllers: it holds a device and a private command processor, starts the
 * processor in Run and ignores requests unless a subclass overrides RequestAction.
 */
namespace Garteno.Devices
{
    public class DeviceController
    {
        public Device Device { get; protected set; }

        /// <summary>
        /// Each controller creates its own processor instance; private protected limits access to
        /// subclasses in this assembly.
        /// </summary>
        private protected CommandProcessor processor = new CommandProcessor();

        public DeviceController(Device device)
        {
            Device = device;
        }

        public virtual void Run()
        {
            processor.Start();
        }

        public virtual void RequestAction(ActionRequest a)
        {
        }
    }
}
