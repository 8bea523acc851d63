using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace WiseDetector
{
    /// <summary>
    /// Texts of the screen in the chosen language. The code's own English text is the key; the
    /// Korean texts are read once from Korean.txt beside the program (key, tab, text per line).
    /// </summary>
    public static class MultilingualOperation
    {
        public static string Language = "English";

        private static Dictionary<string, string> korean;

        public static string GetTransText(string key)
        {
            if (Language != "Korean")
            {
                return key;
            }
            if (korean == null)
            {
                korean = File.ReadAllLines(Path.Combine(Application.StartupPath, "Korean.txt"))
                    .Select(line => line.Split('\t'))
                    .Where(parts => parts.Length == 2)
                    .ToDictionary(parts => parts[0], parts => parts[1]);
            }
            string text;
            return korean.TryGetValue(key, out text) ? text : key;
        }
    }
}
