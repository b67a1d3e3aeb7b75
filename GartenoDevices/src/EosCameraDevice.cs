using System;
using System.Collections.Concurrent;

using EDSDKLib;

namespace Garteno.Devices
{
    /// <summary>
    /// A Canon EOS camera. The Eos commands store what they read here, by property id, before
    /// they raise PropertyChanged or PropertyDescChanged.
    /// </summary>
    public class EosCameraDevice : CameraDevice
    {
        /// <summary>
        /// The EDSDK camera reference.
        /// </summary>
        public IntPtr Camera { get; }

        public ConcurrentDictionary<uint, object> Properties { get; } = new ConcurrentDictionary<uint, object>();
        public ConcurrentDictionary<uint, EDSDK.EdsPropertyDesc> PropertyDescs { get; } = new ConcurrentDictionary<uint, EDSDK.EdsPropertyDesc>();
        public EDSDK.EdsFocusInfo FocusInfo { get; set; }

        public event EventHandler<CameraPropertyChangedEventArgs> PropertyChanged = (a, e) => { };
        public event EventHandler<CameraPropertyDescChangedEventArgs> PropertyDescChanged = (a, e) => { };

        public EosCameraDevice(IntPtr camera)
        {
            Camera = camera;
        }

        public void SetPropertyUInt32(uint propertyID, UInt32 data)
        {
            Properties[propertyID] = data;
        }

        /// <summary>
        /// Int32 properties arrive as the UInt32 the SDK read and are kept as Int32.
        /// </summary>
        public void SetPropertyInt32(uint propertyID, UInt32 data)
        {
            Properties[propertyID] = unchecked((Int32)data);
        }

        public void SetPropertyString(uint propertyID, string data)
        {
            Properties[propertyID] = data;
        }

        public void SetPropertyFocusInfo(uint propertyID, EDSDK.EdsFocusInfo data)
        {
            FocusInfo = data;
            Properties[propertyID] = data;
        }

        public void SetPropertyByteBlock(uint propertyID, byte[] data)
        {
            Properties[propertyID] = data;
        }

        public void SetPropertyDesc(uint propertyID, ref EDSDK.EdsPropertyDesc desc)
        {
            PropertyDescs[propertyID] = desc;
        }

        public virtual void OnPropertyChanged(CameraPropertyChangedEventArgs e)
        {
            PropertyChanged(this, e);
        }

        public virtual void OnPropertyDescChanged(CameraPropertyDescChangedEventArgs e)
        {
            PropertyDescChanged(this, e);
        }
    }
}
