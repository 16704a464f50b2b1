using System.Drawing;

namespace License.Properties
{
    /// <summary>
    /// The images of the licence dialogs. The artwork is not part of this code base, so the trial
    /// form's corner image is a blank white placeholder of its size.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap FensaTix_blue_on_white_large_corner
        {
            get
            {
                Bitmap image = new Bitmap(140, 129);
                using (Graphics g = Graphics.FromImage(image))
                    g.Clear(Color.White);
                return image;
            }
        }
    }
}
