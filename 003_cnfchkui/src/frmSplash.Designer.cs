namespace cnfchkui {
  partial class frmSplash {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSplash));
      this.copyrightlbl = new System.Windows.Forms.Label();
      this.splashheaderlbl = new System.Windows.Forms.Label();
      this.button1 = new System.Windows.Forms.Button();
      this.splashTxtBox = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      // 
      // copyrightlbl
      // 
      resources.ApplyResources(this.copyrightlbl, "copyrightlbl");
      this.copyrightlbl.BackColor = System.Drawing.SystemColors.Window;
      this.copyrightlbl.ForeColor = System.Drawing.SystemColors.ControlText;
      this.copyrightlbl.Name = "copyrightlbl";
      // 
      // splashheaderlbl
      // 
      resources.ApplyResources(this.splashheaderlbl, "splashheaderlbl");
      this.splashheaderlbl.BackColor = System.Drawing.SystemColors.Window;
      this.splashheaderlbl.ForeColor = System.Drawing.SystemColors.MenuText;
      this.splashheaderlbl.Name = "splashheaderlbl";
      // 
      // button1
      // 
      this.button1.BackColor = System.Drawing.SystemColors.Control;
      this.button1.ForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.button1, "button1");
      this.button1.Name = "button1";
      this.button1.UseVisualStyleBackColor = false;
      this.button1.Click += new System.EventHandler(this.button1_Click);
      // 
      // splashTxtBox
      // 
      this.splashTxtBox.BackColor = System.Drawing.Color.White;
      resources.ApplyResources(this.splashTxtBox, "splashTxtBox");
      this.splashTxtBox.Name = "splashTxtBox";
      this.splashTxtBox.ReadOnly = true;
      // 
      // frmSplash
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.ControlBox = false;
      this.Controls.Add(this.splashTxtBox);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.splashheaderlbl);
      this.Controls.Add(this.copyrightlbl);
      this.ForeColor = System.Drawing.SystemColors.ControlLight;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmSplash";
      this.Load += new System.EventHandler(this.Splash_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Label copyrightlbl;
    private System.Windows.Forms.Label splashheaderlbl;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.TextBox splashTxtBox;
  }
}
