/*
 * Checks two behaviours of ImageSlide: a picture shrunk to a thumbnail keeps its proportions, and
 * a dragged slide reaches a PictureTape carrying the Tag its OnDrag handler set. The thumbnail
 * test works on the slide alone. The drag test shows a real form, because the drag needs genuine
 * mouse events on screen. It then drives both controls' protected On... methods through
 * ProgramDriver.Raise.
 */
using System.Drawing;
using System.Windows.Forms;
using QUASALIX.Controls;
using QUASALIX.Multimedia.Images.DragAndDrop;
using Xunit;
using static ElroMex.Tests.ProgramDriver;

namespace ElroMex.Tests
{
    public class ImageSlideTests
    {
        [Fact]
        public void ThumbnailKeepsTheAspectAndFitsTheArea()
        {
            // The expected 125 is the 129 width less a 2-pixel border on each side, and 31 is 125
            // scaled by 100/400 with the fraction dropped.
            ImageSlide photo = new ImageSlide { Width = 129, Height = 135, BorderWidth = 2, ShowLine3 = false };
            photo.Slide = new Bitmap(400, 100);
            photo.TurnToThumbnail();
            Assert.Equal(125, photo.Slide.Width);
            Assert.Equal(31, photo.Slide.Height);
        }

        [Fact]
        public void DraggedSlideLandsOnTheTapeWithTheTagItsHandlerFilled()
        {
            Form form = new Form { Width = 400, Height = 400 };
            ImageSlide photo = new ImageSlide { AllowDrag = true, Slide = EffectDriver.Solid(40, 30, Color.Red), Dock = DockStyle.Left };
            PictureTape tape = new PictureTape { Dock = DockStyle.Right };
            form.Controls.Add(photo);
            form.Controls.Add(tape);
            form.Show();

            ImageDragAndDropArgs dragged = null;
            photo.OnDrag += (s, e) => { e.Tag = "picture.png"; dragged = e; };
            object dropped = null;
            tape.OnDrop += (s, i, e) => dropped = e.Tag;

            // The drag runs until the mouse button is released: X's test extension clicks, and the
            // data of the drag is then dropped onto the tape's first slot through its own handler.
            Point over = photo.PointToScreen(new Point(20, 20));
            System.Diagnostics.Process.Start("xdotool", "sleep 0.5 mousemove " + over.X + " " + over.Y
                + " sleep 0.3 mousemove " + (over.X + 2) + " " + (over.Y + 2) + " sleep 0.3 mousedown 1 mouseup 1");
            // The press and then a move 30 pixels away start the drag, so OnDrag runs and fills in
            // the Tag before the drop below.
            Raise(photo, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
            Raise(photo, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 40, 40, 0));
            // The drag arguments carry the very bitmap shown on the slide, not a copy of it.
            Assert.Same(photo.Slide, dragged.Image);

            // DragEventArgs take screen coordinates. The point is moved past the tape's
            // HorizontalIndent so that it falls inside the first slot.
            Point slot = tape.PointToScreen(new Point(tape.HorizontalIndent + 20, 20));
            Raise(tape, "OnDragDrop", new DragEventArgs(new DataObject(dragged), 0, slot.X, slot.Y, DragDropEffects.Link, DragDropEffects.Link));
            Assert.Equal("picture.png", dropped);
            Assert.Equal(1, tape.ImageCount);
            Assert.NotNull(tape.GetSlide(0));
            form.Close();
        }
    }
}
