/*
 * Resizes a bitmap by one factor on both sides, returning a new bitmap.
 */
using System.Drawing;

namespace Garteno.ImageProcessing
{

    public static class ImageProcessor
    {
        public static Bitmap ScaleImage(Bitmap image, float scale)
        {
            // Sizes truncate toward zero, so 101x50 at 0.5 gives 50x25.
            return new Bitmap(image, (int)(image.Width * scale), (int)(image.Height * scale));
        }
    }
}
