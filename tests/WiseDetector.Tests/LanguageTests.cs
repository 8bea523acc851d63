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
        private static readonly string path = Path.Combine(Application.StartupPath, "WDConfig.xml");

        private static WDConfig Load(out FuncResult result)
        {
            WDConfig config = new WDConfig { UserLanguage = "before" };
            result = config.LoadConfiguration();
            return config;
        }

        [Theory]
        [InlineData("English", "New Object", "New Object")]
        [InlineData("Korean", "New Object", "새 객체")]
        [InlineData("Korean", "Wait..", "대기..")]
        [InlineData("Korean", "Failed to get profile information", "프로파일 정보 가져오기 실패")]
        [InlineData("Korean", "no such key", "no such key")]
        public void GetTransTextGivesKoreanOnlyForKorean(string language, string key, string text)
        {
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

        [Theory]
        [InlineData("Auto", "ko-KR", "Korean")]
        [InlineData("Auto", "en-US", "English")]
        [InlineData("Korean", "en-US", "Korean")]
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
            File.Delete(path);
            Assert.Equal("before", Load(out FuncResult result).UserLanguage);
            Assert.Equal(FuncResult.Fail, result);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void EmptyLanguageElementLeavesTheLanguage()
        {
            File.WriteAllText(path, "<All><WiseDetector><Language /></WiseDetector></All>");
            Assert.Equal("before", Load(out FuncResult result).UserLanguage);
            Assert.Equal(FuncResult.Success, result);
            File.Delete(path);
        }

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
}
