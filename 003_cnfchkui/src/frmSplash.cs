using System;
using System.Windows.Forms;
using System.Reflection;
using System.Configuration;
using Microsoft.Win32;
using cfgchkui.Properties;

namespace cnfchkui {
  public partial class frmSplash: Form {

    private const string UNINSTALL_KEY = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
    //Uninstall registry key of 32-bit applications on a 64-bit operating system.
    private const string UNINSTALL_KEY_WOW64 = @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
    //Check if the config machine is NMM or Avamar

    private string configProductType = null;


    /* These arrays are used in the splash screen for setting form title, header and display message for both
     * Avamar and NMM users.
     */

    private string[] splashHeaderlbl = new string[]{
            "NMM Config Checker v" + Version,
            "Avamar Config Checker v" + Version
    };
    private string[] splashTxtbox = new string[]{
            "This program checks for common software and hardware configuration errors that could cause some NMM operations to fail.  While the tests are extensive, there may be unique configuration errors that prevent successful operation of NMM, but are currently not detectable by the program.",
            "This program checks for common software and hardware configuration errors that could cause some Avamar operations to fail.  While the tests are extensive, there may be unique configuration errors that prevent successful operation of Avamar, but are currently not detectable by the program."
    };
    private string[] splashfrm = new string[]{
            "NetWorker Module For Microsoft Config Checker",
            "Avamar Config Checker"
    };

    /// <summary>
    /// The null entry ends the lookup loop below; without it the loop reads past the array.
    /// </summary>
    private String[] app_reg_keys = new String[]{UNINSTALL_KEY,UNINSTALL_KEY_WOW64,null};
    private int productValue = -1;
    public frmSplash() {
      InitializeComponent();
    }

    //Application version retrieval
    public static string Version {
      get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
    }

    //Copyright from AssemblyCopyrightAttribute
    public string Copyright {
      get {
        object[] attributes = Assembly
                             .GetExecutingAssembly()
                             .GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);

        // There aren't any AssemblyCopyrightAttributes on this assembly
        if (attributes.Length == 0) {
          return ("");
        }

        return (((AssemblyCopyrightAttribute)attributes[0]).Copyright);
      }
    }


    private void Splash_Load(object sender, EventArgs e) {
      String nmmProduct = "NetWorker Module for Microsoft";
      String avamarProduct = "RENRILIO Avamar for Windows";

      bool productFound = false;
      int i = 0;
      while (app_reg_keys[i] != null) {
        // The index advances here, and a key that does not exist opens as null and is skipped.
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(app_reg_keys[i++])) {
          if (key != null) {
            foreach (String subkey_name in key.GetSubKeyNames()) {
              using (RegistryKey subkey = key.OpenSubKey(subkey_name)) {
                // NMM is tested before Avamar for each entry, and the first match wins. The break
                // leaves only this key's entries, so !productFound stops later keys from overwriting. A
                // missing DisplayName gives null and never matches.
                if ((subkey != null) && !productFound && nmmProduct.Equals(subkey.GetValue("DisplayName"))) {
                  productFound = true;
                  configProductType = "NMM";
                  break;
                } else if ((subkey != null) && !productFound && avamarProduct.Equals(subkey.GetValue("DisplayName"))) {
                  productFound = true;
                  configProductType = "Avamar";
                  break;
                }
              }
            }
          }
        }
      }

      // If the setting is absent, this yields null, which falls through to the error branch.
      if (productFound == false) {
        //Read from the config file to see which product is installed
        configProductType = ConfigurationManager.AppSettings["producttype"];
      }

      // The strings set above must equal these resources, or a registry match still ends in the
      // error branch. The index order 0 = NMM, 1 = Avamar must match all three text arrays.
      if (configProductType == cfgchkui.Properties.Resources.NMM_Product_Type) {
        productValue = 0;
      } else if(configProductType == cfgchkui.Properties.Resources.Avamar_Product_Type) {
        productValue = 1;
      } else {
          System.Windows.Forms.MessageBox.Show("Error running the config checker. NMM/Avamar is not installed on this machine.","Config Checker Error",MessageBoxButtons.OK,MessageBoxIcon.Hand);
          Close();
          // Return after Close so the arrays are never indexed with -1.
          return;
      }

      this.Text = splashfrm[productValue];
      splashheaderlbl.Text = splashHeaderlbl[productValue];
      splashTxtBox.Text = splashTxtbox[productValue];
     
      if (!String.IsNullOrEmpty(Copyright)) {
        copyrightlbl.Text = Copyright;
      }
    }

    //Close splash screen, launch main app on click of OK button
    private void button1_Click(object sender, EventArgs e) {
        this.Hide();
        frmSetParameters frmtest = new frmSetParameters(productValue);
        frmtest.ShowDialog();
        GC.Collect();
        // Runs only after the modal parameter screen has been closed.
        Close();
        frmtest.Dispose();
    }
  }
}
