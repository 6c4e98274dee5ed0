/*
 * Tests the update check from registry to results. TestSupport writes products into the registry
 * and a feed file that UpdateUrl names. RefreshProductList and CheckForUpdates then run, and
 * results are read from SummaryData or from the main window's grid. The check runs on a background
 * thread, so CheckAndWait blocks on OnUpdateDone for up to ten seconds.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VeltaLin;
using Xunit;

namespace ContosoUpdater.Tests
{
    public class CheckTests : TestSupport
    {
        [Fact]
        public void MainWindowChecksOnLoadAndListsTheResult()
        {
            AddProduct("paint", "Contoso Paint", "1.0.0");
            UseFeed("paint", "1.2.0");
            // The check's saved time must be at or after this moment, which the last assertion
            // tests after a one-second margin.
            DateTime started = DateTime.Now.AddSeconds(-1);
            // The first check on a machine, before the config's folder exists.
            string configFolder = System.IO.Path.GetDirectoryName(Config.Filename);
            // Removing the folder makes the check's Config.Save run where its folder is missing,
            // so the final Config.Load assertion covers that case.
            if (System.IO.Directory.Exists(configFolder))
            {
                System.IO.Directory.Delete(configFolder, true);
            }

            // Each starts at the opposite of the expected value, so the assertions fail if this
            // handler never runs.
            bool linkWhileChecking = true, barWhileChecking = false;
            // Subscribed before the window's own handler, so it sees the window as the check left it.
            Program.OnUpdateDone += () =>
            {
                // This runs on the checking thread before the window reacts to the event, so it
                // captures the window mid-check: link disabled, bar animating.
                linkWhileChecking = Find<LinkLabel>(Summary.ParentForm, "checkLink").Enabled;
                barWhileChecking = Find<MyProgressBar>(Summary.ParentForm, "progressBar").Animate;
            };
            using (MainForm form = ShowMainForm())
            {
                var link = Find<LinkLabel>(form, "checkLink");
                // The link becoming enabled again marks the end of the check and of the window's
                // handling of it.
                Pump(() => link.Enabled);
                Assert.False(linkWhileChecking);
                Assert.True(barWhileChecking);
                Assert.False(Find<MyProgressBar>(form, "progressBar").Animate);
                var grid = Find<DataGridView>(form, "dataGridView1");
                // Assert.Single checks that there is exactly one row and returns it for the cell
                // checks.
                DataGridViewRow row = Assert.Single(grid.Rows.Cast<DataGridViewRow>());
                Assert.Equal("Contoso Paint", row.Cells["productDataGridViewTextBoxColumn"].FormattedValue);
                Assert.Equal("Update available: 1.2.0", row.Cells["Status"].FormattedValue);
                Assert.Equal("Download", row.Cells["action1Column"].FormattedValue);
                // The tooltip is not read from a cell, so it is checked on the form's data list.
                Assert.Equal("Installed 1.0.0, available 1.2.0", form.DataList[0].ToolTipText);

                // The grid formats the header cell too, with row index -1.
                var header = new DataGridViewCellFormattingEventArgs(grid.Columns["StatusIcon"].Index, -1, null, typeof(System.Drawing.Image), new DataGridViewCellStyle());
                // The asserted null Value shows that formatting a header cell, with no data row
                // behind it, sets no image.
                Raise(grid, "OnCellFormatting", header);
                Assert.Null(header.Value);
            }

            Assert.True(Config.Load().LastCheckForUpdate >= started);
        }

        private static void CheckAndWait()
        {
            using (var done = new ManualResetEventSlim())
            {
                // The handler is subscribed before the check starts, so even a check that finishes
                // at once still sets the event.
                Program.OnUpdateDone += done.Set;
                Program.CheckForUpdates();
                // Wait returns false after ten seconds without a signal, which fails the test.
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            }
        }

        [Fact]
        public void CheckSetsEachProductsStatusFromTheFeed()
        {
            AddProduct("newer", "Newer", "1.9.0");
            AddProduct("same", "Same", "2.0.0");
            AddProduct("unlisted", "Unlisted", "1.0.0");
            AddProduct("skipped", "Skipped", "1.0.0", check: false);
            // For newer, Version compares 1.10.0 and 1.9.0 part by part, so 10 > 9 gives an
            // update, whereas text order would put 1.10.0 first. For same, equal versions mean up
            // to date. Unlisted is absent from the feed. Skipped is listed at 9.0.0 but has
            // CheckForUpdates 0, so Check never visits it.
            UseFeed("newer", "1.10.0", "same", "2.0.0", "skipped", "9.0.0");

            Program.RefreshProductList();
            // Before any check, RefreshProductList gives a checked product the status Checking...
            // and icon 2.
            Assert.Equal("Checking...", Program.SummaryData["newer"].Status);
            Assert.Equal(2, Program.SummaryData["newer"].StatusIcon);
            CheckAndWait();

            Summary newer = Program.SummaryData["newer"];
            Assert.Equal(1, newer.StatusIcon);
            Assert.Equal("Update available: 1.10.0", newer.Status);
            Assert.Equal("Download", newer.Action1);
            // UseFeed names each installer id-version.msi, so the feed's url attribute ends this
            // way.
            Assert.EndsWith("newer-1.10.0.msi", newer.UpdateAvailable);
            Assert.Equal("Installed 1.9.0, available 1.10.0", newer.ToolTipText);

            Summary same = Program.SummaryData["same"];
            Assert.Equal(0, same.StatusIcon);
            Assert.Equal("Up to date", same.Status);
            Assert.Null(same.UpdateAvailable);
            Assert.Null(same.Action1);

            Summary unlisted = Program.SummaryData["unlisted"];
            Assert.Equal(3, unlisted.StatusIcon);
            Assert.Equal("Not on the update server", unlisted.Status);
            // With no feed entry, entry?.Attribute yields null, so AUAvailable stays null.
            Assert.Null(unlisted.AUAvailable);

            Summary skipped = Program.SummaryData["skipped"];
            Assert.Equal(3, skipped.StatusIcon);
            Assert.Equal("Not checked", skipped.Status);
            // The skipped product keeps the values RefreshProductList gave it, despite its newer
            // feed entry.
            Assert.Null(skipped.AUAvailable);
        }

        [Fact]
        public void UnreadableFeedMarksEachCheckedProductAsFailed()
        {
            AddProduct("paint", "Contoso Paint", "1.0.0");
            AddProduct("skipped", "Skipped", "1.0.0", check: false);
            // The text is not XML, so XDocument.Load throws and the catch marks every checked
            // product.
            UseFeedText("not a feed");

            Program.RefreshProductList();
            CheckAndWait();

            Summary paint = Program.SummaryData["paint"];
            Assert.Equal(3, paint.StatusIcon);
            Assert.Equal("Could not check for updates", paint.Status);
            // The tooltip carries the exception's message.
            Assert.NotEmpty(paint.ToolTipText);
            // The failure path changes only the products that Check selected, so the unchecked one
            // keeps Not checked.
            Assert.Equal("Not checked", Program.SummaryData["skipped"].Status);
        }
    }
}
