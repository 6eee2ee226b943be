namespace PSNVDMidavo
{
	partial class CameraControl
	{
		private System.ComponentModel.IContainer components = null;
		public AxSelvaRo.AxUMS_Ctrl axUMS_Ctrl;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraControl));
			this.axUMS_Ctrl = new AxSelvaRo.AxUMS_Ctrl();
			((System.ComponentModel.ISupportInitialize)(this.axUMS_Ctrl)).BeginInit();
			this.SuspendLayout();
			// 
			// axUMS_Ctrl
			// 
			this.axUMS_Ctrl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axUMS_Ctrl.Enabled = true;
			this.axUMS_Ctrl.Location = new System.Drawing.Point(0, 0);
			this.axUMS_Ctrl.Name = "axUMS_Ctrl";
			this.axUMS_Ctrl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axUMS_Ctrl.OcxState")));
			this.axUMS_Ctrl.Size = new System.Drawing.Size(441, 298);
			this.axUMS_Ctrl.TabIndex = 0;
			// 
			// CameraControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.axUMS_Ctrl);
			this.Name = "CameraControl";
			this.Size = new System.Drawing.Size(441, 298);
			((System.ComponentModel.ISupportInitialize)(this.axUMS_Ctrl)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
