namespace SELRABEX {
partial class TitlerForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.timer = new System.Windows.Forms.Timer(this.components);
        this.Titler = new SELRABEX.Controls.TitlerCtrl();
        this.SuspendLayout();
        // 
        // timer
        // 
        this.timer.Interval = 1000;
        this.timer.Tick += new System.EventHandler(this.timer_Tick);
        // 
        // Titler
        // 
        this.Titler.AddInterval = 0;
        this.Titler.AutoFontSize = true;
        this.Titler.BackColor = System.Drawing.Color.White;
        this.Titler.Font = new System.Drawing.Font("Tahoma", 14F);
        this.Titler.Location = new System.Drawing.Point(0, 0);
        this.Titler.MaxFontSize = 12F;
        this.Titler.MinFontSize = 6F;
        this.Titler.Name = "CheckTV";
        this.Titler.Size = new System.Drawing.Size(327, 299);
        this.Titler.StringWidth = 40;
        this.Titler.TabIndex = 0;
        this.Titler.Text = "CheckTV";
        this.Titler.TextColor = System.Drawing.Color.Green;
        this.Titler.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.CheckTV_MouseClick);
        this.Titler.MouseClick += new System.Windows.Forms.MouseEventHandler(this.CheckTV_MouseClick);
        // 
        // CheckTVForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.White;
        this.ClientSize = new System.Drawing.Size(327, 299);
        this.Controls.Add(this.Titler);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.Name = "CheckTVForm";
        this.ShowInTaskbar = false;
        this.Text = "CheckTVForm";
        this.TopMost = true;
        this.TransparencyKey = System.Drawing.Color.Transparent;
        this.Shown += new System.EventHandler(this.CheckTVForm_Shown);
        this.Activated += new System.EventHandler(this.CheckTVForm_Activated);
        this.ResumeLayout(false);

    }

    #endregion

    public SELRABEX.Controls.TitlerCtrl Titler;
    private System.Windows.Forms.Timer timer;
}
} // namespace SELRABEX
