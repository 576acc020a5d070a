namespace cnfchkui {
  partial class frmSetParameters {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.settingsCombo = new System.Windows.Forms.ComboBox();
      this.propertyGrid = new cnfchkui.TabbedPropertyGrid();
      this.okButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // settingsCombo
      // 
      this.settingsCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.settingsCombo.Items.AddRange(new object[] { "Microsoft Exchange", "Microsoft SharePoint", "Clariion" });
      this.settingsCombo.Location = new System.Drawing.Point(12, 12);
      this.settingsCombo.Name = "settingsCombo";
      this.settingsCombo.Size = new System.Drawing.Size(396, 21);
      this.settingsCombo.TabIndex = 0;
      this.settingsCombo.SelectedIndexChanged += new System.EventHandler(this.settingsCombo_SelectedIndexChanged);
      // 
      // propertyGrid
      // 
      this.propertyGrid.Location = new System.Drawing.Point(12, 44);
      this.propertyGrid.Name = "propertyGrid";
      this.propertyGrid.Size = new System.Drawing.Size(396, 300);
      this.propertyGrid.TabIndex = 1;
      // 
      // okButton
      // 
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Location = new System.Drawing.Point(252, 356);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(75, 25);
      this.okButton.TabIndex = 2;
      this.okButton.Text = "OK";
      // 
      // cancelButton
      // 
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point(333, 356);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(75, 25);
      this.cancelButton.TabIndex = 3;
      this.cancelButton.Text = "Cancel";
      // 
      // frmSetParameters
      // 
      this.ClientSize = new System.Drawing.Size(420, 393);
      this.Controls.Add(this.settingsCombo);
      this.Controls.Add(this.propertyGrid);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.cancelButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmSetParameters";
      this.Text = "Config Checker Parameters";
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.ComboBox settingsCombo;
    private cnfchkui.TabbedPropertyGrid propertyGrid;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;
  }
}
