/*
 * Tests ScaleImage and HuginToolsInterface, which runs the stitching tools as an outside process.
 * The interface reports output lines as they arrive and raises Exited with the exit code, Output
 * and Error text. The Stitch helper blocks on Exited so tests can check that result. WritePhotos
 * makes input photos as two overlapping crops of one random scene. The cases are a normal stitch,
 * a stop followed by a restart from inside Exited, error text larger than 64 KiB, and an empty
 * folder.
 */
using Garteno.ImageProcessing;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Xunit;

namespace Garteno.Tests
{
    public class ImageProcessingTests
    {
        [Fact]
        public void ScaleImageTruncatesTheSize()
        {
            using (var image = new Bitmap(101, 51))
            using (var scaled = ImageProcessor.ScaleImage(image, 0.5f))
            {
                // 101 × 0.5 = 50.5 and 51 × 0.5 = 25.5, so 50 × 25 shows the size is truncated
                // rather than rounded.
                Assert.Equal(new Size(50, 25), scaled.Size);
            }
        }

        [Fact]
        public void StitchingTwoOverlappingPhotosGivesAWiderPanorama()
        {
            var folder = NewFolder();
            WritePhotos(folder);
            var output = Path.Combine(folder, "panorama.jpg");
            var lines = 0;
            var hugin = new HuginToolsInterface();
            // Counts each output line. Interlocked keeps the count exact if lines are reported on
            // another thread.
            hugin.OutputDataReceived += (s, e) => Interlocked.Increment(ref lines);

            var exited = Stitch(hugin, folder, output);

            Assert.Equal(0, exited.ExitCode);
            Assert.True(lines > 0);
            Assert.NotEmpty(exited.Output);
            using (var panorama = new Bitmap(output))
            {
                // Each photo is 550 pixels wide, so any width above that shows the two photos were
                // joined. The source scene is 900 wide.
                Assert.True(panorama.Width > 550, "width " + panorama.Width);
            }
        }

        [Fact]
        public void StopStitchingEndsTheRunAndItsExitedHandlerCanStartTheNext()
        {
            var folder = NewFolder();
            WritePhotos(folder);
            var output = Path.Combine(folder, "panorama.jpg");
            var hugin = new HuginToolsInterface();
            var runs = new BlockingCollection<HuginExitedEventArgs>();
            var count = 0;
            Exception restart = null;
            hugin.Exited += (s, e) =>
            {
                // Only the first Exited starts a new run; the second run's Exited is only queued.
                // An exception from the restart is stored because, thrown inside the handler, it
                // would never reach the test.
                if (Interlocked.Increment(ref count) == 1)
                {
                    try
                    {
                        hugin.StartStitching(folder, output);
                    }
                    catch (Exception x)
                    {
                        restart = x;
                    }
                }
                runs.Add(e);
            };
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

            hugin.StartStitching(folder, output);
            // Stopping right after the start means the first run must end with a non-zero exit
            // code.
            hugin.StopStitching();

            Assert.True(runs.TryTake(out var stopped, TimeSpan.FromMinutes(1)), "Exited was not raised");
            Assert.NotEqual(0, stopped.ExitCode);
            Assert.Null(restart);
            Assert.True(runs.TryTake(out var next, TimeSpan.FromMinutes(1)), "the next run's Exited was not raised");
            Assert.Equal(0, next.ExitCode);
            // The output file comes from the second run, which ran to completion.
            Assert.True(File.Exists(output));
        }

        [Fact]
        public void ErrorTextBeyondThePipeBufferStillEndsTheStitch()
        {
            // pto_gen writes a line with its path to stderr for each photo without EXIF data.
            var name = new string('a', 240);
            // Four nested 240-character folder names make each photo path over 960 characters.
            // Seventy of them give about 67,000 characters of error text, which is more than
            // 65536.
            var folder = Directory.CreateDirectory(Path.Combine(NewFolder(), name, name, name, name)).FullName;
            for (int i = 0; i < 70; i++)
            {
                using (var photo = new Bitmap(16, 16))
                {
                    photo.Save(Path.Combine(folder, "photo" + i + ".jpg"), ImageFormat.Jpeg);
                }
            }

            var exited = Stitch(new HuginToolsInterface(), folder, Path.Combine(folder, "panorama.jpg"));

            // Exited must still arrive within Stitch's two-minute wait, and Error must hold all of
            // the text, more than 65536 characters.
            Assert.True(exited.Error.Length > 65536, "error text " + exited.Error.Length);
        }

        private static void WritePhotos(string folder)
        {
            var scene = new Bitmap(900, 400);
            // The fixed seed draws the same scene on every run, so the stitch result is
            // repeatable.
            var random = new Random(7);
            using (var g = Graphics.FromImage(scene))
            {
                g.Clear(Color.White);
                for (int i = 0; i < 400; i++)
                {
                    var brush = new SolidBrush(Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
                    g.FillEllipse(brush, random.Next(900), random.Next(400), random.Next(10, 60), random.Next(10, 60));
                }
            }
            // Crops starting at x 0 and x 350, each 550 wide, share columns 350 to 549, an overlap
            // of 200 pixels that the stitcher can match.
            foreach (var left in new[] { 0, 350 })
            {
                using (var photo = scene.Clone(new Rectangle(left, 0, 550, 400), scene.PixelFormat))
                {
                    photo.Save(Path.Combine(folder, "photo" + left + ".jpg"), ImageFormat.Jpeg);
                }
            }
        }

        [Fact]
        public void StitchingAnEmptyFolderFailsWithTheToolsError()
        {
            var folder = NewFolder();

            var exited = Stitch(new HuginToolsInterface(), folder, Path.Combine(folder, "panorama.jpg"));

            // With no photos the tools must fail, giving a non-zero exit code and error text that
            // isn't blank.
            Assert.NotEqual(0, exited.ExitCode);
            Assert.NotEmpty(exited.Error.Trim());
        }

        /// <summary>
        /// Subscribes to Exited, starts from the test assembly's folder, and waits up to two
        /// minutes on the event before returning the reported result. The handler stays attached to
        /// the given instance.
        /// </summary>
        private static HuginExitedEventArgs Stitch(HuginToolsInterface hugin, string folder, string output)
        {
            HuginExitedEventArgs exited = null;
            var done = new ManualResetEvent(false);
            hugin.Exited += (s, e) => { exited = e; done.Set(); };
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            hugin.StartStitching(folder, output);
            Assert.True(done.WaitOne(TimeSpan.FromMinutes(2)), "Exited was not raised");
            return exited;
        }

        private static string NewFolder()
        {
            // A random name gives each test its own folder, so runs never share photos or output.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
