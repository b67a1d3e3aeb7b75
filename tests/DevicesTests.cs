/*
 * Tests the command queue and the camera devices. A recording command checks that CommandProcessor
 * runs posted commands on its own thread, in the order they were posted. It also expects a command
 * whose Execute returns false to be run again before the next one, the queue to drain on Stop, and
 * later posts to be dropped. The camera tests drive DSCameraController only through
 * ActionRequests, counting NewVideoFrame events and waiting on Download events. The dialog test
 * presses form buttons from an Application.Idle handler.
 */
using Garteno.Devices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Garteno.Tests
{
    public class DevicesTests
    {
        /// <summary>
        /// Adds its name to the shared log on each Execute, with a suffix when the call runs on any
        /// thread not named "CommandProcessor". It reports false for its first busyTimes calls.
        /// </summary>
        private class RecordingCommand : Command
        {
            private readonly List<string> log;
            private readonly string name;
            private int busyTimes;

            public RecordingCommand(List<string> log, string name, int busyTimes = 0) : base(null)
            {
                this.log = log;
                this.name = name;
                this.busyTimes = busyTimes;
            }

            public override bool Execute()
            {
                log.Add(name + (Thread.CurrentThread.Name == "CommandProcessor" ? "" : " on the wrong thread"));
                // With busyTimes 2 the calls compare 2, 1 and then 0 with zero, returning false,
                // false, true, so the command logs three entries.
                return busyTimes-- <= 0;
            }
        }

        [Fact]
        public void ProcessorRunsCommandsInOrderRetriesBusyOnesAndFinishesThemOnStop()
        {
            var log = new List<string>();
            var processor = new CommandProcessor();
            processor.Start();

            processor.PostCommand(new RecordingCommand(log, "first"));
            processor.PostCommand(new RecordingCommand(log, "busy", busyTimes: 2));
            processor.PostCommand(new RecordingCommand(log, "last"));
            // Stop is expected to return only after all queued commands, retries included, have
            // run. The command posted after Stop must never reach the log.
            processor.Stop();
            processor.PostCommand(new RecordingCommand(log, "late"));

            // The exact list also shows that no entry carries the wrong-thread suffix and that
            // every retry of "busy" ran before "last".
            Assert.Equal(new[] { "first", "busy", "busy", "busy", "last" }, log);
        }

        [Fact]
        public void DirectShowCameraStreamsTakesPicturesStopsAndCloses()
        {
            // Assert.Single fails unless exactly one camera device is found.
            var device = Assert.Single(DSFramework.GetCameraDevices());
            var controller = new DSCameraController(device);
            int frames = 0;
            // Interlocked keeps the count exact if frames arrive on another thread. Each frame's
            // bitmap is disposed here because the test never uses it.
            device.NewVideoFrame += (s, e) => { Interlocked.Increment(ref frames); e.Bitmap.Dispose(); };
            // The blocking collection lets the test wait up to 5 s for the snapshot instead of
            // polling.
            var downloads = new BlockingCollection<DownloadEventArgs>();
            device.Download += (s, e) => downloads.Add(e);

            controller.Run();
            Assert.True(SpinWait.SpinUntil(() => frames > 2, 5000), "no video frames");

            controller.RequestAction(new ActionRequest(ActionRequest.Command.CAMERA_TAKE_PICTURE, ActionRequestArgs.Empty));
            Assert.True(downloads.TryTake(out var picture, 5000), "no snapshot");
            Assert.Equal(DownloadEventArgs.DownloadStatus.COMPLETED, picture.Status);
            Assert.Equal(320, picture.Bitmap.Width);

            controller.RequestAction(new ActionRequest(ActionRequest.Command.CAMERA_VIDEO_STOP, ActionRequestArgs.Empty));
            // The pause lets frames already in flight arrive before AssertNoFrames takes its
            // baseline.
            Thread.Sleep(300);
            AssertNoFrames(() => frames);

            controller.RequestAction(new ActionRequest(ActionRequest.Command.CAMERA_VIDEO_START, ActionRequestArgs.Empty));
            int stoppedAt = frames;
            Assert.True(SpinWait.SpinUntil(() => frames > stoppedAt, 5000), "video did not restart");

            // After CLOSING, frames must stop, and a later CAMERA_VIDEO_START must not bring them
            // back.
            controller.RequestAction(new ActionRequest(ActionRequest.Command.CLOSING, ActionRequestArgs.Empty));
            AssertNoFrames(() => frames);
            controller.RequestAction(new ActionRequest(ActionRequest.Command.CAMERA_VIDEO_START, ActionRequestArgs.Empty));
            AssertNoFrames(() => frames);
        }

        [Fact]
        public void DirectShowShutDownStopsTheDeviceAtOnce()
        {
            var device = DSFramework.GetCameraDevices().First();
            var controller = new DSCameraController(device);
            int frames = 0;
            device.NewVideoFrame += (s, e) => Interlocked.Increment(ref frames);
            controller.Run();
            Assert.True(SpinWait.SpinUntil(() => frames > 0, 5000), "no video frames");

            // No stop request comes first, and AssertNoFrames reads its baseline right after this
            // call. Any frame delivered in the next 200 ms fails the test.
            controller.RequestAction(new ActionRequest(ActionRequest.Command.SHUT_DOWN, ActionRequestArgs.Empty));

            AssertNoFrames(() => frames);
        }

        /// <summary>
        /// Reads the count, waits 200 ms and requires the same count, so a single late frame fails.
        /// </summary>
        private static void AssertNoFrames(Func<int> frames)
        {
            int before = frames();
            Thread.Sleep(200);
            Assert.Equal(before, frames());
        }

        [Fact]
        public void DeviceDialogGivesTheChosenDeviceOnOkAndThrowsOnCancel()
        {
            // OK must yield exactly one device. Cancel must throw exactly System.Exception,
            // because Assert.Throws does not accept derived types.
            Assert.Single(PickInDialog(form => form.AcceptButton));
            Assert.Throws<Exception>(() => PickInDialog(form => form.CancelButton));
        }

        /// <summary>
        /// While GetCameraDevicesForm waits on its dialog, the Idle handler clicks the chosen
        /// button on every open form. The forms are copied with ToList because a click can close a
        /// form while the collection is being walked. The handler is removed in finally so that
        /// later code gets no stray clicks.
        /// </summary>
        private static List<DSCameraDevice> PickInDialog(Func<Form, IButtonControl> button)
        {
            EventHandler press = (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                {
                    button(form).PerformClick();
                }
            };
            Application.Idle += press;
            try
            {
                return DSFramework.GetCameraDevicesForm();
            }
            finally
            {
                Application.Idle -= press;
            }
        }
    }
}
