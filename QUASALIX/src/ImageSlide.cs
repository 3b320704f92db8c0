/*
 * Draws one picture in a client area split into a border frame, a picture area and a footer. That
 * layout is recomputed from the current size, border width, font and shown lines on every paint
 * and every click. Each appearance setter stores its value and calls Invalidate, so OnPaint
 * redraws from the fields alone. A left press first checks the two zoom buttons; any other left
 * press focuses the control, arms a drag and raises OnMouseDownSlide. Moving past half the system
 * drag size then raises OnDrag and starts a Link drag carrying the picture, and releasing the
 * button disarms it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using QUASALIX.Math.Geometry.Rectangles;
using QUASALIX.Multimedia.Images.DragAndDrop;
using QUASALIX.Multimedia.Images.Raster;

namespace QUASALIX.Controls {
    /// <summary>
    /// Shows one picture inside a border, above a footer of up to three text lines. The
    /// navigation buttons switch between fitting the picture and showing it at its own size. With
    /// AllowDrag the picture can be dragged out, as ImageDragAndDropArgs, onto a PictureTape.
    /// </summary>
    public class ImageSlide : UserControl {
        /// <summary>
        /// Fit scales the picture into the picture area with its aspect ratio kept; NormalCentered
        /// draws it pixel for pixel around the area's centre and clips it when it is larger.
        /// </summary>
        public enum ViewZoomMode { Fit, NormalCentered };

        public delegate void OnMouseDelegate(object sender, MouseEventArgs e);
        public delegate void OnDragDelegate(object sender, ImageDragAndDropArgs e);

        /// <summary>
        /// Left mouse button pressed on the slide
        /// </summary>
        public event OnMouseDelegate OnMouseDownSlide;

        /// <summary>
        /// A drag of the slide begins; handlers may fill the Tag of the drag data
        /// </summary>
        public event OnDragDelegate OnDrag;

        public ImageSlide() {
            // Selectable lets Focus in OnMouseDown take the focus. ResizeRedraw repaints the whole
            // control on resize, since every rectangle is derived from the client size.
            SetStyle(ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
            // Paints into an off-screen buffer first, so the full clear in OnPaint is not seen
            // before the picture is drawn over it.
            DoubleBuffered = true;
        }

        [Category("Slide.Image")]
        public Image Slide {
            get { return slide; }
            set {
                // The assigned Image is stored as given; among the shown members only
                // TurnToThumbnail disposes one.
                slide = value;
                Invalidate();
            }
        }

        [Category("Slide.Image")]
        public ViewZoomMode ZoomMode {
            get { return zoomMode; }
            set {
                zoomMode = value;
                Invalidate();
            }
        }

        [Category("Slide.Image")]
        public Color ImageBackColor {
            get { return imageBackColor; }
            set {
                imageBackColor = value;
                Invalidate();
            }
        }

        [Category("Slide.Border")]
        public Color BorderColor {
            get { return borderColor; }
            set {
                borderColor = value;
                Invalidate();
            }
        }

        [Category("Slide.Border")]
        public int BorderWidth {
            get { return borderWidth; }
            set {
                // Larger values shrink the picture area and the footer on all four sides, because
                // innerArea insets the client rectangle by this amount.
                borderWidth = value;
                Invalidate();
            }
        }

        [Category("Slide.Footer")]
        public Color FooterColor {
            get { return footerColor; }
            set {
                footerColor = value;
                Invalidate();
            }
        }

        [Category("Slide.Footer")]
        public string TextLine1 { get { return lines[0]; } set { setLine(0, value); } }

        [Category("Slide.Footer")]
        public string TextLine2 { get { return lines[1]; } set { setLine(1, value); } }

        [Category("Slide.Footer")]
        public string TextLine3 { get { return lines[2]; } set { setLine(2, value); } }

        [Category("Slide.Footer")]
        public bool ShowLine1 { get { return showLines[0]; } set { showLine(0, value); } }

        [Category("Slide.Footer")]
        public bool ShowLine2 { get { return showLines[1]; } set { showLine(1, value); } }

        [Category("Slide.Footer")]
        public bool ShowLine3 { get { return showLines[2]; } set { showLine(2, value); } }

        [Category("Slide.Footer")]
        public Color Line1Color { get { return lineColors[0]; } set { setLineColor(0, value); } }

        [Category("Slide.Footer")]
        public Color Line2Color { get { return lineColors[1]; } set { setLineColor(1, value); } }

        [Category("Slide.Footer")]
        public Color Line3Color { get { return lineColors[2]; } set { setLineColor(2, value); } }

        [Category("Slide.Navigation")]
        public bool ShowNavigation {
            get { return showNavigation; }
            set {
                showNavigation = value;
                Invalidate();
            }
        }

        [Category("Slide.Navigation")]
        public Color NavigationButtonsColor {
            get { return navigationButtonsColor; }
            set {
                navigationButtonsColor = value;
                Invalidate();
            }
        }

        [Category("Slide.Navigation")]
        public bool AllowDrag {
            get { return allowDrag; }
            // No Invalidate here: the flag changes nothing that is drawn and is read only when a
            // left press arms a drag.
            set { allowDrag = value; }
        }

        /// <summary>
        /// Replaces the slide with a copy scaled to fit the picture area. The old picture is
        /// disposed.
        /// </summary>
        public void TurnToThumbnail() {
            if (slide == null) return;

            // The thumbnail takes the size Fit would draw at right now; for example, a 200x100
            // picture in a 100x75 area becomes 100x50, and later resizes scale that smaller copy.
            Rectangle area = pictureArea();
            Rectangle r = TwoRectanglesPacker.Pack(slide.Width, slide.Height, area.Width, area.Height);

            Image old = slide;
            // The new image is built from old before old is disposed, and the setter repaints. Any
            // other holder of the previous Image is left with a disposed object.
            Slide = Thumbnail.Build(old, r.Width, r.Height);
            old.Dispose();
        }

        #region Layout

        /// <summary>
        /// _Line indexes lines, showLines and lineColors; the public properties pass only 0 to 2.
        /// </summary>
        private void setLine(int _Line, string _Text) {
            lines[_Line] = _Text;
            Invalidate();
        }

        private void showLine(int _Line, bool _Show) {
            showLines[_Line] = _Show;
            Invalidate();
        }

        private void setLineColor(int _Line, Color _Color) {
            lineColors[_Line] = _Color;
            Invalidate();
        }

        /// <summary>
        /// The client area inside the border
        /// </summary>
        private Rectangle innerArea() {
            Rectangle r = ClientRectangle;
            r.Inflate(-borderWidth, -borderWidth);
            return r;
        }

        /// <summary>
        /// Each shown line takes one Font.Height, whether or not its text is empty; for example,
        /// two shown lines at a 13-pixel font give 26.
        /// </summary>
        private int footerHeight() {
            int shown = 0;
            foreach (bool s in showLines) if (s) shown++;
            return shown * Font.Height;
        }

        /// <summary>
        /// The part of the inner area above the footer, where the picture is drawn
        /// </summary>
        private Rectangle pictureArea() {
            Rectangle r = innerArea();
            // On a small control with many lines the height can reach zero or below, and OnPaint
            // then skips the picture.
            r.Height -= footerHeight();
            return r;
        }

        /// <summary>
        /// The navigation buttons in the top right corner of the picture area: Fit, then 1:1
        /// </summary>
        private Rectangle navigationButton(ViewZoomMode _Mode) {
            Rectangle area = pictureArea();
            int width = 28, height = Font.Height + 4;
            // The 1:1 button ends 4 pixels inside the right edge, and the Fit button sits one
            // width plus a 4-pixel gap further left. With area.Right = 200, 1:1 spans 168..196 and
            // Fit spans 136..164.
            int right = area.Right - 4 - (_Mode == ViewZoomMode.Fit ? width + 4 : 0);
            return new Rectangle(right - width, area.Y + 4, width, height);
        }

        #endregion

        #region Painting and mouse

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            Rectangle inner = innerArea(), area = pictureArea();

            // Clears everything to the border colour; whatever the picture area and footer do not
            // cover afterwards is the border.
            g.Clear(borderColor);
            using (Brush back = new SolidBrush(imageBackColor)) g.FillRectangle(back, area);

            if (slide != null && area.Width > 0 && area.Height > 0) {
                Rectangle r;
                if (zoomMode == ViewZoomMode.Fit) {
                    // Pack returns coordinates relative to the area, so Offset moves them onto the
                    // control: a 200x100 picture in a 100x75 area at (1,1) lands at (1,13) with
                    // size 100x50.
                    r = TwoRectanglesPacker.Pack(slide.Width, slide.Height, area.Width, area.Height);
                    r.Offset(area.Location);
                } else {
                    // A picture larger than the area gets a negative offset; for example, 200 wide
                    // in 100 gives X = area.X - 50, and the clip below trims both sides equally.
                    r = new Rectangle(area.X + (area.Width - slide.Width) / 2, area.Y + (area.Height - slide.Height) / 2,
                                      slide.Width, slide.Height);
                }

                // Keeps a 1:1 picture off the border and footer. The clip is reset afterwards so
                // the footer and buttons draw unclipped.
                g.SetClip(area);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(slide, r, new Rectangle(0, 0, slide.Width, slide.Height), GraphicsUnit.Pixel);
                g.ResetClip();
            }

            // Footer: the shown lines, one under the other.
            Rectangle footer = new Rectangle(inner.X, area.Bottom, inner.Width, footerHeight());
            // The footer starts at area.Bottom, directly under the picture area, and spans only
            // the inner width, so the border stays visible around it.
            using (Brush back = new SolidBrush(footerColor)) g.FillRectangle(back, footer);

            int top = footer.Y;
            for (int i = 0; i < 3; i++) {
                // Hidden lines take no room, so the shown lines move up together.
                if (!showLines[i]) continue;

                // EndEllipsis shortens long text to fit inside the 2-pixel side margins; NoPrefix
                // draws an ampersand as itself instead of underlining the next letter.
                TextRenderer.DrawText(g, lines[i], Font, new Rectangle(footer.X + 2, top, footer.Width - 4, Font.Height),
                                      lineColors[i], TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                top += Font.Height;
            }

            // The buttons are painted last, so they lie over the picture.
            if (showNavigation) {
                drawNavigationButton(g, ViewZoomMode.Fit, "Fit");
                drawNavigationButton(g, ViewZoomMode.NormalCentered, "1:1");
            }
        }

        private void drawNavigationButton(Graphics _G, ViewZoomMode _Mode, string _Text) {
            Rectangle r = navigationButton(_Mode);

            using (Brush back = new SolidBrush(navigationButtonsColor)) _G.FillRectangle(back, r);
            // The button of the current mode is framed.
            if (zoomMode == _Mode) _G.DrawRectangle(Pens.Black, r.X, r.Y, r.Width - 1, r.Height - 1);

            TextRenderer.DrawText(_G, _Text, Font, r, Color.Black,
                                  TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        protected override bool IsInputKey(Keys keyData) {
            // The arrows go to the key handlers instead of moving the focus.
            switch (keyData) {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);

            if (e.Button != MouseButtons.Left) return;

            // The buttons are tested first. A hit switches the mode and returns, so that press
            // neither takes focus, arms a drag nor raises OnMouseDownSlide.
            if (showNavigation) {
                foreach (ViewZoomMode mode in new ViewZoomMode[] { ViewZoomMode.Fit, ViewZoomMode.NormalCentered }) {
                    if (navigationButton(mode).Contains(e.Location)) {
                        ZoomMode = mode;
                        return;
                    }
                }
            }

            Focus();
            dragStart = e.Location;
            // Arming needs both AllowDrag and a picture at press time; the flag is cleared on
            // release or once a drag starts.
            dragArmed = allowDrag && slide != null;

            if (OnMouseDownSlide != null) OnMouseDownSlide.Invoke(this, e);
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);

            if (!dragArmed || e.Button != MouseButtons.Left) return;

            // The drag begins once the mouse has left the system's drag rectangle.
            Size d = SystemInformation.DragSize;
            // While both offsets stay within half the system drag size, the press still counts as
            // a click; moving further on either axis starts the drag.
            if (System.Math.Abs(e.X - dragStart.X) <= d.Width / 2 && System.Math.Abs(e.Y - dragStart.Y) <= d.Height / 2) return;

            // Cleared before DoDragDrop, so one press starts at most one drag even while more move
            // events arrive.
            dragArmed = false;

            ImageDragAndDropArgs args = new ImageDragAndDropArgs();
            args.Image = slide;

            // Handlers run before the drag starts, so whatever they put into args travels with it.
            if (OnDrag != null) OnDrag.Invoke(this, args);

            // DoDragDrop returns only when the drop ends. The data is offered with the Link effect
            // alone, so a target must accept Link.
            DoDragDrop(args, DragDropEffects.Link);
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            dragArmed = false;
        }

        #endregion

        private Image slide;
        private ViewZoomMode zoomMode = ViewZoomMode.Fit;
        private Color imageBackColor = Color.DimGray;
        private Color borderColor = Color.Black;
        private int borderWidth = 1;
        private Color footerColor = Color.Black;
        /// <summary>
        /// One entry per footer line, indexed 0 to 2 by the TextLine, ShowLine and LineColor
        /// properties. All three lines start shown, so the footer starts three font heights tall
        /// even with empty text.
        /// </summary>
        private string[] lines = new string[] { "", "", "" };
        private bool[] showLines = new bool[] { true, true, true };
        private Color[] lineColors = new Color[] { Color.White, Color.White, Color.White };
        private bool showNavigation = true;
        private Color navigationButtonsColor = Color.LightGray;
        private bool allowDrag;

        private bool dragArmed;
        private Point dragStart;
    }
}
