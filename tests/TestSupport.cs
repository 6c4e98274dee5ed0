using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using VeltaLin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ContosoUpdater.Tests
{
    /// <summary>
    /// Installs products into the registry (the README's test command points Mono at an empty
    /// one) and writes an update feed into a temporary folder, which UpdateUrl then names.
    /// </summary>
    public abstract class TestSupport
    {
        protected const string ProductsKey = @"SOFTWARE\Contoso Labs";
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        protected TestSupport()
        {
            Directory.CreateDirectory(Folder);
            Registry.LocalMachine.DeleteSubKeyTree(ProductsKey, false);
            typeof(Program).GetField("OnUpdateDone", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Summary.ParentForm = null;
        }

        protected static void AddProduct(string id, string name, string version, bool check = true)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductsKey + @"\" + id))
            {
                key.SetValue("ProductName", name);
                key.SetValue("Version", version);
                if (!check)
                {
                    key.SetValue("CheckForUpdates", 0, RegistryValueKind.DWord);
                }
            }
        }

        /// <summary>
        /// Writes the feed and an installer for each listed product, and points UpdateUrl at it.
        /// </summary>
        protected void UseFeed(params string[] idAndVersion)
        {
            string products = "";
            for (int i = 0; i < idAndVersion.Length; i += 2)
            {
                string installer = Path.Combine(Folder, idAndVersion[i] + "-" + idAndVersion[i + 1] + ".msi");
                File.WriteAllText(installer, "installer of " + idAndVersion[i]);
                products += string.Format("<product id=\"{0}\" version=\"{1}\" url=\"{2}\"/>", idAndVersion[i], idAndVersion[i + 1], new Uri(installer));
            }
            UseFeedText("<updates>" + products + "</updates>");
        }

        protected void UseFeedText(string text)
        {
            string feed = Path.Combine(Folder, "updates.xml");
            File.WriteAllText(feed, text);
            CyvaRio.Properties.Settings.Default.UpdateUrl = new Uri(feed).ToString();
        }

        /// <summary>
        /// Processes window messages until the condition holds; fails after ten seconds.
        /// </summary>
        protected static void Pump(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Shows the main window, which starts a check. Under Mono a window shown before its handle
        /// exists runs Load while the handle is being made, when InvokeRequired is false on every
        /// thread; making the handle first keeps the check's calls on the window's thread.
        /// </summary>
        protected static MainForm ShowMainForm()
        {
            var form = new MainForm();
            Assert.NotEqual(IntPtr.Zero, form.Handle);
            form.Show();
            return form;
        }

        protected static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Raises a control's event through its protected On... method, as a click would.
        /// </summary>
        protected static void Raise(Control control, string onEvent, EventArgs args)
        {
            control.GetType().GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { args.GetType() }, null)
                .Invoke(control, new object[] { args });
        }
    }
}
