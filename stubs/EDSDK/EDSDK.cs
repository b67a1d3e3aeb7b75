// Stand-in for Canon's EDSDK (namespace EDSDKLib): the SDK is not served here and needs its native
// library and a camera. It plays one connected camera with a table of properties and their
// descriptions, sessions, memory streams, and pictures that it draws when its shutter is pressed.
// Handles are numbers that this class hands out; error codes and constants are its own.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace EDSDKLib
{
    public class EDSDK
    {
        public const uint EDS_ERR_OK = 0x0000;
        public const uint EDS_ERR_INVALID_HANDLE = 0x0001;
        public const uint EDS_ERR_INVALID_PARAMETER = 0x0002;
        public const uint EDS_ERR_DEVICE_BUSY = 0x0003;
        public const uint EDS_ERR_SESSION_NOT_OPEN = 0x0004;
        public const uint EDS_ERR_PROPERTIES_UNAVAILABLE = 0x0005;

        public const uint PropID_Unknown = 0xFFFFFFFF;

        public const uint PropertyEvent_All = 0x100;
        public const uint PropertyEvent_PropertyChanged = 0x101;
        public const uint PropertyEvent_PropertyDescChanged = 0x102;
        public const uint ObjectEvent_All = 0x200;
        public const uint ObjectEvent_DirItemRequestTransfer = 0x208;
        public const uint StateEvent_All = 0x300;
        public const uint StateEvent_Shutdown = 0x301;

        public const uint CameraCommand_SetRemoteShooting = 0x10F;
        public const uint DcRemoteShootingModeStop = 0;
        public const uint DcRemoteShootingModeStart = 1;
        public const uint CameraState_UILock = 0;
        public const uint CameraState_UIUnLock = 1;

        public enum EdsDataType : uint
        {
            Unknown,
            String,
            Int32,
            UInt32,
            ByteBlock,
            FocusInfo
        }

        public enum EdsProgressOption : uint
        {
            NoReport,
            Done,
            Periodically
        }

        public struct EdsDirectoryItemInfo
        {
            public ulong Size;
        }

        public struct EdsFocusInfo
        {
        }

        public struct EdsPropertyDesc
        {
            public int NumElements;
            public int[] PropDesc;
        }

        public struct EdsCapacity
        {
            public int NumberOfFreeClusters;
            public int BytesPerSector;
            public int Reset;
        }

        public delegate uint EdsProgressCallback(uint inPercent, IntPtr inContext, ref bool outCancel);
        public delegate uint EdsPropertyEventHandler(uint inEvent, uint inPropertyID, uint inParam, IntPtr inContext);
        public delegate uint EdsObjectEventHandler(uint inEvent, IntPtr inRef, IntPtr inContext);
        public delegate uint EdsStateEventHandler(uint inEvent, uint inParameter, IntPtr inContext);

        private class Property
        {
            public EdsDataType Type;
            public object Value;
            public int[] Desc;
        }

        private class Camera
        {
            public bool SessionOpen;
            public uint RemoteShootingMode = DcRemoteShootingModeStop;
            public int Pictures;
            public EdsPropertyEventHandler PropertyHandler;
            public EdsObjectEventHandler ObjectHandler;
            public IntPtr PropertyContext, ObjectContext;
            public readonly Dictionary<uint, Property> Properties = new Dictionary<uint, Property>
            {
                [0x0B] = new Property { Type = EdsDataType.UInt32, Value = 1u, Desc = new[] { 1, 2, 3 } },
                [0x100] = new Property { Type = EdsDataType.String, Value = "Stand-in EOS", Desc = new int[0] },
                [0x106] = new Property { Type = EdsDataType.UInt32, Value = 0u, Desc = new[] { 0, 1 } },
                [0x08] = new Property { Type = EdsDataType.Int32, Value = 0u },
                [0x401] = new Property { Type = EdsDataType.UInt32, Value = 1u, Desc = new[] { 1, 2, 3 } },
                [0x402] = new Property { Type = EdsDataType.UInt32, Value = 0x48u, Desc = new[] { 0x48, 0x50, 0x58 } },
                [0x403] = new Property { Type = EdsDataType.UInt32, Value = 0x60u, Desc = new[] { 0x58, 0x60, 0x68 } },
                [0x405] = new Property { Type = EdsDataType.UInt32, Value = 0x38u, Desc = new[] { 0x38, 0x40 } },
                [0x406] = new Property { Type = EdsDataType.UInt32, Value = 0x20u, Desc = new[] { 0x18, 0x20, 0x28 } },
                [0x407] = new Property { Type = EdsDataType.UInt32, Value = 0u, Desc = new[] { 0, 3, 5 } },
                [0x40A] = new Property { Type = EdsDataType.UInt32, Value = 1u },
                [0x436] = new Property { Type = EdsDataType.UInt32, Value = 0u, Desc = new[] { 0, 1 } },
                [0x50E] = new Property { Type = EdsDataType.UInt32, Value = 0u, Desc = new[] { 0, 1, 2 } },
                [0x605] = new Property { Type = EdsDataType.UInt32, Value = 0u },
                [0x01000415] = new Property { Type = EdsDataType.ByteBlock, Value = new byte[] { 1, 2, 3, 4 } },
                [0x01000421] = new Property { Type = EdsDataType.UInt32, Value = 0u },
                [0x01000422] = new Property { Type = EdsDataType.UInt32, Value = 0u },
                [0x01000423] = new Property { Type = EdsDataType.UInt32, Value = 0u, Desc = new[] { 0, 1 } },
                [0x01000438] = new Property { Type = EdsDataType.FocusInfo, Value = new EdsFocusInfo() },
                [0x01000506] = new Property { Type = EdsDataType.UInt32, Value = 0u },
            };
        }

        private class DirectoryItem
        {
            public byte[] Data;
        }

        private class MemoryStreamObject
        {
            public IntPtr Pointer = IntPtr.Zero;
            public ulong Length;
            public EdsProgressCallback Progress;
            public IntPtr Context;
        }

        private static readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();
        private static int lastHandle;
        private static readonly IntPtr camera = NewHandle(new Camera());

        private static IntPtr NewHandle(object item)
        {
            lock (objects)
            {
                var handle = new IntPtr(++lastHandle);
                objects[handle] = item;
                return handle;
            }
        }

        private static T Find<T>(IntPtr handle) where T : class
        {
            lock (objects)
            {
                return objects.TryGetValue(handle, out var item) ? item as T : null;
            }
        }

        /// <summary>
        /// The camera of the handle if its session is open; else the error to return.
        /// </summary>
        private static uint OpenCamera(IntPtr handle, out Camera found)
        {
            found = Find<Camera>(handle);
            return found == null ? EDS_ERR_INVALID_HANDLE : found.SessionOpen ? EDS_ERR_OK : EDS_ERR_SESSION_NOT_OPEN;
        }

        private static uint WithCamera(IntPtr handle, Action<Camera> action)
        {
            var found = Find<Camera>(handle);
            if (found == null)
            {
                return EDS_ERR_INVALID_HANDLE;
            }
            action(found);
            return EDS_ERR_OK;
        }

        private static uint FindProperty(IntPtr handle, uint propertyID, out Property property)
        {
            property = null;
            uint error = OpenCamera(handle, out var found);
            if (error == EDS_ERR_OK && !found.Properties.TryGetValue(propertyID, out property))
            {
                error = EDS_ERR_PROPERTIES_UNAVAILABLE;
            }
            return error;
        }

        private static uint GetData<T>(IntPtr handle, uint propertyID, out T data)
        {
            data = default(T);
            uint error = FindProperty(handle, propertyID, out var property);
            if (error == EDS_ERR_OK)
            {
                if (!(property.Value is T value))
                {
                    return EDS_ERR_INVALID_PARAMETER;
                }
                data = value;
            }
            return error;
        }

        /// <summary>
        /// Returns success and does nothing else, whereas the real EdsInitializeSDK initializes the
        /// SDK and has to be called before the other functions.
        /// </summary>
        public static uint EdsInitializeSDK() => EDS_ERR_OK;

        public static uint EdsGetCameraList(out IntPtr outCameraListRef)
        {
            outCameraListRef = NewHandle(new List<IntPtr> { camera });
            return EDS_ERR_OK;
        }

        public static uint EdsGetChildCount(IntPtr inRef, out int outCount)
        {
            var list = Find<List<IntPtr>>(inRef);
            outCount = list?.Count ?? 0;
            return list == null ? EDS_ERR_INVALID_HANDLE : EDS_ERR_OK;
        }

        public static uint EdsGetChildAtIndex(IntPtr inRef, int inIndex, out IntPtr outRef)
        {
            var list = Find<List<IntPtr>>(inRef);
            outRef = list != null && inIndex >= 0 && inIndex < list.Count ? list[inIndex] : IntPtr.Zero;
            return outRef == IntPtr.Zero ? EDS_ERR_INVALID_PARAMETER : EDS_ERR_OK;
        }

        /// <summary>
        /// Frees lists, directory items and streams; the camera itself stays connected.
        /// </summary>
        public static uint EdsRelease(IntPtr inRef)
        {
            // Each handle is removed on its first release, and EdsRetain has no counterpart here;
            // the real SDK keeps a reference count per object.
            lock (objects)
            {
                if (!objects.TryGetValue(inRef, out var item))
                {
                    return EDS_ERR_INVALID_HANDLE;
                }
                if (item is MemoryStreamObject stream && stream.Pointer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(stream.Pointer);
                }
                if (!(item is Camera))
                {
                    objects.Remove(inRef);
                }
                return EDS_ERR_OK;
            }
        }

        public static uint EdsOpenSession(IntPtr inCameraRef) =>
            WithCamera(inCameraRef, found => found.SessionOpen = true);

        public static uint EdsCloseSession(IntPtr inCameraRef)
        {
            uint error = OpenCamera(inCameraRef, out var found);
            if (error == EDS_ERR_OK)
            {
                found.SessionOpen = false;
            }
            return error;
        }

        /// <summary>
        /// The inEvent argument is ignored: one handler per camera receives every property event
        /// this class raises, while the real SDK registers a handler for the event kind it is
        /// given.
        /// </summary>
        public static uint EdsSetPropertyEventHandler(IntPtr inCameraRef, uint inEvent, EdsPropertyEventHandler inPropertyEventHandler, IntPtr inContext) =>
            WithCamera(inCameraRef, found => { found.PropertyHandler = inPropertyEventHandler; found.PropertyContext = inContext; });

        public static uint EdsSetObjectEventHandler(IntPtr inCameraRef, uint inEvent, EdsObjectEventHandler inObjectEventHandler, IntPtr inContext) =>
            WithCamera(inCameraRef, found => { found.ObjectHandler = inObjectEventHandler; found.ObjectContext = inContext; });

        /// <summary>
        /// The stand-in camera never shuts down, so the handler is never called.
        /// </summary>
        public static uint EdsSetCameraStateEventHandler(IntPtr inCameraRef, uint inEvent, EdsStateEventHandler inStateEventHandler, IntPtr inContext) =>
            WithCamera(inCameraRef, found => { });

        public static uint EdsGetPropertySize(IntPtr inRef, uint inPropertyID, int inParam, out EdsDataType outDataType, out int outSize)
        {
            outDataType = EdsDataType.Unknown;
            outSize = 0;
            uint error = FindProperty(inRef, inPropertyID, out var property);
            if (error == EDS_ERR_OK)
            {
                outDataType = property.Type;
                outSize = property.Value is string text ? text.Length + 1
                    : property.Value is byte[] block ? block.Length
                    : Marshal.SizeOf(property.Value);
            }
            return error;
        }

        public static uint EdsGetPropertyData(IntPtr inRef, uint inPropertyID, int inParam, out uint outPropertyData) =>
            GetData(inRef, inPropertyID, out outPropertyData);

        public static uint EdsGetPropertyData(IntPtr inRef, uint inPropertyID, int inParam, out string outPropertyData) =>
            GetData(inRef, inPropertyID, out outPropertyData);

        public static uint EdsGetPropertyData(IntPtr inRef, uint inPropertyID, int inParam, out EdsFocusInfo outPropertyData) =>
            GetData(inRef, inPropertyID, out outPropertyData);

        public static uint EdsGetPropertyData(IntPtr inRef, uint inPropertyID, int inParam, out byte[] outPropertyData) =>
            GetData(inRef, inPropertyID, out outPropertyData);

        /// <summary>
        /// Takes a value of the property's own type and raises the property-changed event.
        /// </summary>
        public static uint EdsSetPropertyData(IntPtr inRef, uint inPropertyID, int inParam, int inPropertySize, object inPropertyData)
        {
            uint error = FindProperty(inRef, inPropertyID, out var property);
            if (error != EDS_ERR_OK)
            {
                return error;
            }
            // The value has to be of exactly the stored type, so null is rejected and
            // inPropertySize is never read; the real function copies inPropertySize bytes from the
            // data it is given.
            if (inPropertyData?.GetType() != property.Value.GetType())
            {
                return EDS_ERR_INVALID_PARAMETER;
            }
            property.Value = inPropertyData;
            var found = Find<Camera>(inRef);
            found.PropertyHandler?.Invoke(PropertyEvent_PropertyChanged, inPropertyID, 0, found.PropertyContext);
            return EDS_ERR_OK;
        }

        public static uint EdsGetPropertyDesc(IntPtr inRef, uint inPropertyID, out EdsPropertyDesc outPropertyDesc)
        {
            outPropertyDesc = new EdsPropertyDesc();
            uint error = FindProperty(inRef, inPropertyID, out var property);
            if (error == EDS_ERR_OK)
            {
                var desc = property.Desc ?? new int[0];
                outPropertyDesc = new EdsPropertyDesc { NumElements = desc.Length, PropDesc = (int[])desc.Clone() };
            }
            return error;
        }

        public static uint EdsSendCommand(IntPtr inCameraRef, uint inCommand, int inParam)
        {
            uint error = OpenCamera(inCameraRef, out var found);
            if (error == EDS_ERR_OK)
            {
                // Only the remote-shooting command is accepted, so a take-picture command, which
                // the real SDK supports, returns EDS_ERR_INVALID_PARAMETER; in this class a
                // picture can only come from PressShutter.
                if (inCommand != CameraCommand_SetRemoteShooting)
                {
                    return EDS_ERR_INVALID_PARAMETER;
                }
                found.RemoteShootingMode = (uint)inParam;
            }
            return error;
        }

        /// <summary>
        /// Only the handle and the session are checked; the status command and its parameter are
        /// ignored.
        /// </summary>
        public static uint EdsSendStatusCommand(IntPtr inCameraRef, uint inStatusCommand, int inParam) =>
            OpenCamera(inCameraRef, out _);

        /// <summary>
        /// The capacity argument is ignored; only the handle and the session are checked.
        /// </summary>
        public static uint EdsSetCapacity(IntPtr inCameraRef, EdsCapacity inCapacity) =>
            OpenCamera(inCameraRef, out _);

        public static uint EdsGetDirectoryItemInfo(IntPtr inDirItemRef, out EdsDirectoryItemInfo outDirItemInfo)
        {
            var item = Find<DirectoryItem>(inDirItemRef);
            outDirItemInfo = new EdsDirectoryItemInfo { Size = (ulong)(item?.Data.Length ?? 0) };
            return item == null ? EDS_ERR_INVALID_HANDLE : EDS_ERR_OK;
        }

        /// <summary>
        /// inBufferSize is ignored and nothing is allocated here; EdsDownload allocates the memory
        /// itself, once it knows the picture's length.
        /// </summary>
        public static uint EdsCreateMemoryStream(ulong inBufferSize, out IntPtr outStream)
        {
            outStream = NewHandle(new MemoryStreamObject());
            return EDS_ERR_OK;
        }

        public static uint EdsSetProgressCallback(IntPtr inRef, EdsProgressCallback inProgressFunc, EdsProgressOption inProgressOption, IntPtr inContext)
        {
            var stream = Find<MemoryStreamObject>(inRef);
            if (stream == null)
            {
                return EDS_ERR_INVALID_HANDLE;
            }
            stream.Progress = inProgressFunc;
            stream.Context = inContext;
            return EDS_ERR_OK;
        }

        /// <summary>
        /// Copies the picture into the stream in four parts, reporting progress after each.
        /// </summary>
        public static uint EdsDownload(IntPtr inDirItemRef, ulong inReadSize, IntPtr outStream)
        {
            var item = Find<DirectoryItem>(inDirItemRef);
            var stream = Find<MemoryStreamObject>(outStream);
            if (item == null || stream == null)
            {
                return EDS_ERR_INVALID_HANDLE;
            }
            int length = (int)Math.Min(inReadSize, (ulong)item.Data.Length);
            stream.Pointer = Marshal.AllocHGlobal(Math.Max(length, 1));
            for (int part = 1; part <= 4; part++)
            {
                int from = length * (part - 1) / 4, to = length * part / 4;
                Marshal.Copy(item.Data, from, stream.Pointer + from, to - from);
                bool cancel = false;
                stream.Progress?.Invoke((uint)(part * 25), stream.Context, ref cancel);
                if (cancel)
                {
                    return EDS_ERR_INVALID_PARAMETER;
                }
            }
            stream.Length = (ulong)length;
            return EDS_ERR_OK;
        }

        /// <summary>
        /// Only checks the handle: the directory item is neither marked nor freed, unlike the real
        /// call, which ends the transfer on the camera.
        /// </summary>
        public static uint EdsDownloadComplete(IntPtr inDirItemRef) =>
            Find<DirectoryItem>(inDirItemRef) == null ? EDS_ERR_INVALID_HANDLE : EDS_ERR_OK;

        public static uint EdsGetPointer(IntPtr inStream, out IntPtr outPointer)
        {
            var stream = Find<MemoryStreamObject>(inStream);
            outPointer = stream?.Pointer ?? IntPtr.Zero;
            return stream == null ? EDS_ERR_INVALID_HANDLE : EDS_ERR_OK;
        }

        public static uint EdsGetLength(IntPtr inStream, out ulong outLength)
        {
            var stream = Find<MemoryStreamObject>(inStream);
            outLength = stream?.Length ?? 0;
            return stream == null ? EDS_ERR_INVALID_HANDLE : EDS_ERR_OK;
        }

        /// <summary>
        /// Stand-in only, for the example and the tests: the photographer presses the shutter. The
        /// camera stores a new picture and asks the registered object-event handler to transfer it.
        /// </summary>
        public static void PressShutter(IntPtr inCameraRef)
        {
            var found = Find<Camera>(inCameraRef);
            int number = Interlocked.Increment(ref found.Pictures);
            using (var picture = new Bitmap(640, 480))
            using (var data = new MemoryStream())
            {
                using (var g = Graphics.FromImage(picture))
                {
                    g.Clear(Color.SteelBlue);
                    g.FillEllipse(Brushes.White, number * 40 % 600, 20, 40, 40);
                }
                picture.Save(data, ImageFormat.Jpeg);
                var item = NewHandle(new DirectoryItem { Data = data.ToArray() });
                found.ObjectHandler?.Invoke(ObjectEvent_DirItemRequestTransfer, item, found.ObjectContext);
            }
        }

        /// <summary>
        /// Stand-in only, for the tests: the remote shooting mode the camera was last sent.
        /// </summary>
        public static uint RemoteShootingMode(IntPtr inCameraRef) => Find<Camera>(inCameraRef).RemoteShootingMode;
    }
}
