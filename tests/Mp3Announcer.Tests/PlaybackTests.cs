/*
 * Drives the main window's keyboard handling and the shared AudioPlayer singleton: preview
 * playback, seeking, pausing, speed, pitch, volume, announcement preview, playback ending and
 * output-device switching. Keys go through the form's ProcessCmdKey, and the status label text
 * each key leaves behind is returned for assertions. The playback position is read straight from
 * BASS using the player's private stream handle.
 */
using System.IO;
using System.Windows.Forms;
using ManagedBass;
using Xunit;

namespace Mp3Announcer.Tests
{
    public class PlaybackTests
    {
        /// <summary>
        /// Sends the key combination as a command key with an empty Message and returns the status
        /// bar text it produced.
        /// </summary>
        private static string Key(Form1 form, Keys keys)
        {
            var msg = new Message();
            TestAudio.Call(form, "ProcessCmdKey", msg, keys);
            return TestAudio.Field<ToolStripStatusLabel>(form, "lblStatus").Text;
        }

        /// <summary>
        /// Reads the player's private BASS stream handle and converts its byte position to seconds.
        /// </summary>
        private static double PlayedSeconds()
        {
            int stream = TestAudio.Field<int>(AudioPlayer.Instance, "_stream");
            return Bass.ChannelBytes2Seconds(stream, Bass.ChannelGetPosition(stream, PositionFlags.Bytes));
        }

        [Fact]
        public void PreviewKeysPlayPauseSeekAndRetune()
        {
            TestAudio.Settings();
            string dir = TestAudio.NewFolder();
            // A 20 s tone leaves room for the 5 s seek and the pauses before playback ends. The
            // text file posing as an MP3 cannot be decoded.
            string tone = TestAudio.Tone(Path.Combine(dir, "a.wav"), 20);
            string broken = Path.Combine(dir, "broken.mp3");
            File.WriteAllText(broken, "not audio");
            var player = AudioPlayer.Instance;

            TestAudio.WithMainWindow(form =>
            {
                var lvPending = TestAudio.Field<ListView>(form, "lvPending");
                TestAudio.Call(form, "AddFilesToList", new[] { tone, broken }, null);
                // The keys below are sent with the pending list focused and its first row
                // selected.
                lvPending.Items[0].Selected = true;
                lvPending.Focus();

                Key(form, Keys.Enter);
                Assert.True(player.IsPlaying);
                Key(form, Keys.Right);
                // Right jumps ahead, so just after starting, the position lies between 5 s and 6
                // s.
                Assert.InRange(PlayedSeconds(), 5, 6);
                Key(form, Keys.Space);
                // The pause takes effect after a fade, so messages are pumped until IsPaused
                // becomes true.
                TestAudio.Pump(() => player.IsPaused);
                Key(form, Keys.Space);
                Assert.True(player.IsPlaying);
                // A new start within the pause's 300 ms fade is not paused by it.
                Key(form, Keys.Space);
                Key(form, Keys.Enter);
                // 500 ms outlasts the 300 ms pause fade, so a pause left over from that fade would
                // have stopped playback by now.
                System.Threading.Thread.Sleep(500);
                Assert.True(player.IsPlaying);

                // Ctrl+] raises the speed by one step from 1.0, Ctrl+Shift+[ lowers the pitch by
                // one semitone, and Ctrl+0 resets both.
                Assert.Equal("播放速度: 1.1x", Key(form, Keys.Control | Keys.OemCloseBrackets));
                Assert.Equal("音调: -1 半音", Key(form, Keys.Control | Keys.Shift | Keys.OemOpenBrackets));
                Assert.Equal("已重置: 原速原调", Key(form, Keys.Control | Keys.D0));
                Key(form, Keys.Control | Keys.Down);
                // One Ctrl+Down from the default settings leaves the volume at 0.98, compared to
                // three decimals.
                Assert.Equal(0.98f, player.Volume, 3);
                Key(form, Keys.Escape);
                // Escape stops playback outright, so the player is neither playing nor paused.
                Assert.False(player.IsPlaying || player.IsPaused);

                lvPending.Items[0].Selected = false;
                lvPending.Items[1].Selected = true;
                // A file that fails to decode reports the failure in the status bar instead of
                // throwing.
                Assert.StartsWith("播放失败: 音频解码失败", Key(form, Keys.Enter));
            });
        }

        [Fact]
        public void AnnouncementPreviewSpeaksBeforeItPlays()
        {
            // With duration announcement on, the preview text for the 20 s file ends with its name
            // and its length in words.
            TestAudio.Settings().AnnounceDuration = true;
            string tone = TestAudio.Tone(Path.Combine(TestAudio.NewFolder(), "第一首.wav"), 20);
            var player = AudioPlayer.Instance;

            TestAudio.WithMainWindow(form =>
            {
                var lvPending = TestAudio.Field<ListView>(form, "lvPending");
                TestAudio.Call(form, "AddFilesToList", new[] { tone }, null);
                // Ctrl+Shift+V toggles announcement preview mode. The second press below turns it
                // off again and stops playback.
                Assert.StartsWith("报幕预览模式已开启", Key(form, Keys.Control | Keys.Shift | Keys.V));
                Assert.EndsWith("第一首，时长：二十秒", (string)TestAudio.Call(form, "GeneratePreviewText", lvPending.Items[0]));

                // Selecting a row starts the preview: the announcement is spoken, then the file plays.
                lvPending.Items[0].Selected = true;
                // Right after selection the announcement is still being spoken, so the file is not
                // yet playing. The wait allows up to 10 s for speech to finish.
                Assert.False(player.IsPlaying);
                TestAudio.Pump(() => player.IsPlaying, 10000);
                Key(form, Keys.Control | Keys.Shift | Keys.V);
                Assert.False(player.IsPlaying);
            });
        }

        [Fact]
        public void PlaybackStopsAtTheEndAndSpeedShortensIt()
        {
            // This test uses the player directly, with no window. The handler records the end of
            // playback.
            string clip = TestAudio.Tone(Path.Combine(TestAudio.NewFolder(), "clip.mp3"), 2);
            var player = AudioPlayer.Instance;
            bool ended = false;
            player.PlaybackStopped += (s, e) => ended = true;

            // At 4× speed the 2 s clip lasts about 0.5 s, well within the 1.5 s wait.
            player.Speed = 4.0f;
            player.PlayFile(clip);
            // At four times the speed, the 2 s clip ends within 1.5 s.
            TestAudio.Pump(() => ended, 1500);
            Assert.False(player.IsPlaying);
            // The player is a process-wide singleton, so the speed is restored for the tests that
            // follow.
            player.Speed = 1.0f;
        }

        [Fact]
        public void DeviceKeysCycleThroughOutputs()
        {
            TestAudio.WithMainWindow(form =>
            {
                // With the single output device named Default, both the forward and the backward
                // key wrap around to the same device, shown as 1 of 1, and BASS stays on device 1.
                Assert.Equal("▶ 已切换到: Default (1/1)", Key(form, Keys.Control | Keys.F8));
                Assert.Equal("◀ 已切换到: Default (1/1)", Key(form, Keys.Control | Keys.F9));
                Assert.Equal(1, Bass.CurrentDevice);
            });
        }
    }
}
