/*
 * Scrolling text display with two modes: in Live, AddLine queues text lines and each paint keeps
 * only the newest lines that fit; in Archive, NotifyPosition sets a time position and each paint
 * pulls entries around it from the sorted archive list. Every paint recomputes the margin and text
 * rectangles, the font and the row pitch. It then draws the rows into a cached bitmap and copies
 * that bitmap to the screen in one step. It also records the source entry of each drawn row, so
 * that HitTest and left clicks can map a Y coordinate back to an entry and raise NodeClick. The
 * line queue and the archive list are only touched under a lock on themselves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace SELRABEX.Controls
{
	/// <summary>
	/// Titler - информационная бегущая строка
	/// </summary>
	public class TitlerCtrl : Control
	{
		public enum ViewMode
		{
			Live,	// текущие события, выводятся последние строки
			Archive	// архив событий, строки выводятся по текущему времени
		}

		public struct ArchiveNode
		{
			public string Message;
			public object Data;
			public ArchiveNode(string msg, object data)
			{
				Message = msg;
				Data = data;
			}
			public override string ToString()
			{
				return (Data == null) ? Message : Data.ToString() + ": " + Message;
			}
		}

		/// <summary>
		/// Defaults to Live, the first enum value, so AddLine works without setting Mode first.
		/// </summary>
		ViewMode f_mode;
		public ViewMode Mode
		{
			get
			{
				return f_mode;
			}
			set
			{
				if (f_mode != value)
				{
					f_mode = value;
					Invalidate();
				}
			}
		}

		public event EventHandler CheckTVScrollHandler;

		public event EventHandler NeedArchiveData;
		/// <summary>
		/// Forwards the archive list's NeedData event to NeedArchiveData subscribers, substituting
		/// this control as sender.
		/// </summary>
		protected virtual void InternalNeedArchiveDataHandler(object sender, PSDTDataArgs<ArchiveNode> args)
		{
			if (NeedArchiveData != null)
				NeedArchiveData(this, args);
		}

		protected PSDTSortedList<ArchiveNode> f_arch_data = new PSDTSortedList<ArchiveNode>();
		public void ClearArchiveData()
		{
			lock (f_arch_data)
			{
				f_arch_data.Clear();
			}
		}

		DateTime f_last_pos1 = DateTime.MinValue;
		DateTime f_last_pos2 = DateTime.MinValue;
		DateTime f_cur_pos = DateTime.MinValue;
		/// <summary>
		/// Only valid in Archive mode. f_cur_pos always takes the new position, but a repaint is
		/// requested only when the position differs from the last call and the entry that Search
		/// returns for it has a different key from last time. Stepping through times that all
		/// resolve to the same entry therefore causes no redraws.
		/// </summary>
		public void NotifyPosition(DateTime d)
		{
			if (f_mode != ViewMode.Archive)
				throw new Exception("NotifyPosition: Возможность доступна только в архивном режиме.");
			
			lock (f_arch_data)
			{
				if (d == f_last_pos1)
					return;
				f_cur_pos = d;
				f_last_pos1 = d;

				// Мы в архивном режиме: ищем ближайшее значение по времени.
				// Если оно не изменилось, обновлять не надо
				TimeSpan ts;
				KeyValuePair<DateTime, ArchiveNode> kv;
				f_arch_data.Search(d, out kv, out ts);
				if (kv.Key == f_last_pos2)
					return;

				f_last_pos2 = kv.Key;

				Invalidate();
			}
		}


		int f_left_marign = 2;
		int f_top_marign = 2;
		int f_bottom_marign = 2;
		int f_right_marign = 2;

		Color f_text_color = Color.Green;

		float f_min_font_size = 6;
		float f_max_font_size = 14;

		int f_string_width = 40;

		bool f_auto_font_size = false;

		int f_add_interval = 0;

		bool f_rect_init = false;
		Rectangle f_text_rect;
		Rectangle f_left_rect;
		Rectangle f_top_rect;
		Rectangle f_right_rect;
		Rectangle f_bottom_rect;

		bool f_transparent = true;

		public const int WS_EX_TRANSPARENT = 0x20;

		Queue<string> f_buffer = new Queue<string>();

		/// <summary>
		/// One slot per drawn row, in drawing order; a slot holds the source archive entry of that
		/// row or null. HitTest indexes it by row.
		/// </summary>
		List<KeyValuePair<DateTime, ArchiveNode>?> f_ref_draw_list = new List<KeyValuePair<DateTime, ArchiveNode>?>();

		Bitmap f_bmp = null;
		Graphics f_tg = null;

		/// <summary>
		/// Row pitch in pixels from the last paint; it stays -1 until a paint runs, and HitTest
		/// returns false while it is not positive.
		/// </summary>
		int f_pix_add_interval = -1;


		public TitlerCtrl()
		{
			BackColor = Color.White;
			Font = new Font("MS Mincho", 14f);

			this.f_arch_data.NeedData += InternalNeedArchiveDataHandler;

			InitializeComponent();
		}

		protected virtual void RaiseCheckTVScroll()
		{
			if (CheckTVScrollHandler != null)
				CheckTVScrollHandler(this, new EventArgs());
		}

		#region CheckTVSupport

		public event CheckTVArchiveNodeHandler NodeClick;
		#endregion

		/// <summary>
		/// Read by CreateParams when the window handle is created, so outside the designer it
		/// cannot be changed once the handle exists.
		/// </summary>
		public bool Transparent
		{
			get
			{
				return f_transparent;
			}
			set
			{
				if (f_transparent != value)
				{
					if (IsHandleCreated && !DesignMode)
						throw new Exception("Can not change Transparent after handle created");
					f_transparent = value;
				}
			}
		}

		#region Properties

		public int AddInterval
		{
			get
			{
				return f_add_interval;
			}
			set
			{
				// Extra spacing between rows, as a percentage of the font height; OnPaint turns it
				// into f_pix_add_interval.
				f_add_interval = value;
				if (IsHandleCreated)
					Invalidate();
			}
		}

		public int StringWidth
		{
			get
			{
				return f_string_width;
			}
			set
			{
				// Number of characters the auto-sized font aims to fit across the text area.
				f_string_width = value;
				if (IsHandleCreated)
					Invalidate();
			}
		}

		public float MaxFontSize
		{
			get
			{
				return f_max_font_size;
			}
			set
			{
				f_max_font_size = value;
				if (IsHandleCreated)
					Invalidate();
			}
		}

		public float MinFontSize
		{
			get
			{
				return f_min_font_size;
			}
			set
			{
				f_min_font_size = value;
				if (IsHandleCreated)
					Invalidate();
			}
		}

		public bool AutoFontSize
		{
			get
			{
				return f_auto_font_size;
			}
			set
			{
				f_auto_font_size = value;
				if (IsHandleCreated)
					Invalidate();
			}
		}

		public Color TextColor
		{
			get
			{
				return f_text_color;
			}
			set
			{
				f_text_color = value;
				if (IsHandleCreated)
					Invalidate();
			}
		}

		public void SetMarigns(int left, int top, int right, int bottom)
		{
			f_left_marign = left;
			f_top_marign = top;
			f_right_marign = right;
			f_bottom_marign = bottom;
			if (IsHandleCreated)
				Invalidate();
		}

		public int LeftMarign
		{
			get
			{
				return f_left_marign;
			}
		}

		public int TopMarign
		{
			get
			{
				return f_top_marign;
			}
		}

		public int RightMarign
		{
			get
			{
				return f_right_marign;
			}
		}

		public int BottomMarign
		{
			get
			{
				return f_bottom_marign;
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				if (f_transparent)
					cp.ExStyle |= WS_EX_TRANSPARENT;
				return cp;
			}
		}
		#endregion

		private void InitRects()
		{
			if (f_rect_init)
				return;

			f_left_rect.Location = new Point(0, 0);
			f_left_rect.Size = new Size(f_left_marign, ClientSize.Height);

			f_right_rect.Location = new Point(ClientSize.Width - f_right_marign, 0);
			f_right_rect.Size = new Size(f_right_marign, ClientSize.Height);

			f_top_rect.Location = new Point(f_left_rect.Right, 0);
			f_top_rect.Size = new Size(ClientSize.Width - f_left_rect.Width-f_right_rect.Width, f_top_marign);

			f_bottom_rect.Location = new Point(f_left_rect.Right, ClientSize.Height-f_bottom_marign);
			f_bottom_rect.Size = new Size(f_top_rect.Width, f_bottom_marign);

			f_text_rect.Location = new Point(f_left_rect.Right, f_top_rect.Bottom);
			f_text_rect.Size = new Size(f_top_rect.Width, f_bottom_rect.Top - f_top_rect.Bottom);

			f_rect_init = true;
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// Below 50 pixels in either dimension nothing of this control is drawn, and the
			// rectangles, row pitch and row list keep their previous values.
			if (ClientSize.Width < 50 || ClientSize.Height < 50)
			{
				base.OnPaint(pe);
				return;
			}

			InitRects();
			// Resetting the flag right away makes every paint recompute the rectangles, so resizes
			// and SetMarigns take effect.
			f_rect_init = false;

			Graphics g = pe.Graphics;

			// заливка маргинов
			Brush tb = new SolidBrush(this.BackColor);
			g.FillRectangle(tb, f_left_rect);
			g.FillRectangle(tb, f_right_rect);
			g.FillRectangle(tb, f_top_rect);
			g.FillRectangle(tb, f_bottom_rect);
			tb.Dispose();

			// Обязательно перед любым рисованием - задать клип.
			g.SetClip(f_text_rect);

			Font font = this.Font;
			SolidBrush txt_brush = new SolidBrush(f_text_color);

			StringFormat frmt = new StringFormat(StringFormatFlags.NoWrap);
			float font_size;
			if (f_auto_font_size)
			{
				// Integer division, taken as a pixel size: a 400-pixel-wide text area with
				// StringWidth 40 gives 10. A text area narrower than StringWidth gives 0, and the
				// paint stops here before any text is drawn.
				font_size = f_text_rect.Width / f_string_width;
				if (font_size < 1)
					return;

				font = new Font(font.FontFamily, font_size, font.Style, GraphicsUnit.Pixel, font.GdiCharSet);
				// The size is clamped in points, first to the maximum and then to the minimum, so
				// MinFontSize wins if it exceeds MaxFontSize.
				if (font.SizeInPoints > f_max_font_size)
				{
					Font os_font = font;
					font = new Font(font.FontFamily, f_max_font_size, font.Style, GraphicsUnit.Point, font.GdiCharSet);
					os_font.Dispose();
				}
				if (font.SizeInPoints < f_min_font_size)
				{
					Font os_font = font;
					font = new Font(font.FontFamily, f_min_font_size, font.Style, GraphicsUnit.Point, font.GdiCharSet);
					os_font.Dispose();
				}
			}

			// Затем, когда размер шрифта известен, можно получить интервал между строками - в пикселах конечно же
			f_pix_add_interval = font.Height + (int)((long)font.Height * (long)f_add_interval / 100L);
					
			int num = f_text_rect.Height / f_pix_add_interval;

			bool rescroll_needed = false;

			DateTime sel_pos = DateTime.MinValue;

			KeyValuePair<DateTime, ArchiveNode>[] a_res_array;
			switch (f_mode)
			{
				case ViewMode.Live:
					lock (f_buffer)
					{
						// Oldest lines are dropped until only as many remain as there are rows.
						// Dropping any line triggers the scroll notification at the end of the
						// paint.
						while (f_buffer.Count > num)
						{
							f_buffer.Dequeue();
							rescroll_needed = true;
						}

						// Live lines get key DateTime.MaxValue and no Data. They therefore record
						// null slots for hit testing and never match sel_pos.
						a_res_array = f_buffer.Select(s => new KeyValuePair<DateTime, ArchiveNode>(DateTime.MaxValue, new ArchiveNode(s, null))).ToArray();
					}
					break;

				case ViewMode.Archive:
					// Half of the rows are requested on each side of the current position.
					int num2 = num / 2;
					lock (f_arch_data)
					{
						TimeSpan ts;
						int idx;
						IList<KeyValuePair<DateTime, ArchiveNode>> l = f_arch_data.SearchInterval(f_cur_pos, num2, num2, out ts, out idx);

						// The entry at idx gets the solid frame only when idx is strictly inside
						// the list, so an idx of 0 marks nothing.
						if (l != null && idx > 0  && idx < l.Count)
							sel_pos = l[idx].Key;

						if (l == null)
						{
							a_res_array = new KeyValuePair<DateTime, ArchiveNode>[1];
							a_res_array[0] = new KeyValuePair<DateTime, ArchiveNode>(DateTime.MaxValue, new ArchiveNode("Нет данных", null));
							break;
						}
						else
						{
							LinkedList<KeyValuePair<DateTime, ArchiveNode>> temp =
								new LinkedList<KeyValuePair<DateTime, ArchiveNode>>();

							// Rows grow outward from idx: idx2 walks backward, prepending lines,
							// and idx3 walks forward, appending them. Each step adds one entry per
							// side until at least num rows exist or both sides run out. A
							// multi-line message adds all of its lines in one step, so the result
							// can exceed num.
							int idx2 = idx - 1;
							int idx3 = idx;

							while(temp.Count < num)
							{
								bool b_no_data = true;

								if (idx2 >= 0 && idx2 < l.Count)
								{
									b_no_data = false;

									// The split lines are reversed because each one is prepended,
									// which keeps them in reading order. Each line's Data holds
									// its source entry, which the drawing loop unpacks for hit
									// testing.
									foreach (string m in l[idx2].Value.Message.SplitLF().Reverse())
										temp.AddFirst(new KeyValuePair<DateTime, ArchiveNode>(l[idx2].Key, new ArchiveNode(m, l[idx2])));

									idx2--;
								}

								if (idx3 < l.Count)
								{
									b_no_data = false;

									foreach (string m in l[idx3].Value.Message.SplitLF())
										temp.AddLast(new KeyValuePair<DateTime, ArchiveNode>(l[idx3].Key, new ArchiveNode(m, l[idx3])));

									idx3++;
								}

								if (b_no_data)
									break;
							}

							a_res_array = temp.ToArray();
						}
					}
					break;

				default:
					throw new Exception("OnPaint: Invalid mode");
			}

			// алгоритм банальный, но плодящий мусор
			// сначала строки сортируются в промежуточный массив
			if (f_bmp == null || f_bmp.Width != f_text_rect.Width || f_bmp.Height != f_text_rect.Height)
			{
				if (f_bmp != null)
				{
					if (f_tg != null)
						f_tg.Dispose();
					f_bmp.Dispose();
				}

				f_bmp = new Bitmap(f_text_rect.Width, f_text_rect.Height, pe.Graphics);
				f_tg = Graphics.FromImage(f_bmp);

			}
			Rectangle all_bmp = new Rectangle(0, 0, f_bmp.Width, f_bmp.Height);

			f_tg.FillRectangle(new SolidBrush(this.BackColor), all_bmp);

			// потом выводится в память (точнее, рисуется на bitmap)
			// в режиме дизайнера не работает, поэтому в нём выводится заранее заготовленная строка

			int y = 0;
			int x = 0;

			f_ref_draw_list.Clear();

			// Each drawn row adds exactly one slot to f_ref_draw_list, keeping slot index equal to
			// row index for HitTest.
			if (!DesignMode)
			{
				foreach (KeyValuePair<DateTime, ArchiveNode> kvp in a_res_array)
				{
					string s = kvp.Value.Message;
					PointF pt1 = new PointF(x + 2, y);
					// store CheckTV links

					if (kvp.Value.Data != null && kvp.Value.Data is KeyValuePair<DateTime, ArchiveNode>)
						f_ref_draw_list.Add((KeyValuePair<DateTime, ArchiveNode>)kvp.Value.Data);
					else
						f_ref_draw_list.Add(null);

					// draw selection rect around selected transaction if it's any
					if (f_ref_draw_list.Last() != null && f_ref_draw_list.Last().HasValue && SelectedTransaction != null && f_ref_draw_list.Last().Value.Value.Data != null && SelectedTransaction.Equals(f_ref_draw_list.Last().Value.Value.Data))
					{
						// The frame starts extra_h pixels above the row and is one row pitch tall.
						// With pitch 20 and font height 16, it spans from y-5 to y+15.
						int extra_h = f_pix_add_interval - font.Height + 1;
						Rectangle rc = new Rectangle(1, y - extra_h, f_bmp.Width - 2, f_pix_add_interval);
						Pen pn = new Pen(txt_brush.Color, 2f);

						pn.DashStyle = DashStyle.DashDotDot;
						f_tg.DrawRectangle(pn, rc);
						pn.Dispose();
					}

					// fix time
					if (kvp.Key == sel_pos)
					{
						int extra_h = f_pix_add_interval - font.Height + 1;
						Rectangle rc = new Rectangle(1, y - extra_h, f_bmp.Width - 2, f_pix_add_interval);
						Pen pn = new Pen(txt_brush.Color, 2f);
						f_tg.DrawRectangle(pn, rc);
						pn.Dispose();
					}
	
					f_tg.DrawString(s, font, txt_brush, pt1);
					y += f_pix_add_interval;
				}
			}
			else
			{
				PointF pt1 = new PointF(x, y);
				f_tg.DrawString(Text, font, txt_brush, pt1);
			}
			txt_brush.Dispose();

			// а затем единовременно всё рисуется на экран
			g.DrawImageUnscaled(f_bmp, f_text_rect.Location);

			// освобождение остальных ресурсов
			if (f_auto_font_size)
				font.Dispose();
		
			// The scroll notification is raised through LoopInvoker and only fires when Live lines
			// were dropped during this paint.
			if (rescroll_needed)
				if (CheckTVScrollHandler != null)
					LoopInvoker.Invoke(this.RaiseCheckTVScroll);

		}

		/// <summary>
		/// Maps a client Y coordinate to the row drawn at it in the last paint. For example, with
		/// the text area top at 2 and a pitch of 20, Y=45 gives row (45-2)/20 = 2. The method
		/// returns false for rows that recorded no entry, including Live lines and the "no data"
		/// row.
		/// </summary>
		public bool HitTest(int Y, out KeyValuePair<DateTime,ArchiveNode> res)
		{
			res = new KeyValuePair<DateTime, ArchiveNode>();

			// hit test
			if (f_pix_add_interval <= 0)
				return false;

			if ((Y < f_text_rect.Top) || (Y > f_text_rect.Bottom))
				return false;

			int idx = (Y - f_text_rect.Top)/f_pix_add_interval;
			if (idx < 0 || idx >= f_ref_draw_list.Count)
				return false;

			KeyValuePair<DateTime, ArchiveNode>? res_target = f_ref_draw_list[idx];
			if (!res_target.HasValue || !res_target.HasValue)
				return false;

			res = res_target.Value;
			return true;
		}


		protected virtual void OnNodeClick(CheckTVArchiveNodeArgs e)
		{
			if (NodeClick != null)
				NodeClick(this, e);
		}
		/// <summary>
		/// A hit on a row with an entry raises NodeClick and skips the base handling. Other clicks
		/// go to the base handler.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{ 
				KeyValuePair<DateTime, ArchiveNode> res;
				if (HitTest(e.Location.Y, out res))
				{
					if (res.Value.Data != null && res.Value.Message != null)
						Trace.WriteLine(string.Format("CheckTV click: {0}", res));
					OnNodeClick(new CheckTVArchiveNodeArgs(res.Key, res.Value));
					return;
				}
			}

			base.OnMouseClick(e);
		}

		/// <summary>
		/// Left empty: when the control is at least 50 pixels in each dimension, OnPaint itself
		/// fills the margins and the text bitmap with BackColor.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pe)
		{
		}

		private void InvokeInvalidate()
		{
			Invalidate();
		}

		/// <summary>
		/// Only valid in Live mode. The text is split at '\n' with '\r' dropped, and each segment
		/// is queued: "a\r\nb" queues "a" and "b", while "x\n" queues "x" and an empty line. A
		/// final segment equal to "#CLRSCR", in any case, clears the whole queue instead of being
		/// queued. The queue is not trimmed here; OnPaint trims it to the rows that fit.
		/// </summary>
		public void AddLine(string s)
		{
			if (Mode != ViewMode.Live)
				throw new Exception("AddLine: Invalid mode");

			StringBuilder sb = new StringBuilder();
			foreach (char c in s)
			{
				if (c == '\n')
				{
					lock (f_buffer)
					{
						f_buffer.Enqueue(sb.ToString());
						sb.Length = 0;
					}
					continue;
				}
				if (c == '\r')
					continue;
				sb.Append(c);
			}

			lock (f_buffer)
			{
				if (sb.ToString().Equals("#CLRSCR", StringComparison.InvariantCultureIgnoreCase))
				{
					f_buffer.Clear();
				}
				else
				{
					f_buffer.Enqueue(sb.ToString());
				}
				sb.Length = 0;
			}

			try
			{
				// Any exception thrown by Invalidate is swallowed, so adding a line never fails
				// because of repainting.
				Invalidate();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Rows whose source entry's Data equals this object get a dash-dot-dot frame when drawn.
		/// </summary>
		public object SelectedTransaction { get; set; }

		/// <summary>
		/// Copies the mode from the other control. Only in Live mode is the other control's line
		/// queue copied into a new queue. Archive data is not copied.
		/// </summary>
		public void AssignFrom(TitlerCtrl other)
		{
			if (other == null)
				throw new ArgumentNullException("other");

			Mode = other.Mode;
			if (Mode != ViewMode.Live)
				return;

			f_buffer = new Queue<string>(other.f_buffer);
			Invalidate();
		}

		/// <summary>
		/// Frees the cached drawing bitmap and its Graphics in addition to the usual component
		/// cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (f_tg != null)
				f_tg.Dispose();

			if (f_bmp != null)
				f_bmp.Dispose();

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
