/*
 * Shows one Summary's product name, installed and available versions and status. It offers a
 * download link only when the summary carries an installer address. Clicking the link names a file
 * after the last segment of that address's path and starts an asynchronous WebClient download into
 * the Downloads folder under the user profile. It reports progress and the outcome in resultLabel.
 * The link stays disabled from the click until the completion handler runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace VeltaLin
{
    /// <summary>
    /// Details of one product, with a link that downloads its update.
    /// </summary>
    public class MoreInfo : Form
    {
        private readonly Summary summary;

        private Label productLabel;
        private Label versionLabel;
        private Label statusLabel;
        private LinkLabel downloadLink;
        private Label resultLabel;

        public MoreInfo(Summary sum)
        {
            summary = sum;
            InitializeComponent();
            productLabel.Text = sum.Product;
            // AUAvailable is null until a check finds the product in the feed, so this line then
            // reads "unknown".
            versionLabel.Text = "Installed version: " + sum.Version + Environment.NewLine
                + "Available version: " + (sum.AUAvailable ?? "unknown");
            statusLabel.Text = sum.Status;
            // Check sets UpdateAvailable only when the feed's version is newer than the installed
            // one, so the link is hidden for products that are up to date, unlisted or unchecked.
            downloadLink.Visible = sum.UpdateAvailable != null;
        }

        /// <summary>
        /// Saves the installer into the user's Downloads folder without blocking the window.
        /// </summary>
        private void downloadLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var source = new Uri(summary.UpdateAvailable);
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            Directory.CreateDirectory(folder);
            // For example, an address ending in /paint-1.2.0.msi gives LocalPath's file name
            // paint-1.2.0.msi, saved directly in Downloads.
            string file = Path.Combine(folder, Path.GetFileName(source.LocalPath));

            var client = new WebClient();
            // The handler captures the client so that it can dispose it after either outcome, and
            // it re-enables the link even when the download failed.
            client.DownloadFileCompleted += delegate (object s, AsyncCompletedEventArgs done)
            {
                resultLabel.Text = done.Error == null ? "Saved to " + file : "Download failed: " + done.Error.Message;
                downloadLink.Enabled = true;
                client.Dispose();
            };
            // Disabling the link before starting keeps a second click from starting another
            // download into the same file while this one runs.
            downloadLink.Enabled = false;
            resultLabel.Text = "Downloading...";
            client.DownloadFileAsync(source, file);
        }

        private void InitializeComponent()
        {
            this.productLabel = new Label();
            this.versionLabel = new Label();
            this.statusLabel = new Label();
            this.downloadLink = new LinkLabel();
            this.resultLabel = new Label();
            this.SuspendLayout();
            // 
            // productLabel
            // 
            this.productLabel.AutoSize = true;
            this.productLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.productLabel.Location = new Point(12, 12);
            this.productLabel.Name = "productLabel";
            this.productLabel.TabIndex = 0;
            // 
            // versionLabel
            // 
            this.versionLabel.AutoSize = true;
            this.versionLabel.Location = new Point(12, 45);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.TabIndex = 1;
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new Point(12, 80);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.TabIndex = 2;
            // 
            // downloadLink
            // 
            this.downloadLink.AutoSize = true;
            this.downloadLink.Location = new Point(12, 105);
            this.downloadLink.Name = "downloadLink";
            this.downloadLink.TabIndex = 3;
            this.downloadLink.TabStop = true;
            this.downloadLink.Text = "Download";
            this.downloadLink.VisitedLinkColor = Color.Blue;
            this.downloadLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.downloadLink_LinkClicked);
            // 
            // resultLabel
            // 
            this.resultLabel.Location = new Point(12, 130);
            this.resultLabel.Name = "resultLabel";
            this.resultLabel.Size = new Size(400, 40);
            this.resultLabel.TabIndex = 4;
            // 
            // MoreInfo
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(424, 180);
            this.Controls.Add(this.productLabel);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.downloadLink);
            this.Controls.Add(this.resultLabel);
            this.Name = "MoreInfo";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "More Information";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
