using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace VeltaLin
{
    /// <summary>
    /// One installed product, as one row of the main window's grid.
    /// </summary>
    public class Summary : INotifyPropertyChanged
    {
        /// <summary>
        /// The window whose thread raises PropertyChanged, so that the grid repaints a row that
        /// the background check changes.
        /// </summary>
        public static MainForm ParentForm;

        private string product;
        private string version;
        private string auProduct;
        private bool checkForUpdates;
        private string auAvailable;
        private string updateAvailable;
        private int statusIcon;
        private string status;
        private string action1;
        private string toolTipText;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Product { get => product; set => Set(ref product, value); }

        /// <summary>The installed version.</summary>
        public string Version { get => version; set => Set(ref version, value); }

        /// <summary>The product's id on the update server.</summary>
        public string AUProduct { get => auProduct; set => Set(ref auProduct, value); }

        public bool CheckForUpdates { get => checkForUpdates; set => Set(ref checkForUpdates, value); }

        /// <summary>The version the update server lists, or null.</summary>
        public string AUAvailable { get => auAvailable; set => Set(ref auAvailable, value); }

        /// <summary>The installer's address when AUAvailable is newer than Version, else null.</summary>
        public string UpdateAvailable { get => updateAvailable; set => Set(ref updateAvailable, value); }

        /// <summary>0 up to date, 1 update available, 2 checking, 3 not checked or failed.</summary>
        public int StatusIcon { get => statusIcon; set => Set(ref statusIcon, value); }

        public string Status { get => status; set => Set(ref status, value); }

        public string Action1 { get => action1; set => Set(ref action1, value); }

        public string ToolTipText { get => toolTipText; set => Set(ref toolTipText, value); }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            if (ParentForm != null && ParentForm.InvokeRequired)
            {
                ParentForm.Invoke((MethodInvoker)delegate ()
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                });
            }
            else
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
