/*
 * Runs the Windows Forms message loop on a new test_window until it closes.
 */
using System;
using System.Windows.Forms;

namespace G120XAPN_Commission
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new test_window());
        }
    }
}
