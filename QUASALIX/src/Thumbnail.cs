using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUASALIX.Multimedia.Images.Raster {
    /// <summary>
    /// Builds scaled copies of pictures.
    /// </summary>
    public static class Thumbnail {
        /// <summary>
        /// Returns a new _Width by _Height picture holding _Image scaled to that size. _Image is
        /// left as it is.
        /// </summary>
        public static Image Build(Image _Image, int _Width, int _Height) {
            Bitmap result = new Bitmap(System.Math.Max(1, _Width), System.Math.Max(1, _Height));

            using (Graphics g = Graphics.FromImage(result)) {
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(_Image, new Rectangle(0, 0, result.Width, result.Height));
            }

            return result;
        }
    }
}
