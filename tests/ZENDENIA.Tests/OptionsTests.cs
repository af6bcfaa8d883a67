/*
 * Exercises the WelleVik Options dialog inside the test process, using reflection to call its
 * private handlers (Ok_Click, Language_LinkClicked, Proxy_LinkClicked, WndProc) and to read its
 * control fields. Each test checks what those handlers leave behind: current-user registry values,
 * a desktop shortcut, proxy traffic, or a later ToZENDENIA.exe run. Open loads options and a
 * configuration before it builds the dialog. Accept presses OK and saves the configuration and
 * then the options. Any modal box a handler raises is handled through WhileOpen, whose timer acts
 * on the box while the handler call is still blocked.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using WelleVik;
using Xunit;

namespace ZENDENIA.Tests
{
    // The configuration dialog run in process, as Program.Main joins it to the registry
    [Collection("service")]
    public class OptionsTests
    {
        /// <summary>
        /// Kept so the proxy test can hand it to ForwardProxy.
        /// </summary>
        readonly Service service;

        /// <summary>
        /// Resets the user to empty, unvalidated and English (LCID 1033) before each test, so every
        /// test starts from the same registry state.
        /// </summary>
        public OptionsTests(Service service)
        {
            this.service = service;
            service.Install();
            Service.SetUser("User", "");
            Service.SetUser("Validated", "false");
            Service.SetUser("LanguageID", 1033);
        }

        /// <summary>
        /// A Type target means a static method, invoked with a null instance; any other target is
        /// searched by its runtime type. The flags let private handlers be reached. The lookup is
        /// by name only, so an overloaded name throws AmbiguousMatchException, and an unknown name
        /// throws NullReferenceException at Invoke.
        /// </summary>
        static object Call(object target, string name, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            return type.GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(target is Type ? null : target, args);
        }

        static T Get<T>(object target, string name)
        {
            // Reads an instance field, which is how the dialog's controls are exposed. T must
            // match the control's type or the cast throws.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        static Options Open(string config)
        {
            // LoadOptions must run first because the PPPmode on the next line is built from
            // Program's SubKey, User and Email.
            Call(typeof(WelleVik.Program), "LoadOptions");
            WelleVik.Program.Mode = new PPPmode(WelleVik.Program.SubKey, WelleVik.Program.User, WelleVik.Program.Email);
            WelleVik.Program.Mode.Load(config);
            // The dialog is constructed last, once Program.Mode holds the loaded configuration.
            return new Options(WelleVik.Program.zendeniaURL);
        }

        // OK, answering yes when asked to replace a saved configuration
        static Form Accept(Options dlg)
        {
            // Any modal box that opens during Ok_Click, such as the prompt to replace a saved
            // configuration, gets DialogResult.Yes, which closes it. The returned form is null if
            // no box appeared.
            Form asked = WhileOpen(f => f.DialogResult = DialogResult.Yes, () => Call(dlg, "Ok_Click", dlg, EventArgs.Empty));
            // The assertion comes before the saves so that a refused validation stops the test
            // before anything is written.
            Assert.Equal(DialogResult.OK, dlg.DialogResult);
            WelleVik.Program.Mode.Save();
            Call(typeof(WelleVik.Program), "SaveOptions");
            return asked;
        }

        // Runs call; the first form that opens meanwhile is handed to act from inside its modal loop
        static Form WhileOpen(Action<Form> act, Action call)
        {
            Form seen = null;
            // A WinForms timer ticks on the UI thread. ShowDialog runs its own message loop, so
            // Tick still fires while call() is blocked inside it.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Only modal forms are matched; the Options dialog itself is never shown, so it is
                // never picked.
                seen = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (seen == null) return;
                // The timer stops before act so the same box is not handed to act again on a later
                // tick.
                timer.Stop();
                act(seen);
            };
            timer.Start();
            call();
            // If call returns without opening a modal form, seen is still null. A form that was
            // found may already be closed and disposed.
            timer.Dispose();
            return seen;
        }

        [Fact]
        public void AcceptedDialogSavesConfigurationAndShortcut()
        {
            // The rover configuration is saved with user BOB. The scratch call's returned folder
            // is used as the download folder below.
            Service.SaveConfig("rover", "BOB", false);
            string folder = Service.SaveConfig("scratch", "ALICE", true);
            Options dlg = Open("rover");
            Get<TextBox>(dlg, "BoxUser").Text = "alice";
            WelleVik.Program.Mode.DownloadFolder = folder;
            Get<CheckBox>(dlg, "downloadFiles").Checked = true;
            Get<CheckBox>(dlg, "sendMail").Checked = false;
            // The replace prompt's title is the configuration name, which shows that rover already
            // existed.
            Assert.Equal("rover", Accept(dlg).Text);

            Assert.True(WelleVik.Program.ValidatedUser);
            string config = Service.AppKey + "rover";
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(config))
            {
                Assert.Equal("alice", k.GetValue("user_name"));
                Assert.Equal("True", k.GetValue("WantFile"));
                Assert.Equal(folder, k.GetValue("DownloadFolder"));
            }
            // The desktop shortcut is named after the configuration and is read as text lines, one
            // of which must pass rover as the argument.
            string link = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "ZENDENIA direct (rover).lnk");
            Assert.Contains("Arguments=\"rover\"", File.ReadAllLines(link));

            string log;
            // A separate ToZENDENIA.exe run with the saved rover configuration must put exactly
            // one result file in the chosen download folder.
            Assert.Equal(0, Service.Run("ToZENDENIA.exe", "rover " + Service.Rinex("rover.19o"), out log));
            Assert.Single(Directory.GetFiles(folder));
        }

        [Fact]
        public void UnknownUserNameIsRefused()
        {
            Options dlg = Open("default");
            Get<TextBox>(dlg, "BoxUser").Text = "mallory";
            // The error box is closed by act, and its title is checked afterwards.
            Form box = WhileOpen(f => f.Close(), () => Call(dlg, "Ok_Click", dlg, EventArgs.Empty));

            Assert.Equal("User Name not valid", box.Text);
            Assert.NotEqual(DialogResult.OK, dlg.DialogResult);
            Assert.False(WelleVik.Program.ValidatedUser);
        }

        [Fact]
        public void LanguageLinkSwitchesLabelsAndIsSaved()
        {
            Service.SaveConfig("scratch", "ALICE", true);
            Options dlg = Open("default");
            Get<TextBox>(dlg, "BoxUser").Text = "alice";
            Get<TextBox>(dlg, "BoxEmail").Text = "alice@example.org";
            LinkLabel language = Get<LinkLabel>(dlg, "Language");
            Assert.Equal("Français", language.Text);

            // One click switches to French: the link now offers English, the labels and the
            // configuration name are translated, and Program.Language is "fr".
            Call(dlg, "Language_LinkClicked", language, null);
            Assert.Equal("English", language.Text);
            Assert.Equal("Nom d'utilisateur", Get<Label>(dlg, "label2").Text);
            Assert.Equal("Statique", Get<RadioButton>(dlg, "modeStatic").Text);
            Assert.Equal("défaut", dlg.BoxConfiguration.Text);
            Assert.Equal("fr", WelleVik.Program.Language);
            Accept(dlg);

            // The saved LanguageID is the LCID of fr-CA.
            Assert.Equal(new System.Globalization.CultureInfo("fr-CA").LCID, Registry.CurrentUser.OpenSubKey(Service.AppKey).GetValue("LanguageID"));
            // Program's language is static state in this process, so it is set back to English for
            // the tests that follow.
            Call(typeof(WelleVik.Program), "SetLanguage", 1033);
        }

        [Fact]
        public void ProxySavedWithOptionsCarriesRequests()
        {
            using (ForwardProxy forward = new ForwardProxy(service, "carol", "s3cret"))
            {
                Options dlg = Open("default");
                Get<TextBox>(dlg, "BoxUser").Text = "alice";
                Get<TextBox>(dlg, "BoxEmail").Text = "alice@example.org";
                // Proxy_LinkClicked opens the Proxy form modally. The form is filled by control
                // name and confirmed with its Ok button.
                Form proxy = WhileOpen(f =>
                {
                    ((CheckBox)f.Controls["UseProxy"]).Checked = true;
                    f.Controls["BoxAddr"].Text = "127.0.0.1";
                    f.Controls["BoxPort"].Text = forward.Port.ToString();
                    f.Controls["BoxUser"].Text = "carol";
                    f.Controls["BoxPw"].Text = "s3cret";
                    ((Button)f.Controls["Ok"]).PerformClick();
                }, () => Call(dlg, "Proxy_LinkClicked", null, null));
                Assert.IsType<Proxy>(proxy);
                Accept(dlg);

                // Reloading the options makes Program take the proxy settings that Accept just
                // saved.
                Call(typeof(WelleVik.Program), "LoadOptions");
                // Requests recorded while accepting are cleared, so only TestWebService's traffic
                // is counted.
                forward.Passed.Clear();
                Assert.Null(WhileOpen(f => f.Close(), () => WelleVik.Program.TestWebService())); // no "not available" box
                Assert.Equal(new[] { "GET /submit" }, forward.Passed);
            }
        }

        [Fact]
        public void SystemMenuAboutOpensAboutBox()
        {
            Options dlg = Open("default");
            bool named = false; // the box is disposed once closed
            Form about = WhileOpen(f => { named = f.Controls.Cast<Control>().Any(c => c.Text == "PelleRia TALNENIX"); f.Close(); }, () =>
            {
                // A WM_SYSCOMMAND message with IDM_ABOUT as wParam is passed straight to the
                // protected WndProc, as if the About item had been chosen from the system menu.
                Message m = Message.Create(dlg.Handle, Options.WM_SYSCOMMAND, (IntPtr)Options.IDM_ABOUT, IntPtr.Zero);
                Call(dlg, "WndProc", m);
            });
            Assert.IsType<AboutWelleVik>(about);
            Assert.True(named);
        }
    }
}
