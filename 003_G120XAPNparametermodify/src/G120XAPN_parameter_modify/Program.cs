/*
 * Runs a new G120XA_para_modify given the G120XAAddress app setting, which is null when that key
 * is missing from the configuration file.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace G120XAPN_parameter_modify
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new G120XA_para_modify(ConfigurationManager.AppSettings["G120XAAddress"]));
        }
    }
}
