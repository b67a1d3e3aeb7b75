/*
 * Sets up the database and logs in, scales a blank bitmap, takes one picture from each camera
 * through its controller, and then stitches a panorama if a folder was given. Both cameras hand
 * their pictures to one shared BlockingCollection from their Download events, and each Take blocks
 * the main thread until a handler has added a bitmap. The Hugin run ends the same way: Main waits
 * on a ManualResetEvent until the Exited handler sets it, so the program does not return before
 * stitching has finished.
 */
using EDSDKLib;
using Garteno.Database;
using Garteno.Database.Models;
using Garteno.Devices;
using Garteno.ImageProcessing;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Threading;

namespace Garteno.Example
{
    /// <summary>
    /// Shows a caller using the three parts. Run it from its output folder, with stubs/ on PATH;
    /// the folder of overlapping JPEG photos to stitch is the first argument.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            DatabaseConnector.CreateDatabase();
            DatabaseConnector.CreateDatabaseScheme();
            DatabaseConnector.CreateSuperUser();
            DatabaseInjector.InjectData();
            var user = DatabaseConnector.LoginModel("Garteno", "1234");
            Console.WriteLine("Logged in as {0}; {1} patients", user.FullName, DatabaseConnector.Query<dbPatient>().Count);

            using (var image = new Bitmap(101, 60))
            using (var scaled = ImageProcessor.ScaleImage(image, 0.5f))
            {
                Console.WriteLine("Scaled {0}x{1} to {2}x{3}", image.Width, image.Height, scaled.Width, scaled.Height);
            }

            // Bitmaps go in from the devices' event handlers and come out on the main thread; each
            // Take removes one, so the webcam snapshot and the EOS picture are each taken exactly
            // once.
            var snapshots = new BlockingCollection<Bitmap>();
            var webcam = DSFramework.GetCameraDevices()[0];
            webcam.Download += (s, e) => snapshots.Add(e.Bitmap);
            var webcamController = new DSCameraController(webcam);
            webcamController.Run();
            // The snapshot arrives later through the Download handler, not from this call, which
            // is why the next line waits on Take.
            webcamController.RequestAction(new ActionRequest(ActionRequest.Command.CAMERA_TAKE_PICTURE, ActionRequestArgs.Empty));
            snapshots.Take().Save("snapshot.png");
            webcamController.RequestAction(new ActionRequest(ActionRequest.Command.CLOSING, ActionRequestArgs.Empty));
            Console.WriteLine("Saved a DirectShow snapshot as snapshot.png");

            // EDSDK.PressShutter belongs to the EDSDK stand-in: it plays the photographer.
            var eos = EosFramework.GetCameraDevices()[0];
            // Only downloads whose status is COMPLETED are queued, so events with any other status
            // add nothing and Take keeps waiting.
            eos.Download += (s, e) => { if (e.Status == DownloadEventArgs.DownloadStatus.COMPLETED) snapshots.Add(e.Bitmap); };
            var eosController = new EosCameraController(eos);
            eosController.Run();
            eosController.RequestAction(new ActionRequest(ActionRequest.Command.CAMERA_GET_PROPERTY, ActionRequestArgs.Empty));
            // The camera is running with its handlers in place before the shutter is pressed, so
            // the transfer it triggers reaches the Download handler.
            EDSDK.PressShutter(eos.Camera);
            snapshots.Take().Save("eos.jpg");
            eosController.RequestAction(new ActionRequest(ActionRequest.Command.CLOSING, ActionRequestArgs.Empty));
            Console.WriteLine("EOS camera {0}: {1} properties read; saved its picture as eos.jpg", eos.Properties[0x100], eos.Properties.Count);

            if (args.Length > 0)
            {
                // Starts unset; Exited sets it, and WaitOne then stops blocking.
                var done = new ManualResetEvent(false);
                var hugin = new HuginToolsInterface();
                hugin.Exited += (s, e) =>
                {
                    Console.WriteLine("Stitching exited with {0}: {1}", e.ExitCode, e.Error);
                    done.Set();
                };
                hugin.StartStitching(args[0], "panorama.jpg");
                done.WaitOne();
            }
        }
    }
}
