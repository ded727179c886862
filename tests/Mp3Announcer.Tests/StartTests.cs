/*
 * Checks how config.json next to the test binaries is loaded: values from a valid file are read,
 * while unparsable JSON falls back to defaults without throwing. It also checks that the main
 * window opens showing the by-minutes split mode and its label.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Mp3Announcer.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowOpensWithSavedSettingsAndSplitByMinutes()
        {
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json");
            // Only two keys are given, so all other settings keep their defaults.
            File.WriteAllText(config, "{ \"SequenceDigits\": 2, \"VoiceRate\": 3 }");
            ConfigManager.Load();
            Assert.Equal(2, ConfigManager.Current.SequenceDigits);

            // An invalid file yields defaults rather than an error.
            File.WriteAllText(config, "{ not json");
            ConfigManager.Load();
            // 3 is the default SequenceDigits, which replaces the 2 from the earlier load.
            Assert.Equal(3, ConfigManager.Current.SequenceDigits);

            TestAudio.WithMainWindow(form =>
            {
                Assert.True(form.Visible);
                Assert.Equal("按时长(分钟)", TestAudio.Field<ComboBox>(form, "cmbSplitMode").Text);
                Assert.Equal("时长(分钟):", TestAudio.Field<Label>(form, "lblSplitValue").Text);
            });
            // Removing the file keeps this content from reaching later loads.
            File.Delete(config);
        }
    }
}
