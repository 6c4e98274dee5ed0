using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;

namespace VeltaLin
{
    public static class Program
    {
        /// <summary>
        /// The loopback port on which the running instance listens for later starts.
        /// </summary>
        private const int InstancePort = 47089;

        /// <summary>
        /// The installed products, keyed by AUProduct; empty before the first refresh.
        /// </summary>
        public static Dictionary<string, Summary> SummaryData = new Dictionary<string, Summary>();

        /// <summary>
        /// Raised on the checking thread when a check has finished.
        /// </summary>
        public static event Action OnUpdateDone;

        [STAThread]
        public static void Main()
        {
            if (!ListenForLaterStarts())
            {
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }

        /// <summary>
        /// Listens on the instance port and brings the window to the front for each connection.
        /// When another instance holds the port, tells it to come forward and returns false.
        /// </summary>
        public static bool ListenForLaterStarts()
        {
            var listener = new TcpListener(IPAddress.Loopback, InstancePort);
            try
            {
                listener.Start();
            }
            catch (SocketException)
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, InstancePort);
                }
                return false;
            }

            new Thread(() =>
            {
                while (true)
                {
                    listener.AcceptTcpClient().Close();
                    Summary.ParentForm.MakeVisible();
                }
            }) { IsBackground = true }.Start();
            return true;
        }

        /// <summary>
        /// Re-reads the installed products from the registry.
        /// </summary>
        public static void RefreshProductList()
        {
            SummaryData.Clear();
            using (RegistryKey root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Contoso Labs"))
            {
                if (root == null)
                {
                    return;
                }

                foreach (string id in root.GetSubKeyNames())
                {
                    using (RegistryKey key = root.OpenSubKey(id))
                    {
                        bool check = (int)key.GetValue("CheckForUpdates", 1) != 0;
                        SummaryData[id] = new Summary
                        {
                            Product = (string)key.GetValue("ProductName"),
                            Version = (string)key.GetValue("Version"),
                            AUProduct = id,
                            CheckForUpdates = check,
                            StatusIcon = check ? 2 : 3,
                            Status = check ? "Checking..." : "Not checked",
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once; a background thread reads the update feed, sets each checked
        /// product's status, saves the time of the check and raises OnUpdateDone.
        /// </summary>
        public static void CheckForUpdates()
        {
            new Thread(Check) { IsBackground = true }.Start();
        }

        private static void Check()
        {
            List<Summary> products = SummaryData.Values.Where(s => s.CheckForUpdates).ToList();
            try
            {
                List<XElement> feed = XDocument.Load(CyvaRio.Properties.Settings.Default.UpdateUrl).Root.Elements("product").ToList();
                foreach (Summary sum in products)
                {
                    XElement entry = feed.FirstOrDefault(p => (string)p.Attribute("id") == sum.AUProduct);
                    sum.AUAvailable = (string)entry?.Attribute("version");
                    if (entry == null)
                    {
                        sum.StatusIcon = 3;
                        sum.Status = "Not on the update server";
                    }
                    else if (new Version(sum.AUAvailable) > new Version(sum.Version))
                    {
                        sum.UpdateAvailable = (string)entry.Attribute("url");
                        sum.StatusIcon = 1;
                        sum.Status = "Update available: " + sum.AUAvailable;
                        sum.Action1 = "Download";
                        sum.ToolTipText = "Installed " + sum.Version + ", available " + sum.AUAvailable;
                    }
                    else
                    {
                        sum.StatusIcon = 0;
                        sum.Status = "Up to date";
                    }
                }
            }
            catch (Exception e)
            {
                foreach (Summary sum in products)
                {
                    sum.StatusIcon = 3;
                    sum.Status = "Could not check for updates";
                    sum.ToolTipText = e.Message;
                }
            }

            Config config = Config.Load();
            config.LastCheckForUpdate = DateTime.Now;
            config.Save();

            OnUpdateDone?.Invoke();
        }
    }
}
