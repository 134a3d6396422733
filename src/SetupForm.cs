/*
 * A borderless Windows Forms installer that copies a bundled application folder into a per-user
 * target folder, then optionally creates shortcuts, registers URL protocols and launches the
 * installed program. The constructor shapes the window and finds the icons, and BuildUI lays out
 * every control at fixed positions. Pressing the install button locks the form and starts
 * DoInstallation on a background thread. That thread reports progress through UpdateProgress,
 * which posts to the UI thread, and ends by switching the form to a finished state in which the
 * same button opens the installed program. A failure instead re-enables the controls so the user
 * can try again.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace CineMateSetup
{
    /// <summary>
    /// The single window of the installer, which also holds the program's entry point; the fields
    /// below are the controls that the install logic reads and updates after BuildUI creates them.
    /// </summary>
    public class SetupForm : Form
    {
        /// <summary>
        /// Native window message call, used only by the title-bar drag handler.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// Native call that releases the mouse capture; it is called just before SendMessage in the
        /// drag handler.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Native call that builds a rounded-rectangle region; the constructor uses it to round the
        /// window's corners.
        /// </summary>
        [DllImport("Gdi32.dll")]
        private static extern IntPtr CreateRoundRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidthEllipse, int nHeightEllipse);

        /// <summary>
        /// Set once in BuildUI and read later by the click handlers and by DoInstallation.
        /// </summary>
        private TextBox pathTxt;
        private ModernCheckBox desktopShortcutChk;
        private ModernCheckBox startMenuShortcutChk;
        private ModernCheckBox protocolChk;
        private ModernCheckBox launchNowChk;
        private ModernProgressBar progressBar;
        private Label statusLbl;
        private Label percentLbl;
        private ModernButton installBtn;
        private ModernButton cancelBtn;

        /// <summary>
        /// The form is given its fixed size before BuildUI runs, because BuildUI positions and
        /// sizes controls from Width.
        /// </summary>
        public SetupForm()
        {
            Text = "Instalador CineMate Desktop";
            Size = new Size(640, 520);
            // With no system border there is no system title bar, so BuildUI draws one and
            // TitleBar_MouseDown provides dragging.
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = UITheme.BgDark;
            ForeColor = UITheme.TextWhite;
            DoubleBuffered = true;

            try
            {
                // The region is built from the 640x520 size set above with 14-pixel corner
                // ellipses; any failure leaves the window rectangular.
                Region = Region.FromHrgn(CreateRoundRectRgn(0, 0, Width, Height, 14, 14));
            }
            catch { }

            // The icon is looked for first in the bundled CineMate-Desktop subfolder and then
            // beside the setup executable; if neither exists the form keeps its default icon.
            string currentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string iconPath = Path.Combine(currentDir, "CineMate-Desktop", "app-icon.ico");
            if (!File.Exists(iconPath))
            {
                iconPath = Path.Combine(currentDir, "app-icon.ico");
            }
            if (File.Exists(iconPath))
            {
                try { Icon = new Icon(iconPath); } catch { }
            }

            // The same folder is passed on so BuildUI searches for the PNG image in the same two
            // places.
            BuildUI(currentDir);
        }

        /// <summary>
        /// Builds the custom title bar, header, options card, status labels, progress bar and
        /// buttons, all placed at absolute coordinates that assume the 640-pixel-wide form.
        /// </summary>
        private void BuildUI(string currentDir)
        {
            Panel titleBar = new Panel();
            titleBar.Size = new Size(Width, 42);
            titleBar.Location = new Point(0, 0);
            titleBar.BackColor = UITheme.BgHeader;
            // The bar, its small icon and its title label all use the drag handler, so pressing on
            // any of them moves the window.
            titleBar.MouseDown += TitleBar_MouseDown;

            PictureBox iconBox = new PictureBox();
            iconBox.Size = new Size(22, 22);
            iconBox.Location = new Point(14, 10);
            iconBox.SizeMode = PictureBoxSizeMode.Zoom;
            // The PNG is found the same way as the window icon: subfolder first, then beside the
            // setup executable.
            string pngPath = Path.Combine(currentDir, "CineMate-Desktop", "icon.png");
            if (!File.Exists(pngPath)) pngPath = Path.Combine(currentDir, "icon.png");
            if (File.Exists(pngPath))
            {
                try { iconBox.Image = Image.FromFile(pngPath); } catch { }
            }
            iconBox.MouseDown += TitleBar_MouseDown;
            titleBar.Controls.Add(iconBox);

            Label titleLabel = new Label();
            titleLabel.Text = "CineMate Desktop";
            titleLabel.Font = new Font("Segoe UI", 9.5f, FontStyle.Bold);
            titleLabel.ForeColor = Color.White;
            titleLabel.AutoSize = true;
            titleLabel.Location = new Point(42, 11);
            titleLabel.MouseDown += TitleBar_MouseDown;
            titleBar.Controls.Add(titleLabel);

            Label chip = new Label();
            chip.Text = "v1.0 Oficial";
            chip.Font = new Font("Segoe UI", 7.5f, FontStyle.Bold);
            chip.BackColor = UITheme.AccentRed;
            chip.ForeColor = Color.White;
            chip.AutoSize = true;
            chip.Padding = new Padding(4, 1, 4, 1);
            chip.Location = new Point(170, 12);
            titleBar.Controls.Add(chip);

            Button closeBtn = new Button();
            closeBtn.Text = "✕";
            closeBtn.Font = new Font("Segoe UI", 10f, FontStyle.Regular);
            closeBtn.FlatStyle = FlatStyle.Flat;
            closeBtn.FlatAppearance.BorderSize = 0;
            closeBtn.ForeColor = UITheme.TextMuted;
            closeBtn.Size = new Size(42, 42);
            // Close and minimize sit flush with the right edge, each 42 pixels wide, so they
            // occupy the last 84 pixels of the bar.
            closeBtn.Location = new Point(Width - 42, 0);
            closeBtn.Cursor = Cursors.Hand;
            closeBtn.MouseEnter += (s, e) => { closeBtn.BackColor = UITheme.AccentRed; closeBtn.ForeColor = Color.White; };
            closeBtn.MouseLeave += (s, e) => { closeBtn.BackColor = Color.Transparent; closeBtn.ForeColor = UITheme.TextMuted; };
            // The title-bar close button obeys Cancelar's enabled state, so it does nothing while
            // an installation is running.
            closeBtn.Click += (s, e) => { if (cancelBtn.Enabled) Close(); };
            titleBar.Controls.Add(closeBtn);

            Button minBtn = new Button();
            minBtn.Text = "—";
            minBtn.Font = new Font("Segoe UI", 10f, FontStyle.Regular);
            minBtn.FlatStyle = FlatStyle.Flat;
            minBtn.FlatAppearance.BorderSize = 0;
            minBtn.ForeColor = UITheme.TextMuted;
            minBtn.Size = new Size(42, 42);
            minBtn.Location = new Point(Width - 84, 0);
            minBtn.Cursor = Cursors.Hand;
            minBtn.MouseEnter += (s, e) => { minBtn.BackColor = Color.FromArgb(32, 38, 56); minBtn.ForeColor = Color.White; };
            minBtn.MouseLeave += (s, e) => { minBtn.BackColor = Color.Transparent; minBtn.ForeColor = UITheme.TextMuted; };
            minBtn.Click += (s, e) => WindowState = FormWindowState.Minimized;
            titleBar.Controls.Add(minBtn);

            Controls.Add(titleBar);

            Panel headerPanel = new Panel();
            headerPanel.Size = new Size(Width - 40, 96);
            headerPanel.Location = new Point(20, 52);
            headerPanel.BackColor = Color.Transparent;

            PictureBox bigIcon = new PictureBox();
            bigIcon.Size = new Size(72, 72);
            bigIcon.Location = new Point(8, 12);
            bigIcon.SizeMode = PictureBoxSizeMode.Zoom;
            // The large header icon reuses the PNG path already resolved for the title bar.
            if (File.Exists(pngPath))
            {
                try { bigIcon.Image = Image.FromFile(pngPath); } catch { }
            }
            headerPanel.Controls.Add(bigIcon);

            Label headerTitle = new Label();
            headerTitle.Text = "Instalação do CineMate";
            headerTitle.Font = new Font("Segoe UI", 16f, FontStyle.Bold);
            headerTitle.ForeColor = Color.White;
            headerTitle.AutoSize = true;
            headerTitle.Location = new Point(92, 14);
            headerPanel.Controls.Add(headerTitle);

            Label headerDesc = new Label();
            headerDesc.Text = "Sua sala de cinema virtual com sincronia perfeita, webcam, voz e transmissão de tela.";
            headerDesc.Font = new Font("Segoe UI", 9.5f, FontStyle.Regular);
            headerDesc.ForeColor = UITheme.TextMuted;
            headerDesc.AutoSize = true;
            headerDesc.Location = new Point(94, 46);
            headerPanel.Controls.Add(headerDesc);

            Controls.Add(headerPanel);

            Panel configCard = new Panel();
            configCard.Size = new Size(Width - 40, 220);
            configCard.Location = new Point(20, 154);
            configCard.BackColor = UITheme.BgCard;
            // The card draws its own rounded outline; the path is one pixel smaller than the panel
            // so the right and bottom edges stay visible.
            configCard.Paint += (s, e) =>
            {
                using (Pen p = new Pen(UITheme.BorderCard))
                using (GraphicsPath path = UITheme.GetRoundRect(new Rectangle(0, 0, configCard.Width - 1, configCard.Height - 1), 8))
                {
                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    e.Graphics.DrawPath(p, path);
                }
            };

            Label pathLbl = new Label();
            pathLbl.Text = "Destino da Instalação:";
            pathLbl.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            pathLbl.ForeColor = UITheme.TextWhite;
            pathLbl.AutoSize = true;
            pathLbl.Location = new Point(16, 14);
            configCard.Controls.Add(pathLbl);

            // The default target is a CineMate folder under Programs in the user's local
            // application data, a per-user location.
            string localProgramsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "CineMate");
            pathTxt = new TextBox();
            pathTxt.Text = localProgramsPath;
            pathTxt.Font = new Font("Segoe UI", 9f);
            pathTxt.BackColor = Color.FromArgb(15, 17, 26);
            pathTxt.ForeColor = Color.White;
            pathTxt.BorderStyle = BorderStyle.FixedSingle;
            pathTxt.Size = new Size(460, 24);
            pathTxt.Location = new Point(18, 36);
            configCard.Controls.Add(pathTxt);

            ModernButton browseBtn = new ModernButton();
            browseBtn.Text = "Alterar...";
            browseBtn.IsPrimary = false;
            browseBtn.Font = new Font("Segoe UI", 9f);
            browseBtn.Size = new Size(86, 26);
            browseBtn.Location = new Point(486, 35);
            // The folder dialog opens at the current box text and replaces it only when the user
            // confirms with OK.
            browseBtn.Click += (s, e) => {
                using (FolderBrowserDialog fbd = new FolderBrowserDialog())
                {
                    fbd.Description = "Selecione a pasta onde deseja instalar o CineMate:";
                    fbd.SelectedPath = pathTxt.Text;
                    if (fbd.ShowDialog() == DialogResult.OK)
                    {
                        pathTxt.Text = fbd.SelectedPath;
                    }
                }
            };
            configCard.Controls.Add(browseBtn);

            // All four options start checked, and DoInstallation reads them to decide which steps
            // to run.
            desktopShortcutChk = new ModernCheckBox();
            desktopShortcutChk.Text = "Criar atalho na Área de Trabalho (Desktop)";
            desktopShortcutChk.Checked = true;
            desktopShortcutChk.Location = new Point(18, 76);
            configCard.Controls.Add(desktopShortcutChk);

            startMenuShortcutChk = new ModernCheckBox();
            startMenuShortcutChk.Text = "Adicionar ao Menu Iniciar do Windows";
            startMenuShortcutChk.Checked = true;
            startMenuShortcutChk.Location = new Point(18, 108);
            configCard.Controls.Add(startMenuShortcutChk);

            protocolChk = new ModernCheckBox();
            protocolChk.Text = "Registrar links diretos cinemate:// (abrir salas com 1 clique)";
            protocolChk.Checked = true;
            protocolChk.Location = new Point(18, 140);
            configCard.Controls.Add(protocolChk);

            launchNowChk = new ModernCheckBox();
            launchNowChk.Text = "Iniciar o CineMate automaticamente após concluir";
            launchNowChk.Checked = true;
            launchNowChk.Location = new Point(18, 172);
            configCard.Controls.Add(launchNowChk);

            Controls.Add(configCard);

            statusLbl = new Label();
            statusLbl.Text = "Pronto para iniciar a instalação.";
            statusLbl.Font = new Font("Segoe UI", 9f, FontStyle.Regular);
            statusLbl.ForeColor = UITheme.GreenSuccess;
            statusLbl.AutoSize = true;
            statusLbl.Location = new Point(22, 386);
            Controls.Add(statusLbl);

            // Right-aligned near the right edge, on the same row as the status text.
            percentLbl = new Label();
            percentLbl.Text = "0%";
            percentLbl.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            percentLbl.ForeColor = UITheme.TextMuted;
            percentLbl.Size = new Size(50, 18);
            percentLbl.TextAlign = ContentAlignment.MiddleRight;
            percentLbl.Location = new Point(Width - 72, 386);
            Controls.Add(percentLbl);

            progressBar = new ModernProgressBar();
            progressBar.Size = new Size(Width - 40, 8);
            progressBar.Location = new Point(20, 408);
            progressBar.Value = 0;
            Controls.Add(progressBar);

            cancelBtn = new ModernButton();
            cancelBtn.Text = "Cancelar";
            cancelBtn.IsPrimary = false;
            cancelBtn.Size = new Size(110, 42);
            cancelBtn.Location = new Point(340, 442);
            // Cancelar simply closes the form; while it is disabled this also keeps the title-bar
            // close button from working.
            cancelBtn.Click += (s, e) => Close();
            Controls.Add(cancelBtn);

            installBtn = new ModernButton();
            installBtn.Text = "Instalar CineMate";
            installBtn.IsPrimary = true;
            installBtn.Size = new Size(150, 42);
            installBtn.Location = new Point(460, 442);
            // One handler serves both to start the installation and, once it has finished, to open
            // the installed program.
            installBtn.Click += OnInstallClick;
            Controls.Add(installBtn);
        }

        /// <summary>
        /// Only a left-button press acts; the capture is released first and a message is then sent
        /// to the form's own handle.
        /// </summary>
        private void TitleBar_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(Handle, 0xA1, 0x2, 0);
            }
        }

        /// <summary>
        /// After normal painting, a one-pixel frame is drawn inside the client area, at Width-1 and
        /// Height-1, so the right and bottom lines are not clipped.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Pen borderPen = new Pen(UITheme.BorderCard))
            {
                e.Graphics.DrawRectangle(borderPen, 0, 0, Width - 1, Height - 1);
            }
        }

        /// <summary>
        /// Becomes true only on the UI thread after a successful run, and changes what the install
        /// button does.
        /// </summary>
        private bool isFinished = false;

        /// <summary>
        /// In the finished state it starts CineMate.exe from the folder in the box, if the file
        /// exists, and closes the form either way; otherwise it starts a new installation.
        /// </summary>
        private void OnInstallClick(object sender, EventArgs e)
        {
            if (isFinished)
            {
                // After success the box holds the folder actually used, so this path points at the
                // installed copy.
                string targetPath = pathTxt.Text.Trim();
                string exePath = Path.Combine(targetPath, "CineMate.exe");
                if (File.Exists(exePath))
                {
                    Process.Start(new ProcessStartInfo(exePath) { WorkingDirectory = targetPath });
                }
                Close();
                return;
            }

            // Both buttons and the path box are locked so the install cannot be started twice or
            // the form closed while it runs. The title-bar close button follows Cancelar.
            installBtn.Enabled = false;
            cancelBtn.Enabled = false;
            pathTxt.Enabled = false;

            // As a background thread, an installation still running does not keep the process
            // alive once the form has closed.
            Thread installThread = new Thread(DoInstallation);
            installThread.IsBackground = true;
            installThread.Start();
        }

        /// <summary>
        /// Can be called from any thread: off the UI thread it posts itself back with the same
        /// arguments and returns at once. The posts run in the order they were made, so the labels
        /// end on the last value sent.
        /// </summary>
        private void UpdateProgress(int pct, string status)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<int, string>(UpdateProgress), pct, status);
            }
            else
            {
                progressBar.Value = pct;
                percentLbl.Text = pct + "%";
                statusLbl.Text = status;
            }
        }

        /// <summary>
        /// Recursively copies the files of sourceDir and then its subfolders into targetDir,
        /// creating folders as needed. The shared copied count is passed by ref so progress runs
        /// across the whole tree. total must be at least 1.
        /// </summary>
        private void CopyDirectory(string sourceDir, string targetDir, ref int copied, int total)
        {
            Directory.CreateDirectory(targetDir);

            foreach (string file in Directory.GetFiles(sourceDir))
            {
                string targetFile = Path.Combine(targetDir, Path.GetFileName(file));
                // Existing files in the target are overwritten, so installing again over an
                // earlier installation replaces its files.
                File.Copy(file, targetFile, true);
                copied++;
                // File progress is mapped onto the band from 20 to 80 percent. With 50 files,
                // after 25 copies this gives 20 + (int)(0.5 * 60) = 50, and after the 50th it
                // gives 80.
                int pct = 20 + (int)((double)copied / total * 60);
                UpdateProgress(pct, "Instalando: " + Path.GetFileName(file));
            }

            // Subfolders are handled after the files at each level, keeping their names under the
            // target.
            foreach (string dir in Directory.GetDirectories(sourceDir))
            {
                CopyDirectory(dir, Path.Combine(targetDir, Path.GetFileName(dir)), ref copied, total);
            }
        }

        /// <summary>
        /// Creates a .lnk by writing a small VBScript to the temp folder, running it with
        /// wscript.exe and waiting for it to finish, then deleting the script. The icon line is
        /// added only if the icon file exists when the call is made.
        /// </summary>
        private void CreateShortcut(string shortcutPath, string targetExe, string workDir, string iconPath)
        {
            string tempVbs = Path.Combine(Path.GetTempPath(), "cinemate_shortcut.vbs");
            // Each path is placed inside VBScript string quotes, and the ",0" after the icon path
            // selects the first icon in that file.
            string vbsCode = "Set oWS = WScript.CreateObject(\"WScript.Shell\")\r\nSet oLink = oWS.CreateShortcut(\"" + shortcutPath + "\")\r\noLink.TargetPath = \"" + targetExe + "\"\r\noLink.WorkingDirectory = \"" + workDir + "\"\r\n" + (File.Exists(iconPath) ? "oLink.IconLocation = \"" + iconPath + ",0\"\r\n" : "") + "oLink.Description = \"CineMate Desktop\"\r\noLink.Save\r\n";
            File.WriteAllText(tempVbs, vbsCode);
            // Waiting for exit matters because every call writes the same temp file name; the next
            // shortcut must not overwrite the script before it has run.
            using (Process vbsProc = Process.Start("wscript.exe", "\"" + tempVbs + "\""))
            {
                vbsProc.WaitForExit();
            }
            // A failed delete is ignored so that cleanup cannot turn a created shortcut into an
            // install error.
            try { File.Delete(tempVbs); } catch { }
        }

        /// <summary>
        /// Runs on the worker thread and reports 5, 15, 20-80, 85, 95 and 100 percent in turn. Any
        /// exception aborts the remaining steps and goes to the error path below.
        /// </summary>
        private void DoInstallation()
        {
            try
            {
                UpdateProgress(5, "Preparando diretório de instalação...");
                Thread.Sleep(200);

                string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // The box is read on the UI thread, which owns it.
                string targetDir = (string)Invoke(new Func<string>(() => pathTxt.Text.Trim()));
                // An emptied box falls back to the same per-user default that BuildUI shows.
                if (string.IsNullOrEmpty(targetDir))
                {
                    targetDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "CineMate");
                }
                Directory.CreateDirectory(targetDir);

                // The source is the CineMate-Desktop subfolder beside the setup executable. If
                // that is absent but CineMate.exe sits beside the setup, the setup's whole folder
                // is copied instead.
                string sourceBundleDir = Path.Combine(exeDir, "CineMate-Desktop");
                if (!Directory.Exists(sourceBundleDir))
                {
                    if (File.Exists(Path.Combine(exeDir, "CineMate.exe")))
                    {
                        sourceBundleDir = exeDir;
                    }
                }

                // If neither source exists the copy step is skipped and the run goes on to
                // shortcuts and the 100% report.
                if (Directory.Exists(sourceBundleDir))
                {
                    UpdateProgress(15, "Contabilizando arquivos...");
                    // Files are counted recursively up front so that CopyDirectory can compute
                    // percentages. Math.Max keeps the total at least 1.
                    int totalFiles = Directory.GetFiles(sourceBundleDir, "*.*", SearchOption.AllDirectories).Length;
                    int copied = 0;
                    CopyDirectory(sourceBundleDir, targetDir, ref copied, Math.Max(1, totalFiles));
                }

                UpdateProgress(85, "Configurando atalhos do sistema...");
                string targetExe = Path.Combine(targetDir, "CineMate.exe");
                // Shortcuts and protocol entries point into the target folder, so they depend on
                // the copy having put CineMate.exe and app-icon.ico there.
                string iconDst = Path.Combine(targetDir, "app-icon.ico");

                // Both shortcuts have the same name, CineMate.lnk, and each overwrites an existing
                // one in its folder.
                if (desktopShortcutChk.Checked)
                {
                    string deskPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    CreateShortcut(Path.Combine(deskPath, "CineMate.lnk"), targetExe, targetDir, iconDst);
                }

                if (startMenuShortcutChk.Checked)
                {
                    string startMenuPath = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                    CreateShortcut(Path.Combine(startMenuPath, "CineMate.lnk"), targetExe, targetDir, iconDst);
                }

                if (protocolChk.Checked)
                {
                    UpdateProgress(95, "Registrando protocolo cinemate://...");
                    // Both schemes are registered the same way and point at the same executable.
                    string[] protocols = { "cinemate", "cinemawithfriends" };
                    foreach (string proto in protocols)
                    {
                        try
                        {
                            // Keys go under the current user's Software\Classes, so no
                            // machine-wide write is needed. Each scheme has its own try, so a
                            // failure skips only that scheme and is not reported.
                            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Classes\\" + proto))
                            {
                                // The default value names the scheme, and the empty "URL Protocol"
                                // value is what marks the key as a URL handler for Windows.
                                key.SetValue("", "URL:" + proto + " Protocol");
                                key.SetValue("URL Protocol", "");
                                using (RegistryKey cmdKey = key.CreateSubKey("shell\\open\\command"))
                                {
                                    // The command quotes the executable and passes the opened link
                                    // as the quoted %1 argument.
                                    cmdKey.SetValue("", "\"" + targetExe + "\" \"%1\"");
                                }
                            }
                        }
                        catch { }
                    }
                }

                // This is posted before the finished-state action, so it is shown first.
                UpdateProgress(100, "✅ CineMate instalado com sucesso!");

                // The finished state is applied on the UI thread, after the queued 100% update.
                // The box is given the folder actually used, so "Abrir CineMate" finds the exe
                // there even when an emptied box fell back to the default.
                BeginInvoke(new Action(() =>
                {
                    isFinished = true;
                    pathTxt.Text = targetDir;
                    installBtn.Text = "🍿 Abrir CineMate";
                    installBtn.Enabled = true;
                    cancelBtn.Text = "Fechar";
                    cancelBtn.Enabled = true;

                    // With the launch option set it waits 600 ms, starts the program from the
                    // target folder and closes the form. If the exe is missing the form stays open
                    // in its finished state.
                    if (launchNowChk.Checked)
                    {
                        Thread.Sleep(600);
                        if (File.Exists(targetExe))
                        {
                            Process.Start(new ProcessStartInfo(targetExe) { WorkingDirectory = targetDir });
                            Close();
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                // Failures are reported on the UI thread, and the buttons and the path box are
                // re-enabled so the install can be retried, into another folder if need be.
                BeginInvoke(new Action(() =>
                {
                    // Already on the UI thread here, so this updates the bar and labels directly,
                    // resetting them to 0%.
                    UpdateProgress(0, "Erro na instalação.");
                    MessageBox.Show("Ocorreu um erro durante a instalação: " + ex.Message, "Erro CineMate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    installBtn.Enabled = true;
                    cancelBtn.Enabled = true;
                    pathTxt.Enabled = true;
                }));
            }
        }

        /// <summary>
        /// The entry point runs on a single-threaded apartment, as Windows Forms and its folder
        /// dialog expect, and shows the setup form until it closes.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new SetupForm());
        }
    }
}
