// Stand-in for Accord.Video.DirectShow (not served here, and DirectShow is Windows only): one
// webcam with snapshot support, whose frames are drawn, and a dialog to pick it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Accord.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public string Name { get; }
        public string MonikerString { get; }

        public FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }
    }

    /// <summary>
    /// The devices of a category: the one stand-in webcam for video input, none for the others.
    /// </summary>
    public class FilterInfoCollection : List<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
        {
            if (category == FilterCategory.VideoInputDevice)
            {
                Add(new FilterInfo("Stand-in webcam", "@device:stand-in:webcam"));
            }
        }
    }

    public class VideoCapabilities
    {
        public Size FrameSize { get; }

        public VideoCapabilities(Size frameSize)
        {
            FrameSize = frameSize;
        }
    }

    /// <summary>
    /// Once started, raises NewFrame about 25 times a second on its own thread, each frame drawn
    /// with a square that moves from frame to frame, until SignalToStop or Stop. It draws no text:
    /// libgdiplus's text is not safe across threads.
    /// </summary>
    public class VideoCaptureDevice
    {
        private static readonly Size FrameSize = new Size(320, 240);
        private Thread thread;
        private volatile bool stopRequested;
        private volatile bool triggered;

        public bool ProvideSnapshots { get; set; }
        public VideoCapabilities[] SnapshotCapabilities { get; } = { new VideoCapabilities(FrameSize) };

        public event NewFrameEventHandler NewFrame;
        public event NewFrameEventHandler SnapshotFrame;

        public VideoCaptureDevice(string deviceMoniker)
        {
        }

        public void Start()
        {
            if (thread != null && thread.IsAlive)
            {
                return;
            }
            stopRequested = false;
            thread = new Thread(Capture) { IsBackground = true };
            thread.Start();
        }

        public void SignalToStop()
        {
            stopRequested = true;
        }

        public void WaitForStop()
        {
            thread?.Join();
        }

        public void Stop()
        {
            SignalToStop();
            WaitForStop();
        }

        /// <summary>
        /// The next frame also comes as a SnapshotFrame, while running with snapshots on.
        /// </summary>
        public void SimulateTrigger()
        {
            triggered = true;
        }

        private void Capture()
        {
            for (int number = 0; !stopRequested; number++)
            {
                using (var frame = new Bitmap(FrameSize.Width, FrameSize.Height))
                {
                    using (var g = Graphics.FromImage(frame))
                    {
                        g.Clear(Color.FromArgb(number * 5 % 256, 80, 160));
                        g.FillRectangle(Brushes.White, number * 4 % FrameSize.Width, 10, 20, 20);
                    }
                    NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                    if (triggered && ProvideSnapshots)
                    {
                        triggered = false;
                        SnapshotFrame?.Invoke(this, new NewFrameEventArgs(frame));
                    }
                }
                Thread.Sleep(40);
            }
        }
    }

    /// <summary>
    /// A dialog that lists the video input devices; OK gives the chosen one as VideoDevice.
    /// </summary>
    public class VideoCaptureDeviceForm : Form
    {
        private readonly ComboBox devices = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260, Left = 10, Top = 10 };

        public bool ConfigureSnapshots { get; set; }
        public VideoCaptureDevice VideoDevice { get; private set; }

        public VideoCaptureDeviceForm()
        {
            Text = "Video capture device";
            ClientSize = new Size(280, 80);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 110, Top = 45 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 195, Top = 45 };
            var filters = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            foreach (FilterInfo device in filters)
            {
                devices.Items.Add(device.Name);
            }
            devices.SelectedIndex = 0;
            ok.Click += (s, e) =>
            {
                VideoDevice = new VideoCaptureDevice(filters[devices.SelectedIndex].MonikerString) { ProvideSnapshots = ConfigureSnapshots };
            };
            Controls.AddRange(new Control[] { devices, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
