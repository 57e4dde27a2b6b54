/*
 * Starts the program's non-public static Main with one URL on a separate STA thread, waits until
 * the browser form exists and is visible, checks its icon, then closes it and expects that thread
 * to end.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Setup.Tests
{
    public class WebBrowserTests
    {
        [Fact]
        public void Main_WithAUrl_OpensTheWebPageWindowWithItsIcon()
        {
            Thread thread = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new[] { "http://localhost/" } }));
            // Windows Forms needs a single-threaded apartment, and this must be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            FrmWebBrowser window = null;
            Wait.For(() => (window = Application.OpenForms.OfType<FrmWebBrowser>().FirstOrDefault()) != null);
            // Visible is read on the form's own thread through Invoke rather than from the test
            // thread.
            Wait.For(() => (bool)window.Invoke(new Func<bool>(() => window.Visible)));
            Assert.NotNull(window.Icon);
            window.Invoke(new Action(window.Close));
            // Join returns false if the thread is still running after 15 seconds, which fails the
            // test.
            Assert.True(thread.Join(Wait.Timeout));
        }
    }
}
