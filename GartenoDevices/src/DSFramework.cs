/*
 * Builds DSCameraDevice lists, either by scanning all DirectShow video inputs or from the user's
 * choice in Accord's device dialog. Both methods throw when the list ends up empty, so a caller
 * gets at least one device or an exception.
 */
using Accord.Video.DirectShow;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Garteno.Devices
{
    public static class DSFramework
    {
        public static List<DSCameraDevice> GetCameraDevices()
        {
            List<DSCameraDevice> deviceList = new List<DSCameraDevice>();
            foreach (FilterInfo filterInfo in new FilterInfoCollection(FilterCategory.VideoInputDevice))
            {
                var device = new VideoCaptureDevice(filterInfo.MonikerString);
                // Only devices that report at least one snapshot capability are kept, because
                // pictures arrive through snapshot frames.
                if (device.SnapshotCapabilities.Length != 0)
                {
                    deviceList.Add(new DSCameraDevice(device));
                }
            }

            if (deviceList.Count == 0)
            {
                throw new Exception("");
            }

            return deviceList;
        }

        public static List<DSCameraDevice> GetCameraDevicesForm()
        {
            List<DSCameraDevice> deviceList = new List<DSCameraDevice>();

            VideoCaptureDeviceForm form = new VideoCaptureDeviceForm();
            form.ConfigureSnapshots = true;
            // Cancelling the dialog leaves the list empty, which leads to the exception below.
            if (form.ShowDialog() == DialogResult.OK)
            {
                deviceList.Add(new DSCameraDevice(form.VideoDevice));
            }

            if (deviceList.Count == 0)
            {
                throw new Exception("");
            }

            return deviceList;
        }
    }
}
