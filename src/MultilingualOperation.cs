using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace WiseDetector
{
    /// <summary>
    /// Texts of the screen in the chosen language. The code's own English text is the key; the
    /// texts of each language are read once from its file beside the program (key, tab, text per
    /// line): Korean.txt, and English.txt for the keys that are not English text themselves.
    /// </summary>
    public static class MultilingualOperation
    {
        public static string Language = "English";

        private static readonly Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();

        public static string GetTransText(string key)
        {
            string language = Language == "Korean" ? "Korean" : "English";
            if (!texts.ContainsKey(language))
            {
                texts[language] = File.ReadAllLines(Path.Combine(Application.StartupPath, language + ".txt"))
                    .Select(line => line.Split('\t'))
                    .Where(parts => parts.Length == 2)
                    .ToDictionary(parts => parts[0], parts => parts[1]);
            }
            string text;
            return texts[language].TryGetValue(key, out text) ? text : key;
        }
    }
}
