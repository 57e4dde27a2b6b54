/*
 * Shows a fixed tool window whose browser control immediately navigates to the given url.
 */
using System.Windows.Forms;

namespace Setup
{
    public partial class FrmWebBrowser : Form
    {
        public FrmWebBrowser(string url)
        {
            InitializeComponent();
            this.webBrowser1.Navigate(url);
        }
    }
}
