/*
 * Hosts a playback toolbar above a timeline strip and turns toolbar clicks into events for the
 * host application. Each speed button sets State to Play and raises StateChanged with a signed
 * speed, and the stop button sets Stop with speed 0. The video button raises ExportAVI with the
 * visible time window and the current position. One GalneNorContext is handed to the GalneNorDraw
 * child at Load, so a Position set here is what the strip draws, and a 250 ms timer repaints it. A
 * pointer drag on the strip comes back through RaisePositionChanged, while setting State raises
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace SELRABEX
{
    public delegate void GalneNorStateChangedHandler(Object sender, GalneNorStateChangedArgs e);

    /// <summary>
    /// Carries the new state and the signed speed from a button click; both are fixed at
    /// construction.
    /// </summary>
    public class GalneNorStateChangedArgs : EventArgs
    {
        GalneNorControlState f_state;
        int f_speed;
        
        public GalneNorStateChangedArgs(GalneNorControlState state, int speed)
        {
            f_state = state;
            f_speed = speed;
        }
        
        public int Speed
        {
            get { return f_speed; }
        }
        
        public GalneNorControlState State
        {
            get { return f_state; }
        }
    }

    public delegate void GalneNorPositionChangedHandler(Object sender, GalneNorPositionChangedArgs e);

    public class GalneNorPositionChangedArgs : EventArgs
    {
        private DateTime f_pos;
        
        public GalneNorPositionChangedArgs(DateTime aTime)
        {
            f_pos = aTime;
        }
        
        public DateTime Position
        {
            get { return f_pos; }
        }
    }

    public delegate void GalneNorExportAVIHandler(Object sender, GalneNorExportAVIArgs e);
    /// <summary>
    /// Carries the visible window bounds and the current position at the moment the video button is
    /// clicked.
    /// </summary>
    public class GalneNorExportAVIArgs : EventArgs
    {
        private DateTime f_start, f_end, f_pos;
        
        public GalneNorExportAVIArgs(DateTime start, DateTime end, DateTime pos)
        {
            f_start = start;
            f_end = end;
            f_pos = pos;
        }
        
        public DateTime StartTime
        {
            get { return f_start; }
        }
        
        public DateTime EndTime
        {
            get { return f_end; }
        }
        
        public DateTime Position
        {
            get { return f_pos; }
        }
    }

    public class GalneNorControl : System.Windows.Forms.UserControl
    {
        
        private GalneNorControlState f_state = GalneNorControlState.Stop;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip tool;
        private System.Windows.Forms.ToolStripButton pause_button;
        private System.Windows.Forms.Timer timer;
        private GalneNorDraw draw;
        private System.Windows.Forms.ToolStripButton avi;
        private System.Windows.Forms.ToolStripButton _4x_bw;
        private System.Windows.Forms.ToolStripButton _2x_bw;
        private System.Windows.Forms.ToolStripButton _1x_bw;
        private System.Windows.Forms.ToolStripButton _1x_fw;
        private System.Windows.Forms.ToolStripButton _2x_fw;
        private System.Windows.Forms.ToolStripButton _4x_fw;

        /// <summary>
        /// The same instance is given to the draw strip in AUXControl_Load, so positions written
        /// here are the ones the strip reads and recentres around.
        /// </summary>
        private GalneNorContext f_context = new GalneNorContext();
        
        /// <summary>
        /// All eight flags are set by default, so every toolbar button shows until Buttons is
        /// assigned.
        /// </summary>
        private GalneNorButtons f_aux_buttons = GalneNorButtons.Pause|GalneNorButtons.AVI|
        GalneNorButtons.B4 | GalneNorButtons.B2 | GalneNorButtons.B1|
        GalneNorButtons.F4 | GalneNorButtons.F2 | GalneNorButtons.F1;

        /// <summary>
        /// Reads and writes go through the context's lock; setting does not repaint at once, and
        /// the timer picks up the change within 250 ms.
        /// </summary>
        public System.DateTime Position
        {
            set { f_context.Position = value; }
            get { return f_context.Position; }
        }

        /// <summary>
        /// Assigning applies visibility at once; for example Pause|F1 (129) leaves only the stop
        /// and 1x forward buttons shown.
        /// </summary>
        public GalneNorButtons Buttons
        {
            set { f_aux_buttons = value; InvalidateButtons();}
            get { return f_aux_buttons; }
        }

        private void InvalidateButtons()
        {
            _1x_bw.Visible = (f_aux_buttons & GalneNorButtons.B1) != 0;
            _2x_bw.Visible = (f_aux_buttons & GalneNorButtons.B2) != 0;
            _4x_bw.Visible = (f_aux_buttons & GalneNorButtons.B4) != 0;
            _1x_fw.Visible = (f_aux_buttons & GalneNorButtons.F1) != 0;
            _2x_fw.Visible = (f_aux_buttons & GalneNorButtons.F2) != 0;
            _4x_fw.Visible = (f_aux_buttons & GalneNorButtons.F4) != 0;
            pause_button.Visible = (f_aux_buttons & GalneNorButtons.Pause) != 0;
            avi.Visible = (f_aux_buttons & GalneNorButtons.AVI) != 0;
        }

        public bool IsToolVisible { set { tool.Visible = value; } get { return tool.Visible; } }

        /// <summary>
        /// The setter only stores the value; StateChanged is raised by the click handlers
        /// themselves, not here.
        /// </summary>
        public GalneNorControlState State
        {
            set
            {
                if (f_state != value)
                {
                    f_state = value;
                }
            }
            get
            {
                return f_state;
            }
        }

        public event GalneNorPositionChangedHandler PositionChanged;
        public event GalneNorStateChangedHandler StateChanged;
        public event GalneNorExportAVIHandler ExportAVI;

        /// <summary>
        /// Baseline the timer compares Position against before repainting the strip.
        /// </summary>
        private DateTime f_last_draw_pos = DateTime.MinValue;
        
        public GalneNorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the window bounds as plain fields and the position under the context lock; with no
        /// subscriber nothing happens.
        /// </summary>
        internal virtual void RaiseExportAVI()
        {
            if (ExportAVI != null) ExportAVI(this, 
                new GalneNorExportAVIArgs(
                f_context.f_start_pos, f_context.f_end_pos,
                f_context.Position));
        }
        
        /// <summary>
        /// Called by the draw strip when a pointer drag ends, with the time under the release
        /// point.
        /// </summary>
        internal virtual void RaisePositionChanged(DateTime pos)
        {
            if (PositionChanged != null) PositionChanged(this, new GalneNorPositionChangedArgs(pos));
        }
        
        internal virtual void RaiseOnStateChanged(GalneNorControlState state, int speed)
        {
            if (StateChanged != null) StateChanged(this, new GalneNorStateChangedArgs(state, speed));
        }
        
        /// <summary>
        /// Always moves to Stop with speed 0; it does not toggle between play and pause.
        /// </summary>
        private void play_pause_button_Click(object sender, EventArgs e)
        {
            State = GalneNorControlState.Stop;
            RaiseOnStateChanged(State, 0);
        }
        
        /// <summary>
        /// The toolbar is pinned to the top at 31 px and the strip fills the rest; the default
        /// 646×80 size gives a 646×49 strip at y = 31.
        /// </summary>
        private void AUXControl_Resize(object sender, EventArgs e)
        {
            tool.Location = new Point(0, 0);
            tool.Width = ClientSize.Width;
            tool.Height = 31;
            
            draw.Left = 0;
            draw.Top = 31;
            draw.Width = ClientSize.Width;
            draw.Height = ClientSize.Height - 31;
        }

        /// <summary>
        /// Fires every 250 ms, so the strip repaints up to four times a second while Position
        /// differs from the baseline.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (f_last_draw_pos != Position)
            {
                draw.Refresh();
            }
        }

        /// <summary>
        /// Until this runs the strip has no context and paints only its base, and a drag release
        /// would have no owner to report to.
        /// </summary>
        private void AUXControl_Load(object sender, EventArgs e)
        {
            draw.f_context = f_context;
            draw.f_owner = this;
        }

        private void avi_Click(object sender, EventArgs e)
        {
            RaiseExportAVI();
            
        }

        /// <summary>
        /// Sign gives direction and magnitude the rate; State is set before raising so handlers
        /// that read State already see Play.
        /// </summary>
        private void _4x_bw_Click(object sender, EventArgs e)
        {
            State = GalneNorControlState.Play;
            RaiseOnStateChanged(State, -4);
        }

        private void _2x_bw_Click(object sender, EventArgs e)
        {
            State = GalneNorControlState.Play;
            RaiseOnStateChanged(State, -2);
        }

        private void _1x_bw_Click(object sender, EventArgs e)
        {
            State = GalneNorControlState.Play;
            RaiseOnStateChanged(State, -1);
        }

        private void _1x_fw_Click(object sender, EventArgs e)
        {
            State = GalneNorControlState.Play;
            RaiseOnStateChanged(State, 1);
        }

        private void _2x_fw_Click(object sender, EventArgs e)
        {
            State = GalneNorControlState.Play;
            RaiseOnStateChanged(State, 2);
        }

        private void _4x_fw_Click(object sender, EventArgs e)
        {
            State = GalneNorControlState.Play;
            RaiseOnStateChanged(State, 4);
        }

        /// <summary>
        /// Disposing the container also disposes the timer, which was created inside it, so ticks
        /// stop.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Component Designer generated code
		
		
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.tool = new System.Windows.Forms.ToolStrip();
            this.pause_button = new System.Windows.Forms.ToolStripButton();
            this.avi = new System.Windows.Forms.ToolStripButton();
            this._4x_bw = new System.Windows.Forms.ToolStripButton();
            this._2x_bw = new System.Windows.Forms.ToolStripButton();
            this._1x_bw = new System.Windows.Forms.ToolStripButton();
            this._1x_fw = new System.Windows.Forms.ToolStripButton();
            this._2x_fw = new System.Windows.Forms.ToolStripButton();
            this._4x_fw = new System.Windows.Forms.ToolStripButton();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.draw = new SELRABEX.GalneNorDraw();
            this.tool.SuspendLayout();
            this.SuspendLayout();
            // 
            // tool
            // 
            this.tool.AllowMerge = false;
            this.tool.BackColor = System.Drawing.Color.Black;
            this.tool.Dock = System.Windows.Forms.DockStyle.None;
            this.tool.ImageScalingSize = new System.Drawing.Size(36, 24);
            this.tool.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pause_button,
            this.avi,
            this._4x_bw,
            this._2x_bw,
            this._1x_bw,
            this._1x_fw,
            this._2x_fw,
            this._4x_fw});
            this.tool.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.tool.Location = new System.Drawing.Point(0, 0);
            this.tool.Name = "tool";
            this.tool.Padding = new System.Windows.Forms.Padding(0);
            this.tool.Size = new System.Drawing.Size(320, 31);
            this.tool.Stretch = true;
            this.tool.TabIndex = 0;
            // 
            // pause_button
            // 
            this.pause_button.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.pause_button.Image = global::SELRABEX.Resource.stop;
            this.pause_button.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.pause_button.Name = "pause_button";
            this.pause_button.Size = new System.Drawing.Size(40, 28);
            this.pause_button.Text = "Воспроизведение/Пауза";
            this.pause_button.Click += new System.EventHandler(this.play_pause_button_Click);
            // 
            // avi
            // 
            this.avi.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.avi.Image = global::SELRABEX.Resource.avi;
            this.avi.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.avi.Name = "avi";
            this.avi.Size = new System.Drawing.Size(40, 28);
            this.avi.Text = "Экспорт видео";
            this.avi.Click += new System.EventHandler(this.avi_Click);
            // 
            // _4x_bw
            // 
            this._4x_bw.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._4x_bw.Image = global::SELRABEX.Resource._4x_backward;
            this._4x_bw.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._4x_bw.Name = "_4x_bw";
            this._4x_bw.Size = new System.Drawing.Size(40, 28);
            this._4x_bw.Text = "Воспроизведение обратно 4x";
            this._4x_bw.Click += new System.EventHandler(this._4x_bw_Click);
            // 
            // _2x_bw
            // 
            this._2x_bw.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._2x_bw.Image = global::SELRABEX.Resource._2x_backward;
            this._2x_bw.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._2x_bw.Name = "_2x_bw";
            this._2x_bw.Size = new System.Drawing.Size(40, 28);
            this._2x_bw.Text = "Воспроизведение обратно 2x";
            this._2x_bw.Click += new System.EventHandler(this._2x_bw_Click);
            // 
            // _1x_bw
            // 
            this._1x_bw.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._1x_bw.Image = global::SELRABEX.Resource.x1_backward;
            this._1x_bw.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._1x_bw.Name = "_1x_bw";
            this._1x_bw.Size = new System.Drawing.Size(40, 28);
            this._1x_bw.Text = "Обратное воспроизведение";
            this._1x_bw.Click += new System.EventHandler(this._1x_bw_Click);
            // 
            // _1x_fw
            // 
            this._1x_fw.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._1x_fw.Image = global::SELRABEX.Resource._1x_forward;
            this._1x_fw.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._1x_fw.Name = "_1x_fw";
            this._1x_fw.Size = new System.Drawing.Size(40, 28);
            this._1x_fw.Text = "Воспроизведение";
            this._1x_fw.Click += new System.EventHandler(this._1x_fw_Click);
            // 
            // _2x_fw
            // 
            this._2x_fw.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._2x_fw.Image = global::SELRABEX.Resource._2x_forward;
            this._2x_fw.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._2x_fw.Name = "_2x_fw";
            this._2x_fw.Size = new System.Drawing.Size(40, 28);
            this._2x_fw.Text = "Воспроизведение 2x";
            this._2x_fw.Click += new System.EventHandler(this._2x_fw_Click);
            // 
            // _4x_fw
            // 
            this._4x_fw.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._4x_fw.Image = global::SELRABEX.Resource._4x_forward;
            this._4x_fw.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._4x_fw.Name = "_4x_fw";
            this._4x_fw.Size = new System.Drawing.Size(40, 28);
            this._4x_fw.Text = "Воспроизведение 4x";
            this._4x_fw.Click += new System.EventHandler(this._4x_fw_Click);
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 250;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // draw
            // 
            this.draw.BackColor = System.Drawing.Color.Black;
            this.draw.Location = new System.Drawing.Point(34, 43);
            this.draw.Name = "draw";
            this.draw.Size = new System.Drawing.Size(189, 23);
            this.draw.TabIndex = 1;
            // 
            // GalneNorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.draw);
            this.Controls.Add(this.tool);
            this.Name = "GalneNorControl";
            this.Size = new System.Drawing.Size(646, 80);
            this.Load += new System.EventHandler(this.AUXControl_Load);
            this.Resize += new System.EventHandler(this.AUXControl_Resize);
            this.tool.ResumeLayout(false);
            this.tool.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion
    }
}
