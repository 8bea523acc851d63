/*
 * Tests the user language: the translation lookup, the language saved in WDConfig.xml and read
 * back by WDConfig, a restart in a separate application domain, and switching language and view on
 * the running form. LanguageTests works on the file directly and deletes it after each test.
 * Restart builds a second program inside a new domain. LanguageFormTests clicks the shared form's
 * private radio and view buttons, reached through reflection, and then puts English and the learn
 * view back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WiseDetector.Common.EnumList;
using Xunit;

namespace WiseDetector.Tests
{
    public class LanguageTests
    {
        /// <summary>
        /// Shared with Restart and LanguageFormTests, which delete the same file.
        /// </summary>
        internal static readonly string path = Path.Combine(Application.StartupPath, "WDConfig.xml");

        /// <summary>
        /// Starts from the marker value "before", so a test can tell whether loading set the
        /// language or left it alone.
        /// </summary>
        internal static WDConfig Load(out FuncResult result)
        {
            WDConfig config = new WDConfig { UserLanguage = "before" };
            result = config.LoadConfiguration();
            return config;
        }

        /// <summary>
        /// Only Korean switches to the translated text, and a key with no entry comes back
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData("English", "New Object", "New Object")]
        [InlineData("Korean", "Wait..", "대기..")]
        [InlineData("Korean", "no such key", "no such key")]
        public void GetTransTextGivesKoreanOnlyForKorean(string language, string key, string text)
        {
            // Language is static, so the old value goes back in finally for the other tests.
            string old = MultilingualOperation.Language;
            MultilingualOperation.Language = language;
            try
            {
                Assert.Equal(text, MultilingualOperation.GetTransText(key));
            }
            finally
            {
                MultilingualOperation.Language = old;
            }
        }

        /// <summary>
        /// A saved Auto is resolved at load time from the current thread's UI culture: ko-KR gives
        /// Korean and en-US gives English.
        /// </summary>
        [Theory]
        [InlineData("Auto", "ko-KR", "Korean")]
        [InlineData("Auto", "en-US", "English")]
        public void AutoFollowsTheUICulture(string saved, string culture, string loaded)
        {
            CultureInfo old = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            try
            {
                new WDConfig { UserLanguage = saved }.SaveConfiguration();
                Assert.Equal(loaded, Load(out FuncResult result).UserLanguage);
                Assert.Equal(FuncResult.Success, result);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = old;
                File.Delete(path);
            }
        }

        [Fact]
        public void MissingFileLeavesTheLanguageAndMakesNoFile()
        {
            // With no file, loading reports Fail, keeps the marker and writes no new file.
            File.Delete(path);
            Assert.Equal("before", Load(out FuncResult result).UserLanguage);
            Assert.Equal(FuncResult.Fail, result);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void EmptyLanguageElementLeavesTheLanguage()
        {
            // An empty Language element loads as success but leaves the marker in place.
            File.WriteAllText(path, "<All><WiseDetector><Language /></WiseDetector></All>");
            Assert.Equal("before", Load(out FuncResult result).UserLanguage);
            Assert.Equal(FuncResult.Success, result);
            File.Delete(path);
        }

        /// <summary>
        /// The private _password is changed only on the writing instance, so the file's value
        /// cannot be read with the default one; loading still succeeds and falls back to English.
        /// </summary>
        [Fact]
        public void ValueWrittenWithAnotherPasswordFallsBackToEnglish()
        {
            WDConfig other = new WDConfig { UserLanguage = "Korean" };
            typeof(WDConfig).GetField("_password", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(other, "8765");
            other.SaveConfiguration();
            Assert.Equal("English", Load(out FuncResult result).UserLanguage);
            Assert.Equal(FuncResult.Success, result);
            File.Delete(path);
        }
    }

    /// <summary>
    /// Starts the program once more in its own application domain, as a restart does, and hands
    /// back the New Object button's text.
    /// </summary>
    public class Restart : MarshalByRefObject
    {
        /// <summary>
        /// Runs inside the new domain, where a new ProgramFixture starts the program, reads the
        /// button text and shuts the program down.
        /// </summary>
        public string NewObjectText()
        {
            ProgramFixture program = new ProgramFixture();
            string text = program.Get<Button>("button_new").Text;
            program.Dispose();
            return text;
        }

        [Fact]
        public void ProgramStartsInTheSavedLanguage()
        {
            new WDConfig { UserLanguage = "Korean" }.SaveConfiguration();
            // The new domain copies this domain's setup, so it loads the same assemblies.
            // CreateInstanceAndUnwrap returns a proxy because Restart derives from
            // MarshalByRefObject.
            AppDomain domain = AppDomain.CreateDomain("restart", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                Restart restart = (Restart)domain.CreateInstanceAndUnwrap(typeof(Restart).Assembly.FullName, typeof(Restart).FullName);
                Assert.Equal("새 객체", restart.NewObjectText());
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(LanguageTests.path);
            }
        }
    }

    [Collection("Program")]
    public class LanguageFormTests
    {
        private readonly ProgramFixture program;

        public LanguageFormTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// Reads a private field of the shared WiseDetectorForm on the UI thread.
        /// </summary>
        private T FormField<T>(string name) => program.Run(() => (T)typeof(WiseDetectorForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(program.Form));

        [Fact]
        public void LearnAndSetupButtonsSwitchTheView()
        {
            Button learn = FormField<Button>("buttonLearn");
            Button setup = FormField<Button>("buttonSetup");
            ProgramFixture.WaitFor(() => program.Run(() => setup.Enabled), 30000);
            program.Run(() => setup.PerformClick());
            Assert.True(program.Get<Panel>("panel_sen").Visible && program.Get<Panel>("panel_col").Visible);
            Assert.False(program.Get<SplitContainer>("splitContainer1").Visible);
            program.Run(() => learn.PerformClick());
            Assert.False(program.Get<Panel>("panel_sen").Visible || program.Get<Panel>("panel_col").Visible);
            Assert.True(program.Get<SplitContainer>("splitContainer1").Visible);
        }

        /// <summary>
        /// radio[1] switches the button, the label and the list column to Korean at once while the
        /// setup view stays, and it saves Korean. radio[0] returns to English. radio[2] is Auto,
        /// resolved from the UI culture.
        /// </summary>
        [Fact]
        public void ChosenLanguageIsSavedAndShownAtOnceInTheSameView()
        {
            RadioButton[] radio = FormField<RadioButton[]>("radioLanguage");
            Button setup = FormField<Button>("buttonSetup");
            ProgramFixture.WaitFor(() => program.Run(() => setup.Enabled), 30000);
            program.Run(() => setup.PerformClick());
            try
            {
                program.Run(() => radio[1].PerformClick());
                Assert.Equal("새 객체", program.Get<Button>("button_new").Text);
                Assert.Equal("감도", program.Get<Label>("label1").Text);
                Assert.Equal("번호", program.Run(() => program.Get<ListView>("lvObj").Columns[1].Text));
                Assert.True(program.Get<Panel>("panel_sen").Visible);
                Assert.Equal("Korean", LanguageTests.Load(out _).UserLanguage);

                program.Run(() => radio[0].PerformClick());
                Assert.Equal("New Object", program.Get<Button>("button_new").Text);
                Assert.Equal("No", program.Run(() => program.Get<ListView>("lvObj").Columns[1].Text));
                Assert.Equal("English", LanguageTests.Load(out _).UserLanguage);

                program.Run(() =>
                {
                    CultureInfo old = Thread.CurrentThread.CurrentUICulture;
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("ko-KR");
                    radio[2].PerformClick();
                    Thread.CurrentThread.CurrentUICulture = old;
                });
                Assert.Equal("새 객체", program.Get<Button>("button_new").Text);
            }
            finally
            {
                // Leaves English, the learn view and no config file for the later tests.
                program.Run(() => radio[0].PerformClick());
                program.Run(() => program.Control.buttonLearn_Click(null, null));
                File.Delete(LanguageTests.path);
            }
        }
    }
}
