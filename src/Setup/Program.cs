using System;
using System.Windows.Forms;

namespace Setup
{
    static class Program
    {
        /// <summary>
        /// Given a URL, shows it in FrmWebBrowser; otherwise shows the login dialog and, once it
        /// returns OK, writes Token and PiKey to standard output.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            if (args.Length > 0)
            {
                Application.Run(new FrmWebBrowser(args[0]));
                return;
            }
            using (Frmlogin frmlogin = new Frmlogin())
            {
                if (frmlogin.ShowDialog() == DialogResult.OK)
                {
                    Console.WriteLine("Token: " + frmlogin.Token);
                    Console.WriteLine("PiKey: " + frmlogin.PiKey);
                }
            }
        }
    }
}
