using System;
using System.Windows.Forms;

namespace cnfchkui {
  public partial class frmSetParameters: Form {

    // One settings object for each entry of settingsCombo, in the same order.
    private object[] settings = new object[] { new ConfigData(), new SharePoint2003(), new RENRILIOClarion() };

    // productValue is the product the splash detected (0 = NMM, 1 = Avamar); the screen is the
    // same for both.
    public frmSetParameters(int productValue) {
      InitializeComponent();
      propertyGrid.SetParent(this);
      settingsCombo.SelectedIndex = 0;
    }

    //Show the settings chosen in the list
    private void settingsCombo_SelectedIndexChanged(object sender, EventArgs e) {
      propertyGrid.SelectedObject = settings[settingsCombo.SelectedIndex];
    }
  }
}
