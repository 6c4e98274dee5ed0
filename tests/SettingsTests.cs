/*
 * Tests the Settings dialog against the saved UpdateUrl and Config's last-check time. EditAddress
 * types an address and clicks a button found by name. Reload re-reads the stored settings, so the
 * test sees only what Save wrote. The finally block restores the original address for later tests.
 */
using System.Windows.Forms;
using VeltaLin;
using Xunit;
using AppSettings = CyvaRio.Properties.Settings;

namespace ContosoUpdater.Tests
{
    public class SettingsTests : TestSupport
    {
        private static void EditAddress(string address, string button)
        {
            using (var dialog = new Settings())
            {
                dialog.Show();
                Find<TextBox>(dialog, "urlTextBox").Text = address;
                Find<Button>(dialog, button).PerformClick();
            }
        }

        [Fact]
        public void OkSavesTheAddressAndTheDialogShowsTheLastCheck()
        {
            string original = AppSettings.Default.UpdateUrl;
            // A known time is saved so that the label can be compared with its ToString form.
            var config = new Config { LastCheckForUpdate = new System.DateTime(2026, 3, 4, 5, 6, 7) };
            config.Save();
            try
            {
                using (var dialog = new Settings())
                {
                    Assert.Equal("Last checked: " + config.LastCheckForUpdate, Find<Label>(dialog, "lastCheckLabel").Text);
                }

                EditAddress("http://localhost:8089/other.xml", "okButton");
                // Reload drops the in-memory value, so this passes only if OK's handler saved the
                // address.
                AppSettings.Default.Reload();
                Assert.Equal("http://localhost:8089/other.xml", AppSettings.Default.UpdateUrl);
            }
            finally
            {
                AppSettings.Default.UpdateUrl = original;
                AppSettings.Default.Save();
            }
        }

        [Fact]
        public void CancelKeepsTheOldAddress()
        {
            string original = AppSettings.Default.UpdateUrl;
            EditAddress("http://localhost:8089/other.xml", "cancelButton");
            // Cancel has no Click handler, so the in-memory setting still holds the old address.
            Assert.Equal(original, AppSettings.Default.UpdateUrl);
        }
    }
}
