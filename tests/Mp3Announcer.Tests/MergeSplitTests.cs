/*
 * Exercises AudioMerger's merge, split and intro/outro operations and the window's split-by-parts
 * flow. Each test starts from default settings and a fresh temporary folder, and builds its inputs
 * as sine tones with sox. The outputs are then checked with soxi for duration and format, and with
 * RMS levels measured over time windows of the decoded samples, which show where tracks overlap,
 * fade or stand alone.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Mp3Announcer.Tests
{
    public class MergeSplitTests
    {
        [Fact]
        public async Task CrossfadeMergeOverlapsFadedEndsToFlac()
        {
            TestAudio.Settings();
            string dir = TestAudio.NewFolder();
            string first = TestAudio.Tone(Path.Combine(dir, "a.mp3"), 5, 440);
            string second = TestAudio.Tone(Path.Combine(dir, "b.flac"), 4, 1000);
            string output = Path.Combine(dir, "merged.flac");

            // Mode 2 is the case the test name calls a crossfade. The duration assertion below
            // shows a 3 s overlap, so the second track starts at 2 s and the overlap runs from 2 s
            // to 5 s.
            await AudioMerger.MergeAudioAsync(new[] { first, second }.ToList(), output, 2);

            // soxi -t prints the container type. The output must be FLAC, as the output extension
            // asks, even though the first input is an MP3.
            Assert.Equal("flac", TestAudio.Run("soxi", $"-t \"{output}\""));
            var samples = TestAudio.Samples(output, out int rate);
            // 5 s + 4 s overlapping by 3 s.
            Assert.Equal(6.0, samples.Length / (double)rate, 1);
            // The window from 0.5 s to 1.5 s lies before the overlap starts at 2 s, so it holds
            // the first tone alone at full level.
            double solo = TestAudio.Rms(samples, rate, 0.5, 1);
            // Midway through the overlap each track is at half gain, so the sum is quieter than
            // either track alone; without fades it would be louder.
            double overlap = TestAudio.Rms(samples, rate, 3.25, 0.5);
            // This window is centred on 3.5 s, the middle of the overlap. Two unrelated tones at
            // half amplitude add in power, giving about sqrt(0.25 + 0.25) ≈ 0.71 of the solo RMS.
            Assert.InRange(overlap / solo, 0.55, 0.85);
            // The window from 5.2 s to 5.9 s comes after the overlap ends at 5 s, so the second
            // tone plays alone. Every tone is made at the same volume, and a sine's RMS does not
            // depend on its frequency, so the ratio is close to 1.
            Assert.InRange(TestAudio.Rms(samples, rate, 5.2, 0.7) / solo, 0.9, 1.1);
        }

        [Fact]
        public async Task GapMergeAddsThreeSecondsBetweenFiles()
        {
            TestAudio.Settings();
            string dir = TestAudio.NewFolder();
            string first = TestAudio.Tone(Path.Combine(dir, "a.wav"), 1);
            string second = TestAudio.Tone(Path.Combine(dir, "b.wav"), 1);
            string output = Path.Combine(dir, "merged.wav");

            // Mode 1 with two 1 s files must give 5 s, which leaves 3 s of silence between them.
            await AudioMerger.MergeAudioAsync(new[] { first, second }.ToList(), output, 1);

            Assert.Equal(5.0, TestAudio.Seconds(output), 2);
        }

        [Fact]
        public async Task SplitByMinutesCutsFadedParts()
        {
            TestAudio.Settings();
            string dir = TestAudio.NewFolder();
            // A 12-minute mono tone at 8000 Hz splits into several parts while keeping the files
            // small.
            string input = TestAudio.Tone(Path.Combine(dir, "long.mp3"), 720, 300, 8000, 1);

            // Parts of 5 minutes split 720 s into 300 + 300 + 120.
            await AudioMerger.SplitAudioAsync(input, dir, 5, true, 2);

            // Parts are named after the source's base name with _PartN and keep its extension. The
            // check below confirms that no fourth part exists.
            string[] parts = Enumerable.Range(1, 3).Select(i => Path.Combine(dir, $"long_Part{i}.mp3")).ToArray();
            Assert.False(File.Exists(Path.Combine(dir, "long_Part4.mp3")));
            Assert.Equal(new[] { 300.0, 300.0, 120.0 }, parts.Select(p => System.Math.Round(TestAudio.Seconds(p))));
            var samples = TestAudio.Samples(parts[0], out int rate);
            double middle = TestAudio.Rms(samples, rate, 100, 1);
            // The first and last 0.2 s of a part must be below 15 % of the level at 100 s. This
            // shows that every part fades in and out, not just the start and end of the whole
            // file.
            Assert.True(TestAudio.Rms(samples, rate, 0, 0.2) < 0.15 * middle);
            Assert.True(TestAudio.Rms(samples, rate, samples.Length / (double)rate - 0.2, 0.2) < 0.15 * middle);
        }

        [Fact]
        public void SplitByPartsGivesEqualPartsListedAlone()
        {
            TestAudio.Settings();
            string dir = TestAudio.NewFolder();
            string input = TestAudio.Tone(Path.Combine(dir, "t.wav"), 9);
            string notes = Path.Combine(dir, "t_notes.txt");
            // An unrelated empty file in the target folder must stay out of the result list and
            // must survive the clear below.
            File.WriteAllText(notes, "");

            TestAudio.WithMainWindow(form =>
            {
                // Folder makes the folder dialog pick the test folder as the split target. Every
                // other dialog is answered with OK.
                var dialogs = TestAudio.AnswerDialogs(form, DialogResult.OK);
                dialogs.Folder = dir;
                TestAudio.Call(form, "AddFilesToList", new[] { input }, null);
                // Index 0 is the by-minutes mode (see StartTests). Here index 1 with value 3 cuts
                // the 9 s file into three 3 s parts.
                TestAudio.Field<ComboBox>(form, "cmbSplitMode").SelectedIndex = 1;
                TestAudio.Field<NumericUpDown>(form, "numSplitValue").Value = 3;
                TestAudio.Call(form, "btnSplitStart_Click", null, null);
                // The test treats the appearance of a dialog with caption 提示 as the sign that the
                // split has finished.
                TestAudio.Pump(() => dialogs.Captions.Contains("提示"));

                // The source and the other file in the target folder are not results.
                string[] parts = Enumerable.Range(1, 3).Select(i => $"t_Part{i}.wav").ToArray();
                Assert.Equal(parts, TestAudio.Field<ListView>(form, "lvProcessed").Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.All(parts, p => Assert.Equal(3.0, TestAudio.Seconds(Path.Combine(dir, p)), 2));

                // Answering Yes confirms deletion, so clearing task files removes the three parts
                // from disk.
                dialogs.Answer = DialogResult.Yes;
                TestAudio.Call(form, "menuItemClearTaskFiles_Click", null, null);
            });
            // Ordinal order puts "t.wav" before "t_notes.txt" because '.' sorts before '_'.
            Assert.Equal(new[] { input, notes }, Directory.GetFiles(dir).OrderBy(f => f, System.StringComparer.Ordinal));
        }

        [Fact]
        public async Task IntroAndOutroSurroundTheFileWithFades()
        {
            TestAudio.Settings();
            string dir = TestAudio.NewFolder();
            string intro = TestAudio.Tone(Path.Combine(dir, "intro.wav"), 2, 800);
            string outro = TestAudio.Tone(Path.Combine(dir, "outro.flac"), 1, 600);
            string input = TestAudio.Tone(Path.Combine(dir, "song.mp3"), 3);
            string output = Path.Combine(TestAudio.NewFolder(), "song.mp3");

            // The arguments are passed as the method takes them. The 6 s length checked below is 2
            // s intro + 3 s song + 1 s outro, so the three are joined without overlap.
            await AudioMerger.AddIntroOutroAsync(input, output, intro, outro, true, false, 1, false, true, 1);

            var samples = TestAudio.Samples(output, out int rate);
            Assert.Equal(6.0, samples.Length / (double)rate, 0);
            double full = TestAudio.Rms(samples, rate, 3, 1);
            // The first 0.1 s is quiet, which shows a fade-in at the start of the intro.
            Assert.True(TestAudio.Rms(samples, rate, 0, 0.1) < 0.2 * full);
            // From 1.2 s to 1.8 s the intro is back at full level, so the fade-in is over by then.
            Assert.InRange(TestAudio.Rms(samples, rate, 1.2, 0.6) / full, 0.9, 1.1);
            // The last 0.08 s of the outro is quiet, which shows a fade-out at the very end.
            Assert.True(TestAudio.Rms(samples, rate, 5.9, 0.08) < 0.2 * full);
        }
    }
}
