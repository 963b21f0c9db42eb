/*
 * Runs the Windows Forms message loop on a new WriteOnline until it closes.
 */
using System;
using System.Windows.Forms;

namespace G120XA_WriteOnline
{
  static class Program
  {
    [STAThread]
    static void Main()
    {
      Application.Run(new WriteOnline());
    }
  }
}
