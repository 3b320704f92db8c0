using System.Drawing;

namespace QUASALIX.Math.Geometry.Rectangles {
    /// <summary>
    /// Fits one rectangle into another.
    /// </summary>
    public static class TwoRectanglesPacker {
        /// <summary>
        /// Scales a _Width by _Height rectangle to fit _AreaWidth by _AreaHeight with its aspect
        /// ratio kept, and centres it along the axis that has spare room.
        /// </summary>
        /// <returns>The fitted rectangle, in the area's coordinates</returns>
        public static Rectangle Pack(int _Width, int _Height, int _AreaWidth, int _AreaHeight) {
            double scale = System.Math.Min(_AreaWidth / (double)_Width, _AreaHeight / (double)_Height);

            int width = (int)System.Math.Round(_Width * scale);
            int height = (int)System.Math.Round(_Height * scale);

            return new Rectangle((_AreaWidth - width) / 2, (_AreaHeight - height) / 2, width, height);
        }
    }
}
