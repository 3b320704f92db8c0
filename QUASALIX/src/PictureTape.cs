/*
 * Displays a scrollable strip of image slides, laid out vertically or horizontally, and lets the
 * user select, fill, insert and delete slides with the mouse, drag-and-drop and the Insert and
 * Delete keys. The slides live in a linked list inside _SliderFactory, which is reached through a
 * single _Data instance that also holds the scroll Offset. The list keeps one trailing empty slot,
 * and setting an image into that slot makes the tape one slot longer. Property setters, scrolling
 * and resizing all go through Recalculate, which updates SelectedImage and the scroll bars, copies
 * the bar value into Offset and repaints. DrawTape subtracts that Offset when it places slides,
 * and _FindFrame adds it back when it maps mouse points to slot indices. Dragging an image over a
 * slot shows it as a temporary candidate, and dropping stores a clone as that slot's image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using QUASALIX.Math.Geometry.Rectangles;
using QUASALIX.Multimedia.Images.DragAndDrop;
using QUASALIX.Multimedia.Images.Raster;

namespace QUASALIX.Controls {
    /// <summary>
    /// Layout uses two sizes per slot. FrameWidth or FrameHeight is the step from one slot to the
    /// next along the tape. SlideWidth and SlideHeight give the drawn and clickable rectangle,
    /// which starts at the indents.
    /// </summary>
    public class PictureTape : UserControl {
        /// <summary>
        /// Vertical stacks slots from top to bottom and scrolls with the right-hand bar. Horizontal
        /// lays them from left to right and scrolls with the bottom bar.
        /// </summary>
        public enum _TapeType { Vertical, Horizontal };

        /// <summary>
        /// Factory.Clear disposes the images of every slot except the trailing one, because the
        /// list never removes that slot.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            // The tape owns its slide pictures, which are copies.
            if (disposing) data.Factory.Clear();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the mouse, drag, key, paint and resize handlers and both scroll bars. AllowDrop
        /// must stay true for the drag handlers to fire, and DoubleBuffered paints through an
        /// off-screen buffer during the frequent Refresh calls.
        /// </summary>
        private void InitializeComponent() {
            this.hScrollBar = new System.Windows.Forms.HScrollBar();
            this.vScrollBar = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            // 
            // hScrollBar
            // 
            this.hScrollBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hScrollBar.Location = new System.Drawing.Point(0, 287);
            this.hScrollBar.Name = "hScrollBar";
            this.hScrollBar.Size = new System.Drawing.Size(284, 17);
            this.hScrollBar.TabIndex = 0;
            this.hScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar_Scroll);
            // 
            // vScrollBar
            // 
            this.vScrollBar.Dock = System.Windows.Forms.DockStyle.Right;
            this.vScrollBar.Location = new System.Drawing.Point(267, 0);
            this.vScrollBar.Maximum = 64;
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new System.Drawing.Size(17, 287);
            this.vScrollBar.TabIndex = 1;
            this.vScrollBar.Value = 64;
            this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
            // 
            // PictureTape
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.vScrollBar);
            this.Controls.Add(this.hScrollBar);
            this.DoubleBuffered = true;
            this.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.Name = "PictureTape";
            this.Size = new System.Drawing.Size(284, 304);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.PictureTape_DragOver);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PictureTape_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PictureTape_MouseMove);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.PictureTape_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.PictureTape_DragEnter);
            this.Resize += new System.EventHandler(this.PictureTape_Resize);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.PictureTape_Paint);
            this.MouseLeave += new System.EventHandler(this.PictureTape_MouseLeave);
            this.DragLeave += new System.EventHandler(this.PictureTape_DragLeave);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PictureTape_KeyDown);
            this.ResumeLayout(false);
        }

        [Category("Tape.Common")]
        public _TapeType TapeType {
            get { return this.tapeType; }
            set {
                this.tapeType = value;
                // Recalculate is needed here because the tape type decides the scroll axis, the
                // visible bar and whether frameWidth or frameHeight is used for the tape length.
                this.Recalculate();
            }
        }

        [Category("Tape.Common")]
        public bool ShowScrollBar {
            get { return this.useScrolling; }
            set {
                this.useScrolling = value;
                // With scrolling off, Recalculate hides both bars and pins Offset to 0, so slides
                // beyond the control's edge can't be reached.
                this.Recalculate();
            }
        }

        [Category("Tape.Frame.Border")]
        public bool ShowPictureFrame {
            get { return this.showBorder; }
            set {
                this.showBorder = value;
                // Only unselected slides depend on this flag; the selected slide's border is drawn
                // either way.
                this.Refresh();
            }
        }

        [Category("Tape.Frame.Border")]
        public int PictureFrameWidth {
            get { return borderWidth; }
            set {
                // Used as the pen width for both the normal border and the selected border.
                borderWidth = value;
                Refresh();
            }
        }

        [Category("Tape.Frame.Border")]
        public Color PictureFrameColor {
            get { return borderColor; }
            set {
                borderColor = value;
                Refresh();
            }
        }

        [Category("Tape.Frane.Border")]
        public Color PictureFrameSelectedColor {
            get { return selectedColor; }
            set {
                selectedColor = value;
                Refresh();
            }
        }

        [Category("Tape.Indents")]
        public int HorizontalIndent {
            get { return tapeHorizontalBorder; }
            // The indent is the origin of the first slide. Changing it only repaints, because the
            // scroll range depends on the frame size, and hit-testing reads the indent each time
            // it runs.
            set {
                tapeHorizontalBorder = value;
                Refresh();
            }
        }

        [Category("Tape.Indents")]
        public int VerticalIndent {
            get { return tapeVerticalBorder; }
            set {
                tapeVerticalBorder = value;
                Refresh();
            }
        }

        [Category("Tape.Frame")]
        public int FrameWidth {
            get { return frameWidth; }
            set {
                // Zero or negative values are ignored, but Recalculate still runs. This value is
                // the step between slots, so it sets the scroll length in horizontal mode.
                if (value > 0) frameWidth = value;
                Recalculate();
            }
        }

        [Category("Tape.Frame")]
        public int FrameHeight {
            get { return frameHeight; }
            set {
                // Zero or negative values are ignored. In vertical mode this step sets the scroll
                // length.
                if (value > 0) frameHeight = value;
                Recalculate();
            }
        }

        [Category("Tape.Slide")]
        public int SlideWidth {
            get { return slideWidth; }
            set {
                // Only repaints. The slide size affects drawing, pack fitting and hit-testing, but
                // not the scroll range, which uses the frame size.
                slideWidth = value;
                Refresh();
            }
        }

        [Category("Tape.Slide")]
        public int SlideHeight {
            get { return slideHeight; }
            set {
                slideHeight = value;
                Refresh();
            }
        }

        [Category("Tape.Slide")]
        public Image SlideBackground {
            get { return tapeBackground; }
            set {
                // The background is drawn at its own size at each slot's frame origin, reaching
                // back over the indents, underneath the slide image.
                tapeBackground = value;
                Refresh();
            }
        }

        [Category("Tape.Image")]
        public int SelectedImageIndex {
            get { return selectedImageIndex; }
            set {
                // The accepted range is 0 to Count-1, so the trailing empty slot can be selected,
                // and out-of-range values are ignored without error. With two images (Count 3),
                // values 0 to 2 are accepted, while 3 or -1 leave the selection unchanged.
                if (value < 0 || value >= data.Factory.Sliders.Count) return;

                selectedImageIndex = value;
                // Keeps SelectedImage in step with the new index.
                assignImageToIndex();
                Refresh();
            }
        }

        [Category("Tape.Image")]
        public Image SelectedImage {
            // Returns the slot's own image object, which the factory disposes when that slot is
            // replaced, removed or cleared. It is null when the selected slot is empty.
            get { return selectedImage; }
        }

        [Category("Tape.Image")]
        public int ImageCount {
            // Count minus the trailing empty slot, so this is 0 for a new tape and also equals the
            // index of the trailing slot.
            get { return data.Factory.Sliders.Count - 1; }
        }

        public delegate void OnDropDelegate(object sender, int index, ImageDragAndDropArgs e);
        public delegate void OnSelectDelegate(object sender, int index);
        public delegate void OnInsertDelegate(object sender, int index);
        public delegate void OnDeleteDelegate(object sender, int index);

        /// <summary>
        /// OnDrop and OnInsert pass the control itself as sender, while OnSelect and OnDelete pass
        /// the sender of the event that triggered them.
        /// </summary>
        public event OnDropDelegate OnDrop;
        public event OnSelectDelegate OnSelect;
        public event OnInsertDelegate OnInsert;
        public event OnDeleteDelegate OnDelete;

        /// <summary>
        /// Creates new picture tape instance
        /// </summary>
        public PictureTape() {
            // InitializeComponent and data must exist before the property setters below, because
            // several setters call Recalculate, which touches the scroll bars and reads
            // data.Factory.
            InitializeComponent();
            data = new _Data();

            // While these first setters run, frameHeight is still 0, so Recalculate leaves the
            // vertical bar disabled. The FrameHeight setter below runs it again with the real
            // size.
            TapeType = _TapeType.Vertical;
            ShowScrollBar = true;
            ShowPictureFrame = true;

            PictureFrameColor = Color.Black;
            PictureFrameSelectedColor = Color.Orange;
            PictureFrameWidth = 2;
            HorizontalIndent = 5;
            VerticalIndent = 5;
            FrameWidth = 110;
            FrameHeight = 85;
            SlideWidth = 100;
            SlideHeight = 75;
            SlideBackground = null;

            // Selects the trailing empty slot, which is the only slot of a new tape, so
            // SelectedImage starts as null.
            SelectedImageIndex = 0;
        }

        private _Data data;

        /// <summary>
        /// Slide frame background image
        /// </summary>
        private Image tapeBackground;

        /// <summary>
        /// Selected image index in tape
        /// </summary>
        private int selectedImageIndex;

        /// <summary>
        /// Selected image
        /// </summary>
        private Image selectedImage;

        /// <summary>
        /// Returns user data that is placed in slide with specified number
        /// </summary>
        /// <param name="_Index">Slide number</param>
        /// <returns>User data that is placed in slide</returns>
        public object GetSlideTag(int _Index) {
            // _Index must be below the list's Count. Past the end, Get returns null and .Value
            // then throws. A negative index reaches the first slot, because the walk loop in Get
            // never runs.
            return data.Factory.Get(_Index).Value.Tag;
        }

        /// <summary>
        /// Returns image that is placed in slide with specified number
        /// </summary>
        /// <param name="_Index">Slide number</param>
        /// <returns>Image that is placed slide</returns>
        public Image GetSlide(int _Index) {
            // Follows the same index rule as GetSlideTag, and returns null for the trailing slot.
            return data.Factory.Get(_Index).Value.image;
        }

        /// <summary>
        /// Sets image to slide
        /// </summary>
        /// <param name="_Index">Slide number</param>
        /// <param name="_Image">New image that is placed on slide</param>
        public void SetSlide(int _Index, Image _Image) {
            // An ImageCount of 0 means only the trailing slot exists. The designer starts the
            // vertical bar at 64, so it is reset here and Recalculate then reads a zero offset
            // once the tape grows.
            if (ImageCount == 0) vScrollBar.Value = 0;

            // The tape takes ownership of _Image. Setting an existing slot disposes its previous
            // image. Setting index ImageCount fills the trailing slot and appends a new empty one,
            // so ImageCount 2 becomes 3. Indices past the trailing slot are ignored.
            data.Factory.Set(_Index, _Image);
            // Recalculate is needed because the list length, and with it the scroll range, may
            // have changed.
            Recalculate();
            Refresh();
        }

        /// <summary>
        /// Sets user data to slide (aka tag)
        /// </summary>
        /// <param name="_Index">Slide number</param>
        /// <param name="_Tag">Tag (user defined data)</param>
        public void SetSlideTag(int _Index, object _Tag) {
            // Indices past the trailing slot are ignored. A tag set on the trailing slot stays
            // with it after an image is set there, because Set fills that same unit.
            data.Factory.SetTag(_Index, _Tag);
        }

        public void TurnToThumbnail(int _Index) {
            // Follows the same index rule as GetSlide. Empty slots, including the trailing one,
            // return early.
            Image top = data.Factory.Get(_Index).Value.image;

            if (top == null) return;

            // Only the width and height of the packed rectangle are used; its position is
            // discarded.
            Rectangle r = TwoRectanglesPacker.Pack(
                top.Width,
                top.Height,
                SlideWidth,
                SlideHeight
            );

            top = Thumbnail.Build(top, r.Width, r.Height);
            // The slot is not the trailing one, since it held an image, so SetSlide disposes the
            // original and only the thumbnail remains.
            SetSlide(_Index, top);
        }

        /// <summary>
        /// Sets condidate image to be displayed on slide
        /// </summary>
        /// <param name="_Index">Slide number</param>
        /// <param name="_Image">Condidate image</param>
        public void SetCondidate(int _Index, Image _Image) {
            // Clearing first leaves at most one candidate preview on the tape. The candidate is
            // stored as given, not copied, and DrawTape shows it in place of the slot's image.
            data.Factory.ResetCondidates();
            data.Factory.SetCondidate(_Index, _Image);
            
            Refresh();
        }

        /// <summary>
        /// Removes slide from tape
        /// </summary>
        /// <param name="_Index">Slide number</param>
        public void RemoveSlide(int _Index) {
            // The trailing slot and any index past it are ignored. The removed slot's image and
            // candidate are disposed.
            data.Factory.Remove(_Index);

            if(_Index > ImageCount) _Index = ImageCount;

            // Recalculate looks up the selected slot, so the current selection must still fall
            // inside the shortened list.
            Recalculate();
        }

        public void Insert(int _Index) {
            // Adds an empty slot before _Index and shifts the later slots up by one. A request for
            // the trailing slot or beyond does nothing.
            data.Factory.Insert(_Index);
            Recalculate();
        }

        public void Clear() {
            // The selection is reset before the list shrinks, so Recalculate's lookup of the
            // selected slot stays inside the single slot that remains.
            SelectedImageIndex = 0;
            data.Factory.Clear();
            Recalculate();
        }

        #region Sliders Factory

        /// <summary>
        /// Slide frame information
        /// </summary>
        private class _SlideUnit {
            /// <summary>
            /// Slide image
            /// </summary>
            public Image image;

            /// <summary>
            /// Candidate image, displayed on the slide
            /// during dragging process
            /// </summary>
            public Image condidate;

            /// <summary>
            /// User object data. 
            /// It is used for storing user data with an exact slide
            /// </summary>
            public object Tag;

            /// <summary>
            /// Creates new slide unit instance with default values.
            /// Sets all fields to null
            /// </summary>
            public _SlideUnit() {
                image = null;
                condidate = null;
                Tag = null;
            }
        }

        /// <summary>
        /// Container with sliders
        /// </summary>
        private class _SliderFactory {
            /// <summary>
            /// Sliders list
            /// </summary>
            public LinkedList<_SlideUnit> Sliders;

            /// <summary>
            /// Gets slider from list at specified index
            /// </summary>
            /// <param name="_Index">Slide unit index</param>
            /// <returns>Slide unit pointer on success. null on failure.</returns>
            public LinkedListNode<_SlideUnit> Get(int _Index) {
                // Walks forward from First, so the cost grows with the index. Past the end it
                // returns null, and a negative index returns First.
                if (_Index >= Sliders.Count) return null;

                LinkedListNode<_SlideUnit> result = Sliders.First;

                for (int i = 0; i < _Index; ++i)
                    result = result.Next;

                return result;
            }

            /// <summary>
            /// Frees SliderUnit data
            /// </summary>
            /// <param name="_Slide">Slide to free</param>
            private void FreeSlide(LinkedListNode<_SlideUnit> _Slide) {
                // The candidate reference is only cleared here, while the slide image is disposed.
                if (_Slide.Value.condidate != null)
                    _Slide.Value.condidate = null;

                if (_Slide.Value.image != null) {
                    _Slide.Value.image.Dispose();
                    _Slide.Value.image = null;
                }
            }

            /// <summary>
            /// Creates new slider factory
            /// </summary>
            public _SliderFactory() {
                Sliders = new LinkedList<_SlideUnit>();
                // Starting with one empty unit creates the trailing slot that Set, Insert and
                // Remove rely on. That slot is never removed and never holds an image, and setting
                // an image into it appends a new empty unit.
                Sliders.AddFirst(new _SlideUnit());
            }

            /// <summary>
            /// Sets image to specified slide
            /// </summary>
            /// <param name="_Index">Slide number</param>
            /// <param name="_Image">Image to set</param>
            public void Set(int _Index, Image _Image) {
                if (_Index >= Sliders.Count) return;

                // Index Count-1 is the trailing slot, and filling it then appending a new unit
                // keeps an empty slot at the end. Any other slot has its old image disposed by
                // FreeSlide before the new one is stored.
                if (_Index == Sliders.Count - 1) {
                    Sliders.Last.Value.image = _Image;
                    Sliders.AddLast(new _SlideUnit());
                } else {
                    LinkedListNode<_SlideUnit> su = Get(_Index);

                    FreeSlide(su);

                    su.Value.image = _Image;
                }
            }

            /// <summary>
            /// Sets condidate image to specified slide
            /// </summary>
            /// <param name="_Index">Slide number</param>
            /// <param name="_Image">Condidate image to set</param>
            public void SetCondidate(int _Index, Image _Image) {
                if (_Index >= Sliders.Count) return;

                // The image is stored by reference, without copying.
                LinkedListNode<_SlideUnit> su = Get(_Index);
                
                su.Value.condidate = _Image;
            }

            /// <summary>
            /// Sets tag property to specified slide
            /// </summary>
            /// <param name="_Index">Slide number</param>
            /// <param name="_Tag">Tag (user defined data)</param>
            public void SetTag(int _Index, object _Tag) {
                if (_Index >= Sliders.Count) return;

                LinkedListNode<_SlideUnit> su = Get(_Index);

                su.Value.Tag = _Tag;
            }

            /// <summary>
            /// Resets all condidates on every slider
            /// </summary>
            public void ResetCondidates() {
                for (LinkedListNode<_SlideUnit> i = Sliders.First;
                     i != null;
                     i = i.Next) {

                    i.Value.condidate = null;
                }
            }

            /// <summary>
            /// Inserts new slide before slide number "_Index"
            /// </summary>
            /// <param name="_Index">Slide number</param>
            public void Insert(int _Index) {
                // Count-1 is the trailing slot, and inserting before it is refused. With Count 3,
                // Insert(0) and Insert(1) add a slot, while Insert(2) does nothing.
                if (_Index >= Sliders.Count - 1) return;

                Sliders.AddBefore(Get(_Index), new _SlideUnit());
            }

            /// <summary>
            /// Clears slider factory
            /// </summary>
            public void Clear() {
                // Count is read first because each Remove(0) shrinks the list. Once only the
                // trailing slot is left, the remaining calls change nothing. With Count 3 there
                // are two removals and then one call that has no effect.
                int c = Sliders.Count;

                for (int i = 0; i < c; ++i) Remove(0);
            }

            /// <summary>
            /// Removes slide from list
            /// </summary>
            /// <param name="_Index">Slide number</param>
            public void Remove(int _Index) {
                // Refuses the trailing slot and anything beyond it, so the list never drops below
                // one unit. A negative index passes this test, and Get maps it to the first slot.
                if ((_Index == 0 && Sliders.Count == 1) || _Index >= Sliders.Count - 1) {
                    return;
                }

                LinkedListNode<_SlideUnit> su = Get(_Index);

                // Both the image and the candidate are disposed before the node is unlinked.
                if (su.Value.image != null) {
                    su.Value.image.Dispose();
                    su.Value.image = null;
                }

                if (su.Value.condidate != null) {
                    su.Value.condidate.Dispose();
                    su.Value.condidate = null;
                }

                Sliders.Remove(su);
            }
        }

        /// <summary>
        /// Visual display data
        /// </summary>
        private class _SliderDisplayData {
            /// <summary>
            /// Scroll value
            /// </summary>
            public int Offset;

            /// <summary>
            /// Creates new instance of SliderDisplayData class.
            /// Sets all values to 0.
            /// </summary>
            public _SliderDisplayData() {
                // Offset counts pixels along the tape's axis; at 0 the first slot sits at its
                // indent.
                Offset = 0;
            }
        }

        /// <summary>
        /// Picture tape data container
        /// </summary>
        private class _Data {
            /// <summary>
            /// Display data (aka Scroll value)
            /// </summary>
            public _SliderDisplayData Display;

            /// <summary>
            /// Slider factory
            /// </summary>
            public _SliderFactory Factory;

            /// <summary>
            /// Creates new instance of Data class
            /// </summary>
            public _Data() {
                Display = new _SliderDisplayData();
                Factory = new _SliderFactory();
            }
        }
        #endregion

        #region Private member functions

        /// <summary>
        /// Copies image of the selected slide to the SelectedImage property
        /// </summary>
        private void assignImageToIndex() {
            // SelectedImageIndex must lie inside the list, because Get returns null past the end.
            // The trailing slot yields null.
            selectedImage = data.Factory.Get(SelectedImageIndex).Value.image;
        }

        /// <summary>
        /// Runs after anything that changes the slot count, frame size, tape type, scroll setting,
        /// control size or scroll position, and ends with a repaint.
        /// </summary>
        private void Recalculate() {
            assignImageToIndex();

            if (useScrolling == false) {
                data.Display.Offset = 0;
                vScrollBar.Hide();
                hScrollBar.Hide();

                // Zeroing the bar values means that turning scrolling back on starts from the
                // beginning of the tape.
                vScrollBar.Value = 0;
                hScrollBar.Value = 0;
            }
            else {
                switch (tapeType) {
                    case _TapeType.Horizontal:
                        {
                            vScrollBar.Hide();
                            vScrollBar.Value = 0;

                            hScrollBar.Show();

                            // The tape length counts every slot, including the trailing one. With
                            // FrameWidth 110 and Count 4 it is 440, so a control 284 pixels wide
                            // scrolls.
                            if (this.Width < (frameWidth * data.Factory.Sliders.Count)) {
                                hScrollBar.Enabled = true;

                                // 1 for zero image
                                // the last one value for large change
                                hScrollBar.Maximum = (frameWidth * data.Factory.Sliders.Count) + 1
                                                     + hScrollBar.LargeChange;

                                // With LargeChange at its default of 10, Maximum is 440 + 1 + 10 =
                                // 451. A WinForms bar only reaches Maximum - LargeChange + 1,
                                // which is 442, so the cap below trims Offset to 440.
                                data.Display.Offset = hScrollBar.Value;

                                if (data.Display.Offset > (frameWidth * data.Factory.Sliders.Count))
                                    data.Display.Offset = (frameWidth * data.Factory.Sliders.Count);
                            }
                            else {
                                // When everything fits, the bar stays visible but disabled, and
                                // the tape is drawn from its start.
                                hScrollBar.Enabled = false;
                                hScrollBar.Value = 0;
                                data.Display.Offset = 0;
                            }

                            break;
                        }

                    case _TapeType.Vertical:
                        {
                            hScrollBar.Hide();
                            hScrollBar.Value = 0;

                            vScrollBar.Show();

                            // Applies the same rules on the vertical axis, using frameHeight and
                            // the control height. With FrameHeight 85, the default control 304
                            // pixels high scrolls from Count 4 onward (340 pixels).
                            if (this.Height < (frameHeight * data.Factory.Sliders.Count)) {
                                vScrollBar.Enabled = true;

                                vScrollBar.Maximum = (frameHeight * data.Factory.Sliders.Count)
                                                     + vScrollBar.LargeChange + 1;

                                data.Display.Offset = vScrollBar.Value;

                                if (data.Display.Offset > (frameHeight * data.Factory.Sliders.Count))
                                    data.Display.Offset = (frameHeight * data.Factory.Sliders.Count);
                            }
                            else {
                                vScrollBar.Enabled = false;
                                vScrollBar.Value = 0;
                                data.Display.Offset = 0;
                            }

                            break;
                        }
                }
            }

            Refresh();
        }

        /// <summary>
        /// Fits an image inside _Rect while keeping its aspect ratio, and centres it along the axis
        /// with spare room. horizontalWidth is the width when the height fills the rectangle, and
        /// verticalHeight is the height when the width fills it. Whichever spare, vdiff or hdiff,
        /// is larger decides the fit. For example, a 200x100 image in a 100x75 rectangle gives 150
        /// and 50, vdiff -50 and hdiff 25, so the width fills and the image, 50 high, sits 12
        /// pixels down.
        /// </summary>
        private Rectangle pack(Rectangle _Rect, Image _Image) {
            float imageProp = (float)_Image.Width / (float)_Image.Height;

            Rectangle result = new Rectangle();

            if (_Rect.Width <= 0 || _Rect.Height <= 0) return _Rect;

            int horizontalWidth = (int)((float)_Rect.Height * imageProp);
            int verticalHeight = (int)((float)_Rect.Width / imageProp);

            int hdiff;
            int vdiff = _Rect.Width - horizontalWidth;
                hdiff = _Rect.Height - verticalHeight;

            // A 100x200 image in the same rectangle gives vdiff 63 and hdiff -125. The height
            // fills at 75, and the image, 37 wide, starts 31 pixels in.
            if (vdiff > hdiff) {
                result.Y = _Rect.Y;
                result.Height = _Rect.Height;
                result.X = (int)(_Rect.X + ((float)_Rect.Width / 2.0f) - ((float)horizontalWidth / 2.0f));
                result.Width = horizontalWidth;
            }
            else {
                result.X = _Rect.X;
                result.Width = _Rect.Width;
                result.Y = (int)(_Rect.Y + ((float)_Rect.Height / 2.0f) - ((float)verticalHeight / 2.0f));
                result.Height = verticalHeight;
            }

            return result;
        }

        /// <summary>
        /// Draws all slides
        /// </summary>
        /// <param name="_G">Graphics object</param>
        private void DrawTape(Graphics _G) {
            LinkedListNode<_SlideUnit> cur;

            // The pens and image attributes are created on every paint and disposed at the end of
            // the method.
            Pen borders = new Pen(this.borderColor, this.borderWidth);
            Pen borders_selected = new Pen(this.selectedColor, this.borderWidth);

            ImageAttributes Attrib = new ImageAttributes();
            // Unselected images are drawn through a gamma of 0.2, which sets them apart from the
            // selected slide, drawn without attributes.
            Attrib.SetGamma(0.2f);

            // Origins start at the indents. Only the axis along the tape is shifted by Offset and
            // advanced per slot, because __H or __V stays 0 for the other axis.
            int tapeHOrigin = tapeHorizontalBorder,
                tapeVOrigin = tapeVerticalBorder;

            int __H = 0, __V = 0;

            switch (tapeType) {
                case _TapeType.Horizontal:
                    tapeHOrigin -= data.Display.Offset;
                    __H = frameWidth;
                    break;

                case _TapeType.Vertical:
                    tapeVOrigin -= data.Display.Offset;
                    __V = frameHeight;
                    break;
            }

            int imageIndex = 0;

            // Every slot is visited, including the trailing empty one, and imageIndex tracks the
            // position so it can be compared with selectedImageIndex.
            cur = data.Factory.Sliders.First;

            while (cur != null) {

                if (tapeBackground != null) {
                    // This is an overlap test based on centres. The tile is drawn when the
                    // distance between its centre and the control's centre is at most half of
                    // their combined size on both axes. The tile sits at the slot's frame origin,
                    // which is the origin minus the indents.
                    if (System.Math.Abs((tapeHOrigin - tapeHorizontalBorder) + tapeBackground.Width / 2 - this.Width / 2)
                            <= this.Width / 2 + tapeBackground.Width / 2 &&
                        System.Math.Abs((tapeVOrigin - tapeVerticalBorder) + tapeBackground.Height / 2 - this.Height / 2)
                            <= this.Height / 2 + tapeBackground.Height / 2) {

                        _G.DrawImage(
                            tapeBackground,
                            new Rectangle(
                                tapeHOrigin - tapeHorizontalBorder,
                                tapeVOrigin - tapeVerticalBorder,
                                tapeBackground.Width,
                                tapeBackground.Height
                            )
                        );
                    }
                }

                // The slide uses the same centre-distance test. With Width 284 and SlideWidth 100,
                // an origin of 5 gives |55 - 142| = 87, which is within 192, so it is drawn. An
                // origin of 500 gives 408, so it is skipped.
                if (System.Math.Abs((tapeHOrigin + SlideWidth / 2) - this.Width / 2)
                        <= this.Width / 2 + SlideWidth / 2 &&
                    System.Math.Abs((tapeVOrigin + SlideHeight / 2) - this.Height / 2)
                        <= this.Height / 2 + SlideHeight / 2) {

                    // A candidate from a drag in progress takes the place of the slot's image on
                    // screen.
                    if (cur.Value.condidate != null)
                        _G.DrawImage(
                            cur.Value.condidate,
                            pack(new Rectangle(tapeHOrigin, tapeVOrigin, slideWidth, slideHeight), cur.Value.condidate),
                            new Rectangle(0, 0, cur.Value.condidate.Width, cur.Value.condidate.Height),
                            GraphicsUnit.Pixel
                        );
                    else if (cur.Value.image != null) {
                        // The selected image is drawn plain, and the others go through the gamma
                        // attributes.
                        if (imageIndex == selectedImageIndex)
                            _G.DrawImage(
                                cur.Value.image,
                                pack(new Rectangle(tapeHOrigin, tapeVOrigin, slideWidth, slideHeight), cur.Value.image),
                                new Rectangle(0, 0, cur.Value.image.Width, cur.Value.image.Height),
                                GraphicsUnit.Pixel
                            );
                        else
                            _G.DrawImage(
                                cur.Value.image,
                                pack(new Rectangle(tapeHOrigin, tapeVOrigin, slideWidth, slideHeight), cur.Value.image),
                                0, 0,
                                cur.Value.image.Width, cur.Value.image.Height,
                                GraphicsUnit.Pixel,
                                Attrib
                            );
                    }

                    // The selected slot always gets the selected-colour border, even with
                    // ShowPictureFrame off and even when the slot is empty.
                    if (imageIndex == selectedImageIndex) {
                        _G.DrawRectangle(borders_selected, tapeHOrigin, tapeVOrigin, slideWidth, slideHeight);
                    }
                    else if (showBorder) {
                        _G.DrawRectangle(borders, tapeHOrigin, tapeVOrigin, slideWidth, slideHeight);
                    }
                }
                
                cur = cur.Next;
                imageIndex++;

                tapeHOrigin += __H;
                tapeVOrigin += __V;
            }

            borders.Dispose();
            borders_selected.Dispose();
            Attrib.Dispose();
        }

        /// <summary>
        /// The X position must fall inside the slide column. Rows start at VerticalIndent, where
        /// DrawTape draws the first slide, and step by FrameHeight, with each row SlideHeight tall, so a point in the gap between slides
        /// returns -1. Indices run up to ImageCount, which includes the trailing empty slot.
        /// </summary>
        private int _FindFrameV(int _X, int _Y) {
            if (_X < HorizontalIndent || _X >= HorizontalIndent + SlideWidth)
                return -1;

            int i, c = VerticalIndent;

            // With VerticalIndent 5, SlideHeight 75 and FrameHeight 85, slot 0 covers y 5 to 79
            // and slot 1 covers y 90 to 164, so y 85 returns -1.
            for (i = 0; i < ImageCount + 1; ++i) {
                if (_Y >= c && _Y < c + SlideHeight)
                    return i;

                c += FrameHeight;
            }

            return -1;
        }

        /// <summary>
        /// Works like _FindFrameV but for a horizontal tape. Y must fall inside the single row, and
        /// the columns start at HorizontalIndent, step by FrameWidth and are each SlideWidth wide.
        /// With indent 5, SlideWidth 100 and FrameWidth 110, x 110 lies in the gap and returns -1,
        /// while x 115 is slot 1.
        /// </summary>
        private int _FindFrameH(int _X, int _Y) {
            if (_Y < VerticalIndent || _Y >= VerticalIndent + SlideHeight)
                return -1;

            int i, c = HorizontalIndent;

            for (i = 0; i < ImageCount + 1; ++i) {
                if (_X >= c && _X < c + SlideWidth)
                    return i;

                c += FrameWidth;
            }

            return -1;
        }

        /// <summary>
        /// Converts control coordinates to tape coordinates by adding Offset on the scrolled axis,
        /// which reverses DrawTape's shift. Any other tape type value gives -1.
        /// </summary>
        private int _FindFrame(int _MouseX, int _MouseY) {
            switch (TapeType) { 
                case _TapeType.Horizontal:
                    return _FindFrameH(_MouseX + data.Display.Offset, _MouseY);

                case _TapeType.Vertical:
                    return _FindFrameV(_MouseX, _MouseY + data.Display.Offset);
            }

            return -1;
        }

        private void PictureTape_DragDrop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(typeof(ImageDragAndDropArgs)) == true) {
                // The drag point arrives in screen coordinates and must be converted to client
                // coordinates before hit-testing.
                Point point = this.PointToClient(new Point(e.X, e.Y));
                int index = _FindFrame(point.X, point.Y);

                if (index == -1) return;

                ImageDragAndDropArgs d = (ImageDragAndDropArgs)e.Data.GetData(typeof(ImageDragAndDropArgs));

                // The slot is selected first, and SetSlide's Recalculate then points SelectedImage
                // at the new image.
                SelectedImageIndex = index;

                // A clone is stored so the tape owns its own copy and may dispose it later.
                // Dropping on the trailing slot appends a new empty slot.
                SetSlide(index, (Image)d.Image.Clone());

                // Clears the preview that DragOver left on the slot.
                data.Factory.ResetCondidates();
                Refresh();

                if (OnDrop != null) OnDrop.Invoke(this, index, d);
                if (OnSelect != null) OnSelect.Invoke(sender, index);
            }
        }

        private void PictureTape_MouseMove(object sender, MouseEventArgs e) {
            // The cursor is only updated while no mouse button is held.
            if (e.Button != MouseButtons.None) return;

            int index = _FindFrame(e.X, e.Y);

            if (index != -1) {
                Cursor = Cursors.Hand;
            } else {
                Cursor = Cursors.Default;
            }
        }

        private void PictureTape_MouseLeave(object sender, EventArgs e) {
            Cursor = Cursors.Default;
        }

        private void PictureTape_DragEnter(object sender, DragEventArgs e) {
            // Link is the only effect offered, and DragOver checks it again for each slot under
            // the pointer.
            if (e.Data.GetDataPresent(typeof(ImageDragAndDropArgs))) {
                e.Effect = DragDropEffects.Link;
            } else {
                e.Effect = DragDropEffects.None;
            }
        }

        private void PictureTape_DragOver(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(typeof(ImageDragAndDropArgs)) == true) {
                Point point = this.PointToClient(new Point(e.X, e.Y));
                int index = _FindFrame(point.X, point.Y);

                // Outside any slot the drop is refused. The last candidate stays in place until
                // another slot or DragLeave replaces it.
                if (index == -1) {
                    e.Effect = DragDropEffects.None;
                    return;
                }

                e.Effect = DragDropEffects.Link;
            
                ImageDragAndDropArgs d = (ImageDragAndDropArgs)e.Data.GetData(typeof(ImageDragAndDropArgs));

                // Hovering moves the selection along, and the dragged image is shown as a preview
                // without being copied.
                SelectedImageIndex = index;
                SetCondidate(index, d.Image);

                Refresh();
            }
        }

        private void PictureTape_DragLeave(object sender, EventArgs e) {
            // Removes the drag preview once the pointer leaves the control.
            data.Factory.ResetCondidates();
            Refresh();
        }

        private void PictureTape_Paint(object sender, PaintEventArgs e) {
            // Bicubic interpolation applies to the slide images that DrawTape scales through pack.
            e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            DrawTape(e.Graphics);
        }

        private void vScrollBar_Scroll(object sender, ScrollEventArgs e) {
            // Scroll comes before the bar takes its new value.
            vScrollBar.Value = e.NewValue;
            Recalculate();
        }
        #endregion

        private void hScrollBar_Scroll(object sender, ScrollEventArgs e) {
            // Handled the same way as the vertical bar: the new value is applied before
            // Recalculate copies it into Offset.
            hScrollBar.Value = e.NewValue;
            Recalculate();
        }

        private void PictureTape_KeyDown(object sender, KeyEventArgs e) {
            switch (e.KeyCode) { 
                case Keys.Delete:
                    // The trailing empty slot can't be removed, so there is nothing to report.
                    if (SelectedImageIndex == ImageCount) break;

                    RemoveSlide(SelectedImageIndex);

                    // After the removal, the selection may point at the trailing slot, so it moves
                    // back by one. With ImageCount 3 and slot 2 selected, ImageCount becomes 2 and
                    // the selection becomes 1. Deleting the only image leaves ImageCount 0; the
                    // setter rejects -1, so the selection stays at 0.
                    if (SelectedImageIndex >= ImageCount) SelectedImageIndex -= 1;

                    if (SelectedImageIndex < 0) SelectedImageIndex = 0;

                    // Both events report the adjusted selection, not the index that was removed.
                    if (OnDelete != null) OnDelete.Invoke(sender, SelectedImageIndex);
                    if (OnSelect != null) OnSelect.Invoke(sender, SelectedImageIndex);
                    break;

                case Keys.Insert:
                    // The new empty slot takes the selected index, so the selection now shows it.
                    // When the trailing slot is selected, Insert does nothing, but both events are
                    // still raised.
                    Insert(SelectedImageIndex);
                    if (OnInsert != null) OnInsert.Invoke(this, SelectedImageIndex);
                    if (OnSelect != null) OnSelect.Invoke(sender, SelectedImageIndex);
                    break;
            }
        }

        private void PictureTape_MouseDown(object sender, MouseEventArgs e) {
            // Only left clicks select, and any left click repaints, whether or not it hits a slot.
            if (e.Button != MouseButtons.Left) return;

            int index = _FindFrame(e.X, e.Y);

            if (index != -1) {
                // Through the property, so SelectedImage follows the selection.
                SelectedImageIndex = index;
                if (OnSelect != null) OnSelect.Invoke(sender, index);
            }

            Refresh();
        }

        private void PictureTape_Resize(object sender, EventArgs e) {
            // Whether the tape overflows depends on Width and Height, so the scroll state must be
            // worked out again.
            Recalculate();
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.HScrollBar hScrollBar;
        private System.Windows.Forms.VScrollBar vScrollBar;

        private _TapeType tapeType;
        private bool useScrolling;
        /// <summary>
        /// These two fields back HorizontalIndent and VerticalIndent, which give the origin of the
        /// first slide.
        /// </summary>
        private int tapeHorizontalBorder;
        private int tapeVerticalBorder;
        private int slideWidth;
        private int slideHeight;
        /// <summary>
        /// These two fields give the per-slot step, while slideWidth and slideHeight give the drawn
        /// size inside each step.
        /// </summary>
        private int frameWidth;
        private int frameHeight;

        private bool showBorder;

        private int borderWidth;

        private Color borderColor;
        private Color selectedColor;
    }
}
