using System;

namespace WiseDetector
{
    /// <summary>
    /// Texts of the screen in the chosen language. The code's own English text is the key.
    /// </summary>
    public static class MultilingualOperation
    {
        public static string Language = "English";

        public static string GetTransText(string key)
        {
            if (Language != "Korean")
            {
                return key;
            }
            throw new NotImplementedException("Korean texts: issue 8");
        }
    }
}
