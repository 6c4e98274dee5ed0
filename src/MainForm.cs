/*
 * Shows the installed products and their update status in a grid, and keeps one persisted setting,
 * the time of the last update check, in an XML file. Config.Load reads that file into a new
 * Config, and Save writes it back. MainForm fills its binding list from Program.SummaryData both
 * when it loads and whenever Program raises OnUpdateDone, which may happen off the UI thread.
 * Clicking a row's action link opens a details window, and the Settings link or gear icon opens a
 * modal settings dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using CyvaRio.Properties;

namespace VeltaLin
{
    public class Config
    {
        public DateTime LastCheckForUpdate { get; set; }

        /// <summary>
        /// Builds the path once per process: config.xml inside a fixed subfolder of the user's
        /// local application data folder.
        /// </summary>
        static Config()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Filename = Path.Combine(folder, "Contoso Labs", "Contoso Updater", "config.xml");
        }

        public static readonly string Filename;

        /// <summary>
        /// Returns defaults when the file is missing, and also when any exception is thrown while
        /// reading or deserializing it, so a corrupt file never stops startup.
        /// </summary>
        public static Config Load()
        {
            var config = new Config();
            if (File.Exists(Filename))
            {
                try
                {
                    var serializer = new XmlSerializer(config.GetType());
                    using (var fs = new FileStream(Filename, FileMode.Open, FileAccess.Read))
                    {
                        config = (Config)serializer.Deserialize(fs);
                        fs.Close();
                    }
                }
                catch
                {
                    config = new Config();
                }
            }

            return config;
        }

        /// <summary>
        /// Writes to a ".new" sibling first, so the existing file is only replaced once
        /// serialization has finished. A failure while serializing leaves the old file in place.
        /// File.Delete does not throw when the file does not exist yet.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Filename));
            using (var fs = new FileStream(Filename + ".new", FileMode.Create, FileAccess.Write))
            {
                var serializer = new XmlSerializer(GetType());
                serializer.Serialize(fs, this);
                fs.Close();
            }

            File.Delete(Filename);
            File.Move(Filename + ".new", Filename);
        }
    }

    public class MainForm : Form
    {
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern int SetForegroundWindow(int hWnd);

        public BindingList<Summary> DataList;

        private IContainer components;
        private PictureBox pictureBox1;
        private Label label1;
        private Label label2;
        private LinkLabel checkLink;
        private DataGridView dataGridView1;
        private LinkLabel settingsLink;
        private BindingSource summaryBindingSource;
        private ImageList imageList1;
        private MyProgressBar progressBar;
        private BackgroundWorker backgroundWorker1;
        private PictureBox pictureBox2;
        private DataGridViewLinkColumn action2Column;
        private ToolTip toolTip1;
        private DataGridViewTextBoxColumn productDataGridViewTextBoxColumn;
        private DataGridViewImageColumn StatusIcon;
        private DataGridViewTextBoxColumn Status;
        private DataGridViewLinkColumn action1Column;
        private DataGridViewCheckBoxColumn checkForUpdatesDataGridViewCheckBoxColumn;
        private DataGridViewTextBoxColumn aUProductDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn aUAvailableDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn updateAvailableDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn Column1;

        /// <summary>
        /// DataList must exist before the grid is bound to it. Setting DataSource after
        /// InitializeComponent replaces the designer's summaryBindingSource with this list.
        /// </summary>
        public MainForm()
        {
            DataList = new BindingList<Summary>();
            InitializeComponent();
            Summary.ParentForm = this;
            dataGridView1.DataSource = DataList;

            Program.OnUpdateDone += DoneCheck;
        }

        /// <summary>
        /// Runs from the UI thread or from Program's completion event. Calls from other threads are
        /// re-run on the UI thread through Invoke. It adds only the summaries that are not already
        /// in DataList, so calling it repeatedly does not duplicate rows.
        /// </summary>
        private void DoneCheck()
        {
            if (this.InvokeRequired)
            {

                this.Invoke((MethodInvoker)delegate ()
                {
                    DoneCheck();
                });
                return;
            }
            else
            {
                progressBar.Animate = false;
                foreach (var sum in Program.SummaryData.Values)
                {
                    if (!DataList.Contains(sum))
                    {
                        DataList.Add(sum);
                    }
                }
            }
            checkLink.Enabled = true;
        }

        /// <summary>
        /// DoneCheck re-enables checkLink here, so the link is disabled last, after the check has
        /// started. The list is rebuilt from the refreshed product data before any results arrive.
        /// </summary>
        private void CheckForUpdates()
        {
            DataList.Clear();
            Program.RefreshProductList();
            DoneCheck();
            progressBar.Value = 0;
            progressBar.Animate = true;

            Program.CheckForUpdates();

            checkLink.Enabled = false;
        }

        private void Download(Summary sum)
        {
            MoreInfo info = new MoreInfo(sum);
            info.Show();
        }

        /// <summary>
        /// Restores a minimized window before raising it. SetForegroundWindow receives the handle
        /// cast to int.
        /// </summary>
        public void MakeVisible()
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate ()
                {
                    MakeVisible();
                });
                return;
            }

            if (this.WindowState == FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Normal;
            }

            this.Focus();
            this.BringToFront();
            SetForegroundWindow((int)this.Handle);
        }

        private void EditSettings()
        {
            // Shown modally and disposed when it closes.
            using (var settings = new Settings())
            {
                settings.ShowDialog();
            }
        }

        #region Windows Forms Event Handlers

        private void LoadData()
        {
            DoneCheck();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            LoadData();
            CheckForUpdates();
        }

        private void checkLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CheckForUpdates();
        }


        private void settingsLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EditSettings();
        }

        /// <summary>
        /// Clearing every new selection keeps rows from ever appearing highlighted.
        /// </summary>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            dataGridView1.ClearSelection();
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for the header row. Only clicks in the "action1Column" link column
            // act, and they open a non-modal MoreInfo window for that row.
            if (e.RowIndex >= 0)
            {
                Summary sum = DataList.ElementAt(e.RowIndex);

                if (sum != null)
                {
                    if (this.dataGridView1.Columns[e.ColumnIndex].Name == "action1Column")
                    {
                        Download(sum);
                    }
                }
            }
        }

        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Chooses the row's icon by index in imageList1. For example, with four images, a
            // StatusIcon of 1 shows "warning16.png", while 4 or higher falls back to image 3,
            // "stop.png".
            if (e.RowIndex >= 0 && this.dataGridView1.Columns[e.ColumnIndex].Name == "StatusIcon")
            {
                Summary sum = DataList.ElementAt(e.RowIndex);

                if (sum != null && sum.StatusIcon < imageList1.Images.Count)
                {
                    e.Value = imageList1.Images[sum.StatusIcon];
                }
                else
                {
                    e.Value = imageList1.Images[3];
                }
            }

        }

        private void pictureBox2_Click(object sender, EventArgs e)
        {
            EditSettings();
        }

        /// <summary>
        /// Only the StatusIcon and Status columns get the row's tooltip. Other cells keep the
        /// grid's default text.
        /// </summary>
        private void dataGridView1_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            DataGridViewColumn c = dataGridView1.Columns[e.ColumnIndex];

            if (c != null)
            {
                if (c.Name == "StatusIcon" || c.Name == "Status")
                {
                    if (e.RowIndex >= 0)
                    {
                        Summary sum = DataList.ElementAt(e.RowIndex);

                        if (sum != null)
                        {
                            e.ToolTipText = sum.ToolTipText;
                        }
                    }
                }
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AutoGenerateColumns is off, so only these columns appear. The hidden columns still bind
        /// Summary properties. The constructor later swaps the grid's DataSource for DataList.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.label1 = new Label();
            this.label2 = new Label();
            this.checkLink = new LinkLabel();
            this.dataGridView1 = new DataGridView();
            this.productDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.StatusIcon = new DataGridViewImageColumn();
            this.Status = new DataGridViewTextBoxColumn();
            this.action1Column = new DataGridViewLinkColumn();
            this.checkForUpdatesDataGridViewCheckBoxColumn = new DataGridViewCheckBoxColumn();
            this.aUProductDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.aUAvailableDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.updateAvailableDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.summaryBindingSource = new BindingSource(this.components);
            this.settingsLink = new LinkLabel();
            this.imageList1 = new ImageList(this.components);
            this.pictureBox1 = new PictureBox();
            this.backgroundWorker1 = new BackgroundWorker();
            this.pictureBox2 = new PictureBox();
            this.progressBar = new MyProgressBar();
            this.toolTip1 = new ToolTip(this.components);
            ((ISupportInitialize)this.dataGridView1).BeginInit();
            ((ISupportInitialize)this.summaryBindingSource).BeginInit();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            ((ISupportInitialize)this.pictureBox2).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 16F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(88, 37);
            this.label1.Name = "label1";
            this.label1.Size = new Size(153, 26);
            this.label1.TabIndex = 3;
            this.label1.Text = "Contoso Updater";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(12, 93);
            this.label2.Name = "label2";
            this.label2.Size = new Size(124, 17);
            this.label2.TabIndex = 4;
            this.label2.Text = "Installed Products:";
            // 
            // checkLink
            // 
            this.checkLink.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.checkLink.AutoSize = true;
            this.checkLink.Location = new Point(637, 482);
            this.checkLink.Name = "checkLink";
            this.checkLink.Size = new Size(121, 13);
            this.checkLink.TabIndex = 5;
            this.checkLink.TabStop = true;
            this.checkLink.Text = "Check for Updates Now";
            this.checkLink.VisitedLinkColor = Color.Blue;
            this.checkLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.checkLink_LinkClicked);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.BackgroundColor = Color.White;
            this.dataGridView1.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.dataGridView1.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
                this.productDataGridViewTextBoxColumn,
                this.StatusIcon,
                this.Status,
                this.action1Column,
                this.checkForUpdatesDataGridViewCheckBoxColumn,
                this.aUProductDataGridViewTextBoxColumn,
                this.aUAvailableDataGridViewTextBoxColumn,
                this.updateAvailableDataGridViewTextBoxColumn,
                this.Column1});
            this.dataGridView1.DataSource = this.summaryBindingSource;
            this.dataGridView1.Location = new Point(12, 119);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.ShowEditingIcon = false;
            this.dataGridView1.ShowRowErrors = false;
            this.dataGridView1.Size = new Size(746, 346);
            this.dataGridView1.TabIndex = 7;
            this.dataGridView1.CellContentClick += new DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.dataGridView1.CellFormatting += new DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
            this.dataGridView1.CellToolTipTextNeeded += new DataGridViewCellToolTipTextNeededEventHandler(this.dataGridView1_CellToolTipTextNeeded);
            this.dataGridView1.SelectionChanged += new EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // productDataGridViewTextBoxColumn
            // 
            this.productDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.productDataGridViewTextBoxColumn.DataPropertyName = "Product";
            this.productDataGridViewTextBoxColumn.HeaderText = "Product";
            this.productDataGridViewTextBoxColumn.MinimumWidth = 20;
            this.productDataGridViewTextBoxColumn.Name = "productDataGridViewTextBoxColumn";
            this.productDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // StatusIcon
            // 
            this.StatusIcon.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.StatusIcon.DataPropertyName = "StatusIcon";
            this.StatusIcon.HeaderText = "";
            this.StatusIcon.MinimumWidth = 20;
            this.StatusIcon.Name = "StatusIcon";
            this.StatusIcon.ReadOnly = true;
            this.StatusIcon.Width = 20;
            // 
            // Status
            // 
            this.Status.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.Status.DataPropertyName = "Status";
            this.Status.HeaderText = "Status";
            this.Status.MinimumWidth = 225;
            this.Status.Name = "Status";
            this.Status.ReadOnly = true;
            this.Status.Width = 225;
            // 
            // action1Column
            // 
            this.action1Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.action1Column.DataPropertyName = "Action1";
            this.action1Column.HeaderText = "Action(s)";
            this.action1Column.MinimumWidth = 150;
            this.action1Column.Name = "action1Column";
            this.action1Column.ReadOnly = true;
            this.action1Column.Resizable = DataGridViewTriState.True;
            this.action1Column.SortMode = DataGridViewColumnSortMode.Automatic;
            this.action1Column.VisitedLinkColor = Color.Blue;
            this.action1Column.Width = 150;
            // 
            // checkForUpdatesDataGridViewCheckBoxColumn
            // 
            this.checkForUpdatesDataGridViewCheckBoxColumn.DataPropertyName = "CheckForUpdates";
            this.checkForUpdatesDataGridViewCheckBoxColumn.HeaderText = "CheckForUpdates";
            this.checkForUpdatesDataGridViewCheckBoxColumn.Name = "checkForUpdatesDataGridViewCheckBoxColumn";
            this.checkForUpdatesDataGridViewCheckBoxColumn.ReadOnly = true;
            this.checkForUpdatesDataGridViewCheckBoxColumn.Visible = false;
            // 
            // aUProductDataGridViewTextBoxColumn
            // 
            this.aUProductDataGridViewTextBoxColumn.DataPropertyName = "AUProduct";
            this.aUProductDataGridViewTextBoxColumn.HeaderText = "AUProduct";
            this.aUProductDataGridViewTextBoxColumn.Name = "aUProductDataGridViewTextBoxColumn";
            this.aUProductDataGridViewTextBoxColumn.ReadOnly = true;
            this.aUProductDataGridViewTextBoxColumn.Visible = false;
            // 
            // aUAvailableDataGridViewTextBoxColumn
            // 
            this.aUAvailableDataGridViewTextBoxColumn.DataPropertyName = "AUAvailable";
            this.aUAvailableDataGridViewTextBoxColumn.HeaderText = "AUAvailable";
            this.aUAvailableDataGridViewTextBoxColumn.Name = "aUAvailableDataGridViewTextBoxColumn";
            this.aUAvailableDataGridViewTextBoxColumn.ReadOnly = true;
            this.aUAvailableDataGridViewTextBoxColumn.Visible = false;
            // 
            // updateAvailableDataGridViewTextBoxColumn
            // 
            this.updateAvailableDataGridViewTextBoxColumn.DataPropertyName = "UpdateAvailable";
            this.updateAvailableDataGridViewTextBoxColumn.HeaderText = "UpdateAvailable";
            this.updateAvailableDataGridViewTextBoxColumn.Name = "updateAvailableDataGridViewTextBoxColumn";
            this.updateAvailableDataGridViewTextBoxColumn.ReadOnly = true;
            this.updateAvailableDataGridViewTextBoxColumn.Visible = false;
            // 
            // Column1
            // 
            this.Column1.DataPropertyName = "Product";
            this.Column1.HeaderText = "Column1";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.Visible = false;
            // 
            // summaryBindingSource
            // 
            this.summaryBindingSource.DataSource = typeof(Summary);
            // 
            // settingsLink
            // 
            this.settingsLink.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.settingsLink.AutoSize = true;
            this.settingsLink.Location = new Point(37, 482);
            this.settingsLink.Name = "settingsLink";
            this.settingsLink.Size = new Size(45, 13);
            this.settingsLink.TabIndex = 8;
            this.settingsLink.TabStop = true;
            this.settingsLink.Text = "Settings";
            this.settingsLink.VisitedLinkColor = Color.Blue;
            this.settingsLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.settingsLink_LinkClicked);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "normal16.png");
            this.imageList1.Images.SetKeyName(1, "warning16.png");
            this.imageList1.Images.SetKeyName(2, "refresh.png");
            this.imageList1.Images.SetKeyName(3, "stop.png");
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new Point(22, 23);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(58, 51);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.pictureBox2.Image = Resources.Enabled_gear_16;
            this.pictureBox2.Location = new Point(14, 481);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new Size(19, 19);
            this.pictureBox2.TabIndex = 15;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.Click += new EventHandler(this.pictureBox2_Click);
            // 
            // progressBar
            // 
            this.progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.progressBar.Animate = false;
            this.progressBar.Location = new Point(0, 1);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(772, 2);
            this.progressBar.TabIndex = 14;
            // 
            // toolTip1
            // 
            this.toolTip1.IsBalloon = true;
            this.toolTip1.ToolTipIcon = ToolTipIcon.Error;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(773, 513);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.settingsLink);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.checkLink);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Contoso Updater";
            this.Load += new EventHandler(this.MainForm_Load);
            ((ISupportInitialize)this.dataGridView1).EndInit();
            ((ISupportInitialize)this.summaryBindingSource).EndInit();
            ((ISupportInitialize)this.pictureBox1).EndInit();
            ((ISupportInitialize)this.pictureBox2).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
