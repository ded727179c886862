/*
 * Holds the application's settings in Current, loading them from config.json in the application
 * directory the first time the class is used and writing them back on Save. A missing file,
 * unreadable or invalid JSON, or a file containing null all produce default settings instead of an
 * exception.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Mp3Announcer
{
    public static class ConfigManager
    {
        private static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json");
        public static AppSettings Current { get; private set; }

        static ConfigManager()
        {
            Load();
        }

        public static void Load()
        {
            if (File.Exists(ConfigPath))
            {
                try
                {
                    string json = File.ReadAllText(ConfigPath);
                    // Load replaces Current with a new object, so references taken earlier keep
                    // the old settings.
                    Current = JsonConvert.DeserializeObject<AppSettings>(json) ?? new AppSettings();
                }
                catch
                {
                    Current = new AppSettings();
                }
            }
            else
            {
                Current = new AppSettings();
            }
        }

        public static void Save()
        {
            try
            {
                string json = JsonConvert.SerializeObject(Current, Formatting.Indented);
                File.WriteAllText(ConfigPath, json);
            }
            catch (Exception ex)
            {
                // Save failures are shown to the user in a message box rather than thrown.
                System.Windows.Forms.MessageBox.Show("保存配置失败：" + ex.Message, "错误", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
    }
}
