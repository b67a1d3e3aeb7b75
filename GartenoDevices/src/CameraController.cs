/*
 * Binds a CameraDevice to DeviceController's command processor and adds nothing, so its
 * RequestAction ignores every request.
 */
namespace Garteno.Devices
{
    public class CameraController : DeviceController
    {
        public CameraController(CameraDevice camera): base(camera)
        {
        }
    }
}
