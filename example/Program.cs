using Garteno.Database;
using Garteno.Database.Models;
using Garteno.ImageProcessing;
using System;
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

            if (args.Length > 0)
            {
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
