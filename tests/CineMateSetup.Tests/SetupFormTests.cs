using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace CineMateSetup.Tests
{
    /// <summary>
    /// Drives the real SetupForm: its private controls are reached by reflection, clicks go
    /// through PerformClick, and the worker thread's BeginInvoke calls land while the tests pump
    /// the message loop. The test command points HOME at a scratch folder, which holds Mono's
    /// registry, the desktop and the default install folder.
    /// </summary>
    public class SetupFormTests : IDisposable
    {
        private static readonly string ExeDir = Path.GetDirectoryName(typeof(SetupForm).Assembly.Location);
        private static readonly string Bundle = Path.Combine(ExeDir, "CineMate-Desktop");
        private static readonly string DefaultDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "CineMate");

        private readonly string scratch = Path.Combine(Path.GetTempPath(), "cinemate-test-" + Guid.NewGuid().ToString("N"));

        public SetupFormTests()
        {
            Directory.CreateDirectory(scratch);
            if (Directory.Exists(DefaultDir))
            {
                Directory.Delete(DefaultDir, true);
            }
        }

        public void Dispose()
        {
            Directory.Delete(scratch, true);
        }

        private static T Get<T>(SetupForm form, string field)
        {
            return (T)typeof(SetupForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void Pump(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private static SetupForm Open()
        {
            SetupForm form = new SetupForm();
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Opens the form with the box and the four options set.
        /// </summary>
        private static SetupForm Prepare(string dest, bool shortcuts = false, bool protocol = false, bool launch = false)
        {
            SetupForm form = Open();
            Get<TextBox>(form, "pathTxt").Text = dest;
            Get<ModernCheckBox>(form, "desktopShortcutChk").Checked = shortcuts;
            Get<ModernCheckBox>(form, "startMenuShortcutChk").Checked = shortcuts;
            Get<ModernCheckBox>(form, "protocolChk").Checked = protocol;
            Get<ModernCheckBox>(form, "launchNowChk").Checked = launch;
            return form;
        }

        /// <summary>
        /// Clicks Instalar on a prepared form and waits for the finished state or the closed form.
        /// </summary>
        private static SetupForm Install(string dest, bool shortcuts = false, bool protocol = false, bool launch = false)
        {
            SetupForm form = Prepare(dest, shortcuts, protocol, launch);
            Get<ModernButton>(form, "installBtn").PerformClick();
            Pump(() => form.IsDisposed || Get<bool>(form, "isFinished"));
            return form;
        }

        private static void AssertLaunchedIn(string dir)
        {
            string log = Path.Combine(dir, "launched.log");
            Pump(() => File.Exists(log) && File.ReadAllText(log).Length > 0);
            Assert.StartsWith(dir + " ", File.ReadAllText(log));
        }

        [Fact]
        public void OpensWithDefaultsAndBundleIcons()
        {
            SetupForm form = Open();
            Assert.Equal(new Size(640, 520), form.Size);
            Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
            Assert.Equal(DefaultDir, Get<TextBox>(form, "pathTxt").Text);
            foreach (string name in new[] { "desktopShortcutChk", "startMenuShortcutChk", "protocolChk", "launchNowChk" })
            {
                ModernCheckBox check = Get<ModernCheckBox>(form, name);
                Assert.True(check.Checked);
                // The label shows whole and stays inside the options card.
                Assert.True(check.Width >= TextRenderer.MeasureText(check.Text, check.Font).Width);
                Assert.True(check.Right <= check.Parent.Width);
            }
            Assert.Equal("Pronto para iniciar a instalação.", Get<Label>(form, "statusLbl").Text);
            Assert.Equal("0%", Get<Label>(form, "percentLbl").Text);
            Assert.Equal(0, Get<ModernProgressBar>(form, "progressBar").Value);
            Assert.Equal("Cancelar", Get<ModernButton>(form, "cancelBtn").Text);
            Assert.Equal("Instalar CineMate", Get<ModernButton>(form, "installBtn").Text);
            Assert.NotNull(form.Controls[0].Controls.OfType<PictureBox>().Single().Image);
            form.Close();
        }

        [Fact]
        public void TitleBarPressStartsTheDrag()
        {
            SetupForm form = Open();
            Control titleBar = form.Controls[0];
            MethodInfo onMouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
            onMouseDown.Invoke(titleBar, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 100, 20, 0) });
            form.Close();
        }

        [Fact]
        public void MinimiseCloseAndCancel()
        {
            SetupForm form = Open();
            Control.ControlCollection titleButtons = form.Controls[0].Controls;
            titleButtons.OfType<Button>().Single(b => b.Text == "—").PerformClick();
            // The window manager minimises the window a moment later.
            Pump(() => form.WindowState == FormWindowState.Minimized);
            titleButtons.OfType<Button>().Single(b => b.Text == "✕").PerformClick();
            Assert.True(form.IsDisposed);

            form = Open();
            Get<ModernButton>(form, "cancelBtn").PerformClick();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void AlterarOpensAtTheBoxFolderAndTakesTheChoice()
        {
            // Mono's folder browser is rooted at the desktop, so it can open only at folders below it.
            string start = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "start");
            string chosen = Directory.CreateDirectory(Path.Combine(start, "chosen")).FullName;
            SetupForm form = Open();
            TextBox pathTxt = Get<TextBox>(form, "pathTxt");
            pathTxt.Text = start;
            string openedAt = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                TreeView tree = dialog == null ? null : dialog.Controls.OfType<TreeView>().FirstOrDefault();
                if (tree == null || tree.SelectedNode == null)
                {
                    return;
                }
                timer.Stop();
                openedAt = (string)tree.SelectedNode.Tag;
                tree.SelectedNode.Expand();
                tree.SelectedNode = tree.SelectedNode.Nodes.Cast<TreeNode>().Single(n => n.Text == "chosen");
                dialog.AcceptButton.PerformClick();
            };
            timer.Start();
            form.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<ModernButton>()).Single(b => b.Text == "Alterar...").PerformClick();
            Assert.Equal(start, openedAt);
            Assert.Equal(chosen, pathTxt.Text);
            form.Close();
        }

        [Fact]
        public void InstallCopiesTheNestedBundleIntoTheDefaultFolderForAnEmptiedBox()
        {
            string nested = Path.Combine(Bundle, "resources", "deep", "nested.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(nested));
            File.WriteAllText(nested, "nested");
            try
            {
                SetupForm form = Prepare("  ", protocol: true);
                ModernButton installBtn = Get<ModernButton>(form, "installBtn");
                ModernButton cancelBtn = Get<ModernButton>(form, "cancelBtn");
                installBtn.PerformClick();
                Assert.False(installBtn.Enabled || cancelBtn.Enabled || Get<TextBox>(form, "pathTxt").Enabled);
                Pump(() => Get<bool>(form, "isFinished"));

                foreach (string file in Directory.GetFiles(Bundle, "*", SearchOption.AllDirectories))
                {
                    string copy = Path.Combine(DefaultDir, file.Substring(Bundle.Length + 1));
                    Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(copy));
                }
                Assert.Equal(100, Get<ModernProgressBar>(form, "progressBar").Value);
                Assert.Equal("100%", Get<Label>(form, "percentLbl").Text);
                Assert.Contains("CineMate instalado com sucesso!", Get<Label>(form, "statusLbl").Text);
                Assert.True(installBtn.Enabled && cancelBtn.Enabled);
                Assert.Contains("Abrir CineMate", installBtn.Text);
                Assert.Equal("Fechar", cancelBtn.Text);
                cancelBtn.PerformClick();
                Assert.True(form.IsDisposed);
            }
            finally
            {
                Directory.Delete(Path.Combine(Bundle, "resources"), true);
            }
        }

        [Fact]
        public void ShortcutsPointAtTheInstalledApp()
        {
            string dest = Path.Combine(scratch, "dest");
            string desktopLink = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "CineMate.lnk");
            File.Delete(desktopLink);
            string workDir = Environment.CurrentDirectory;
            // Mono has no Start Menu folder, so that shortcut lands in the working directory.
            Environment.CurrentDirectory = scratch;
            try
            {
                Install(dest, shortcuts: true).Close();
            }
            finally
            {
                Environment.CurrentDirectory = workDir;
            }
            foreach (string link in new[] { desktopLink, Path.Combine(scratch, "CineMate.lnk") })
            {
                string[] lines = File.ReadAllLines(link);
                Assert.Contains("TargetPath=" + Path.Combine(dest, "CineMate.exe"), lines);
                Assert.Contains("WorkingDirectory=" + dest, lines);
                Assert.Contains("IconLocation=" + Path.Combine(dest, "app-icon.ico") + ",0", lines);
            }
        }

        [Fact]
        public void BothUrlSchemesOpenTheInstalledApp()
        {
            string dest = Path.Combine(scratch, "dest");
            Install(dest, protocol: true).Close();
            foreach (string proto in new[] { "cinemate", "cinemawithfriends" })
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Classes\\" + proto))
                using (RegistryKey command = key.OpenSubKey("shell\\open\\command"))
                {
                    Assert.Equal("", key.GetValue("URL Protocol"));
                    Assert.Equal("\"" + Path.Combine(dest, "CineMate.exe") + "\" \"%1\"", command.GetValue(""));
                }
            }
        }

        [Fact]
        public void LaunchOptionStartsTheAppAndCloses()
        {
            string dest = Path.Combine(scratch, "dest");
            SetupForm form = Install(dest, launch: true);
            Pump(() => form.IsDisposed);
            AssertLaunchedIn(dest);
        }

        [Fact]
        public void AbrirStartsTheAppFromTheFolderUsedForAnEmptiedBox()
        {
            SetupForm form = Install("");
            Assert.False(form.IsDisposed);
            Get<ModernButton>(form, "installBtn").PerformClick();
            Assert.True(form.IsDisposed);
            AssertLaunchedIn(DefaultDir);
        }

        [Fact]
        public void FlatLayoutIsCopiedAndNoBundleLeavesTheFormFinished()
        {
            string hidden = Bundle + ".hidden";
            string flatExe = Path.Combine(ExeDir, "CineMate.exe");
            Directory.Move(Bundle, hidden);
            try
            {
                string empty = Path.Combine(scratch, "empty");
                SetupForm form = Install(empty, launch: true);
                Assert.False(form.IsDisposed);
                Assert.Empty(Directory.GetFileSystemEntries(empty));
                form.Close();

                File.Copy(Path.Combine(hidden, "CineMate.exe"), flatExe);
                string flat = Path.Combine(scratch, "flat");
                Install(flat).Close();
                Assert.True(File.Exists(Path.Combine(flat, "CineMate.exe")));
                Assert.True(File.Exists(Path.Combine(flat, "CineMateSetup.exe")));
            }
            finally
            {
                File.Delete(flatExe);
                Directory.Move(hidden, Bundle);
            }
        }

        [Fact]
        public void FailedInstallReportsTheErrorAndAllowsARetry()
        {
            string blocked = Path.Combine(scratch, "file");
            File.WriteAllText(blocked, "not a folder");
            string caption = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            SetupForm form = Prepare(blocked);
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (box != null)
                {
                    timer.Stop();
                    caption = box.Text;
                    box.Close();
                }
            };
            timer.Start();
            ModernButton installBtn = Get<ModernButton>(form, "installBtn");
            installBtn.PerformClick();
            Pump(() => installBtn.Enabled);

            Assert.Equal("Erro CineMate", caption);
            Assert.Equal("Erro na instalação.", Get<Label>(form, "statusLbl").Text);
            Assert.Equal("0%", Get<Label>(form, "percentLbl").Text);
            Assert.Equal(0, Get<ModernProgressBar>(form, "progressBar").Value);
            Assert.True(Get<ModernButton>(form, "cancelBtn").Enabled);
            Assert.False(Get<bool>(form, "isFinished"));
            form.Close();
        }
    }
}
