/*
 * Tests the download path through MoreInfo. UseFeed writes installers into the temporary folder
 * and lists them as file URIs, which WebClient copies into the Downloads folder under the user
 * profile. Pump waits for resultLabel's final text. Saved files are deleted before and after each
 * test, since that folder outlives the test's own temporary one.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VeltaLin;
using Xunit;

namespace ContosoUpdater.Tests
{
    public class DownloadTests : TestSupport
    {
        private static readonly string Downloads = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

        [Fact]
        public void ActionLinkOpensMoreInfoWhoseLinkSavesTheInstaller()
        {
            AddProduct("paint", "Contoso Paint", "1.0.0");
            UseFeed("paint", "1.2.0");
            string saved = Path.Combine(Downloads, "paint-1.2.0.msi");
            // Deleting the file first keeps one from an earlier run from satisfying the content
            // check, and File.Delete does nothing when the file is absent.
            File.Delete(saved);

            using (MainForm form = ShowMainForm())
            {
                Pump(() => Find<LinkLabel>(form, "checkLink").Enabled);
                var grid = Find<DataGridView>(form, "dataGridView1");
                // Clicking the Download cell of the only row is expected to open MoreInfo, which
                // is then looked up among the open forms.
                Raise(grid, "OnCellContentClick", new DataGridViewCellEventArgs(grid.Columns["action1Column"].Index, 0));

                using (MoreInfo info = Application.OpenForms.OfType<MoreInfo>().Single())
                {
                    var link = Find<LinkLabel>(info, "downloadLink");
                    Assert.True(link.Visible);
                    Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                    var result = Find<Label>(info, "resultLabel");
                    // This waits for the completion handler's text, since the download finishes
                    // asynchronously.
                    Pump(() => result.Text.StartsWith("Saved"));
                    Assert.Equal("Saved to " + saved, result.Text);
                }
            }

            // The content matches what UseFeed wrote for this product: "installer of " followed by
            // its id.
            Assert.Equal("installer of paint", File.ReadAllText(saved));
            File.Delete(saved);
        }

        [Fact]
        public void FailedDownloadSaysWhatFailed()
        {
            // The address names a file that was never written, so the download fails, and its
            // non-null UpdateAvailable makes the link visible.
            var sum = new Summary { Product = "Contoso Paint", UpdateAvailable = new Uri(Path.Combine(Folder, "missing.msi")).ToString() };
            using (var info = new MoreInfo(sum))
            {
                info.Show();
                var link = Find<LinkLabel>(info, "downloadLink");
                Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                var result = Find<Label>(info, "resultLabel");
                Pump(() => result.Text.StartsWith("Download failed: "));
                // The link is enabled again after a failure as well as after a success.
                Assert.True(link.Enabled);
            }

            // Removes any file the failed download left under that name.
            File.Delete(Path.Combine(Downloads, "missing.msi"));
        }
    }
}
