/*
 * Runs the application with the splash form as its main window.
 */
using System;
using System.Windows.Forms;

namespace cnfchkui {
  static class Program {
    [STAThread]
    static void Main() {
      Application.Run(new frmSplash());
    }
  }
}
