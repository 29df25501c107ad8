using System;
using System.Windows.Forms;

namespace UctoFoD
{
    class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            //jmenný prostor konfiguračního souboru = UctoFoD.xml
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", "UctoFoD.xml");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
        }
    }
}
