/*
 * Keeps a borderless, topmost, non-activating window laid over a control of another form, showing
 * text lines through its Titler control. Attach hooks the host form, its MDI container if it has
 * one, and the control. Move and resize events refit the overlay to the control's screen area with
 * percentage margins. Activation events and timer ticks decide whether the overlay is shown and
 * topmost, following the host's focus. Detach removes the same handlers and hides the window;
 * Attach and the host's closing both call it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using SELRABEX.Controls;

namespace SELRABEX {
	public partial class TitlerForm : Form {
		/// <summary>
		/// Fixed while attached because Attach picks the timer interval from it (2000 ms in debug
		/// mode, 250 ms otherwise).
		/// </summary>
		private bool f_debug_mode;
		public bool DebugMode {
			get { return f_debug_mode; }
			set {
				if (f_debug_mode != value && f_form != null) {
					throw new Exception("DebugMode can not be set when attached");
				}
				f_debug_mode = value;
			}
		}

		private Control f_ctrl;
		private Form f_form;

		/// <summary>
		/// Margins as percentages of the Titler size. Right and Bottom are Left+Width and
		/// Top+Height, so the default gives 10% on every side: at width 300 the margins are 30 and
		/// 300-270=30.
		/// </summary>
		private Rectangle f_percent_rect = new Rectangle(10, 10, 80, 80);
		public Rectangle PercentRect {
			get { return f_percent_rect; }
			set {
				f_percent_rect = value;
				// A null f_ctrl means not attached; the handler reads f_ctrl, so it is only called
				// when attached.
				if(f_ctrl != null) ExtMoveResizeHandler(f_ctrl, new EventArgs());
			}
		}

		public void Attach(Form form, Control ctrl) {
			// Clears any earlier host so its handlers never stay subscribed alongside the new
			// ones.
			Detach();

			f_form = form;
			f_form.FormClosed += ExtClosedHandler;

			// Activation changes run the visibility check at once instead of waiting for the next
			// tick.
			f_form.Activated += timer_Tick;
			f_form.Deactivate += timer_Tick;

			f_form.Move += ExtMoveResizeHandler;
			f_form.Resize += ExtMoveResizeHandler;

			// An MDI child sits in an MdiClient whose parent is the container form, and moving or
			// activating the container also moves or changes focus for the child.
			if(f_form.Parent is MdiClient) {
				var f = (Form)f_form.Parent.Parent;
				f.Activated += timer_Tick;
				f.Deactivate += timer_Tick;
				f.Move += ExtMoveResizeHandler;
				f.Resize += ExtMoveResizeHandler;
			}

			f_ctrl = ctrl;
			f_ctrl.Move += ExtMoveResizeHandler;
			f_ctrl.Resize += ExtMoveResizeHandler;

			timer.Interval = f_debug_mode ? 2000 : 250;
			timer.Enabled = true;
			Show();
		}

		public void Detach() {
			if(f_form != null) {
				f_form.FormClosed -= ExtClosedHandler;

				f_form.Activated -= timer_Tick;
				f_form.Deactivate -= timer_Tick;

				f_form.Move -= ExtMoveResizeHandler;
				f_form.Resize -= ExtMoveResizeHandler;

				if(f_form.Parent is MdiClient) {
					var f = (Form)f_form.Parent.Parent;
					f.Activated -= timer_Tick;
					f.Deactivate -= timer_Tick;
					f.Move -= ExtMoveResizeHandler;
					f.Resize -= ExtMoveResizeHandler;
				}

				timer.Enabled = false;
				f_form = null;
			}

			if(f_ctrl != null) {
				f_ctrl.Move -= ExtMoveResizeHandler;
				f_ctrl.Resize -= ExtMoveResizeHandler;
				f_ctrl = null;
			}

			Hide();
			// Hides the overlay and takes it out of any parent.
			Parent = null;
		}

		protected virtual void ExtClosedHandler(object sender, FormClosedEventArgs e) {
			Detach();
		}

		/// <summary>
		/// True for the host itself, or, when the host is an MDI child, for its container form.
		/// </summary>
		protected bool CheckSenderForm(object sender) {
			if(sender == null) return false;
			if(sender == f_form) return true;

			return f_form != null
				&& f_form.Parent is MdiClient
				&& f_form.ParentForm == sender;
		}

		public bool MdiMode { 
			get { return f_form != null && f_form.ParentForm != null && f_form.ParentForm.IsMdiContainer; }
		}

		protected override bool ShowWithoutActivation { get { return true; } }

		/// <summary>
		/// Multiplies in long so large sizes can't overflow; integer division truncates, e.g. 33%
		/// of 250 gives 82.
		/// </summary>
		public static int CountPercent(int percent, int width) {
			return (int) (((long)percent * width) / 100);
		}

		/// <summary>
		/// Sizes the overlay to the control and places it at the control's screen origin. In MDI
		/// mode it also clips that rectangle to the MdiClient area. Titler is shifted negatively by
		/// any clipped left or top amount so its text stays aligned with the control.
		/// </summary>
		protected virtual void ExtMoveResizeHandler(object sender, EventArgs e) {
			Size = f_ctrl.Size;
			Titler.Location = new Point();
			Titler.Size = ClientSize;
			Titler.SetMarigns(
				CountPercent(f_percent_rect.Left, Titler.Width),
				CountPercent(f_percent_rect.Top, Titler.Height),
				Titler.Width - CountPercent(f_percent_rect.Right,Titler.Width),
				Titler.Height - CountPercent(f_percent_rect.Bottom,Titler.Height));

			var p = f_ctrl.PointToScreen(new Point());

			if(MdiMode) {
				var f = f_form.MdiParent;
				var r = new Rectangle(p, Size);

				if(f_form.Left < 0) {
					var lj = -f_form.Left;
					r.X += lj;
					r.Width -= lj;
					Titler.Left = -lj;
				}

				// Trims the part of the child that reaches past the container's client width.
				if(r.Right > f.DesktopBounds.Right - (f.Size.Width - f.ClientSize.Width)) {
					var rj = f_form.Right - f.ClientSize.Width;
					r.Width -= rj;
				}


				if(f_form.Top < 0) {
					var tj = -f_form.Top;
					r.Y += tj;
					r.Height -= tj;
					Titler.Top = -tj;
				}

				// Screen bottom of the MdiClient area; anything below it is cut off.
				var cb = f_form.Parent.RectangleToScreen(f_form.Parent.ClientRectangle).Bottom;
				if(r.Bottom > cb) {
					var bj = (r.Bottom - cb);
					r.Height -= bj;
				}
		
				DesktopBounds = r;
			}
			else {
				DesktopLocation = p;
			}
		}

		public TitlerForm() {
			InitializeComponent();
		}

		public void AddCheckTVLine(string s) {
			if(f_debug_mode) {
				Trace.WriteLine(s);
				// Debug lines carry the time of day and also go to Trace.
				Titler.AddLine(DateTime.Now.TimeOfDay.ToString() + " " + s);
			}
			else {
				Titler.AddLine(s);
			}
		}

		private void CheckTVForm_Shown(object sender, EventArgs e) {
			ExtMoveResizeHandler(this, new EventArgs());
			TopMost = true;
			// Gives focus back to the host, as the overlay must not keep it.
			f_form.Activate();
		}

		private void timer_Tick(object sender, EventArgs e) {
			if(f_form == null) return;
			// Another overlay is active; leave this one unchanged.
			if(ActiveForm != null && ActiveForm is TitlerForm && ActiveForm != this)  return;

			if(MdiMode) {
				if(f_debug_mode)
					AddCheckTVLine(String.Format("{0}; ActiveMdi={2}; TopMost={1}; Visible={3}", 
						ActiveForm != null ? ActiveForm.Text : "null", TopMost, f_form.MdiParent.ActiveMdiChild.Text, Visible));

				var f = f_form.MdiParent;
				// The overlay took activation, for example from a click, so hand it back to the
				// container.
				if(ActiveForm == this) {
					if(f_debug_mode) AddCheckTVLine("TActivate");
					f.Activate();
				}

				if(ActiveForm == f && f.ActiveMdiChild == f_form) {
					if(!Visible) Visible = true;
					if(!TopMost) TopMost = true;
				}
				else if(ActiveForm == f) {
					var r = DesktopBounds;
					foreach(Form ff in f.MdiChildren) {
						if(ff != f_form) {
							var rr = ff.ClientRectangle;
							rr.Location = ff.PointToScreen(new Point());
							if(r.IntersectsWith(rr)) {
								Visible = false;
								return;
							}
						}

					}

					if(!TopMost) TopMost = true;
					if(!Visible) Visible = true;
				}
				else
					Visible = false;
			}
			else {
				if(f_debug_mode)
					AddCheckTVLine(String.Format("{0}; TopMost={1}", ActiveForm != null ? ActiveForm.Text : "null", TopMost));

				if(ActiveForm == this) {
					if(f_debug_mode) AddCheckTVLine("TActivate");
					f_form.Activate();
				}

				// Topmost only while the host is active. It drops TopMost when another form of the
				// app is active and is hidden when the app has no active form.
				if(ActiveForm == f_form) {
					if(!TopMost) {
						if(f_debug_mode) AddCheckTVLine("TopMost = true");
						TopMost = true;
					}
				}
				else if(ActiveForm != null && TopMost) {
					if(f_debug_mode) AddCheckTVLine("TopMost = false");
					TopMost = false;
				}

				Visible = ActiveForm != null;
			}
		}

		private void CheckTVForm_Activated(object sender, EventArgs e) {
			if(f_debug_mode) AddCheckTVLine("CheckTVForm_Activated");
			if(f_form != null && MdiMode) {
				var f = f_form.MdiParent;
				if(ActiveForm == f) {
					f.Activate();
				}
			}
		}

		/// <summary>
		/// A click on the overlay activates the container and then the host, so the host gets
		/// focus.
		/// </summary>
		private void CheckTV_MouseClick(object sender, MouseEventArgs e) {
			if(f_form != null) {
				if(MdiMode) {
					f_form.MdiParent.Activate();
				}
				f_form.Activate();
			}
		}
	}
}
