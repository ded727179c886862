/*
 * Tests the main form's input list: adding files without duplicates, natural-order sorting both
 * ways, moving, removing, select-all and clearing, and copying and fast-sorting files on disk in
 * list order. Each test writes short WAV tones into a new folder, opens the form through
 * TestAudio.WithMainWindow and calls its private handlers by name. It then reads the ListView
 * items or the files back.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Mp3Announcer.Tests
{
    public class InputListTests
    {
        /// <summary>
        /// Gives each item's Text, the file name shown in the first column, in list order.
        /// </summary>
        private static string[] Names(ListView lv) => lv.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

        [Fact]
        public void AddedFilesSortByNaturalNameOrderWithoutDuplicates()
        {
            TestAudio.Settings();
            string dir = TestAudio.NewFolder();
            string[] files = new[] { "track10.wav", "track2.wav", "Track1.wav", "sub/track02b.wav" }
                .Select(f => TestAudio.Tone(Path.Combine(dir, f), 0.2)).ToArray();
            TestAudio.WithMainWindow(form =>
            {
                var lvPending = TestAudio.Field<ListView>(form, "lvPending");
                var cmbTFSort = TestAudio.Field<ComboBox>(form, "cmbTFSort");
                TestAudio.Call(form, "AddFilesToList", files, dir);
                // Adding the first two files again must leave four items, because a path already
                // in the list is skipped.
                TestAudio.Call(form, "AddFilesToList", files.Take(2).ToArray(), dir);
                Assert.Equal(4, lvPending.Items.Count);
                // Item 3 is sub/track02b.wav, yet its column 2 holds dir. That column keeps the
                // base folder passed in, not the file's own folder.
                Assert.Equal(dir, lvPending.Items[3].SubItems[2].Text);

                TestAudio.Call(form, "btnTFSort_Click", null, null);
                // In natural order, case is ignored and digits compare by value, so 10 sorts after
                // 2. track02b follows track2 because their numbers are equal and track2 is
                // shorter.
                Assert.Equal(new[] { "Track1.wav", "track2.wav", "track02b.wav", "track10.wav" }, Names(lvPending));

                // Sort choice 1 reverses the same order exactly.
                cmbTFSort.SelectedIndex = 1;
                TestAudio.Call(form, "btnTFSort_Click", null, null);
                Assert.Equal(new[] { "track10.wav", "track02b.wav", "track2.wav", "Track1.wav" }, Names(lvPending));
            });
        }

        [Fact]
        public void MoveRemoveSelectAllAndClearArrangeTheList()
        {
            TestAudio.Settings();
            string dir = TestAudio.NewFolder();
            string[] files = new[] { "a.wav", "b.wav", "c.wav" }.Select(f => TestAudio.Tone(Path.Combine(dir, f), 0.2)).ToArray();
            TestAudio.WithMainWindow(form =>
            {
                var lvPending = TestAudio.Field<ListView>(form, "lvPending");
                TestAudio.Call(form, "AddFilesToList", files, null);

                // With c.wav selected, one move-up puts it second. Two more leave it first, as
                // moving the top item up changes nothing.
                lvPending.Items[2].Selected = true;
                TestAudio.Call(form, "btnMoveUp_Click", null, null);
                Assert.Equal(new[] { "a.wav", "c.wav", "b.wav" }, Names(lvPending));
                TestAudio.Call(form, "btnMoveUp_Click", null, null);
                TestAudio.Call(form, "btnMoveUp_Click", null, null);
                Assert.Equal(new[] { "c.wav", "a.wav", "b.wav" }, Names(lvPending));
                // Move-down takes c.wav back to second.
                TestAudio.Call(form, "btnMoveDown_Click", null, null);
                Assert.Equal(new[] { "a.wav", "c.wav", "b.wav" }, Names(lvPending));

                // Removing the selection drops c.wav, the item still selected.
                TestAudio.Call(form, "btnRemoveSelected_Click", null, null);
                Assert.Equal(new[] { "a.wav", "b.wav" }, Names(lvPending));

                // Ctrl+A selects both remaining items, and Delete then removes every selected
                // item.
                TestAudio.Call(form, "HandleListViewShortcuts", lvPending, new KeyEventArgs(Keys.Control | Keys.A));
                Assert.Equal(2, lvPending.SelectedItems.Count);
                TestAudio.Call(form, "HandleListViewShortcuts", lvPending, new KeyEventArgs(Keys.Delete));
                Assert.Empty(Names(lvPending));

                // The clear menu empties a refilled list in one step.
                TestAudio.Call(form, "AddFilesToList", files, null);
                TestAudio.Call(form, "menuItemClearInput_Click", null, null);
                Assert.Empty(lvPending.Items);
            });
        }

        [Fact]
        public void CopyAndFastSortRewriteFilesInListOrder()
        {
            TestAudio.Settings();
            string dir = TestAudio.NewFolder(), target = TestAudio.NewFolder();
            string[] files = new[] { "1.wav", "sub/2.wav" }.Select(f => TestAudio.Tone(Path.Combine(dir, f), 0.2)).ToArray();
            TestAudio.WithMainWindow(form =>
            {
                // Every dialog is answered Yes, so the copy and sort prompts go ahead.
                var captions = TestAudio.AnswerDialogs(form, DialogResult.Yes).Captions;
                var btnStartCopy = TestAudio.Field<Button>(form, "btnStartCopy");
                TestAudio.Call(form, "AddFilesToList", files, dir);
                TestAudio.Field<TextBox>(form, "txtCopyTarget").Text = target;

                TestAudio.Call(form, "btnStartCopy_Click", null, null);
                TestAudio.Pump(() => btnStartCopy.Enabled);
                // The copy keeps each file's path relative to dir, so sub/2.wav lands in
                // target/sub.
                Assert.True(File.Exists(Path.Combine(target, "1.wav")));
                Assert.True(File.Exists(Path.Combine(target, "sub", "2.wav")));
                Assert.Contains("写入完成", captions);

                // Fast sort rewrites the files in place. Afterwards each file is back at its path,
                // and dir holds only its one subfolder, sub.
                TestAudio.Call(form, "btnFastSort_Click", null, null);
                TestAudio.Pump(() => captions.Contains("秒排成功"));
                Assert.All(files, f => Assert.True(File.Exists(f)));
                Assert.Single(Directory.GetDirectories(dir));

                // A move that fails (here a name too long for the temporary folder) puts the
                // files already moved back where they were.
                string longName = TestAudio.Tone(Path.Combine(dir, new string('x', 247) + ".wav"), 0.2);
                TestAudio.Call(form, "AddFilesToList", new[] { longName }, dir);
                TestAudio.Call(form, "btnFastSort_Click", null, null);
                TestAudio.Pump(() => captions.Contains("致命错误"));
                // The failed sort must leave all three files at their original paths, with no
                // extra folder left in dir.
                Assert.All(files.Concat(new[] { longName }), f => Assert.True(File.Exists(f)));
                Assert.Single(Directory.GetDirectories(dir));
            });
        }
    }
}
