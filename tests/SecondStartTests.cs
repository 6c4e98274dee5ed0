/*
 * The first ListenForLaterStarts call takes the loopback port. The second cannot, so it connects
 * to the first one and returns false. The listener thread then calls MakeVisible, which must
 * restore the minimized window without opening another.
 */
using System.Windows.Forms;
using VeltaLin;
using Xunit;

namespace ContosoUpdater.Tests
{
    public class SecondStartTests : TestSupport
    {
        [Fact]
        public void SecondStartRestoresTheRunningWindowAndOpensNoOther()
        {
            using (MainForm form = ShowMainForm())
            {
                form.WindowState = FormWindowState.Minimized;
                Assert.True(Program.ListenForLaterStarts());

                Assert.False(Program.ListenForLaterStarts());
                Pump(() => form.WindowState == FormWindowState.Normal);
                Assert.Single(Application.OpenForms);
                Pump(() => Find<LinkLabel>(form, "checkLink").Enabled);
            }
        }
    }
}
