/*
 * Draws a time ruler with a red pointer at the current position and lets the user drag that
 * pointer to choose a new time. GalneNorContext holds the shared position under a lock, plus the
 * visible window's start and end. Each paint renders into an off-screen bitmap: it recentres the
 * window when the position nears an edge, draws ticks and the pointer, then copies the bitmap to
 * the screen. Time and pixels convert linearly across the client width, and a drag ends by
 * reporting the release time to the owning GalneNorControl.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SELRABEX {
	internal sealed class GalneNorContext {
		public DateTime f_start_pos;
		public DateTime f_end_pos;

		/// <summary>
		/// The lock guards only the position; the window start and end fields are read and written
		/// without it.
		/// </summary>
		private object f_pos_lock = new object();
		private DateTime f_pos = DateTime.Now;

		public DateTime Position {
			get {
				lock (f_pos_lock) { return f_pos; }
			}
			set {
				lock (f_pos_lock) { f_pos = value; }
			}
		}

		/// <summary>
		/// Starts with a ten-minute window centred on the construction time.
		/// </summary>
		public GalneNorContext() {
			var delta = TimeSpan.FromMinutes(5);
			f_start_pos = f_pos - delta;
			f_end_pos = f_pos + delta;
		}

		/// <summary>
		/// Returns true only when the stored value actually changes.
		/// </summary>
		public bool UpdatePosition(DateTime pos) {
			var changed = false;
			lock (f_pos_lock) {
				if (f_pos != pos) {
					f_pos = pos;
					changed = true;
				}
			}
			return changed;
		}
	}

	internal static class GalneNorDateUtils {
		/// <summary>
		/// Uses the current culture's short time, so the labels and the width measured for them
		/// match.
		/// </summary>
		public static string MyTimeToString(this DateTime dt) {
			return dt.ToShortTimeString();
		}
	}

	public class GalneNorDraw : Control {

		Color f_scaling_color = Color.Green;
		Color f_pointer_color = Color.Red;
		internal GalneNorContext f_context;
		internal GalneNorControl f_owner;

		bool f_scaling_params_initialized = false;
		Size f_date_item_size;
		Size f_full_date_item_size;
		/// <summary>
		/// Padding in pixels on each side of a label when spacing ticks.
		/// </summary>
		int f_date_offset = 2;

		Bitmap f_bmp;

		int f_drug_x = -1;
		Rectangle f_pointer_rect;
		bool f_drugging;

		bool IsMouseInPointer(int X, int Y) {
			return X >= f_pointer_rect.Left && X <= f_pointer_rect.Right && Y >= f_pointer_rect.Top && Y <= f_pointer_rect.Bottom;
		}

		/// <summary>
		/// A drag starts only on a left press inside the pointer; capture keeps routing mouse moves
		/// here.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			if (e.Button == MouseButtons.Left) {
				if (!f_drugging && IsMouseInPointer(e.X, e.Y)) {
					f_drugging = true;
					Capture = true;
					this.f_drug_x = e.X;
					this.Refresh();
				}
			} else {
				base.OnMouseDown(e);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			if (f_drugging) {
				this.f_drug_x = e.X;

				Refresh();
			} else {
				base.OnMouseMove(e);
			}
		}

		/// <summary>
		/// Leaving cancels the drag without raising PositionChanged, so the pointer snaps back to
		/// Position.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e) {
			if (f_drugging) {
				f_drugging = false;
				this.Refresh();
			}
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Only reports the time; unless the host then sets Position, the next paint draws the
		/// pointer at the old position again.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e) {
			if (f_drugging && e.Button == MouseButtons.Left) {
				f_drugging = false;
				Capture = false;
				
				f_owner.RaisePositionChanged(XToPos(e.X));
				this.Refresh();
			} else {
				base.OnMouseUp(e);
			}
		}

		public GalneNorDraw() {
			BackColor = Color.Black;
			InitializeComponent();
		}

		/// <summary>
		/// The bitmap is reused until the client size changes.
		/// </summary>
		private void UpdateBMP(Graphics ge) {
			if (f_bmp == null || f_bmp.Size != this.ClientSize) {
				f_bmp = new Bitmap(ClientSize.Width, ClientSize.Height, ge);
			}
			using (var g = Graphics.FromImage(f_bmp)) {
				//Draw vornoy
				g.FillRectangle(new SolidBrush(BackColor), new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height));

				DateTime pos = f_context.Position;

				// With a ten-minute window, the 5% margin is 30 s; a position closer than that to
				// either edge, or outside, recentres the window on it while keeping the span.
				var all_delta = f_context.f_end_pos - f_context.f_start_pos;
				var offset_delta = TimeSpan.FromMilliseconds(all_delta.TotalMilliseconds * 0.05);
				var offset_delta2 = TimeSpan.FromMilliseconds(all_delta.TotalMilliseconds * 0.95);
				var startdate = f_context.f_start_pos + offset_delta;
				var enddate = f_context.f_start_pos + offset_delta2;
				if (pos < startdate || pos > enddate) {
					var half = TimeSpan.FromMilliseconds(all_delta.TotalMilliseconds / 2);
					f_context.f_start_pos = pos - half;
					f_context.f_end_pos = pos + half;
				}

				if (!this.f_scaling_params_initialized) {
					UpdateScalingParams(g);
				}

				DrawScaling(g);

				DrawPointer(g, pos);
			}
		}

		private void DrawPointer(Graphics g, DateTime pos) {
			// Baseline above the labels; the pointer body stops 15 px higher and a triangle tips
			// down to it.
			var h = ClientSize.Height - 5 - f_full_date_item_size.Height;

			int x;
			if (f_drugging) {
				x = f_drug_x;
			} else {
				x = PosToX(pos);
			}

			f_pointer_rect = new Rectangle(x - 10, 0, 20, h - 15);

			var br = new SolidBrush(f_pointer_color);
			g.FillRectangle(br, f_pointer_rect);
			g.FillPolygon(br, new Point[] { new Point(x - 10, h - 15), new Point(x, h), new Point(x + 9, h - 15) });
		}



		/// <summary>
		/// 23:59:59 is measured once to size the labels, so a later font change is not re-measured.
		/// </summary>
		private void UpdateScalingParams(Graphics g) {
			DateTime dt = DateTime.MinValue + new TimeSpan(23, 59, 59);
			f_date_item_size = TextRenderer.MeasureText(dt.MyTimeToString(), this.Font);
			f_full_date_item_size.Height = this.f_date_item_size.Height;
			f_full_date_item_size.Width = this.f_date_item_size.Width + this.f_date_offset * 2;
			this.f_scaling_params_initialized = true;
		}

		protected override void OnPaint(PaintEventArgs pe) {
			// The context arrives at the owner's Load; before that only the base paint runs.
			if (f_context == null) {
				base.OnPaint(pe);
				return;
			}
			this.UpdateBMP(pe.Graphics);

			pe.Graphics.DrawImage(f_bmp, new Point());
		}

		/// <summary>
		/// Width 600 with a ten-minute window puts start+5 min at x = 300; times outside the window
		/// land outside 0..width.
		/// </summary>
		private int PosToX(DateTime d) {
			var delta = f_context.f_end_pos - f_context.f_start_pos;
			return (int)((d - f_context.f_start_pos).TotalMilliseconds * ClientSize.Width / delta.TotalMilliseconds);
		}

		private DateTime XToPos(int X) {
			var delta = f_context.f_end_pos - f_context.f_start_pos;
			var delt2 = TimeSpan.FromMilliseconds(X * delta.TotalMilliseconds / ClientSize.Width);
			return f_context.f_start_pos + delt2;
		}

		private void DrawScaling(Graphics g) {
			// Width 600 with 50 px labels gives 12 slots; 10 min / 12 rounds to 1 minute per tick,
			// with a floor of 1.
			var disp_count = ClientSize.Width / f_full_date_item_size.Width;
			if (disp_count < 1) {
				disp_count = 1;
			}

			var delta_date = f_context.f_end_pos - f_context.f_start_pos;
			var per_item = TimeSpan.FromMinutes(Math.Round(delta_date.TotalMinutes / disp_count));
			if (per_item.TotalMinutes < 1.0) {
				per_item = TimeSpan.FromMinutes(1.0);
			}

			var h = this.ClientSize.Height - 5 - f_full_date_item_size.Height;
			var br = new SolidBrush(f_scaling_color);
			var pen = new Pen(br);

			// Truncating to a whole minute may start the first tick before the window, giving a
			// negative x.
			var i = f_context.f_start_pos;
			if (i.Millisecond != 0) {
				i -= TimeSpan.FromMilliseconds(i.Millisecond);
			}

			if (i.Second != 0) {
				i -= TimeSpan.FromSeconds(i.Second);
			}

			for (; i <= f_context.f_end_pos; i += per_item) {
				var x = PosToX(i);
				var left = x - f_date_item_size.Width / 2;
				g.DrawString(i.MyTimeToString(), this.Font, br, left, h);
				g.DrawLine(pen, x, 0, x, h);
			}
		}

		/// <summary>
		/// Left empty because UpdateBMP fills the whole bitmap with BackColor itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pe) {

		}

		private IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent() {
			this.components = new Container();
		}
		#endregion

	}
}
