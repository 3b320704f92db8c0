using System.Drawing;

namespace QUASALIX.Multimedia.Images.DragAndDrop {
    /// <summary>
    /// The data of a picture drag: the picture, and user data that the drag source fills in.
    /// </summary>
    public class ImageDragAndDropArgs {
        /// <summary>
        /// The dragged picture
        /// </summary>
        public Image Image;

        /// <summary>
        /// User data carried with the picture
        /// </summary>
        public object Tag;
    }
}
