/*
 * Options dialog that loads the current Program.Mode settings and the program-wide user and email
 * into its controls, lets the user edit them, and writes them back only when OK passes its checks.
 * The constructor fills the controls while init_wnd is true, so that SelectRefSys does not resize
 * the form at startup. Ok_Click validates the user name against a web service, checks the folder
 * and email, confirms overwriting an existing configuration, and for any non-default name creates
 * a desktop shortcut that passes that name as an argument. The results checkbox handlers keep at
 * least one of mail or download checked. Options_Load adds an About item to the system menu, which
 * WndProc handles, and restores the saved size and position.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Diagnostics;
using System.Runtime.InteropServices;
using IWshRuntimeLibrary;
using System.Reflection;

namespace WelleVik
    {
    public class Options : System.Windows.Forms.Form
        {
        /// <summary>
        /// Win32 message and menu-flag values for the system menu; IDM_ABOUT is the command id
        /// given to the inserted item and matched again in WndProc.
        /// </summary>
        public const int WM_SYSCOMMAND = 0x112;
        public const int MF_SEPARATOR = 0x800;
        public const int MF_BYPOSITION = 0x400;
        public const int MF_STRING = 0x0;
        public const int IDM_ABOUT = 1000;

        /// <summary>
        /// With bRevert false this returns the handle of the window menu so items can be inserted
        /// into it.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool InsertMenu(IntPtr hMenu,
            Int32 wPosition, Int32 wFlags, Int32 wIDNewItem,
            string lpNewItem
            );

        private string ModeName;
        /// <summary>
        /// Stored NAD83 epoch strings: index 0 maps to the epochData button, 1 to 3 are fixed dates
        /// in yyyyMMdd form, and any other stored value is read as a user-defined yyyyMMdd date.
        /// </summary>
        public string[] Epoch = { "CURR", "19970101", "20020101", "20100101", "" };
        private System.ComponentModel.IContainer components;
        System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox BoxConfiguration;
        System.Windows.Forms.Label label2;
        System.Windows.Forms.Button Cancel;
        System.Windows.Forms.Button Ok;
        System.Windows.Forms.TextBox BoxUser;
        System.Windows.Forms.LinkLabel Language;
        private PictureBox PelleRia;
        private RadioButton modeStatic;
        private RadioButton modeKinematic;
        private RadioButton sysNAD83;
        private RadioButton sysITRF;
        private GroupBox Modes;
        private GroupBox RefSys;
        private GroupBox Epochs;
        private RadioButton epoch1997;
        private RadioButton epoch2002;
        private RadioButton epochDefined;
        private RadioButton epochData;
        private DateTimePicker dateTimePicker1;
        private TextBox BoxEmail;
        private PictureBox PPPpicture;
        private PictureBox pictureBox2;
        private RadioButton epoch2010;
        private LinkLabel Proxy;
        private ToolTip toolTip1;
        private GroupBox GBresults;
        private TextBox BoxFolder;
        private Button browseFolder;
        private CheckBox downloadFiles;
        private CheckBox sendMail;
        /// <summary>
        /// True only while the constructor runs, so that checking sysNAD83 there does not enlarge
        /// the form; the designer layout already shows the epoch and datum groups.
        /// </summary>
        bool init_wnd = true;
        private GroupBox VDatum;
        private RadioButton cgvd2013;
        private RadioButton cgvd28;
        private LinkLabel adoptedNAD83;
        /// <summary>
        /// Index 0 is the stored name of the default configuration and index 1 is how it is shown
        /// in French; Ok_Click maps the shown form back before saving.
        /// </summary>
        string[] Def = new string[] {"default","défaut"};

        public Options(string url)
            {
            InitializeComponent();
            this.Text = ModeName = Program.Mode.Name;

            SetLanguage();

            // main mode
            sendMail.Checked = Program.Mode.WantMail;
            BoxUser.Text = Program.User;
            // The email box shows Program.Email only when this mode wants mail.
            BoxEmail.Text = (sendMail.Checked) ? Program.Email : "";
            BoxFolder.Text = Program.Mode.DownloadFolder;
            if (Program.Mode.WantFile)
                {
                downloadFiles.Select();
                }
            // processing mode
            if (Program.Mode.ProcessID == 0)
                modeStatic.Select();
            else
                modeKinematic.Select();

            dateTimePicker1.Visible = false;
            // The stored epoch string picks the radio button, and the date picker appears only for
            // a user-defined date.
            if (Program.Mode.NAD83epoch == Epoch[0])
                {
                epochData.Select();
                }
            else if (Program.Mode.NAD83epoch == Epoch[1])
                {
                epoch1997.Select();
                }
            else if (Program.Mode.NAD83epoch == Epoch[2])
                {
                epoch2002.Select();
                }
            else if (Program.Mode.NAD83epoch == Epoch[3])
                {
                epoch2010.Select();
                }
            else
                {
                epochDefined.Select();
                // Parses yyyyMMdd, e.g. "20150630" gives 30 June 2015; a string shorter than 8
                // characters makes Substring throw and non-digits make int.Parse throw.
                DateTime d = new DateTime(int.Parse(Program.Mode.NAD83epoch.Substring(0,4)), int.Parse(Program.Mode.NAD83epoch.Substring(4,2)), int.Parse(Program.Mode.NAD83epoch.Substring(6,2)));
                dateTimePicker1.Value = d;
                dateTimePicker1.Visible = true;
                }
            // vertical datum
            ((RadioButton)VDatum.Controls[Program.Mode.VDatum]).Checked = true;

            // epoch
            dateTimePicker1.MaxDate = DateTime.Now;
            dateTimePicker1.BringToFront();
            Epochs.Visible = true;
            // Selecting a reference-system button raises its CheckedChanged; ITRF hides the epoch
            // and datum groups and shrinks the form, while NAD83 is skipped because init_wnd is
            // still true.
            if (Program.Mode.SysRefID == 0)
                sysNAD83.Select();
            else
                sysITRF.Select();

            // From here on, switching back to NAD83 grows the form again in SelectRefSys.
            init_wnd = false;

            // Setting either checkbox runs its Changed handler, which enables the matching box and
            // fills it from Program.
            if (Program.Mode.WantFile)
                downloadFiles.Checked = true;
            else
                sendMail.Checked = true;
            Cancel.Select();
            }

        void SetLanguage()
            {
            PelleRia.Image = Program.PelleRia;
            BoxConfiguration.Text = Program.Mode.Name;
            // The default configuration is shown under its French name when the language is "fr".
            if (Program.Language.Equals("fr") && Program.Mode.Name == Def[0])
                BoxConfiguration.Text = Def[1];
            // Labels
            Language.Text = Program.ResourceText(0);
            label2.Text = Program.ResourceText(1);

            // adding tooltips
            toolTip1.SetToolTip(BoxUser, Program.ResourceText(60));

            // Processing modes
            Modes.Text = Program.ResourceText(3);
            modeStatic.Text = Program.ResourceText(20);
            modeKinematic.Text = Program.ResourceText(21);

            //Reference systems
            RefSys.Text = Program.ResourceText(4);
            sysNAD83.Text = Program.ResourceText(5);

            //Epochs and vertical datum
            Epochs.Text = Program.ResourceText(14);
            epochData.Text = Program.ResourceText(10);
            epoch1997.Text = Program.ResourceText(11);
            epoch2002.Text = Program.ResourceText(12);
            epoch2010.Text = Program.ResourceText(16);
            epochDefined.Text = Program.ResourceText(13);
            VDatum.Text = Program.ResourceText(70);

            //Results box
            sendMail.Text = Program.ResourceText(80);
            downloadFiles.Text = Program.ResourceText(81);
            GBresults.Text = Program.ResourceText(83);

            // The link text comes from the resource keyed by the control's name, and the whole
            // text becomes one link whose data is the "Link" resource opened by
            // adoptedNAD83_LinkClicked.
            adoptedNAD83.Text = Program.ResourceText(adoptedNAD83.Name);
            adoptedNAD83.Links.Clear();
            adoptedNAD83.Links.Add(0, adoptedNAD83.Text.Length, Program.ResourceText("Link"));

            Cancel.Text = Program.ResourceText(6);
            }

        void Cancel_Click(object sender, System.EventArgs e)
            {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
            }

        /// <summary>
        /// Any reply other than the exact string "false" counts as valid; the result is kept in
        /// Program.ValidatedUser so Ok_Click can skip the request when the name has not changed.
        /// </summary>
        bool ValidateUser(string user)
            {
            Program.ValidatedUser = !("false".Equals(Program.WSrequest("/client/" + user)));
            return Program.ValidatedUser;
            }

        /// <summary>
        /// Each check below shows a message and returns with the form still open; values are
        /// written back only after all of them pass.
        /// </summary>
        void Ok_Click(object sender, System.EventArgs e)
            {

            // verify validity of user name
            string user = BoxUser.Text.ToUpper();
            // The web request is made only when the upper-cased name differs from Program.User or
            // no name has yet been validated.
            if (!user.Equals(Program.User) || !Program.ValidatedUser)
                {
                if (!ValidateUser(user))
                    {
                    MessageBox.Show(Program.ResourceText(61), label2.Text +" "+ Program.ResourceText(30), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    BoxUser.Select();
                    return;
                    }
                }

            // With downloading on and no folder chosen, the browse dialog opens, but OK must still
            // be pressed again afterwards.
            if (Program.Mode.WantFile && BoxFolder.TextLength == 0)
                {
                MessageBox.Show(Program.ResourceText(82), Program.ResourceText(84), MessageBoxButtons.OK, MessageBoxIcon.Error);
                browseFolder.PerformClick();
                return;
                }
    
            if (sendMail.Checked)
                {
                // The only email check is that the text is non-empty and contains "@".
                if (BoxEmail.TextLength == 0 || !BoxEmail.Text.Contains("@"))
                    {
                    MessageBox.Show(Program.ResourceText(30), Program.ResourceText(2), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    BoxEmail.Select();
                    return;
                    }
                }
            
            // validate user name
            if (BoxUser.TextLength == 0)
                {
                if (Program.User.Length != 0)
                    BoxUser.Text = Program.User;
                else if (Program.Email.Length != 0)
                    BoxUser.Text = Program.Email;
                }
            // An empty user name without mail needs an explicit Yes; the default button is No.
            if (BoxUser.TextLength == 0 && !sendMail.Checked)
            	{
                if (MessageBox.Show(Program.ResourceText(63), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return;
            	}
            // When mailing and the user name contains "@" but differs from the email, ignoring
            // case, the user must confirm.
            if (sendMail.Checked && user.Contains("@")
                && !user.ToUpper().Equals(BoxEmail.Text.ToUpper()))
                {
                if (MessageBox.Show(Program.ResourceText(62), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                    BoxUser.Select();
                    return;
                    }
                }

            // save mode
            string mode = BoxConfiguration.Text;
            // Turns the French display name of the default configuration back into its stored
            // form.
            if (mode == Def[1])    // in french
                mode = Def[0];   // not french

            // The overwrite question is asked for each existing name equal to the one being saved;
            // No abandons the save.
            if (Program.Names != null)
                foreach (string name in Program.Names)
                    {
                    if (name == mode)
                        {
                        if (MessageBox.Show(Program.ResourceText(9), BoxConfiguration.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                            return;
                        }
                    }

            if (mode != Def[0])
                MakeShortCut(mode);
            Program.Mode.Name = mode;
            Program.User = Program.Mode.User = BoxUser.Text;
            Program.Mode.WantMail = sendMail.Checked;
            if (sendMail.Checked)
                Program.Email = Program.Mode.Email = BoxEmail.Text;
            Program.Mode.ProcessID = (modeStatic.Checked) ? 0 : 1;

            // ITRF ignores the epoch and datum controls and always saves Epoch[0] and the cgvd2013
            // name.
            if (sysITRF.Checked)
                {
                Program.Mode.SysRefID = 1;
                Program.Mode.NAD83epoch = Epoch[0];
                Program.Mode.VDatum = cgvd2013.Name;
                }
            else
                {
                Program.Mode.SysRefID = 0;
                Program.Mode.NAD83epoch = Epoch[0];
                if (epochData.Checked)
                    {
                    Program.Mode.NAD83epoch = Epoch[0];
                    }
                else if (epoch1997.Checked)
                    {
                    Program.Mode.NAD83epoch = Epoch[1];
                    }
                else if (epoch2002.Checked)
                    {
                    Program.Mode.NAD83epoch = Epoch[2];
                    }
                else if (epoch2010.Checked)
                    {
                    Program.Mode.NAD83epoch = Epoch[3];
                    }
                else
                    {
                    DateTime dt = dateTimePicker1.Value;
                    // Writes yyyyMMdd with zero padding, e.g. 3 June 2015 gives "20150603", the
                    // form the constructor parses.
                    Program.Mode.NAD83epoch = String.Format("{0}{1:00}{2:00}", dt.Year, dt.Month, dt.Day);
                    }

                Program.Mode.VDatum = cgvd28.Checked ? cgvd28.Name : cgvd2013.Name;
                }

            // Tells the caller that the settings were saved.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
            }

        void Language_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
            {
            // Program.SetLanguage(-1) is called first so that SetLanguage then reloads every text
            // from the resources.
            Program.SetLanguage(-1);
            SetLanguage();
            }

        /// <summary>
        /// Returns true when a .lnk file in the folder targets this executable and its arguments,
        /// with quotes removed, equal Name, both compared ignoring case; any exception, such as a
        /// missing folder, gives false.
        /// </summary>
        bool FindShortCut(string desktopPath, string Name)
        {
            string AppFilePath = Application.ExecutablePath;

            try
            {
                // loop through the desktop links looking for one this app
                DirectoryInfo desktopDirectory = new DirectoryInfo(desktopPath);
                FileInfo[] desktopLinkFiles = desktopDirectory.GetFiles("*.lnk");
                WshShell desktopShell = new WshShellClass();

                foreach (FileInfo linkFile in desktopLinkFiles)
                {
                    IWshShortcut linkFileShortcut = (IWshShortcut)desktopShell.CreateShortcut(linkFile.FullName);
                    if (AppFilePath.Equals(linkFileShortcut.TargetPath, StringComparison.OrdinalIgnoreCase) && Name.Equals(linkFileShortcut.Arguments.Replace("\"", ""), StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        void MakeShortCut(string Name)
        {
            string desktopPath;
            // The shared desktop is found from PUBLIC, or from ALLUSERSPROFILE when PUBLIC is not
            // set, and is searched before the user's own desktop.
            desktopPath = Environment.GetEnvironmentVariable("PUBLIC");
            if (desktopPath == null)
                desktopPath = Environment.GetEnvironmentVariable("ALLUSERSPROFILE");

            desktopPath += "\\Desktop";

            if (FindShortCut(desktopPath, Name))
                return;

            desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            if (FindShortCut(desktopPath, Name))
                return;
            else
            {
                // Only when neither desktop has a matching shortcut is one created, and it goes on
                // the user's desktop.
                string Link = "ZENDENIA direct (" + Name + ")";
                // Invalid file-name characters are replaced by splitting on them and joining with
                // "_", e.g. the name "a/b" ends in "(a_b).lnk".
                string shortcutPath = desktopPath + "\\" + String.Join("_", Link.Split(Path.GetInvalidFileNameChars())) + ".lnk";
                WshShell shell = new WshShellClass();
                IWshShortcut shortcut;
                shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);

                // The shortcut will point to the processor
                shortcut.TargetPath = Application.ExecutablePath;
                // The name is quoted so a name with spaces reaches the program as one argument;
                // FindShortCut strips these quotes before comparing.
                shortcut.Arguments = "\"" + Name + "\"";
                shortcut.Description = Link;
                shortcut.Save();
            }

        }

        /// <summary>
        /// Showing the groups raises MinimumSize by the VDatum height, which pulls the form taller;
        /// hiding lowers both MinimumSize and Height. For example, with the designer values 345 and
        /// 49, ITRF leaves a minimum height of 296 and NAD83 brings it back to 345.
        /// </summary>
        void SelectRefSys(bool visible)
        {
            if (visible && init_wnd == true)
                return;

            int height = VDatum.Height;

            if (visible)
            {
                MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height + height);
            }
            else
            {
                MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height - height);
                Height -= height;
            }

            Epochs.Visible = VDatum.Visible = visible;

        }

        private void sysNAD83_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires on both buttons when the choice changes, so only the newly
            // checked one acts and each switch resizes once.
            if (((RadioButton)sender).Checked == true)
            {
                SelectRefSys(true);
            }
        }

        private void sysITRF_CheckedChanged(object sender, EventArgs e)
        {
            if (((RadioButton)sender).Checked == true)
            {
                SelectRefSys(false);
            }
        }

        private void epochDefined_Click(object sender, EventArgs e)
        {
            // Wired to CheckedChanged, so the date picker is shown exactly while the user-defined
            // epoch is checked.
            dateTimePicker1.Visible = ((RadioButton)sender).Checked;
        }

        private void label3_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The title set in the constructor is replaced here, and the last assignment, assembly
        /// title plus product version, is the one that stays.
        /// </summary>
        private void Options_Load(object sender, EventArgs e)
        {
            // get the version
            this.Text = Application.ProductName + " " + Application.ProductVersion;

            // Get a handle to a copy of this form's system (window) menu
            string language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            // The About label follows the system culture, not Program.Language.
            string SAbout = language == "fr" ? "À propos..." : "About...";
            IntPtr hSysMenu = GetSystemMenu(this.Handle, false);

            // Add a separator
            InsertMenu(hSysMenu, 5, MF_SEPARATOR | MF_BYPOSITION, 0, string.Empty);

            // Add the About menu item
            InsertMenu(hSysMenu, 6, MF_BYPOSITION, IDM_ABOUT, SAbout);
            // Use reflection to get the assembly title.
            AssemblyTitleAttribute ata = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(
                Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute));

            // use it to set the title of this form.
            Text = ata.Title + " " + Application.ProductVersion;

            // The saved size is used only if it is at least the minimum height and the saved
            // location lies in some screen's working area; if the height fits but no screen holds
            // the location, the designer position and size are kept.
            Size savedSize = Properties.Settings.Default.MySize;
            if (savedSize.Height >= MinimumSize.Height)
            {
                foreach (Screen s in Screen.AllScreens)
                    if (s.WorkingArea.Contains(Properties.Settings.Default.MyLoc))
                    {
                        Location = Properties.Settings.Default.MyLoc;
                        Size = savedSize;
                        break;
                    }
            }
            else
            {
                // With no usable saved height the form is centred and shrunk to its minimum size.
                CenterToScreen();
                Size = MinimumSize;
            }

            // The state is reset to Normal before the stored value is read from the registry,
            // which defaults to Normal.
            WindowState = FormWindowState.Normal;
            WindowState = (System.Windows.Forms.FormWindowState)Reg.Get("WindowState", (int)(FormWindowState.Normal));
        }

        private void Proxy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
            {
            WelleVik.Proxy p = new Proxy();
            p.ShowDialog();
            p.Dispose();
            }

        private void SetDownloadFile(bool isDownload)
            {
            // Program.Mode.WantFile is written at once, not only when OK is pressed.
            browseFolder.Enabled = isDownload;
            BoxFolder.Text = (isDownload) ? Program.Mode.DownloadFolder : "";
            Program.Mode.WantFile = isDownload;
            }

        private void downloadFiles_Changed(object sender, System.EventArgs e)
            {
            bool isDownload = ((CheckBox)sender).Checked;
            SetDownloadFile(isDownload);
            // Turning download off forces mail on; sendMail_Changed does the reverse, so at least
            // one stays checked, though both may be.
            if (!isDownload)
                sendMail.Checked = true;
            }

        private void sendMail_Changed(object sender, System.EventArgs e)
            {
            BoxEmail.Enabled = ((CheckBox)sender).Checked;

            if (!BoxEmail.Enabled)
                {
                // The email box is cleared when mail is turned off and refilled from Program.Email
                // when turned on, so typed text is lost on a toggle.
                BoxEmail.Text = "";
                downloadFiles.Checked = true;
                }
            else
                BoxEmail.Text = Program.Email;
            }

        private void browseFolder_Click(object sender, EventArgs e)
            {
            FolderBrowserDialog f = new FolderBrowserDialog();
            // The dialog opens at the current folder, and a chosen folder is stored in
            // Program.Mode at once, which also turns downloading on.
            f.SelectedPath = Program.Mode.DownloadFolder;
            if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                Program.Mode.DownloadFolder = BoxFolder.Text = f.SelectedPath;
                Program.Mode.WantFile = true;
                }
            }

        private void adoptedNAD83_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
            {
            // LinkData is the "Link" resource attached in SetLanguage.
            Process.Start(e.Link.LinkData.ToString());
            }

        // Hook into the systems menu
        protected override void WndProc(ref Message m)
        {
            // The system menu message?
            if (m.Msg == WM_SYSCOMMAND)
            {
                // Only the inserted About command is handled here, in a modal dialog, and is not
                // passed on; every other message goes to the base handler.
                if (m.WParam.ToInt32() == IDM_ABOUT)
                {
                    AboutWelleVik frm = new AboutWelleVik();
                    frm.ShowDialog();
                    frm.Dispose();
                    return;
                }
            }

            base.WndProc(ref m);
        }



        protected override void Dispose(bool disposing)
        {
            // components holds the tooltip created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: creates the controls, places them in their group boxes, sets the
        /// initial form and minimum sizes that SelectRefSys adjusts, and wires every event handler
        /// used above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Options));
            this.label1 = new System.Windows.Forms.Label();
            this.BoxConfiguration = new System.Windows.Forms.TextBox();
            this.BoxUser = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.Cancel = new System.Windows.Forms.Button();
            this.Ok = new System.Windows.Forms.Button();
            this.Language = new System.Windows.Forms.LinkLabel();
            this.PelleRia = new System.Windows.Forms.PictureBox();
            this.modeStatic = new System.Windows.Forms.RadioButton();
            this.modeKinematic = new System.Windows.Forms.RadioButton();
            this.sysNAD83 = new System.Windows.Forms.RadioButton();
            this.sysITRF = new System.Windows.Forms.RadioButton();
            this.Modes = new System.Windows.Forms.GroupBox();
            this.RefSys = new System.Windows.Forms.GroupBox();
            this.Epochs = new System.Windows.Forms.GroupBox();
            this.adoptedNAD83 = new System.Windows.Forms.LinkLabel();
            this.epoch2010 = new System.Windows.Forms.RadioButton();
            this.epochData = new System.Windows.Forms.RadioButton();
            this.epoch1997 = new System.Windows.Forms.RadioButton();
            this.epoch2002 = new System.Windows.Forms.RadioButton();
            this.epochDefined = new System.Windows.Forms.RadioButton();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.BoxEmail = new System.Windows.Forms.TextBox();
            this.PPPpicture = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.Proxy = new System.Windows.Forms.LinkLabel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.GBresults = new System.Windows.Forms.GroupBox();
            this.BoxFolder = new System.Windows.Forms.TextBox();
            this.browseFolder = new System.Windows.Forms.Button();
            this.downloadFiles = new System.Windows.Forms.CheckBox();
            this.sendMail = new System.Windows.Forms.CheckBox();
            this.VDatum = new System.Windows.Forms.GroupBox();
            this.cgvd2013 = new System.Windows.Forms.RadioButton();
            this.cgvd28 = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.PelleRia)).BeginInit();
            this.Modes.SuspendLayout();
            this.RefSys.SuspendLayout();
            this.Epochs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PPPpicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.GBresults.SuspendLayout();
            this.VDatum.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(140, 51);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Configuration";
            // 
            // BoxConfiguration
            // 
            this.BoxConfiguration.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.BoxConfiguration.Location = new System.Drawing.Point(274, 47);
            this.BoxConfiguration.Name = "BoxConfiguration";
            this.BoxConfiguration.Size = new System.Drawing.Size(243, 20);
            this.BoxConfiguration.TabIndex = 0;
            // 
            // BoxUser
            // 
            this.BoxUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.BoxUser.Location = new System.Drawing.Point(274, 70);
            this.BoxUser.Name = "BoxUser";
            this.BoxUser.Size = new System.Drawing.Size(243, 20);
            this.BoxUser.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(140, 74);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "User Name";
            // 
            // Cancel
            // 
            this.Cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(250, 278);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(75, 23);
            this.Cancel.TabIndex = 8;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // Ok
            // 
            this.Ok.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.Ok.Location = new System.Drawing.Point(331, 278);
            this.Ok.Name = "Ok";
            this.Ok.Size = new System.Drawing.Size(75, 23);
            this.Ok.TabIndex = 9;
            this.Ok.Text = "OK";
            this.Ok.UseVisualStyleBackColor = true;
            this.Ok.Click += new System.EventHandler(this.Ok_Click);
            // 
            // Language
            // 
            this.Language.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Language.Location = new System.Drawing.Point(573, 34);
            this.Language.Name = "Language";
            this.Language.Size = new System.Drawing.Size(51, 13);
            this.Language.TabIndex = 11;
            this.Language.TabStop = true;
            this.Language.Text = "language";
            this.Language.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Language.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Language_LinkClicked);
            // 
            // PelleRia
            // 
            this.PelleRia.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PelleRia.Image = ((System.Drawing.Image)(resources.GetObject("PelleRia.Image")));
            this.PelleRia.Location = new System.Drawing.Point(311, -2);
            this.PelleRia.Name = "PelleRia";
            this.PelleRia.Size = new System.Drawing.Size(321, 37);
            this.PelleRia.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PelleRia.TabIndex = 15;
            this.PelleRia.TabStop = false;
            // 
            // modeStatic
            // 
            this.modeStatic.AutoSize = true;
            this.modeStatic.Location = new System.Drawing.Point(6, 16);
            this.modeStatic.Name = "modeStatic";
            this.modeStatic.Size = new System.Drawing.Size(64, 17);
            this.modeStatic.TabIndex = 16;
            this.modeStatic.TabStop = true;
            this.modeStatic.Text = "Statique";
            this.modeStatic.UseVisualStyleBackColor = true;
            // 
            // modeKinematic
            // 
            this.modeKinematic.AutoSize = true;
            this.modeKinematic.Location = new System.Drawing.Point(6, 32);
            this.modeKinematic.Name = "modeKinematic";
            this.modeKinematic.Size = new System.Drawing.Size(83, 17);
            this.modeKinematic.TabIndex = 17;
            this.modeKinematic.TabStop = true;
            this.modeKinematic.Text = "Cinematique";
            this.modeKinematic.UseVisualStyleBackColor = true;
            // 
            // sysNAD83
            // 
            this.sysNAD83.AutoSize = true;
            this.sysNAD83.Location = new System.Drawing.Point(6, 16);
            this.sysNAD83.Name = "sysNAD83";
            this.sysNAD83.Size = new System.Drawing.Size(98, 17);
            this.sysNAD83.TabIndex = 18;
            this.sysNAD83.TabStop = true;
            this.sysNAD83.Text = "NAD83 (CSRS)";
            this.sysNAD83.UseVisualStyleBackColor = true;
            this.sysNAD83.CheckedChanged += new System.EventHandler(this.sysNAD83_CheckedChanged);
            // 
            // sysITRF
            // 
            this.sysITRF.AutoSize = true;
            this.sysITRF.Location = new System.Drawing.Point(6, 32);
            this.sysITRF.Name = "sysITRF";
            this.sysITRF.Size = new System.Drawing.Size(49, 17);
            this.sysITRF.TabIndex = 19;
            this.sysITRF.TabStop = true;
            this.sysITRF.Text = "ITRF";
            this.sysITRF.UseVisualStyleBackColor = true;
            this.sysITRF.CheckedChanged += new System.EventHandler(this.sysITRF_CheckedChanged);
            // 
            // Modes
            // 
            this.Modes.Controls.Add(this.modeStatic);
            this.Modes.Controls.Add(this.modeKinematic);
            this.Modes.Location = new System.Drawing.Point(7, 163);
            this.Modes.Margin = new System.Windows.Forms.Padding(0);
            this.Modes.Name = "Modes";
            this.Modes.Size = new System.Drawing.Size(114, 55);
            this.Modes.TabIndex = 4;
            this.Modes.TabStop = false;
            this.Modes.Text = "Processing Mode";
            // 
            // RefSys
            // 
            this.RefSys.Controls.Add(this.sysNAD83);
            this.RefSys.Controls.Add(this.sysITRF);
            this.RefSys.Location = new System.Drawing.Point(124, 165);
            this.RefSys.Name = "RefSys";
            this.RefSys.Size = new System.Drawing.Size(133, 53);
            this.RefSys.TabIndex = 5;
            this.RefSys.TabStop = false;
            this.RefSys.Text = "Reference System";
            // 
            // Epochs
            // 
            this.Epochs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Epochs.Controls.Add(this.adoptedNAD83);
            this.Epochs.Controls.Add(this.epoch2010);
            this.Epochs.Controls.Add(this.epochData);
            this.Epochs.Controls.Add(this.epoch1997);
            this.Epochs.Controls.Add(this.epoch2002);
            this.Epochs.Controls.Add(this.epochDefined);
            this.Epochs.Controls.Add(this.dateTimePicker1);
            this.Epochs.Location = new System.Drawing.Point(259, 163);
            this.Epochs.Name = "Epochs";
            this.Epochs.Size = new System.Drawing.Size(368, 110);
            this.Epochs.TabIndex = 6;
            this.Epochs.TabStop = false;
            this.Epochs.Text = "Epoch";
            // 
            // adoptedNAD83
            // 
            this.adoptedNAD83.AutoSize = true;
            this.adoptedNAD83.Location = new System.Drawing.Point(76, 46);
            this.adoptedNAD83.Name = "adoptedNAD83";
            this.adoptedNAD83.Size = new System.Drawing.Size(55, 26);
            this.adoptedNAD83.TabIndex = 6;
            this.adoptedNAD83.TabStop = true;
            this.adoptedNAD83.Text = "linkLabel1\r\nlink2";
            this.adoptedNAD83.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.adoptedNAD83_LinkClicked);
            // 
            // epoch2010
            // 
            this.epoch2010.AutoSize = true;
            this.epoch2010.Location = new System.Drawing.Point(6, 67);
            this.epoch2010.Name = "epoch2010";
            this.epoch2010.Size = new System.Drawing.Size(49, 17);
            this.epoch2010.TabIndex = 3;
            this.epoch2010.TabStop = true;
            this.epoch2010.Text = "2010";
            this.epoch2010.UseVisualStyleBackColor = true;
            // 
            // epochData
            // 
            this.epochData.AutoSize = true;
            this.epochData.Location = new System.Drawing.Point(6, 16);
            this.epochData.Name = "epochData";
            this.epochData.Size = new System.Drawing.Size(92, 17);
            this.epochData.TabIndex = 0;
            this.epochData.TabStop = true;
            this.epochData.Text = "Epoch of data";
            this.epochData.UseVisualStyleBackColor = true;
            // 
            // epoch1997
            // 
            this.epoch1997.AutoSize = true;
            this.epoch1997.Location = new System.Drawing.Point(6, 33);
            this.epoch1997.Name = "epoch1997";
            this.epoch1997.Size = new System.Drawing.Size(49, 17);
            this.epoch1997.TabIndex = 1;
            this.epoch1997.TabStop = true;
            this.epoch1997.Text = "1997";
            this.epoch1997.UseVisualStyleBackColor = true;
            // 
            // epoch2002
            // 
            this.epoch2002.AutoSize = true;
            this.epoch2002.Location = new System.Drawing.Point(6, 50);
            this.epoch2002.Name = "epoch2002";
            this.epoch2002.Size = new System.Drawing.Size(49, 17);
            this.epoch2002.TabIndex = 2;
            this.epoch2002.TabStop = true;
            this.epoch2002.Text = "2002";
            this.epoch2002.UseVisualStyleBackColor = true;
            // 
            // epochDefined
            // 
            this.epochDefined.AutoSize = true;
            this.epochDefined.Location = new System.Drawing.Point(6, 84);
            this.epochDefined.Name = "epochDefined";
            this.epochDefined.Size = new System.Drawing.Size(85, 17);
            this.epochDefined.TabIndex = 4;
            this.epochDefined.TabStop = true;
            this.epochDefined.Text = "User-defined";
            this.epochDefined.UseVisualStyleBackColor = true;
            this.epochDefined.CheckedChanged += new System.EventHandler(this.epochDefined_Click);
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.CustomFormat = "yyyy/MM/dd";
            this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker1.Location = new System.Drawing.Point(138, 82);
            this.dateTimePicker1.MinDate = new System.DateTime(1994, 1, 1, 0, 0, 0, 0);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.ShowUpDown = true;
            this.dateTimePicker1.Size = new System.Drawing.Size(97, 20);
            this.dateTimePicker1.TabIndex = 5;
            // 
            // BoxEmail
            // 
            this.BoxEmail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.BoxEmail.Enabled = false;
            this.BoxEmail.Location = new System.Drawing.Point(175, 12);
            this.BoxEmail.Name = "BoxEmail";
            this.BoxEmail.Size = new System.Drawing.Size(335, 20);
            this.BoxEmail.TabIndex = 1;
            // 
            // PPPpicture
            // 
            this.PPPpicture.Image = global::WelleVik.Properties.Resources.PPPgraphic;
            this.PPPpicture.Location = new System.Drawing.Point(2, -2);
            this.PPPpicture.Name = "PPPpicture";
            this.PPPpicture.Size = new System.Drawing.Size(120, 103);
            this.PPPpicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PPPpicture.TabIndex = 16;
            this.PPPpicture.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox2.Image = global::WelleVik.Properties.Resources.GPS;
            this.pictureBox2.Location = new System.Drawing.Point(523, 36);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(75, 69);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox2.TabIndex = 17;
            this.pictureBox2.TabStop = false;
            // 
            // Proxy
            // 
            this.Proxy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Proxy.AutoSize = true;
            this.Proxy.Location = new System.Drawing.Point(594, 285);
            this.Proxy.Name = "Proxy";
            this.Proxy.Size = new System.Drawing.Size(33, 13);
            this.Proxy.TabIndex = 10;
            this.Proxy.TabStop = true;
            this.Proxy.Text = "Proxy";
            this.Proxy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Proxy_LinkClicked);
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 5000;
            this.toolTip1.InitialDelay = 1;
            this.toolTip1.ReshowDelay = 100;
            // 
            // GBresults
            // 
            this.GBresults.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.GBresults.Controls.Add(this.BoxFolder);
            this.GBresults.Controls.Add(this.browseFolder);
            this.GBresults.Controls.Add(this.downloadFiles);
            this.GBresults.Controls.Add(this.sendMail);
            this.GBresults.Controls.Add(this.BoxEmail);
            this.GBresults.Location = new System.Drawing.Point(7, 98);
            this.GBresults.MinimumSize = new System.Drawing.Size(617, 61);
            this.GBresults.Name = "GBresults";
            this.GBresults.Size = new System.Drawing.Size(617, 61);
            this.GBresults.TabIndex = 3;
            this.GBresults.TabStop = false;
            this.GBresults.Text = "Results";
            // 
            // BoxFolder
            // 
            this.BoxFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.BoxFolder.Enabled = false;
            this.BoxFolder.Location = new System.Drawing.Point(175, 33);
            this.BoxFolder.Name = "BoxFolder";
            this.BoxFolder.ReadOnly = true;
            this.BoxFolder.Size = new System.Drawing.Size(335, 20);
            this.BoxFolder.TabIndex = 3;
            // 
            // browseFolder
            // 
            this.browseFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.browseFolder.Enabled = false;
            this.browseFolder.Location = new System.Drawing.Point(536, 30);
            this.browseFolder.Name = "browseFolder";
            this.browseFolder.Size = new System.Drawing.Size(75, 23);
            this.browseFolder.TabIndex = 4;
            this.browseFolder.Text = "Browse";
            this.browseFolder.UseVisualStyleBackColor = true;
            this.browseFolder.Click += new System.EventHandler(this.browseFolder_Click);
            // 
            // downloadFiles
            // 
            this.downloadFiles.AutoSize = true;
            this.downloadFiles.Location = new System.Drawing.Point(6, 35);
            this.downloadFiles.Name = "downloadFiles";
            this.downloadFiles.Size = new System.Drawing.Size(171, 17);
            this.downloadFiles.TabIndex = 2;
            this.downloadFiles.Text = "Telecharger dans ce repertoire";
            this.downloadFiles.UseVisualStyleBackColor = true;
            this.downloadFiles.CheckedChanged += new System.EventHandler(this.downloadFiles_Changed);
            // 
            // sendMail
            // 
            this.sendMail.AutoSize = true;
            this.sendMail.Location = new System.Drawing.Point(6, 14);
            this.sendMail.Name = "sendMail";
            this.sendMail.Size = new System.Drawing.Size(109, 17);
            this.sendMail.TabIndex = 0;
            this.sendMail.Text = "Send to this email";
            this.sendMail.UseVisualStyleBackColor = true;
            this.sendMail.CheckedChanged += new System.EventHandler(this.sendMail_Changed);
            // 
            // VDatum
            // 
            this.VDatum.Controls.Add(this.cgvd2013);
            this.VDatum.Controls.Add(this.cgvd28);
            this.VDatum.Location = new System.Drawing.Point(7, 224);
            this.VDatum.Name = "VDatum";
            this.VDatum.Size = new System.Drawing.Size(250, 49);
            this.VDatum.TabIndex = 7;
            this.VDatum.TabStop = false;
            this.VDatum.Text = "Vertical Datum";
            // 
            // cgvd2013
            // 
            this.cgvd2013.AutoSize = true;
            this.cgvd2013.Location = new System.Drawing.Point(144, 18);
            this.cgvd2013.Name = "cgvd2013";
            this.cgvd2013.Size = new System.Drawing.Size(79, 17);
            this.cgvd2013.TabIndex = 1;
            this.cgvd2013.TabStop = true;
            this.cgvd2013.Text = "CGVD2013";
            this.cgvd2013.UseVisualStyleBackColor = true;
            // 
            // cgvd28
            // 
            this.cgvd28.AutoSize = true;
            this.cgvd28.Location = new System.Drawing.Point(7, 18);
            this.cgvd28.Name = "cgvd28";
            this.cgvd28.Size = new System.Drawing.Size(106, 17);
            this.cgvd28.TabIndex = 0;
            this.cgvd28.TabStop = true;
            this.cgvd28.Text = "CGVD28(HT2_0)";
            this.cgvd28.UseVisualStyleBackColor = true;
            // 
            // Options
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(632, 307);
            this.Controls.Add(this.VDatum);
            this.Controls.Add(this.Language);
            this.Controls.Add(this.GBresults);
            this.Controls.Add(this.Proxy);
            this.Controls.Add(this.PPPpicture);
            this.Controls.Add(this.Epochs);
            this.Controls.Add(this.RefSys);
            this.Controls.Add(this.PelleRia);
            this.Controls.Add(this.Ok);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.BoxUser);
            this.Controls.Add(this.BoxConfiguration);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Modes);
            this.Controls.Add(this.pictureBox2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(643, 345);
            this.Name = "Options";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "ZENDENIA direct";
            this.Load += new System.EventHandler(this.Options_Load);
            ((System.ComponentModel.ISupportInitialize)(this.PelleRia)).EndInit();
            this.Modes.ResumeLayout(false);
            this.Modes.PerformLayout();
            this.RefSys.ResumeLayout(false);
            this.RefSys.PerformLayout();
            this.Epochs.ResumeLayout(false);
            this.Epochs.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PPPpicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.GBresults.ResumeLayout(false);
            this.GBresults.PerformLayout();
            this.VDatum.ResumeLayout(false);
            this.VDatum.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        }
    }
