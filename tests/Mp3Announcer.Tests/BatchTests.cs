/*
 * Tests batch processing in two ways. Two tests drive the main form, adding files and starting a
 * run, then check the written files with sox tools. Three call AudioProcessor.ProcessAudioAsync
 * directly and check export format, cancellation, failure and watermark mixing. Each test first
 * takes the settings object from TestAudio.Settings and sets only the options it exercises before
 * anything reads them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NAudio.Wave;
using Xunit;

namespace Mp3Announcer.Tests
{
    public class BatchTests
    {
        /// <summary>
        /// Adds the files with baseDir as their root folder and starts the run into outDir. It then
        /// pumps until btnProcess is enabled again, which the tests treat as the end of the run.
        /// </summary>
        private static void StartProcessing(Form1 form, string[] files, string baseDir, string outDir)
        {
            TestAudio.Call(form, "AddFilesToList", files, baseDir);
            TestAudio.Call(form, "StartProcessing", outDir);
            var btnProcess = TestAudio.Field<Button>(form, "btnProcess");
            TestAudio.Pump(() => btnProcess.Enabled);
        }

        [Fact]
        public void JoinedBatchWritesMp3sThatBeginWithTheAnnouncement()
        {
            var config = TestAudio.Settings();
            config.ExportFormat = 1;
            config.EnableMp3Gain = true;
            config.StandaloneDirectoryIntro = true;
            config.AnnouncementTemplate = "{FileSeq} {FileName}";
            config.PromptClearListAfterProcess = true;
            string dir = TestAudio.NewFolder(), outDir = TestAudio.NewFolder();
            // The input sits in the subfolder 第一章 under dir. With dir as the base, the output is
            // expected under outDir/第一章.
            string input = TestAudio.Tone(Path.Combine(dir, "第一章", "song.mp3"), 2);

            TestAudio.WithMainWindow(form =>
            {
                // Every dialog is answered with Cancel, and its caption is recorded so the test
                // can check which prompts appeared.
                var captions = TestAudio.AnswerDialogs(form, DialogResult.Cancel).Captions;
                StartProcessing(form, new[] { input }, dir, outDir);
                var row = TestAudio.Field<ListView>(form, "lvProcessed").Items[0];
                Assert.Equal("成功", row.SubItems[1].Text);
                // Cancel in the end-of-run prompt keeps the input list.
                Assert.Contains("任务完成", captions);
                Assert.Single(TestAudio.Field<ListView>(form, "lvPending").Items);
            });
            // The name is the sequence 001 plus the input name. Because ExportFormat 1 asks for
            // MP3, the type is checked with soxi rather than trusted from the extension.
            string output = Path.Combine(outDir, "第一章", "001 song.mp3");
            Assert.Equal("mp3", TestAudio.Run("soxi", $"-t \"{output}\""));
            // A 2-second tone plus a spoken intro should run past 2.5 seconds.
            Assert.True(TestAudio.Seconds(output) > 2.5);
            // The spoken intro comes first: the output begins with speech, not the 440 Hz tone.
            var samples = TestAudio.Samples(output, out int rate);
            Assert.True(TestAudio.Rms(samples, rate, 0.1, 0.3) > 0.01);
            // StandaloneDirectoryIntro writes the folder's own announcement as a separate 0000_
            // file beside the tracks.
            Assert.True(File.Exists(Path.Combine(outDir, "第一章", "0000_第一章.mp3")));
        }

        [Fact]
        public void SeparateModeCopiesTheFileAndSpeaksItsDurationInItsOwnFile()
        {
            var config = TestAudio.Settings();
            // GenerationMode 1 keeps announcement and audio apart. The input is copied, and the
            // announcement goes to a file of its own.
            config.GenerationMode = 1;
            config.AnnouncementTemplate = "{FileSeq}";
            string dir = TestAudio.NewFolder();
            // The 65-second tone makes the duration more than a minute. The loop runs once without
            // AnnounceDuration and once with it, each run into a fresh output folder.
            string input = TestAudio.Tone(Path.Combine(dir, "a.wav"), 65);
            string flacInput = TestAudio.Tone(Path.Combine(dir, "b.flac"), 1);
            string[] announcements = new string[2];

            for (int i = 0; i < 2; i++)
            {
                config.AnnounceDuration = i == 1;
                string outDir = TestAudio.NewFolder();
                TestAudio.WithMainWindow(form =>
                {
                    StartProcessing(form, new[] { input, flacInput }, dir, outDir);
                });
                // The copy must match the input byte for byte, only renamed with its 001 prefix.
                Assert.Equal(File.ReadAllBytes(input), File.ReadAllBytes(Path.Combine(outDir, "001 a.wav")));
                // A FLAC input's announcement is a real FLAC file.
                TestAudio.Run("flac", $"-t \"{Path.Combine(outDir, "002_报幕.flac")}\"");
                // Each announcement is named sequence_报幕 and takes the input's extension, here
                // .wav.
                announcements[i] = Path.Combine(outDir, "001_报幕.wav");
            }
            // "一分五秒" makes the announcement with the duration longer.
            Assert.True(TestAudio.Seconds(announcements[1]) > TestAudio.Seconds(announcements[0]) + 0.5);
        }

        [Fact]
        public async Task WavExportTakesTheChosenBitDepthAndSampleRateAndFlacTakesFloatInputAs24Bit()
        {
            var config = TestAudio.Settings();
            // ExportFormat 2 writes WAV. WavBitDepth 1 must give 24 bits, and Mp3SampleRate 22050
            // is expected to apply to WAV output as well.
            config.ExportFormat = 2;
            config.WavBitDepth = 1;
            config.Mp3SampleRate = 22050;
            string dir = TestAudio.NewFolder();
            string input = TestAudio.Tone(Path.Combine(dir, "in.flac"), 1);

            string output = await AudioProcessor.ProcessAudioAsync(input, dir, config, "一", "001");
            using (var reader = new WaveFileReader(output))
            {
                Assert.Equal(24, reader.WaveFormat.BitsPerSample);
                Assert.Equal(22050, reader.WaveFormat.SampleRate);
            }

            config.ExportFormat = 3;
            string floatInput = Path.Combine(dir, "float.wav");
            // This is 32-bit float stereo input. With ExportFormat 3 (FLAC) it must come out as
            // 24-bit, since FLAC stores integer samples.
            TestAudio.Run("sox", $"-n -r 44100 -c 2 -e floating-point -b 32 \"{floatInput}\" synth 1 sine 440");
            output = await AudioProcessor.ProcessAudioAsync(floatInput, dir, config, "一", "002");
            Assert.Equal("24", TestAudio.Run("soxi", $"-b \"{output}\""));

            // Keeping the original format, an input none of the encoders writes becomes MP3.
            config.ExportFormat = 0;
            string oggInput = TestAudio.Tone(Path.Combine(dir, "in.ogg"), 1);
            output = await AudioProcessor.ProcessAudioAsync(oggInput, dir, config, "一", "003");
            Assert.Equal("mp3", TestAudio.Run("soxi", $"-t \"{output}\""));
        }

        [Fact]
        public async Task CancelledOrUnspeakableJobsWriteNothing()
        {
            var config = TestAudio.Settings();
            string dir = TestAudio.NewFolder();
            string input = TestAudio.Tone(Path.Combine(dir, "in.wav"), 1);
            string outDir = TestAudio.NewFolder();

            // The token is already cancelled, so the job must throw OperationCanceledException or
            // a subclass such as TaskCanceledException before writing anything.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() =>
                AudioProcessor.ProcessAudioAsync(input, outDir, config, "一", "001", 0, null, new CancellationToken(true)));

            config.VoiceName = "no such voice";
            // ThrowsAsync needs exactly Exception, with a message naming the voice failure. The
            // output folder must stay empty after it.
            var error = await Assert.ThrowsAsync<Exception>(() => AudioProcessor.ProcessAudioAsync(input, outDir, config, "一", "001"));
            Assert.StartsWith("无法应用所选语音", error.Message);
            Assert.Empty(Directory.GetFiles(outDir));
        }

        [Fact]
        public async Task WatermarkIsMixedUnderTheWholeTrack()
        {
            var config = TestAudio.Settings();
            config.AnnouncementPresetIndex = 9;
            config.EnableWatermark = true;
            config.WatermarkText = "水印";
            config.WatermarkIntervalSec = 1;
            config.WatermarkVolume = 100;
            string dir = TestAudio.NewFolder();
            string input = Path.Combine(dir, "silence.wav");
            // The input is 4 seconds of mono silence, so any sound in the output comes from the
            // watermark.
            TestAudio.Run("sox", $"-n -r 44100 -c 1 \"{input}\" trim 0 4");

            string output = await AudioProcessor.ProcessAudioAsync(input, TestAudio.NewFolder(), config, "", "001");
            var samples = TestAudio.Samples(output, out int rate);
            // The length must stay 4.0 s when rounded to one decimal place, so the watermark is
            // mixed in without lengthening the track.
            Assert.Equal(4.0, samples.Length / (double)rate, 1);
            // RMS above 0.01 across the full 0 to 4 s window shows the watermark is audible, with
            // an interval of 1 s and volume 100.
            Assert.True(TestAudio.Rms(samples, rate, 0, 4) > 0.01);
        }
    }
}
