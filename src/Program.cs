/*
 * Starts the program: the saved language becomes the screen language, DeviceInfo.txt's camera
 * lines are read when the file exists, and the main window runs until it closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace WiseDetector
{
    static class Program
    {
        /// <summary>
        /// One line per camera from DeviceInfo.txt beside the program: IP,password,HTTP port,HTTPS
        /// port,RTSP port,SSL,MAC.
        /// </summary>
        public static List<string> deviceInfoTxt = new List<string>();

        [STAThread]
        static void Main()
        {
            WDConfig config = new WDConfig();
            config.LoadConfiguration();
            // Set before the window is built, because its constructor checks a language radio
            // button from this value.
            MultilingualOperation.Language = config.UserLanguage;

            string deviceFile = Path.Combine(Application.StartupPath, "DeviceInfo.txt");
            if (File.Exists(deviceFile))
            {
                // Blank and whitespace-only lines are dropped; without the file the list stays
                // empty.
                deviceInfoTxt = File.ReadAllLines(deviceFile).Where(line => line.Trim().Length > 0).ToList();
            }

            Application.EnableVisualStyles();
            Application.Run(new WiseDetectorForm());
        }
    }
}
