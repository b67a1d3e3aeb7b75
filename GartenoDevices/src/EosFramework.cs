/*
 * Helpers for the EDSDK: finding the attached EOS cameras and naming SDK error codes.
 */
using EDSDKLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Garteno.Devices
{
    public static class EosFramework
    {
        /// <summary>
        /// The name of the EDSDK error constant, or the code in hex when no constant has it.
        /// </summary>
        public static string ConvertErrorCodeToString(uint errorCode)
        {
            // Reflection scans EDSDK's public constants named EDS_ERR_*; uint.Equals(object)
            // matches only a boxed uint of the same value, so constants of other types never
            // match.
            var error = typeof(EDSDK).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.IsLiteral && f.Name.StartsWith("EDS_ERR_") && errorCode.Equals(f.GetRawConstantValue()));
            // Example: a code with no constant, such as 255, gives "0x000000FF".
            return error?.Name ?? "0x" + errorCode.ToString("X8");
        }

        public static List<EosCameraDevice> GetCameraDevices()
        {
            List<EosCameraDevice> deviceList = new List<EosCameraDevice>();

            uint cameraError = EDSDK.EdsInitializeSDK();
            IntPtr cameraList = IntPtr.Zero;
            int count = 0;
            // Each SDK step runs only if the previous one succeeded; the loop also stops at the
            // first child it cannot get, keeping the cameras found before it.
            if (cameraError == EDSDK.EDS_ERR_OK)
            {
                cameraError = EDSDK.EdsGetCameraList(out cameraList);
            }
            if (cameraError == EDSDK.EDS_ERR_OK)
            {
                cameraError = EDSDK.EdsGetChildCount(cameraList, out count);
            }
            for (int i = 0; cameraError == EDSDK.EDS_ERR_OK && i < count; i++)
            {
                cameraError = EDSDK.EdsGetChildAtIndex(cameraList, i, out IntPtr camera);
                if (cameraError == EDSDK.EDS_ERR_OK)
                {
                    deviceList.Add(new EosCameraDevice(camera));
                }
            }
            if (cameraList != IntPtr.Zero)
            {
                // Only the list is released; each camera reference is kept by its EosCameraDevice.
                EDSDK.EdsRelease(cameraList);
            }

            // When every SDK call succeeded but no camera is attached, the message names
            // EDS_ERR_OK.
            if (deviceList.Count == 0)
            {
                // Throws instead of returning an empty list, as DSFramework does.
                throw new Exception("No EOS camera: " + ConvertErrorCodeToString(cameraError));
            }

            return deviceList;
        }
    }
}
