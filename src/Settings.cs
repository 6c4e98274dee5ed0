/*
 * Dialog that edits the application's UpdateUrl setting and shows when updates were last checked,
 * as read from Config. Both buttons close it through their DialogResult. Only OK has a Click
 * handler, which writes the text box into the settings and saves them, so Cancel leaves the stored
 * address unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VeltaLin
{
    /// <summary>
    /// The settings dialog: the update server's address and when updates were last checked.
    /// </summary>
    public class Settings : Form
    {
        private Label urlLabel;
        private TextBox urlTextBox;
        private Label lastCheckLabel;
        private Button okButton;
        private Button cancelButton;

        public Settings()
        {
            InitializeComponent();
            urlTextBox.Text = CyvaRio.Properties.Settings.Default.UpdateUrl;
            DateTime last = Config.Load().LastCheckForUpdate;
            // DateTime.MinValue, the default of an unset DateTime, is shown as Never.
            lastCheckLabel.Text = "Last checked: " + (last == DateTime.MinValue ? "Never" : last.ToString());
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            CyvaRio.Properties.Settings.Default.UpdateUrl = urlTextBox.Text;
            CyvaRio.Properties.Settings.Default.Save();
        }

        private void InitializeComponent()
        {
            this.urlLabel = new Label();
            this.urlTextBox = new TextBox();
            this.lastCheckLabel = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // urlLabel
            // 
            this.urlLabel.AutoSize = true;
            this.urlLabel.Location = new Point(12, 15);
            this.urlLabel.Name = "urlLabel";
            this.urlLabel.TabIndex = 0;
            this.urlLabel.Text = "Update server:";
            // 
            // urlTextBox
            // 
            this.urlTextBox.Location = new Point(100, 12);
            this.urlTextBox.Name = "urlTextBox";
            this.urlTextBox.Size = new Size(312, 20);
            this.urlTextBox.TabIndex = 1;
            // 
            // lastCheckLabel
            // 
            this.lastCheckLabel.AutoSize = true;
            this.lastCheckLabel.Location = new Point(12, 45);
            this.lastCheckLabel.Name = "lastCheckLabel";
            this.lastCheckLabel.TabIndex = 2;
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(256, 75);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(337, 75);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            // 
            // Settings
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(424, 110);
            this.Controls.Add(this.urlLabel);
            this.Controls.Add(this.urlTextBox);
            this.Controls.Add(this.lastCheckLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Settings";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
