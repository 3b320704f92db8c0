/*
 * Shows progress while a slideshow is rendered frame by frame into the render state's writer on a
 * BackgroundWorker thread. DoRender walks the slides in order. It emits display frames for each
 * slide and crossfade frames between neighbours, drawing each into one shared 24-bit bitmap that
 * is passed to the writer. A single RenderProgressInfo instance carries counters and that bitmap
 * to the UI thread and doubles as the lock between the two threads. The window refuses to close
 * until the worker completes; then Cancel is disabled and OK enabled, while a one-second timer
 * started on Shown tracks elapsed time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ElroMex.Forms
{
	public class RenderStatus : Form
	{
		#region Local class

		/// <summary>
		/// One instance is shared by both threads and is also the Monitor lock: the worker changes
		/// it only while holding the lock, and the UI reads it only after TryEnter succeeds.
		/// </summary>
		class RenderProgressInfo
		{
			/// <summary>
			/// Refers to the worker's live output bitmap; it is set to null before that bitmap is
			/// disposed, and the preview treats null as nothing to draw.
			/// </summary>
			public Image CurrentFrame;
			public int ProgressValue = 0;
			public string labelText = "";
			public int ProgressMaxValue = 100;
		}
		
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOk;
		public System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.GroupBox groupBox1;
		public QUASALIX.Controls.ImageSlide slideBig;
		public System.Windows.Forms.Label labelFrame;
		public System.ComponentModel.BackgroundWorker backgroundWorker;
		public System.Windows.Forms.Label labelTime;
		private System.Windows.Forms.Timer timerTimeUpdater;
		private System.Windows.Forms.ToolTip toolTip;
		#region Local variables

		/// <summary>
		/// Read by FormClosing; stays false until RunWorkerCompleted sets it through CanClosed.
		/// </summary>
		private bool _CanClosed;
		private bool _Finished;

		private FormGeneral._RenderState _CurrentRenderState;
		/// <summary>
		/// DoRender reads this and the render state from the worker thread, so both must be
		/// assigned before the worker starts.
		/// </summary>
		private List<FormGeneral.SlideTag> _ProjectData;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if (components != null)
					components.Dispose();
			base.Dispose( disposing );
		}
		
		#endregion

		#region Windows.Form code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenderStatus));
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.label1 = new System.Windows.Forms.Label();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.labelFrame = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.slideBig = new QUASALIX.Controls.ImageSlide();
			this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.labelTime = new System.Windows.Forms.Label();
			this.timerTimeUpdater = new System.Windows.Forms.Timer(this.components);
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(12, 23);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(399, 26);
			this.progressBar.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 7);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(51, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Progress:";
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Fuchsia;
			this.imageList.Images.SetKeyName(0, "OK.bmp");
			this.imageList.Images.SetKeyName(1, "CriticalError.bmp");
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.ForeColor = System.Drawing.Color.Transparent;
			this.buttonCancel.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.buttonCancel.ImageIndex = 1;
			this.buttonCancel.ImageList = this.imageList;
			this.buttonCancel.Location = new System.Drawing.Point(387, 373);
			this.buttonCancel.MinimumSize = new System.Drawing.Size(23, 23);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(24, 24);
			this.buttonCancel.TabIndex = 18;
			this.toolTip.SetToolTip(this.buttonCancel, "Cancel rendering");
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Enabled = false;
			this.buttonOk.ForeColor = System.Drawing.Color.Transparent;
			this.buttonOk.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.buttonOk.ImageIndex = 0;
			this.buttonOk.ImageList = this.imageList;
			this.buttonOk.Location = new System.Drawing.Point(357, 373);
			this.buttonOk.MinimumSize = new System.Drawing.Size(23, 23);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(24, 24);
			this.buttonOk.TabIndex = 17;
			this.toolTip.SetToolTip(this.buttonOk, "Close window");
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// labelFrame
			// 
			this.labelFrame.AutoSize = true;
			this.labelFrame.Location = new System.Drawing.Point(12, 70);
			this.labelFrame.Name = "labelFrame";
			this.labelFrame.Size = new System.Drawing.Size(46, 13);
			this.labelFrame.TabIndex = 19;
			this.labelFrame.Text = "Frame #";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.slideBig);
			this.groupBox1.Location = new System.Drawing.Point(15, 86);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(396, 267);
			this.groupBox1.TabIndex = 20;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Framebuffer";
			// 
			// slideBig
			// 
			this.slideBig.AllowDrag = false;
			this.slideBig.AllowDrop = true;
			this.slideBig.BackColor = System.Drawing.Color.DimGray;
			this.slideBig.BorderColor = System.Drawing.Color.Black;
			this.slideBig.BorderWidth = 1;
			this.slideBig.Dock = System.Windows.Forms.DockStyle.Fill;
			this.slideBig.FooterColor = System.Drawing.Color.Black;
			this.slideBig.ImageBackColor = System.Drawing.Color.DimGray;
			this.slideBig.Line1Color = System.Drawing.Color.White;
			this.slideBig.Line2Color = System.Drawing.Color.White;
			this.slideBig.Line3Color = System.Drawing.Color.White;
			this.slideBig.Location = new System.Drawing.Point(3, 16);
			this.slideBig.Name = "slideBig";
			this.slideBig.NavigationButtonsColor = System.Drawing.Color.LightGray;
			this.slideBig.ShowLine1 = false;
			this.slideBig.ShowLine2 = false;
			this.slideBig.ShowLine3 = false;
			this.slideBig.ShowNavigation = false;
			this.slideBig.Size = new System.Drawing.Size(390, 248);
			this.slideBig.Slide = null;
			this.slideBig.TabIndex = 10;
			this.slideBig.TextLine1 = "";
			this.slideBig.TextLine2 = "";
			this.slideBig.TextLine3 = "";
			this.slideBig.ZoomMode = QUASALIX.Controls.ImageSlide.ViewZoomMode.NormalCentered;
			// 
			// backgroundWorker
			// 
			this.backgroundWorker.WorkerReportsProgress = true;
			this.backgroundWorker.WorkerSupportsCancellation = true;
			this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
			this.backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
			this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
			// 
			// labelTime
			// 
			this.labelTime.AutoSize = true;
			this.labelTime.Location = new System.Drawing.Point(12, 52);
			this.labelTime.Name = "labelTime";
			this.labelTime.Size = new System.Drawing.Size(33, 13);
			this.labelTime.TabIndex = 21;
			this.labelTime.Text = "Time:";
			// 
			// timerTimeUpdater
			// 
			this.timerTimeUpdater.Interval = 1000;
			this.timerTimeUpdater.Tick += new System.EventHandler(this.timerTimeUpdater_Tick);
			// 
			// toolTip
			// 
			this.toolTip.AutomaticDelay = 200;
			this.toolTip.AutoPopDelay = 3000;
			this.toolTip.InitialDelay = 200;
			this.toolTip.IsBalloon = true;
			this.toolTip.ReshowDelay = 40;
			this.toolTip.ShowAlways = true;
			// 
			// RenderStatus
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(428, 409);
			this.ControlBox = false;
			this.Controls.Add(this.labelTime);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.labelFrame);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.progressBar);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RenderStatus";
			this.Opacity = 0.93;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Rendering...";
			this.Shown += new System.EventHandler(this.RenderStatus_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RenderStatus_FormClosing);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
		
		#region Properties

		public List<FormGeneral.SlideTag> ProjectData
		{
			get { return _ProjectData; }
			set { _ProjectData = value; }
		}

		public FormGeneral._RenderState RenderState
		{
			get { return _CurrentRenderState; }
			set { _CurrentRenderState = value; }
		}

		private bool Finished
		{
			get { return _Finished; }
			set { _Finished = value; }
		}

		/// <summary>
		/// Only a true value swaps the buttons; setting false leaves them as they are.
		/// </summary>
		private bool CanClosed
		{
			get { return _CanClosed; }
			set
			{
				_CanClosed = value;
				if (_CanClosed)
				{
					buttonCancel.Enabled = false;
					buttonOk.Enabled = true;
				}
			}
		}
		
		#endregion

		#region Constructors

		public RenderStatus()
		{
			InitializeComponent();

			progressBar.Value = 0;

			_CanClosed = false;
		}
		#endregion
		
		#region Form events

		/// <summary>
		/// Blocks every close request, including the OK button's Close call, until the worker has
		/// completed.
		/// </summary>
		private void RenderStatus_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (!_CanClosed) e.Cancel = true;
		}

		/// <summary>
		/// CancelAsync only raises CancellationPending; the worker stops after its current frame,
		/// and the window stays open until RunWorkerCompleted.
		/// </summary>
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			backgroundWorker.CancelAsync();
			_Finished = true;
		}

		private void buttonOk_Click(object sender, EventArgs e)
		{
			Close();
		}
		
		#endregion
		
		#region Rendering thread

		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			DoRender(e);
		}

		private void DoRender(DoWorkEventArgs e)
		{
			Bitmap bitmapA = null, bitmapB = null, bitmapC = null;
			double displayTime, crossTime;
			double timeDownCoeff;
			int width, height;
			int frameRate;
			int frameCount;
			FormGeneral.SlideTag slideTagA = null, slideTagB = null;
			bool RenderCancel = false;
			bool UseCrossFirst, UseCrossLast;
			double DisplayTimeFirst, DisplayTimeLast;

			RenderProgressInfo rpi = new RenderProgressInfo();

			width = _CurrentRenderState.W;
			height = _CurrentRenderState.H;
			frameRate = _CurrentRenderState.FrameRate;
			displayTime = _CurrentRenderState.DisplayTime;
			crossTime = _CurrentRenderState.CrossTime;
			DisplayTimeFirst = _CurrentRenderState.DisplayTimeFirst;
			DisplayTimeLast = _CurrentRenderState.DisplayTimeLast;
			UseCrossFirst = _CurrentRenderState.UseCrossFirst;
			UseCrossLast = _CurrentRenderState.UseCrossLast;

			bitmapC = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

			frameCount = 0;

			// Planned frame total, which must match what the loops emit: a loop over i from 0 to x
			// inclusive yields (int)x+1 frames. Example: 25 fps, first 2s, last 3s, normal 4s,
			// cross 1s, four slides, both crosses on gives 51+76+2*101+26+26+26 = 407.
			if (_ProjectData.Count > 0)
			{
				// First file display
				frameCount += 1+(int)(frameRate * (DisplayTimeFirst));
				if (_ProjectData.Count > 1)
				{
					// Last file display
					frameCount += 1 + (int)(frameRate * (DisplayTimeLast));
				}
				if (_ProjectData.Count > 2)
				{
					// Ordinary display
					frameCount += (1 + (int) (frameRate * (displayTime))) * (_ProjectData.Count - 2);
				}
				if (_ProjectData.Count > 1)
				{
					if (UseCrossFirst) frameCount += 1 + (int) (frameRate * (crossTime));
				}
				if (_ProjectData.Count > 2)
				{
					if (UseCrossLast) frameCount += 1 + (int) (frameRate * (crossTime));
				}
				if (_ProjectData.Count > 3)
				{
					frameCount += (1+(int)(frameRate * (crossTime))) * (_ProjectData.Count - 3);
				}
			}			

			rpi.ProgressMaxValue = frameCount;
			rpi.ProgressValue = 0;
			rpi.CurrentFrame = bitmapC;

			backgroundWorker.ReportProgress(0, rpi);

			// Main rendering cycle
			for(int slideTagNum = 0; slideTagNum < _ProjectData.Count; slideTagNum++)
			{
				// When the previous crossfade handed its target over, slideTagA and bitmapA
				// already hold this slide and nothing is reloaded.
				if(slideTagA == null) slideTagA = _ProjectData[slideTagNum];

				// A null slide or empty file name renders as a black frame at output size, unless a
				// crossfade already passed that frame on.
				if((slideTagA == null || slideTagA.FileName == "") && bitmapA == null)
				{
					bitmapA = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
					Graphics g = Graphics.FromImage(bitmapA);
					g.Clear(Color.Black);
					g.Dispose();
				}
				else if(bitmapA == null)
				{
					// A missing or unreadable file also becomes a black frame, so the frame count
					// still holds.
					try
					{
						bitmapA = new Bitmap(slideTagA.FileName);
					}
					catch
					{
						bitmapA = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
						Graphics g = Graphics.FromImage(bitmapA);
						g.Clear(Color.Black);
						g.Dispose();
					}
				}

				// With a single slide, index 0 takes the first-slide time, as the frame count
				// assumes.
				if (slideTagNum == 0)
				{
					displayTime = DisplayTimeFirst;
				}
				else if (slideTagNum == _ProjectData.Count - 1)
				{
					displayTime = DisplayTimeLast;
				}
				else
				{
					displayTime = _CurrentRenderState.DisplayTime;
				}

				// Example: 25 fps and 4 s give 1/101, one over the number of display frames.
				timeDownCoeff = 1.0 / (1+ frameRate * (displayTime));

				// Display
				if(slideTagA != null && slideTagA.EffectsInfo.display != null) slideTagA.EffectsInfo.display.Begin(displayTime, bitmapA, bitmapC);

				// The time runs from 0 to 1 inclusive; at 25 fps over 2 s it goes 0, 0.02, ..., 1.
				for(int i = 0; i <= frameRate * displayTime; i++)
				{
					double time = i / (frameRate * displayTime);
					// The lock covers drawing into bitmapC and passing it to the writer, so the
					// preview never copies a half-drawn frame. It is released before
					// ReportProgress.
					Monitor.Enter(rpi);
					if(slideTagA != null && slideTagA.EffectsInfo.display != null) slideTagA.EffectsInfo.display.Proccess(time, bitmapA, bitmapC);
					// Add frame
					_CurrentRenderState.wr.AddFrame(bitmapC);
					
					if(slideTagA != null && slideTagA.EffectsInfo.display != null) slideTagA.EffectsInfo.display.Update(timeDownCoeff);

					rpi.ProgressValue++;
					rpi.labelText = "Frame #" + rpi.ProgressValue.ToString()
									+ @"\" + rpi.ProgressMaxValue.ToString();
					Monitor.Exit(rpi);
					// The same object is passed on every report, so a handler may see counters
					// newer than the report it is handling.
					backgroundWorker.ReportProgress(0, rpi);

					if(backgroundWorker.CancellationPending)
					{
						RenderCancel = true;
						break;
					}
				}
			
				if(slideTagA != null && slideTagA.EffectsInfo.display != null) slideTagA.EffectsInfo.display.End();

				if(RenderCancel) break;

				// Cross
				if(slideTagNum + 1 < _ProjectData.Count)
				{
					// The first pair honours UseCrossFirst and the last pair UseCrossLast. With
					// only two slides the first rule alone decides, matching the frame count.
					if((slideTagNum == 0 && !UseCrossFirst)
						|| (slideTagNum == _ProjectData.Count - 2 && !UseCrossLast && _ProjectData.Count > 2))
					{
						// No transition
						bitmapA.Dispose();
						bitmapA = null;
						slideTagA = null;
						continue;
					}

					// The crossfade target is loaded fresh here and becomes the next slide's
					// bitmap afterwards.
					slideTagB = _ProjectData[slideTagNum + 1];

					if(slideTagB == null || slideTagB.FileName == "")
					{
						bitmapB = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
						Graphics g = Graphics.FromImage(bitmapB);
						g.Clear(Color.Black);
						g.Dispose();
					}
					else
					{
						try
						{
							bitmapB = new Bitmap(slideTagB.FileName);
						}
						catch
						{
							bitmapB = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
							Graphics g = Graphics.FromImage(bitmapB);
							g.Clear(Color.Black);
							g.Dispose();
						}
					}
				
					timeDownCoeff = 1.0 / (1+ frameRate * (crossTime));

					// Image crossing
					if(slideTagA != null && slideTagA.EffectsInfo.cross != null) slideTagA.EffectsInfo.cross.Begin(crossTime, bitmapA, bitmapB, bitmapC);

					for(int i = 0; i <= frameRate * crossTime; i++)
					{
						double time = i / (frameRate * crossTime);
						Monitor.Enter(rpi);
						if(slideTagA != null && slideTagA.EffectsInfo.cross != null) slideTagA.EffectsInfo.cross.Proccess(time, bitmapA, bitmapB, bitmapC);
						// Add frame
						_CurrentRenderState.wr.AddFrame(bitmapC);
						
						// Timer update
						if(slideTagA != null && slideTagA.EffectsInfo.cross != null) slideTagA.EffectsInfo.cross.Update(timeDownCoeff);

						rpi.ProgressValue++;
						rpi.labelText = "Frame #" + rpi.ProgressValue.ToString()
										+ @"\" + rpi.ProgressMaxValue.ToString();
						Monitor.Exit(rpi);
						backgroundWorker.ReportProgress(0, rpi);

						if(backgroundWorker.CancellationPending)
						{
							RenderCancel = true;
							break;
						}
					}
				
					// Cancelling leaves before the handover, so bitmapA and bitmapB are both still
					// live for the cleanup after the loop.
					if(RenderCancel) break;

					if(slideTagA != null && slideTagA.EffectsInfo.cross != null) slideTagA.EffectsInfo.cross.End();
				
					// Handover: the target's bitmap and tag become the next iteration's current
					// slide.
					bitmapA.Dispose();
					bitmapA = bitmapB;

					slideTagA = slideTagB;
				}
				else
				{
					bitmapA.Dispose();
					bitmapA = null;
					
					slideTagA = null;
				}
			}

			// A cancelled render still holds the slides it was showing; they are let go here.
			if (RenderCancel)
			{
				if (bitmapA != null) bitmapA.Dispose();
				if (bitmapB != null) bitmapB.Dispose();
			}

			// Reached on both completion and cancellation.
			_CurrentRenderState.wr.Close();

			// Under the lock, so the preview never draws the frame while it is disposed.
			Monitor.Enter(rpi);
			rpi.CurrentFrame = null;
			bitmapC.Dispose();
			Monitor.Exit(rpi);

			// Makes RunWorkerCompleted see Cancelled rather than success.
			if (RenderCancel) e.Cancel = true;
		}

		/// <summary>
		/// If the worker holds the lock, this report is dropped whole, progress bar included. Later
		/// reports catch up because the counters are cumulative.
		/// </summary>
		private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			RenderProgressInfo RInfo = e.UserState as RenderProgressInfo;
			Graphics G = null;

			if (Monitor.TryEnter(RInfo))
			{
				try
				{
					progressBar.Maximum = RInfo.ProgressMaxValue;
					progressBar.Value = RInfo.ProgressValue;
					labelFrame.Text = RInfo.labelText;

					// Reports still queued when rendering ends find the frame gone.
					if (RInfo.CurrentFrame == null) return;

					// The first report, sent before any frame, only creates a blank preview buffer
					// sized to the output; later reports copy the frame into it.
					if (slideBig.Slide == null)
					{
						slideBig.Slide = new Bitmap(RInfo.CurrentFrame.Width, RInfo.CurrentFrame.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
					}
					else
					{
						using (G = Graphics.FromImage(slideBig.Slide))
						{
							G.DrawImage(RInfo.CurrentFrame, 0, 0);
						}
						slideBig.Refresh();
					}
				} 
				finally
				{
					Monitor.Exit(RInfo);
				}
			}
		}

		private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				labelFrame.Text = "Rendering is cancelled";
			}
			else if (e.Error != null)
			{
				labelFrame.Text = "Error: " + e.Error.Message;
				// An exception thrown inside DoRender can skip its own Close of the writer, so it
				// is closed here as well.
				if (_CurrentRenderState.wr != null) _CurrentRenderState.wr.Close();
			}
			else
			{
				labelFrame.Text = "Rendering complete";
			}

			CanClosed = true;
			// Fills the bar whatever the outcome, including a cancelled run.
			progressBar.Value = progressBar.Maximum;
			timerTimeUpdater.Enabled = false;
		}
		#endregion

		#region Miscellaneous
		/// <summary>
		/// Values below 10 get a leading zero, so 7 becomes "07". Spans from the timer are never
		/// negative because Duration() is applied first.
		/// </summary>
		private static string _IntToStringDD(int v)
		{
			if (v < 10) return "0" + v.ToString();
			return v.ToString();
		}

		/// <summary>
		/// Uses the Hours component, so whole days are dropped: 25 h 3 min formats as "01:03:00".
		/// </summary>
		private static string _TimeSpanToString(TimeSpan _timespan)
		{
			string s0 = _IntToStringDD(_timespan.Hours),
				s1 = _IntToStringDD(_timespan.Minutes),
				s2 = _IntToStringDD(_timespan.Seconds);
			return s0 + @":" + s1 + @":" + s2;
		}

		private DateTime _startTime;
		private void timerTimeUpdater_Tick(object sender, EventArgs e)
		{
			// Duration() keeps the span non-negative even if the system clock moves backwards.
			TimeSpan ts = (DateTime.Now - _startTime).Duration();
			labelTime.Text = "Elapsed time: " + _TimeSpanToString(ts);
		}

		private void RenderStatus_Shown(object sender, EventArgs e)
		{
			// Timing starts when the window first appears, not when the worker starts.
			_startTime = DateTime.Now;
			timerTimeUpdater.Enabled = true;
		}

		#endregion
	}
}
