/*
 * Covers the settings dialog and the output-list actions of the main window. The settings dialog
 * should list a voice, preview it without any dialog and save its choices to config.json. The list
 * actions are renaming with F2, pasting files copied elsewhere as text/uri-list, copying between
 * the two lists, clearing task files and showing About. The captions recorded by AnswerDialogs
 * show which dialogs appeared and in what order.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Mp3Announcer.Tests
{
    public class WindowTests
    {
        [Fact]
        public void SettingsDialogListsVoicesAndSavesChoices()
        {
            TestAudio.Settings();
            TestAudio.WithMainWindow(form =>
            {
                var dialogs = TestAudio.AnswerDialogs(form, DialogResult.OK);
                using (var settings = new FormSettings())
                {
                    settings.Show();
                    var voices = TestAudio.Field<ComboBox>(settings, "cmbVoices");
                    // The voice list opens on a voice whose name starts with Chinese_(Mandarin.
                    Assert.StartsWith("Chinese_(Mandarin", voices.Text);
                    TestAudio.Call(settings, "btnPreviewVoice_Click", null, null);

                    TestAudio.Field<ComboBox>(settings, "cmbExportFormat").SelectedIndex = 2;
                    TestAudio.Field<ComboBox>(settings, "cmbQualityParam").SelectedIndex = 1;
                    TestAudio.Field<ComboBox>(settings, "cmbSampleRate").SelectedIndex = 1;
                    TestAudio.Field<ComboBox>(settings, "cmbAnnouncementPreset").SelectedIndex = 4;
                    // Saving turns these indices into the stored values checked below: format 2,
                    // WAV bit depth 1, MP3 sample rate 22050 and the template of preset 4.
                    TestAudio.Call(settings, "btnSave_Click", null, null);
                }
                // Neither the voice preview nor the save raised a dialog.
                Assert.Empty(dialogs.Captions);
            });
            var config = ConfigManager.Current;
            Assert.Equal((2, 1, 22050, "{FileSeq} {FileName}"), (config.ExportFormat, config.WavBitDepth, config.Mp3SampleRate, config.AnnouncementTemplate));
            // The saved JSON is indented with a space after each colon, which the expected
            // substring relies on.
            Assert.Contains("\"WavBitDepth\": 1", File.ReadAllText(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "config.json")));
        }

        [Fact]
        public void RenameCopyAndClearTaskFilesActOnTheOutputsAndAboutShowsItself()
        {
            TestAudio.Settings();
            string output = TestAudio.Tone(Path.Combine(TestAudio.NewFolder(), "001 a.wav"), 0.2);
            TestAudio.WithMainWindow(form =>
            {
                var dialogs = TestAudio.AnswerDialogs(form, DialogResult.OK);
                dialogs.Typed = "002 b";
                var lvProcessed = TestAudio.Field<ListView>(form, "lvProcessed");
                // Each row holds the name, a status and the full path. Tag carries the path that
                // rename and copy act on.
                lvProcessed.Items.Add(new ListViewItem(new[] { "001 a.wav", "成功", output }) { Tag = output, Selected = true });

                // F2 opens an input box, which receives "002 b". The file keeps its .wav
                // extension, and both the row text and its Tag follow the rename.
                TestAudio.Call(form, "HandleListViewShortcuts", lvProcessed, new KeyEventArgs(Keys.F2));
                string renamed = Path.Combine(Path.GetDirectoryName(output), "002 b.wav");
                Assert.True(File.Exists(renamed) && !File.Exists(output));
                Assert.Equal(("002 b.wav", renamed), (lvProcessed.Items[0].Text, lvProcessed.Items[0].Tag));

                // Files copied in another program reach the clipboard as text/uri-list only. This
                // comes first: once the program has put files on the clipboard, Mono fails to read
                // another program's.
                var lvPending = TestAudio.Field<ListView>(form, "lvPending");
                string[] copied = new[] { "b10.wav", "b2.wav" }.Select(f => TestAudio.Tone(Path.Combine(Path.GetDirectoryName(output), f), 0.2)).ToArray();
                string uris = Path.Combine(TestAudio.NewFolder(), "uris.txt");
                // text/uri-list holds one file URI per line, ended by CRLF. b10 is listed before
                // b2 on purpose.
                File.WriteAllText(uris, string.Concat(copied.Select(f => new System.Uri(f).AbsoluteUri + "\r\n")));
                // xclip's output goes to /dev/null so that xclip, which stays alive to serve the
                // clipboard, does not hold Run's redirected output open.
                TestAudio.Run("sh", $"-c \"xclip -selection clipboard -t text/uri-list -i '{uris}' > /dev/null 2>&1\"");
                TestAudio.Call(form, "HandleListViewShortcuts", lvPending, new KeyEventArgs(Keys.Control | Keys.V));
                // The pasted files are listed as b2 before b10, ordered by the number in the name
                // rather than character by character.
                Assert.Equal(new[] { "b2.wav", "b10.wav" }, lvPending.Items.Cast<ListViewItem>().Select(i => i.Text));

                // Ctrl+C on the processed list, then Ctrl+V on the input list, hands the file over.
                TestAudio.Call(form, "HandleListViewShortcuts", lvProcessed, new KeyEventArgs(Keys.Control | Keys.C));
                TestAudio.Call(form, "HandleListViewShortcuts", lvPending, new KeyEventArgs(Keys.Control | Keys.V));
                // The copied processed file arrives as a third pending row, and its second column
                // shows the renamed path.
                Assert.Equal(renamed, lvPending.Items[2].SubItems[1].Text);

                // Yes confirms the deletion prompt that clearing task files raises.
                dialogs.Answer = DialogResult.Yes;

                TestAudio.Call(form, "menuItemClearTaskFiles_Click", null, null);
                Assert.False(File.Exists(renamed));
                Assert.Empty(lvProcessed.Items);
                // Only the one renamed output is deleted. The pasted source files are not task
                // outputs.
                Assert.Equal("已删除 1 个文件", TestAudio.Field<ToolStripStatusLabel>(form, "lblStatus").Text);

                TestAudio.Call(form, "menuItemAbout_Click", null, null);
                // The expected captions are exactly the rename box, the delete confirmation and
                // About, in that order, so the paste and copy steps opened no dialog.
                Assert.Equal(new[] { "重命名", "确认删除", "关于" }, dialogs.Captions);
            });
        }
    }
}
