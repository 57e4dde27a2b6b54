using System.Windows.Forms;

namespace Setup.Code
{
    /// <summary>
    /// A panel that lets the controls beneath it show through and still takes clicks.
    /// </summary>
    public class TransparentPanel : Panel
    {
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x20; // WS_EX_TRANSPARENT
                return cp;
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
