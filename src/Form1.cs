/*
 * Main-window logic for a batch audio tool. Files collected in the input list (lvPending) go
 * through four kinds of jobs: TTS announcement processing run in parallel, merge and split,
 * intro/outro attachment, and reordering or copying for USB drives and TF cards. Results appear in
 * lvProcessed, where each row keeps its output path in Tag and in SubItems[2]. Playback goes
 * through the AudioPlayer singleton and a shared SpeechSynthesizer, and the _previewSessionId
 * counter cancels any preview whose await finishes too late. Each long job calls
 * SetUiState(false), owns its CancellationTokenSource, and restores the UI when it ends.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Speech.Synthesis;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using ManagedBass;
using ManagedBass.Fx;
using NAudio.Wave;

namespace Mp3Announcer
{
    /// <summary>
    /// 音频批量报幕主窗体
    /// </summary>
    public partial class Form1 : Form
    {
        private const int SW_SHOW = 5;
        private const uint SEE_MASK_INVOKEIDLIST = 12;

        /// <summary>
        /// When true, Lv_SelectedIndexChanged starts a preview whenever exactly one row is
        /// selected. Ctrl+Shift+P toggles it, turning on announce preview mode forces it on, and
        /// ForceStopPreviewAndPlayback switches it off before jobs run.
        /// </summary>
        private bool _autoPlayEnabled = false;
        /// <summary>
        /// The one synthesizer used for preview announcements and for the spoken confirmations of
        /// mode toggles. ForceStopPreviewAndPlayback disposes it and assigns a new instance, so
        /// code must always read the field and never hold its own reference.
        /// </summary>
        private System.Speech.Synthesis.SpeechSynthesizer _previewSynth = new System.Speech.Synthesis.SpeechSynthesizer();
        /// <summary>
        /// Session counter for previews. PreviewInputFile takes a new value before it awaits speech
        /// and plays the file only if the value is unchanged afterwards. For example, it captures
        /// 3, the user presses Esc (which makes it 4), the speech ends, and the file is not played.
        /// </summary>
        private int _previewSessionId = 0;
        /// <summary>
        /// The SpeakCompleted handler of the pending preview, stored so that the next preview or a
        /// forced stop can detach it before a new one is attached.
        /// </summary>
        private EventHandler<SpeakCompletedEventArgs> _currentSpeakHandler;
        /// <summary>
        /// When true, PreviewInputFile speaks the text from GeneratePreviewText before it plays the
        /// selected input file.
        /// </summary>
        private bool _announcePreviewMode = false;

        // 取消支持
        private CancellationTokenSource _processCts;
        /// <summary>
        /// Each job family has its own token source. A start handler cancels and disposes the
        /// previous source before it creates a new one, and the matching cancel button only signals
        /// it.
        /// </summary>
        private CancellationTokenSource _mergeSplitCts;
        private CancellationTokenSource _introOutroCts;

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHELLEXECUTEINFO
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.LPTStr)] public string lpVerb;
            [MarshalAs(UnmanagedType.LPTStr)] public string lpFile;
            [MarshalAs(UnmanagedType.LPTStr)] public string lpParameters;
            [MarshalAs(UnmanagedType.LPTStr)] public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            [MarshalAs(UnmanagedType.LPTStr)] public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        /// <summary>
        /// 初始化主窗体，绑定所有事件并设置快捷键支持
        /// </summary>
        public Form1()
        {
            // The designer already sets KeyPreview, and the handlers below extend what it wired.
            InitializeComponent();
            this.KeyPreview = true;

            // Both lists share one KeyDown handler, which checks the sender so that rename, copy
            // and cut apply only to lvProcessed.
            lvPending.KeyDown += HandleListViewShortcuts;
            lvProcessed.KeyDown += HandleListViewShortcuts;

            InitializeContextMenu();

            // Double-click previews the row. Input rows can be announced first, while processed
            // rows play directly.
            lvPending.DoubleClick += (s, ev) => PreviewInputFile();
            lvProcessed.DoubleClick += (s, ev) => PreviewProcessedFile();

            // Selects the first sort mode. With index -1, btnTFSort_Click's comparer would take
            // the time branch and return -res, which sorts newest files first.
            if (cmbTFSort.Items.Count > 0) cmbTFSort.SelectedIndex = 0;
            // Split mode starts at minutes, as lblSplitValue says; index -1 would split into parts.
            if (cmbSplitMode.Items.Count > 0) cmbSplitMode.SelectedIndex = 0;
        }

        // ==========================================
        // 退出清理
        // ==========================================
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Stops playback and disposes the synthesizer on close. Exceptions are ignored so that
            // teardown cannot stop the form from closing.
            try
            {
                StopAudioPlayback();
                _previewSynth?.Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Builds each list's right-click menu. The input "properties" item uses the default list
        /// (lvPending), while the output one passes lvProcessed so that the path is read from Tag
        /// or SubItems[2] and not from column 1.
        /// </summary>
        private void InitializeContextMenu()
        {
            ContextMenuStrip cmsInput = new ContextMenuStrip();
            ToolStripMenuItem miInputPlay = new ToolStripMenuItem("播放/预览(&P)"); miInputPlay.Click += (s, ev) => PreviewInputFile();
            ToolStripMenuItem miInputProp = new ToolStripMenuItem("属性(&R)"); miInputProp.Click += (s, ev) => ShowSelectedFileProperties();
            cmsInput.Items.Add(miInputPlay); cmsInput.Items.Add(miInputProp);
            lvPending.ContextMenuStrip = cmsInput;

            ContextMenuStrip cmsOutput = new ContextMenuStrip();
            ToolStripMenuItem miOutputPlay = new ToolStripMenuItem("播放/预览(&P)"); miOutputPlay.Click += (s, ev) => PreviewProcessedFile();
            ToolStripMenuItem miOutputProp = new ToolStripMenuItem("属性(&R)"); miOutputProp.Click += (s, ev) => ShowSelectedFileProperties(lvProcessed);
            ToolStripMenuItem miOutputOpenFolder = new ToolStripMenuItem("打开所在文件夹(&O)"); miOutputOpenFolder.Click += (s, ev) => OpenProcessedFileFolder();
            cmsOutput.Items.Add(miOutputPlay); cmsOutput.Items.Add(miOutputProp); cmsOutput.Items.Add(miOutputOpenFolder);
            lvProcessed.ContextMenuStrip = cmsOutput;

            // Selection changes drive auto-play. The handler returns at once unless
            // _autoPlayEnabled is set.
            lvPending.SelectedIndexChanged += Lv_SelectedIndexChanged;
            lvProcessed.SelectedIndexChanged += Lv_SelectedIndexChanged;
        }

        /// <summary>
        /// Runs before the focused control sees a key, and returning true consumes it. The order
        /// matters: device, mode, speed and pitch hotkeys apply anywhere; transport keys apply only
        /// while a list has focus; Enter opens the selected row last, and all other keys fall
        /// through to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // ===== 设备切换 F8 =====
            if (keyData == Keys.F8)
            {
                // F8 opens the modal device picker. Ctrl+F8 and Ctrl+F9 step through the same list
                // without a dialog.
                ShowDeviceSelectorWindow();
                return true;
            }

            // ===== 独立设备切换快捷键 =====
            if (keyData == (Keys.F8 | Keys.Control)) { CyclePlaybackDevice(forward: true); return true; }   // Ctrl+F8
            // Ctrl+F9 steps backward through the filtered device list, with wrap-around.
            if (keyData == (Keys.F9 | Keys.Control)) { CyclePlaybackDevice(forward: false); return true; }  // Ctrl+F9

            // ===== 切换自动播放模式 =====
            if (keyData == (Keys.P | Keys.Shift | Keys.Control))
            {
                // Toggles auto-play alone. Announce preview mode is left as it is, so previews
                // play without speech when only auto-play is on.
                _autoPlayEnabled = !_autoPlayEnabled;
                lblStatus.Text = _autoPlayEnabled ? "自动播放模式已开启 (Ctrl+Shift+P 关闭)" : "自动播放模式已关闭";
                return true;
            }
            // ===== 切换报幕预览模式 =====
            if (keyData == (Keys.V | Keys.Shift | Keys.Control))
            {
                // Turning preview mode on also turns auto-play on. Turning it off turns auto-play
                // off, advances the session id so that an awaited announcement will not start
                // playback, stops audio and speaks a confirmation.
                _announcePreviewMode = !_announcePreviewMode;
                if (_announcePreviewMode)
                {
                    _autoPlayEnabled = true;
                    lblStatus.Text = "报幕预览模式已开启 (自动播放已开启) (Ctrl+Shift+V 关闭)";
                    _previewSynth.SpeakAsyncCancelAll();
                    _previewSynth.SpeakAsync("报幕预览模式已开启");
                }
                else
                {
                    lblStatus.Text = "报幕预览模式已关闭 (自动播放已关闭)";
                    _autoPlayEnabled = false;
                    Interlocked.Increment(ref _previewSessionId);
                    StopAudioPlayback();
                    _previewSynth.SpeakAsyncCancelAll();
                    _previewSynth.SpeakAsync("报幕预览模式已关闭");
                }
                return true;
            }
            // activeLv is set only when one of the two lists has focus. The transport keys below
            // are handled only then, so Space and the arrow keys act normally in other controls.
            ListView activeLv = null;
            if (lvPending.Focused) activeLv = lvPending;
            else if (lvProcessed.Focused) activeLv = lvProcessed;
            // ===== 播放速度调整 =====
            if (keyData == (Keys.OemCloseBrackets | Keys.Control))
            {
                // Each Ctrl+] or Ctrl+[ changes the speed by 0.1. Any clamping is left to
                // AudioPlayer, and the status line shows the value it now reports.
                AudioPlayer.Instance.Speed += 0.1f;
                lblStatus.Text = $"播放速度: {AudioPlayer.Instance.Speed:F1}x";
                return true;
            }
            if (keyData == (Keys.OemOpenBrackets | Keys.Control))
            {
                AudioPlayer.Instance.Speed -= 0.1f;
                lblStatus.Text = $"播放速度: {AudioPlayer.Instance.Speed:F1}x";
                return true;
            }
            // ===== 播放音调调整 =====
            if (keyData == (Keys.OemCloseBrackets | Keys.Shift | Keys.Control))
            {
                AudioPlayer.Instance.Pitch += 1.0f;
                // The format "+#;-#;0" gives signed semitones: 2 shows as "+2", -3 as "-3" and 0
                // as "0".
                lblStatus.Text = $"音调: {AudioPlayer.Instance.Pitch:+#;-#;0} 半音";
                return true;
            }
            if (keyData == (Keys.OemOpenBrackets | Keys.Shift | Keys.Control))
            {
                AudioPlayer.Instance.Pitch -= 1.0f;
                lblStatus.Text = $"音调: {AudioPlayer.Instance.Pitch:+#;-#;0} 半音";
                return true;
            }
            // ===== 速度和音调重置 =====
            if (keyData == (Keys.D0 | Keys.Control) || keyData == (Keys.NumPad0 | Keys.Control))
            {
                // Ctrl+0 on the main row or on the number pad resets the speed to 1.0 and the
                // pitch to 0.
                AudioPlayer.Instance.Speed = 1.0f;
                AudioPlayer.Instance.Pitch = 0f;
                lblStatus.Text = "已重置: 原速原调";
                return true;
            }

            if (activeLv != null)
            {
                // Space, Esc and the arrow keys are taken only while audio is playing or paused.
                // Otherwise they keep their normal list meaning, such as moving the selection.
                // Ctrl+Up and Ctrl+Down are always taken, so the volume can be changed even when
                // playback is stopped.
                if (AudioPlayer.Instance.IsPlaying || AudioPlayer.Instance.IsPaused || keyData == (Keys.Up | Keys.Control) || keyData == (Keys.Down | Keys.Control))
                {
                    // 1. 空格：暂停/继续 (Play/Pause)
                    if (keyData == Keys.Space)
                    {
                        AudioPlayer.Instance.TogglePlayPause();
                        return true;
                    }
                    // 2. Esc键：停止 (Stop)
                    if (keyData == Keys.Escape)
                    {
                        // Esc advances the session before it stops anything, so a preview still
                        // waiting on its announcement sees the change and does not start the file.
                        Interlocked.Increment(ref _previewSessionId);
                        StopAudioPlayback();
                        _previewSynth.SpeakAsyncCancelAll();
                        return true;
                    }
                    // 3. 方向键左右：快进/快退 5秒
                    if (keyData == Keys.Left)
                    {
                        // Left and Right seek 5 seconds back or forward. With Ctrl held, the step
                        // is 30 seconds.
                        AudioPlayer.Instance.SeekRelative(-5);
                        return true;
                    }
                    if (keyData == Keys.Right)
                    {
                        AudioPlayer.Instance.SeekRelative(5);
                        return true;
                    }
                    // 4. Ctrl+左右：快退/快进30秒
                    if (keyData == (Keys.Left | Keys.Control))
                    {
                        AudioPlayer.Instance.SeekRelative(-30);
                        return true;
                    }
                    if (keyData == (Keys.Right | Keys.Control))
                    {
                        AudioPlayer.Instance.SeekRelative(30);
                        return true;
                    }
                    // 5. Ctrl+上：增大音量
                    if (keyData == (Keys.Up | Keys.Control))
                    {
                        AudioPlayer.Instance.VolumeUp();
                        return true;
                    }
                    // 6. Ctrl+下：减小音量
                    if (keyData == (Keys.Down | Keys.Control))
                    {
                        AudioPlayer.Instance.VolumeDown();
                        return true;
                    }
                }
            }

            // ===== 回车打开列表项 (Enter) =====
            if (keyData == Keys.Enter)
            {
                if (activeLv == null)
                {
                    if (lvPending.Focused) activeLv = lvPending;
                    else if (lvProcessed.Focused) activeLv = lvProcessed;
                }
                // Enter previews the selected row of the focused list. With nothing selected, the
                // key goes to the base class.
                if (activeLv != null && activeLv.SelectedItems.Count > 0)
                {
                    if (activeLv == lvProcessed) PreviewProcessedFile();
                    else PreviewInputFile();
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Lists BASS output devices from index 1 upward and stops at the first index GetDeviceInfo
        /// rejects. Only enabled, non-network devices are kept. The positions in the returned list
        /// can differ from BASS indices when devices are skipped, so callers match on Index.
        /// </summary>
        private List<DeviceItem> GetOutputDevices()
        {
            List<DeviceItem> devices = new List<DeviceItem>();
            for (int i = 1; true; i++) // 设备从 1 开始枚举
            {
                if (!ManagedBass.Bass.GetDeviceInfo(i, out ManagedBass.DeviceInfo info)) break;
                if (info.IsEnabled && info.Type != DeviceType.Network)
                    devices.Add(new DeviceItem { Index = i, Name = info.Name });
            }
            return devices;
        }

        /// <summary>
        /// 循环切换音频输出设备（正向/反向）
        /// </summary>
        private void CyclePlaybackDevice(bool forward = true)
        {
            // Finds the list position of the current BASS device and steps from it. With 3 devices
            // and the current one at position 2, forward gives (2+1)%3=0 and backward gives
            // (2-1+3)%3=1. If the current device is not in the list, the position is -1: forward
            // gives 0, and backward gives (-2+3)%3=1 for 3 devices.
            var devices = GetOutputDevices();
            if (devices.Count == 0) { lblStatus.Text = "未发现可用音频设备"; return; }

            int currentDeviceIndex = ManagedBass.Bass.CurrentDevice;
            int currentPos = -1;
            for (int i = 0; i < devices.Count; i++)
            {
                if (devices[i].Index == currentDeviceIndex) { currentPos = i; break; }
            }

            int nextPos;
            if (forward)
            {
                nextPos = (currentPos + 1) % devices.Count;
            }
            else
            {
                nextPos = (currentPos - 1 + devices.Count) % devices.Count;
            }

            var nextDevice = devices[nextPos];
            AudioPlayer.Instance.SetDevice(nextDevice.Index);
            string direction = forward ? "▶" : "◀";
            // Shows the device name with its 1-based position, for example "(2/3)".
            lblStatus.Text = $"{direction} 已切换到: {nextDevice.Name} ({nextPos + 1}/{devices.Count})";
        }

        /// <summary>
        /// A modal device picker. Double-clicking a row applies the device and closes the dialog.
        /// OK applies the selection if there is one and always closes. Esc closes the dialog
        /// through KeyPreview without changing anything.
        /// </summary>
        private void ShowDeviceSelectorWindow()
        {
            Form deviceForm = new Form
            {
                Text = "选择音频输出设备",
                Size = new System.Drawing.Size(400, 250),
                StartPosition = FormStartPosition.CenterParent,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                KeyPreview = true
            };
            deviceForm.KeyDown += (s, ev) => { if (ev.KeyCode == Keys.Escape) deviceForm.Close(); };

            ListBox lb = new ListBox { Dock = DockStyle.Fill, AccessibleName = "可用音频设备列表" };
            var devices = GetOutputDevices();

            foreach (var d in devices)
            {
                lb.Items.Add(d);
            }

            // Preselects the current device by list position. This works because the ListBox rows
            // were added in the same order as the devices list.
            int currentSelected = ManagedBass.Bass.CurrentDevice;
            for (int i = 0; i < devices.Count; i++)
            {
                if (devices[i].Index == currentSelected && i < lb.Items.Count)
                {
                    lb.SelectedIndex = i; // 直接按 ListBox 项的顺序索引，因为项添加顺序与 devices 列表一致（跳过了无效项）
                    break;
                }
            }

            lb.DoubleClick += (s, ev) =>
            {
                if (lb.SelectedItem is DeviceItem d)
                {
                    AudioPlayer.Instance.SetDevice(d.Index);
                    lblStatus.Text = "已切换到: " + d.Name;
                    deviceForm.Close();
                }
            };

            Button btnOk = new Button { Text = "确定", Dock = DockStyle.Bottom };
            btnOk.Click += (s, ev) =>
            {
                if (lb.SelectedItem is DeviceItem d)
                {
                    AudioPlayer.Instance.SetDevice(d.Index);
                    lblStatus.Text = "已切换到: " + d.Name;
                }
                deviceForm.Close();
            };

            deviceForm.Controls.Add(lb);
            deviceForm.Controls.Add(btnOk);
            deviceForm.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // by hand.
            deviceForm.Dispose();
        }

        /// <summary>
        /// A device entry for the picker and the cycle hotkeys. ToString returns Name, so the
        /// ListBox shows the device name.
        /// </summary>
        private class DeviceItem
        {
            public int Index { get; set; }
            public string Name { get; set; }
            public override string ToString() => Name;
        }

        /// <summary>
        /// Per-file job data, built on the UI thread before the parallel phase so that workers
        /// never read ListView items for their input. InputDurationSeconds stays 0 unless it was
        /// measured in advance.
        /// </summary>
        private class ProcessItemArgs
        {
            public ListViewItem OriginalItem { get; set; }
            public string InputFile { get; set; }
            public string OutputFolder { get; set; }
            public string AnnounceText { get; set; }
            public string FilePrefix { get; set; }
            public string FileName { get; set; }
            public double InputDurationSeconds { get; set; }
        }

        /// <summary>
        /// Builds the announcement text for a preview, following StartProcessing's text rules with
        /// some approximations. DirSeq is always "1", the file number comes from the row's list
        /// position and not from a per-folder counter, and the prefix fallback is "1". The custom
        /// lead-in, extension, duration and attribute parts are then added in the same order the
        /// mode-1 branch uses.
        /// </summary>
        private string GeneratePreviewText(ListViewItem item)
        {
            var config = ConfigManager.Current;
            // Preset index 9 returns a fixed sentence. StartProcessing likewise leaves the
            // announcement text empty for 9.
            if (config.AnnouncementPresetIndex == 9) return "当前为不播报模式，仅转换音频格式或处理音频。";

            string inputFile = item.SubItems[1].Text;
            string fileName = item.SubItems[0].Text;
            // dirName is the name of the folder that directly contains the file, not the base
            // folder the file was added from.
            string dirName = new DirectoryInfo(Path.GetDirectoryName(inputFile)).Name;

            // 注意：报幕预览时输出序号默认按列表当前的 Index 算（只是一个近似的预览，因为实际上会按目录计算序号）
            // 但实际我们仍然要解析目录名前缀和纯目录名

            string dirPrefix = "";
            string pureDirName = dirName;

            // A folder name made only of CJK ideographs, or only of ASCII letters, is not split.
            // Its prefix is the placeholder "1".
            bool isPureChineseOrEnglish = System.Text.RegularExpressions.Regex.IsMatch(dirName, @"^[\p{IsCJKUnifiedIdeographs}]+$") ||
                                          System.Text.RegularExpressions.Regex.IsMatch(dirName, @"^[a-zA-Z]+$");

            if (isPureChineseOrEnglish)
            {
                dirPrefix = "1";
                pureDirName = dirName;
            }
            else
            {
                // CustomSeparators is a comma-separated list, and the earliest match of any
                // separator wins. For "03-儿歌_精选" with separators "-,_", "-" is found at 2 and "_"
                // at 5, so the prefix is "03" and the pure name is "儿歌_精选".
                var seps = config.CustomSeparators?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
                int firstMatchIndex = -1;

                foreach (var sep in seps)
                {
                    int idx = dirName.IndexOf(sep);
                    if (idx >= 0)
                    {
                        if (firstMatchIndex == -1 || idx < firstMatchIndex)
                        {
                            firstMatchIndex = idx;
                        }
                    }
                }

                // A separator at index 0 does not count as a prefix, because the test is > 0. A
                // name like "-abc" therefore falls back to the "1" prefix.
                if (firstMatchIndex > 0)
                {
                    dirPrefix = dirName.Substring(0, firstMatchIndex).Trim();
                    pureDirName = dirName.Substring(firstMatchIndex + 1).Trim();
                }
                else
                {
                    dirPrefix = "1";
                    pureDirName = dirName;
                }
            }

            string dirSeqStr = "1"; // 占位
            // The file number is padded to SequenceDigits. With 3 digits, the row at index 4 gives
            // "005".
            string fileSeqStr = (item.Index + 1).ToString($"D{config.SequenceDigits}");
            string fileNameWithoutExt = Path.GetFileNameWithoutExtension(fileName);
            string announceText = "";

            // A non-empty template wins, and its six placeholders are replaced literally. Without
            // a template, the text is an optional "[dirName ]seq " part followed by the file name
            // without its extension.
            if (!string.IsNullOrWhiteSpace(config.AnnouncementTemplate))
            {
                announceText = config.AnnouncementTemplate
                    .Replace("{DirPrefix}", dirPrefix)
                    .Replace("{PureDirName}", pureDirName)
                    .Replace("{DirName}", dirName)
                    .Replace("{DirSeq}", dirSeqStr)
                    .Replace("{FileSeq}", fileSeqStr)
                    .Replace("{FileName}", fileNameWithoutExt);
            }
            else
            {
                if (config.AnnounceSequence)
                {
                    // With AddDirNum set, folder "儿歌" and number "005", the text becomes "儿歌 005 "
                    // and then the file name.
                    string dirNameAndSeq = config.AddDirNum ? dirName + " " + fileSeqStr : fileSeqStr;
                    announceText = dirNameAndSeq + " ";
                }
                announceText += fileNameWithoutExt;
            }

            // 最终追加语句
            string originalExt = Path.GetExtension(inputFile).ToLower();
            string finalText = announceText;

            if (!string.IsNullOrWhiteSpace(config.CustomAnnouncement))
            {
                finalText = config.CustomAnnouncement + " " + finalText;
            }

            if (config.AnnounceExtension)
            {
                finalText += $" 点 {originalExt.TrimStart('.')}";
            }

            // The duration comes from MediaFoundationReader first and WaveFileReader second. If
            // both fail, it stays 0 and the duration part is left out.
            if (config.AnnounceDuration)
            {
                double duration = 0;
                try
                {
                    using (var reader = new NAudio.Wave.MediaFoundationReader(inputFile))
                        duration = reader.TotalTime.TotalSeconds;
                }
                catch
                {
                    try
                    {
                        using (var reader = new NAudio.Wave.WaveFileReader(inputFile))
                            duration = reader.TotalTime.TotalSeconds;
                    }
                    catch { }
                }
                if (duration > 0)
                {
                    finalText += $"，时长：{Mp3Announcer.AudioProcessor.FormatDurationChinese(duration)}";
                }
            }

            if (config.AnnounceAttribute)
            {
                // The first comma-separated entry of AttributeTags is used if there is one;
                // otherwise AttributeText is used.
                string attrPreview = !string.IsNullOrWhiteSpace(config.AttributeTags)
                    ? config.AttributeTags.Split(',')[0]
                    : config.AttributeText;
                if (!string.IsNullOrWhiteSpace(attrPreview))
                    finalText += $"，流派：{attrPreview}";
            }

            return finalText;
        }

        /// <summary>
        /// Returns a task that becomes true when this call's prompt finishes normally, and false
        /// when it is cancelled, fails or cannot start. Only one handler stays attached through
        /// _currentSpeakHandler. A previous call's handler is detached here, and its task is then
        /// never completed, so the preview awaiting it does not resume.
        /// </summary>
        private Task<bool> SpeakPreviewTextAsync(string text)
        {
            var tcs = new TaskCompletionSource<bool>();

            // 干净地管理 handler 引用
            if (_currentSpeakHandler != null)
            {
                try { _previewSynth.SpeakCompleted -= _currentSpeakHandler; } catch { }
                _currentSpeakHandler = null;
            }

            Prompt targetPrompt = null;

            EventHandler<SpeakCompletedEventArgs> handler = null;
            handler = (s, e) =>
            {
                // SpeakCompleted is raised for every prompt on this synthesizer, such as the
                // toggle confirmations or cancelled earlier previews, so only this call's own
                // prompt completes the task.
                if (e.Prompt != targetPrompt) return;
                _previewSynth.SpeakCompleted -= handler;
                _currentSpeakHandler = null;
                tcs.TrySetResult(!e.Cancelled && e.Error == null);
            };

            _currentSpeakHandler = handler;
            _previewSynth.SpeakCompleted += handler;

            try
            {
                var config = ConfigManager.Current;
                if (!string.IsNullOrEmpty(config.VoiceName))
                {
                    // A voice that cannot be selected is ignored, and speech continues with the
                    // synthesizer's current voice. Rate and volume are applied again on every call
                    // because ForceStopPreviewAndPlayback may have replaced the synthesizer.
                    try { _previewSynth.SelectVoice(config.VoiceName); } catch { }
                }
                _previewSynth.Rate = config.VoiceRate;
                _previewSynth.Volume = config.VoiceVolume;

                targetPrompt = _previewSynth.SpeakAsync(text);
            }
            catch (Exception ex)
            {
                // If SpeakAsync or the settings throw, the handler is removed and the task ends
                // with false, so the caller skips playback.
                lblStatus.Text = "TTS预览失败: " + ex.Message;
                _previewSynth.SpeakCompleted -= handler;
                _currentSpeakHandler = null;
                tcs.TrySetResult(false);
            }

            return tcs.Task;
        }

        /// <summary>
        /// 预览输入列表中选中的文件（按需加载 + 报幕预览模式）
        /// </summary>
        private async void PreviewInputFile()
        {
            // Stops audio and speech first, then takes a new session id so that any earlier
            // preview still awaiting speech becomes stale. Only the first selected row is used.
            if (lvPending.SelectedItems.Count > 0)
            {
                var item = lvPending.SelectedItems[0];
                string filePath = item.SubItems[1].Text;

                // 先停止播放和语音，更新内部状态
                StopAudioPlayback();
                _previewSynth.SpeakAsyncCancelAll();
                int currentSession = Interlocked.Increment(ref _previewSessionId);

                if (_announcePreviewMode)
                {
                    string announceText = GeneratePreviewText(item);
                    bool speakSuccess = await SpeakPreviewTextAsync(announceText);

                    // Returns without playing if the announcement was cancelled or failed, or if
                    // another preview, Esc or a mode change advanced the session while it was
                    // being spoken.
                    if (!speakSuccess || currentSession != _previewSessionId) return;
                }

                if (File.Exists(filePath))
                {
                    PlayAudioFile(filePath);
                }
            }
        }

        /// <summary>
        /// 预览已处理列表中选中的文件（按需加载）
        /// </summary>
        private void PreviewProcessedFile()
        {
            // Processed rows are never announced. The session is still advanced so that a pending
            // input preview cannot start after this one.
            if (lvProcessed.SelectedItems.Count > 0)
            {
                StopAudioPlayback();
                _previewSynth.SpeakAsyncCancelAll();
                Interlocked.Increment(ref _previewSessionId);
                string filePath = GetFilePathFromLvProcessedItem(lvProcessed.SelectedItems[0]);

                if (File.Exists(filePath))
                {
                    PlayAudioFile(filePath);
                }
            }
        }

        /// <summary>
        /// 从已处理列表项获取文件完整路径（优先使用Tag，兼容旧数据）
        /// </summary>
        private string GetFilePathFromLvProcessedItem(ListViewItem item)
        {
            // 优先使用存储在Tag中的完整路径
            string tagPath = item.Tag as string;
            // The order is Tag, then SubItems[2], then "". Batch placeholder rows get a Tag only
            // on success, so failed or unfinished rows give "" and are skipped by callers.
            if (!string.IsNullOrEmpty(tagPath))
                return tagPath;

            // 回退：使用SubItems[2]存储的完整路径
            if (item.SubItems.Count > 2 && !string.IsNullOrEmpty(item.SubItems[2].Text))
                return item.SubItems[2].Text;

            return "";
        }

        /// <summary>
        /// 打开已处理列表中文件的所在文件夹（高亮选中文件）
        /// </summary>
        private void OpenProcessedFileFolder()
        {
            if (lvProcessed.SelectedItems.Count > 0)
            {
                string filePath = GetFilePathFromLvProcessedItem(lvProcessed.SelectedItems[0]);
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    // Explorer's /select switch opens the folder with the file highlighted. The
                    // path is quoted because it may contain spaces.
                    Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                }
            }
        }

        /// <summary>
        /// 显示选中文件的属性对话框（使用自定义Form替代ShellExecute属性对话框）
        /// </summary>
        /// <param name="lv">操作的列表视图（null则默认使用主列表）</param>
        private void ShowSelectedFileProperties(ListView lv = null)
        {
            // The path column depends on the list: input rows keep it in column 1, and processed
            // rows are read through GetFilePathFromLvProcessedItem.
            if (lv == null) lv = lvPending; // 默认为输入列表
            if (lv.SelectedItems.Count == 0) return;

            string filePath;
            if (lv == lvProcessed)
            {
                // 输出列表：从已处理列表项获取完整路径
                filePath = GetFilePathFromLvProcessedItem(lv.SelectedItems[0]);
            }
            else
            {
                // 输入列表：SubItems[1]为完整路径
                filePath = lv.SelectedItems[0].SubItems[1].Text;
            }

            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return;

            ShowCustomPropertiesWindow(filePath);
        }

        /// <summary>
        /// 显示自定义属性窗口
        /// </summary>
        /// <param name="filePath">文件完整路径</param>
        private void ShowCustomPropertiesWindow(string filePath)
        {
            // Shows file facts in a read-only text box inside a modal dialog. Audio details are
            // added only when MediaFoundationReader can open the file; otherwise only the file
            // system section is shown.
            Form propsForm = new Form
            {
                Text = $"属性 - {Path.GetFileName(filePath)}",
                Size = new System.Drawing.Size(450, 350),
                StartPosition = FormStartPosition.CenterParent,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                KeyPreview = true
            };

            // 注册ESC键关闭窗口
            propsForm.KeyDown += (s, ev) => { if (ev.KeyCode == Keys.Escape) propsForm.Close(); };

            TextBox txtProps = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                Dock = DockStyle.Fill,
                AccessibleName = "文件属性详情"
            };

            try
            {
                var fileInfo = new FileInfo(filePath);

                // The size in KB uses integer division, so 1536 bytes shows as "1 KB" next to the
                // exact byte count.
                string props = $"文件名: {fileInfo.Name}\r\n" +
                               $"路径: {fileInfo.FullName}\r\n" +
                               $"大小: {fileInfo.Length / 1024} KB ({fileInfo.Length:N0} 字节)\r\n" +
                               $"创建时间: {fileInfo.CreationTime}\r\n" +
                               $"修改时间: {fileInfo.LastWriteTime}";

                // 尝试获取音频时长信息
                try
                {
                    using (var reader = new MediaFoundationReader(filePath))
                    {
                        props += $"\r\n\r\n--- 音频信息 ---\r\n" +
                                 $"时长: {reader.TotalTime:hh\\:mm\\:ss}\r\n" +
                                 $"采样率: {reader.WaveFormat.SampleRate} Hz\r\n" +
                                 $"声道: {reader.WaveFormat.Channels}\r\n" +
                                 $"位深: {reader.WaveFormat.BitsPerSample} bit\r\n" +
                                 $"比特率: {(reader.WaveFormat.AverageBytesPerSecond * 8) / 1000} kbps";
                    }
                }
                catch
                {
                    // 如果无法获取音频信息，忽略错误
                }

                txtProps.Text = props;
            }
            catch (Exception ex)
            {
                txtProps.Text = "无法读取文件信息: " + ex.Message;
            }

            Button btnClose = new Button { Text = "关闭", Dock = DockStyle.Bottom };
            btnClose.Click += (s, ev) => propsForm.Close();

            propsForm.Controls.Add(txtProps);
            propsForm.Controls.Add(btnClose);
            propsForm.ShowDialog();
        }

        /// <summary>
        /// 播放音频文件（委托给AudioPlayer单例）
        /// </summary>
        private void PlayAudioFile(string filePath)
        {
            // Playback errors go to the status bar and are not thrown, because every caller is a
            // UI event handler.
            try
            {
                AudioPlayer.Instance.PlayFile(filePath);
            }
            catch (Exception ex)
            {
                lblStatus.Text = "播放失败: " + ex.Message;
            }
        }

        /// <summary>
        /// 停止当前音频播放
        /// </summary>
        private void StopAudioPlayback()
        {
            AudioPlayer.Instance.Stop();
        }

        /// <summary>
        /// 强制停止所有预览和播放（用于文件处理功能执行前）
        /// </summary>
        private void ForceStopPreviewAndPlayback()
        {
            // 1. 关闭自动播放模式
            _announcePreviewMode = false;
            // Called before the processing, merge, split and intro/outro jobs. It turns both
            // preview modes off so that selection changes during the job start nothing, and
            // advances the session so that awaited previews give up.
            _autoPlayEnabled = false;

            // 2. 让所有正在等待的 async 预览工作自动失效
            System.Threading.Interlocked.Increment(ref _previewSessionId);

            // 3. 断开内部标准事件订阅引用
            try
            {
                if (_currentSpeakHandler != null && _previewSynth != null)
                {
                    _previewSynth.SpeakCompleted -= _currentSpeakHandler;
                }
            }
            catch { }
            // Detaching first means the synthesizer disposed below cannot call back into a stale
            // preview.
            _currentSpeakHandler = null;

            // 4. 释放并重新创建 SpeechSynthesizer 实例
            try
            {
                _previewSynth?.SpeakAsyncCancelAll();
                _previewSynth?.Dispose();
            }
            catch { }

            try
            {
                // A fresh synthesizer has default voice settings. SpeakPreviewTextAsync applies
                // the configured voice again before each use.
                _previewSynth = new SpeechSynthesizer();
            }
            catch { }

            // 5. 静默清理播放设备
            StopAudioPlayback();
        }

        /// <summary>
        /// ListView选中项变化时的自动播放处理
        /// </summary>
        private void Lv_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs only with exactly one row selected, so multi-selection such as Ctrl+A does not
            // start playback.
            if (!_autoPlayEnabled) return;
            if (sender is ListView lv && lv.SelectedItems.Count == 1)
            {
                if (lv == lvPending) PreviewInputFile();
                else PreviewProcessedFile();
            }
        }

        // ==========================================
        // 菜单与工具栏事件
        // ==========================================
        private void menuItemAddFiles_Click(object sender, EventArgs e)
        {
            // Files are sorted with StrCmpLogicalW so that "2.mp3" comes before "10.mp3". With no
            // base folder, each file's own folder becomes its base, and its output later goes
            // straight into the export root.
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "音频文件|*.mp3;*.wav;*.flac|所有文件|*.*";
                ofd.Multiselect = true;
                ofd.Title = "选择要处理的音频文件";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    string[] files = ofd.FileNames;
                    Array.Sort(files, new Comparison<string>((x, y) => StrCmpLogicalW(x, y)));
                    AddFilesToList(files);
                }
            }
        }

        private void menuItemAddFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.Description = "选择包含音频的文件夹";
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Searches subfolders recursively and keeps .mp3, .wav and .flac in any
                        // letter case. Passing the chosen folder as the base lets later jobs
                        // rebuild the subfolder tree under their output folder.
                        string[] files = Directory.GetFiles(fbd.SelectedPath, "*.*", SearchOption.AllDirectories)
                            .Where(f => f.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase) ||
                                        f.EndsWith(".wav", StringComparison.OrdinalIgnoreCase) ||
                                        f.EndsWith(".flac", StringComparison.OrdinalIgnoreCase))
                            .ToArray();
                        Array.Sort(files, new Comparison<string>((x, y) => StrCmpLogicalW(x, y)));
                        AddFilesToList(files, fbd.SelectedPath);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        MessageBox.Show("访问被拒绝，可能包含受保护的系统文件夹。请选择其他目录。", "权限错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"扫描文件夹时出错: {ex.Message}", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Builds input rows: Text holds the file name, SubItems[1] the full path, SubItems[2] the
        /// base folder, and Tag the last write time used by the time sorts. Paths are compared
        /// case-insensitively, and the set also catches repeats inside the new batch, so adding
        /// "A.mp3" and "a.mp3" together keeps one row.
        /// </summary>
        private void AddFilesToList(string[] files, string baseDir = null)
        {
            HashSet<string> existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (ListViewItem item in lvPending.Items)
            {
                existing.Add(item.SubItems[1].Text);
            }

            List<ListViewItem> itemsToAdd = new List<ListViewItem>();
            foreach (var f in files)
            {
                if (existing.Add(f))
                {
                    ListViewItem newItem = new ListViewItem(Path.GetFileName(f));
                    newItem.SubItems.Add(f);
                    newItem.SubItems.Add(baseDir ?? Path.GetDirectoryName(f));
                    try
                    {
                        newItem.Tag = File.GetLastWriteTime(f);
                    }
                    catch
                    {
                        // If the timestamp cannot be read, the row gets the current time, so it
                        // sorts as the newest file.
                        newItem.Tag = DateTime.Now;
                    }
                    itemsToAdd.Add(newItem);
                }
            }

            if (itemsToAdd.Count > 0)
            {
                lvPending.BeginUpdate();
                lvPending.Items.AddRange(itemsToAdd.ToArray());
                lvPending.EndUpdate();
            }
            UpdateStatus();
        }

        private void menuItemClearInput_Click(object sender, EventArgs e)
        {
            lvPending.Items.Clear();
            UpdateStatus();
        }

        private void menuItemClearTaskFiles_Click(object sender, EventArgs e)
        {
            // Deletes the files listed in lvProcessed from disk, not just the rows. Missing files
            // are skipped without counting, failed deletes are counted, and the list is cleared in
            // every case.
            if (lvProcessed.Items.Count == 0)
            {
                MessageBox.Show("已处理列表为空，无需清理。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (MessageBox.Show($"确认要删除已处理列表中的 {lvProcessed.Items.Count} 个文件的物理文件吗？\r\n\r\n警告：此操作不可恢复！",
                "确认删除", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                int deleted = 0;
                int failed = 0;
                foreach (ListViewItem item in lvProcessed.Items)
                {
                    string filePath = GetFilePathFromLvProcessedItem(item);
                    if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                    {
                        try { File.Delete(filePath); deleted++; }
                        catch { failed++; }
                    }
                }
                lvProcessed.Items.Clear();
                lblStatus.Text = $"已删除 {deleted} 个文件" + (failed > 0 ? $"，{failed} 个删除失败" : "");
            }
        }

        private void menuItemSettings_Click(object sender, EventArgs e)
        {
            OpenSettings();
        }

        private void menuItemAbout_Click(object sender, EventArgs e)
        {
            MessageBox.Show("团团音频批量报幕程序\n\n版本：1.6\n开发者：示例作者\n联系邮箱：author@mail.example\n\n感谢您的使用！", "关于", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        // ==========================================
        // 列表排序与移除
        // ==========================================
        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            // Each selected row is removed and inserted one position higher, and a row already at
            // index 0 stays where it is.
            if (lvPending.SelectedItems.Count > 0)
            {
                foreach (ListViewItem item in lvPending.SelectedItems)
                {
                    int idx = item.Index;
                    if (idx > 0)
                    {
                        lvPending.Items.RemoveAt(idx);
                        lvPending.Items.Insert(idx - 1, item);
                    }
                }
            }
        }

        private void btnMoveDown_Click(object sender, EventArgs e)
        {
            if (lvPending.SelectedItems.Count > 0)
            {
                // Works from the last selected row backward, so for selected rows 2 and 3, row 3
                // moves to 4 before row 2 moves to 3 and the block keeps its order.
                for (int i = lvPending.SelectedItems.Count - 1; i >= 0; i--)
                {
                    ListViewItem item = lvPending.SelectedItems[i];
                    int idx = item.Index;
                    if (idx < lvPending.Items.Count - 1)
                    {
                        lvPending.Items.RemoveAt(idx);
                        lvPending.Items.Insert(idx + 1, item);
                    }
                }
            }
        }

        private void btnRemoveSelected_Click(object sender, EventArgs e)
        {
            if (lvPending.SelectedItems.Count > 0)
            {
                // The selection is copied to a list first, because removing rows changes
                // SelectedItems while it is being enumerated.
                foreach (ListViewItem item in lvPending.SelectedItems.Cast<ListViewItem>().ToList())
                {
                    lvPending.Items.Remove(item);
                }
                UpdateStatus();
            }
        }

        // ==========================================
        // listview快捷键
        // ==========================================
        private void HandleListViewShortcuts(object sender, KeyEventArgs e)
        {
            // Key shortcuts for either list. Setting SuppressKeyPress stops the ListView from
            // handling the same key as well. Delete removes rows only and never deletes files.
            if (!(sender is ListView lv)) return;

            // 1. 处理 Ctrl+A 全选
            if (e.Control && e.KeyCode == Keys.A)
            {
                foreach (ListViewItem item in lv.Items)
                    item.Selected = true;

                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            // 2. 处理 Delete 删除
            else if (e.KeyCode == Keys.Delete)
            {
                if (lv.SelectedItems.Count > 0)
                {
                    foreach (ListViewItem item in lv.SelectedItems.Cast<ListViewItem>().ToList())
                    {
                        lv.Items.Remove(item);
                    }
                    UpdateStatus();
                }
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            // 3. 处理 Ctrl+V 粘贴 (从外部或另一个列表)
            else if (e.Control && e.KeyCode == Keys.V)
            {
                // Pastes audio paths from the clipboard's file-drop list and keeps only .mp3, .wav
                // and .flac files, sorted naturally.
                if (System.Windows.Forms.Clipboard.ContainsFileDropList())
                {
                    var clipboardFiles = System.Windows.Forms.Clipboard.GetFileDropList();
                    // Files copied in another program may come only as text, one file:// URI per line.
                    if (clipboardFiles == null)
                    {
                        clipboardFiles = new System.Collections.Specialized.StringCollection();
                        clipboardFiles.AddRange(System.Windows.Forms.Clipboard.GetText().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(l => l.StartsWith("file://") ? new Uri(l).LocalPath : l).ToArray());
                    }
                    List<string> validFiles = new List<string>();
                    foreach (string f in clipboardFiles)
                    {
                        if (f.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase) ||
                            f.EndsWith(".wav", StringComparison.OrdinalIgnoreCase) ||
                            f.EndsWith(".flac", StringComparison.OrdinalIgnoreCase))
                        {
                            validFiles.Add(f);
                        }
                    }
                    string[] filesToPaste = validFiles.ToArray();
                    Array.Sort(filesToPaste, new Comparison<string>((x, y) => StrCmpLogicalW(x, y)));

                    // Duplicates are checked only for lvPending. lvProcessed accepts the same path
                    // more than once.
                    HashSet<string> existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    if (lv == lvPending)
                    {
                        foreach (ListViewItem item in lv.Items) existing.Add(item.SubItems[1].Text);
                    }

                    List<ListViewItem> itemsToAdd = new List<ListViewItem>();
                    foreach (var f in filesToPaste)
                    {
                        if (lv == lvProcessed || existing.Add(f))
                        {
                            ListViewItem newItem = new ListViewItem(Path.GetFileName(f));
                            if (lv == lvPending)
                            {
                                // Pasted input rows use the file's own folder as their base, like
                                // rows added through the file dialog.
                                newItem.SubItems.Add(f);
                                newItem.SubItems.Add(Path.GetDirectoryName(f));
                                try { newItem.Tag = File.GetLastWriteTime(f); }
                                catch { newItem.Tag = DateTime.Now; } // 如果无法获取则用当前时间
                            }
                            else if (lv == lvProcessed)
                            {
                                // Pasted processed rows follow the batch row layout: status in
                                // column 1, and the full path in SubItems[2] and Tag so that
                                // preview, rename and delete can find the file.
                                newItem.SubItems.Add("粘贴输入");
                                newItem.SubItems.Add(f);
                                newItem.Tag = f;
                            }
                            itemsToAdd.Add(newItem);
                        }
                    }

                    if (itemsToAdd.Count > 0)
                    {
                        lv.BeginUpdate();
                        lv.Items.AddRange(itemsToAdd.ToArray());
                        lv.EndUpdate();
                    }
                    UpdateStatus();
                }
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            // 4. 处理 F2 重命名 (仅限 lvProcessed)
            else if (e.KeyCode == Keys.F2 && lv == lvProcessed)
            {
                // Renames the file on disk and keeps its extension. The row's name, path column
                // and Tag are all updated so that later actions use the new path. File.Move throws
                // if the target name already exists, and that error is shown in a message box.
                if (lv.SelectedItems.Count == 1)
                {
                    var item = lv.SelectedItems[0];
                    string filePath = GetFilePathFromLvProcessedItem(item);

                    if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                    {
                        string dir = Path.GetDirectoryName(filePath);
                        string ext = Path.GetExtension(filePath);
                        string nameWithoutExt = Path.GetFileNameWithoutExtension(filePath);

                        string newName = Microsoft.VisualBasic.Interaction.InputBox("请输入新的文件名（不含扩展名）：", "重命名", nameWithoutExt);
                        if (!string.IsNullOrWhiteSpace(newName) && newName != nameWithoutExt)
                        {
                            string newPath = Path.Combine(dir, newName + ext);
                            try
                            {
                                File.Move(filePath, newPath);
                                item.Text = Path.GetFileName(newPath);
                                if (item.SubItems.Count > 2) item.SubItems[2].Text = newPath; // 更新完整路径存储
                                item.Tag = newPath; // 更新Tag
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show($"重命名失败：{ex.Message}", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                }
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            // 5. 处理 Ctrl+C 复制 (仅限 lvProcessed)
            else if (e.Control && e.KeyCode == Keys.C && lv == lvProcessed)
            {
                // Puts existing files on the clipboard as a file-drop list, so Explorer can paste
                // copies of them.
                var fileCollection = new System.Collections.Specialized.StringCollection();
                foreach (ListViewItem item in lv.SelectedItems)
                {
                    string filePath = GetFilePathFromLvProcessedItem(item);
                    if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                        fileCollection.Add(filePath);
                }
                if (fileCollection.Count > 0)
                    System.Windows.Forms.Clipboard.SetFileDropList(fileCollection);

                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            // 6. 处理 Ctrl+X 剪切 (仅限 lvProcessed)
            else if (e.Control && e.KeyCode == Keys.X && lv == lvProcessed)
            {
                // Builds the same file-drop list and adds a "Preferred DropEffect" entry next to
                // it. The rows stay in the list. Passing true to SetDataObject keeps the clipboard
                // data after the application exits.
                var fileCollection = new System.Collections.Specialized.StringCollection();
                foreach (ListViewItem item in lv.SelectedItems)
                {
                    string filePath = GetFilePathFromLvProcessedItem(item);
                    if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                        fileCollection.Add(filePath);
                }
                if (fileCollection.Count > 0)
                {
                    DataObject dataObj = new DataObject();
                    dataObj.SetFileDropList(fileCollection);
                    using (var ms = new System.IO.MemoryStream(new byte[] { 2, 0, 0, 0 }))
                    {
                        dataObj.SetData("Preferred DropEffect", ms);
                    }
                    System.Windows.Forms.Clipboard.SetDataObject(dataObj, true);
                }
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// The Windows natural-order string comparison used by every sort in this form: digit runs
        /// compare by number, so "track2" comes before "track10".
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(string x, string y);

        /// <summary>
        /// Status text with the row counts of both lists, refreshed after any change to them.
        /// </summary>
        private void UpdateStatus()
        {
            lblStatus.Text = string.Format("输入: {0} 个文件 | 已处理: {1} 个文件",
                lvPending.Items.Count, lvProcessed.Items.Count);
        }

        // ==========================================
        // 报幕逻辑
        // ==========================================
        private void btnProcess_Click(object sender, EventArgs e)
        {
            // The chosen export folder is saved in the config before the job starts, and it is
            // offered again next time if it still exists.
            if (lvPending.Items.Count == 0)
            {
                MessageBox.Show("请先通过「文件」菜单添加音频文件到输入列表。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.Description = "选择导出文件夹";
                if (!string.IsNullOrEmpty(ConfigManager.Current.LastExportDirectory) && Directory.Exists(ConfigManager.Current.LastExportDirectory))
                {
                    fbd.SelectedPath = ConfigManager.Current.LastExportDirectory;
                }

                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    ConfigManager.Current.LastExportDirectory = fbd.SelectedPath;
                    ConfigManager.Save();
                    StartProcessing(fbd.SelectedPath);
                }
            }
        }

        /// <summary>
        /// The main batch job, run on the UI thread through async/await. First it snapshots the
        /// input rows and builds one ProcessItemArgs per file, with numbering and text settled in
        /// list order. Then it adds one placeholder output row per file. Finally it runs the files
        /// with limited parallelism and cleans up after all of them finish.
        /// </summary>
        private async void StartProcessing(string outputDirectory)
        {
            ForceStopPreviewAndPlayback();
            SetUiState(false);
            btnCancelProcess.Enabled = true;

            // 创建取消令牌源
            _processCts?.Cancel();
            // The previous source is cancelled and disposed, and a new one is created. All workers
            // read _processCts.Token from this field.
            _processCts?.Dispose();
            _processCts = new CancellationTokenSource();

            progressBar1.Style = ProgressBarStyle.Continuous;
            progressBar1.Maximum = 100;
            progressBar1.Value = 0;
            lblStatus.Text = "正在扫描和预处理...";

            // 1. 快照输入文件
            var itemsToProcess = lvPending.Items.Cast<ListViewItem>().ToList();
            // The snapshot fixes the file set and its order, so edits to the list during the run
            // do not affect the job.
            int totalFiles = itemsToProcess.Count;

            if (totalFiles == 0)
            {
                SetUiState(true);
                return;
            }

            var config = ConfigManager.Current;

            // 2. 准备并行作业数据包和序号追踪表
            var dirSequences = new Dictionary<string, int>();
            // dirNumbers gives each distinct key the next folder number in first-seen order, and
            // dirSequences keeps a separate file counter for each key. generatedIntros records the
            // output folders that already have a standalone intro.
            var dirNumbers = new Dictionary<string, int>();
            var generatedIntros = new HashSet<string>();
            int currentDirNum = 1;

            var processArgsList = new List<ProcessItemArgs>();
            foreach (var item in itemsToProcess)
            {
                string inputFile = item.SubItems[1].Text;
                // The base folder comes from SubItems[2] when the row has it, and otherwise from
                // the file's own folder.
                string baseDir = item.SubItems.Count > 2 ? item.SubItems[2].Text : Path.GetDirectoryName(inputFile);
                string fileName = item.SubItems[0].Text;
                string dirName = new DirectoryInfo(Path.GetDirectoryName(inputFile)).Name;

                string inputDir = Path.GetDirectoryName(inputFile);
                string relativeSubDir = "";
                // Keeps the subfolder structure. With base "D:\music" and file folder
                // "D:\music\儿歌\A", the relative part is "儿歌\A", so the output goes to
                // "<export>\儿歌\A". A file outside its base goes to the export root.
                if (inputDir.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    relativeSubDir = inputDir.Substring(baseDir.Length)
                                             .TrimStart(Path.DirectorySeparatorChar);
                }
                string currentOutputFolder = Path.Combine(outputDirectory, relativeSubDir);

                if (!Directory.Exists(currentOutputFolder))
                {
                    Directory.CreateDirectory(currentOutputFolder);
                }

                // With IndependentSubdirNum set, each output folder (lowercased, so folders
                // differing only in case share one key) has its own counter. Otherwise one
                // "global" key is used. For folder A with 2 files and folder B with 1: independent
                // numbering gives A 1,2 with folder number 1 and B 1 with folder number 2; global
                // numbering gives 1,2,3, all with folder number 1.
                string dirKey = config.IndependentSubdirNum ? currentOutputFolder.ToLower() : "global";

                if (!dirSequences.ContainsKey(dirKey)) dirSequences[dirKey] = 1;
                if (!dirNumbers.ContainsKey(dirKey)) dirNumbers[dirKey] = currentDirNum++;

                // Post-increment: this file takes the current value and the counter moves on for
                // the next file with the same key.
                int fileSeq = dirSequences[dirKey]++;

                string dirPrefix = "";
                string pureDirName = dirName;

                // Splits the folder name as GeneratePreviewText does, except that the fallback
                // prefix is the real folder number for this key and not "1".
                bool isPureChineseOrEnglish = System.Text.RegularExpressions.Regex.IsMatch(dirName, @"^[\p{IsCJKUnifiedIdeographs}]+$") ||
                                              System.Text.RegularExpressions.Regex.IsMatch(dirName, @"^[a-zA-Z]+$");

                if (isPureChineseOrEnglish)
                {
                    dirPrefix = dirNumbers[dirKey].ToString();
                    pureDirName = dirName;
                }
                else
                {
                    var seps = config.CustomSeparators.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    int minIndex = -1;
                    foreach (var sep in seps)
                    {
                        int idx = dirName.IndexOf(sep);
                        if (idx >= 0)
                        {
                            if (minIndex == -1 || idx < minIndex) minIndex = idx;
                        }
                    }

                    if (minIndex > 0)
                    {
                        dirPrefix = dirName.Substring(0, minIndex).Trim();
                        pureDirName = dirName.Substring(minIndex + 1).Trim();
                    }
                    else
                    {
                        dirPrefix = dirNumbers[dirKey].ToString();
                        pureDirName = dirName;
                    }
                }

                string dirSeqStr = dirNumbers[dirKey].ToString();
                string fileSeqStr = fileSeq.ToString($"D{config.SequenceDigits}");

                string fileNameWithoutExt = Path.GetFileNameWithoutExtension(fileName);
                string announceText = "";

                // Creates at most one intro per output folder, named "0000_" plus the folder name.
                // Each intro is awaited here in the preparation loop, before any file starts, and
                // its errors (including cancellation) are ignored.
                if (config.StandaloneDirectoryIntro && config.AnnouncementPresetIndex != 9)
                {
                    string introDirKey = currentOutputFolder.ToLower();
                    if (!generatedIntros.Contains(introDirKey))
                    {
                        generatedIntros.Add(introDirKey);
                        string introFileName = "0000_" + dirName + ".mp3";
                        string introFile = Path.Combine(currentOutputFolder, introFileName);
                        string introText = "现在为您播放：" + dirName;
                        lblStatus.Text = "正在生成引导音: " + introFileName;
                        // DoEvents repaints the status label while the loop is still running on
                        // the UI thread.
                        Application.DoEvents();
                        try { await Mp3Announcer.AudioProcessor.CreateStandaloneIntroAsync(introFile, introText, config, _processCts.Token); } catch { }
                    }
                }

                // Preset 9 leaves announceText empty. The file prefix and the output still use the
                // numbering below.
                if (config.AnnouncementPresetIndex != 9)
                {
                    if (!string.IsNullOrWhiteSpace(config.AnnouncementTemplate))
                    {
                        announceText = config.AnnouncementTemplate
                            .Replace("{DirPrefix}", dirPrefix)
                            .Replace("{PureDirName}", pureDirName)
                            .Replace("{DirName}", dirName)
                            .Replace("{DirSeq}", dirSeqStr)
                            .Replace("{FileSeq}", fileSeqStr)
                            .Replace("{FileName}", fileNameWithoutExt);
                    }
                    else
                    {
                        if (config.AnnounceSequence)
                        {
                            string dirNameAndSeq = config.AddDirNum ? dirName + " " + fileSeqStr : fileSeqStr;
                            announceText = dirNameAndSeq + " ";
                        }
                        announceText += fileNameWithoutExt;
                    }
                }

                // The file prefix is the number, or "folder-number" when AddDirNum is set. For
                // "儿歌" and "007", that gives "儿歌-007". Characters that are invalid in file names
                // become '_'.
                string filePrefix = fileSeqStr;
                if (config.AddDirNum)
                {
                    filePrefix = dirName + "-" + fileSeqStr;
                }

                char[] invalidChars = Path.GetInvalidFileNameChars();
                foreach (char c in invalidChars)
                {
                    filePrefix = filePrefix.Replace(c, '_');
                }

                // Only the mode 1 branch below speaks this duration; mode 0 measures it while
                // processing.
                double inputDurationSeconds = 0;
                // If the reader fails, the duration stays 0, and mode 1 then leaves the duration
                // part out.
                if (config.AnnounceDuration && config.GenerationMode == 1)
                {
                    try { using (var reader = new MediaFoundationReader(inputFile)) inputDurationSeconds = reader.TotalTime.TotalSeconds; }
                    catch { }
                }

                processArgsList.Add(new ProcessItemArgs
                {
                    OriginalItem = item,
                    InputFile = inputFile,
                    OutputFolder = currentOutputFolder,
                    AnnounceText = announceText,
                    FilePrefix = filePrefix,
                    FileName = fileName,
                    InputDurationSeconds = inputDurationSeconds
                });
            }

            // 3. 设置并行度上限
            int maxParallelism = Math.Max(1, Environment.ProcessorCount - 1);
            // Parallelism is the processor count minus one, and at least 1: 8 cores give 7 slots,
            // and 1 core gives 1.
            var semaphore = new SemaphoreSlim(maxParallelism);

            // 跟踪文件总进度
            int[] fileProgresses = new int[totalFiles];
            // Incremented only inside Invoke on the UI thread, once per file that succeeds or
            // fails. Cancelled files are not counted.
            int completedFiles = 0;

            // 状态更新频率防抖 (每200毫秒更新一次进度条，防止 UI 卡顿)
            long lastUiUpdateTime = 0;

            lblStatus.Text = $"准备并行处理 {totalFiles} 个文件 (最大并发数: {maxParallelism})...";

            // 预先批量添加占位项到 lvProcessed，避免在循环中跨线程执行 Add()
            var preAddedProcessedItems = new ListViewItem[totalFiles];
            // One placeholder row per file, in input order, so a worker's index maps straight to
            // its row and workers only edit existing rows and never add any.
            for (int i = 0; i < totalFiles; i++)
            {
                var item = new ListViewItem(processArgsList[i].FileName);
                item.SubItems.Add("等待处理...");
                item.SubItems.Add("");
                preAddedProcessedItems[i] = item;
            }
            lvProcessed.Items.AddRange(preAddedProcessedItems);

            // 4. 开启所有并行/异步线程
            await Task.WhenAll(processArgsList.Select(async (args, index) =>
            {
                // 等待座位（信号量阻塞）
                await semaphore.WaitAsync();
                // The check runs after a slot is taken. Files still queued when cancel is pressed
                // return here, keep their "等待处理..." row, and are marked 100 in finally.
                try
                {
                    if (_processCts.Token.IsCancellationRequested) return;

                    // This Progress is created inside the worker, so its callback runs through the
                    // synchronization context current at that point. fileProgresses is locked
                    // because it is also written in finally.
                    var fileProgress = new Progress<int>(filePercent =>
                    {
                        lock (fileProgresses)
                        {
                            fileProgresses[index] = filePercent;
                        }

                        // Updates are limited to about one every 200 ms. A report of 100 always
                        // gets through, so every finished file is shown.
                        long now = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                        if (now - Interlocked.Read(ref lastUiUpdateTime) > 200 || filePercent == 100)
                        {
                            Interlocked.Exchange(ref lastUiUpdateTime, now);

                            int overallPercent = 0;
                            lock (fileProgresses)
                            {
                                // The overall percent is the average of the per-file values. Three
                                // files at 100, 50 and 0 give 150/3 = 50.
                                overallPercent = fileProgresses.Sum() / totalFiles;
                            }

                            if (overallPercent > 100) overallPercent = 100;

                            this.Invoke(new Action(() =>
                            {
                                progressBar1.Value = overallPercent;
                                lblStatus.Text = $"并行处理中...已完成 {completedFiles}/{totalFiles} (总进度 {overallPercent}%)";
                            }));
                        }
                    });

                    // 按生成模式分支处理
                    string outPath = "";
                    // Generation mode 1 copies the source unchanged under the chosen name and,
                    // unless the preset is 9, writes a separate announcement file. Any other mode
                    // hands the file to ProcessAudioAsync and uses the path it returns.
                    if (config.GenerationMode == 1)
                    {
                        // 模式2：纯净报幕模式（不修改原音频，另行导出报幕音频）
                        string ext = Path.GetExtension(args.InputFile).ToLower();
                        string prefix = args.FilePrefix;

                        // 自定义文件名
                        string outFileName;
                        // Naming: 1 keeps the source name, 2 uses prefix plus extension, and
                        // anything else uses prefix, a space and the source name. With prefix
                        // "003" and "song.mp3", the results are "song.mp3", "003.mp3" and "003
                        // song.mp3".
                        if (config.FileNamingFormat == 1)
                        {
                            outFileName = Path.GetFileName(args.InputFile);
                        }
                        else if (config.FileNamingFormat == 2)
                        {
                            outFileName = prefix + ext;
                        }
                        else
                        {
                            outFileName = prefix + " " + Path.GetFileName(args.InputFile);
                        }
                        string outFilePath = Path.Combine(args.OutputFolder, outFileName);
                        // An existing output with the same name is overwritten.
                        File.Copy(args.InputFile, outFilePath, overwrite: true);
                        outPath = outFilePath;

                        if (config.AnnouncementPresetIndex != 9)
                        {
                            // The announcement file is always named "{prefix}_报幕{ext}", whatever
                            // the naming format, so it stays next to its copied source.
                            string announceFileName = args.FilePrefix + "_报幕" + ext;
                            string announceFilePath = Path.Combine(args.OutputFolder, announceFileName);

                            // The text is put together in this order: custom lead-in, base text,
                            // spoken extension, duration (only if measured above 0), and the first
                            // attribute tag or AttributeText.
                            string finalAnnounceText = args.AnnounceText;
                            if (!string.IsNullOrWhiteSpace(config.CustomAnnouncement))
                            {
                                finalAnnounceText = config.CustomAnnouncement + " " + finalAnnounceText;
                            }

                            if (config.AnnounceExtension)
                            {
                                finalAnnounceText += $" 点 {ext.TrimStart('.')}";
                            }

                            if (config.AnnounceDuration && args.InputDurationSeconds > 0)
                            {
                                finalAnnounceText += $"，时长：{Mp3Announcer.AudioProcessor.FormatDurationChinese(args.InputDurationSeconds)}";
                            }

                            if (config.AnnounceAttribute)
                            {
                                string attr = !string.IsNullOrWhiteSpace(config.AttributeTags)
                                    ? config.AttributeTags.Split(',')[0]
                                    : config.AttributeText;
                                if (!string.IsNullOrWhiteSpace(attr)) finalAnnounceText += $"，{attr}";
                            }

                            await Mp3Announcer.AudioProcessor.GenerateStandaloneAnnouncementAsync(
                                announceFilePath, finalAnnounceText, config, fileProgress, _processCts.Token);
                        }
                    }
                    else
                    {
                        // 模式1：单独处理
                        outPath = await Mp3Announcer.AudioProcessor.ProcessAudioAsync(
                            args.InputFile, args.OutputFolder, config,
                            args.AnnounceText, args.FilePrefix, args.InputDurationSeconds,
                            fileProgress, _processCts.Token);
                    }

                    // On success the placeholder row takes the output name, the status "成功", and
                    // the output path in SubItems[2] and Tag. If outPath is empty, the source name
                    // is shown.
                    this.Invoke(new Action(() =>
                    {
                        string displayFileName = !string.IsNullOrEmpty(outPath) ? Path.GetFileName(outPath) : args.FileName;
                        var postItem = preAddedProcessedItems[index];
                        postItem.Text = displayFileName;
                        postItem.SubItems[1].Text = "成功";
                        postItem.SubItems[2].Text = outPath;
                        postItem.Tag = outPath;
                        Interlocked.Increment(ref completedFiles);
                    }));
                }
                catch (OperationCanceledException)
                {
                    // 音频处理中已被用户取消，无需报错
                }
                catch (Exception ex)
                {
                    // A failed file keeps its placeholder name, shows the error in red, and gets
                    // no Tag, so GetFilePathFromLvProcessedItem gives "" for it.
                    this.Invoke(new Action(() =>
                    {
                        var postItem = preAddedProcessedItems[index];
                        postItem.SubItems[1].Text = $"失败: {ex.Message}";
                        postItem.ForeColor = System.Drawing.Color.Red;
                        Interlocked.Increment(ref completedFiles);
                    }));
                }
                finally
                {
                    // Every file ends at 100, including failed and cancelled ones, so the average
                    // can reach 100. The slot is released in every case so that waiting files can
                    // start.
                    lock (fileProgresses)
                    {
                        fileProgresses[index] = 100;
                    }
                    semaphore.Release();
                }
            }));

            // 5. 收尾
            if (!_processCts.Token.IsCancellationRequested && !config.PromptClearListAfterProcess)
            {
                // The input list is cleared only after a run that was not cancelled, so a
                // cancelled batch can be started again from the same list. With the prompt on,
                // the prompt's answer decides.
                lvPending.Items.Clear();
            }

            // The status shows whether the run was cancelled or finished; the output rows keep
            // each file's own result.
            if (_processCts.Token.IsCancellationRequested)
            {
                lblStatus.Text = "处理已取消";
            }
            else
            {
                progressBar1.Value = 100;
                lblStatus.Text = "处理完成！";
            }

            // With the prompt on, Yes clears the input list, No clears both lists, and Cancel
            // keeps both.
            if (config.PromptClearListAfterProcess)
            {
                var result = MessageBox.Show(
                    "处理完成！\r\n\r\n" +
                    "选择【是】：清空输入列表（准备下一批）\r\n" +
                    "选择【否】：清空所有列表及状态（彻底重置）\r\n" +
                    "选择【取消】：不进行任何清理",
                    "任务完成",
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    lvPending.Items.Clear();
                }
                else if (result == DialogResult.No)
                {
                    lvPending.Items.Clear();
                    lvProcessed.Items.Clear();
                }
            }

            // Action 1 exits the application and returns before the UI is restored. Action 2 shows
            // a message, 3 opens the export folder in Explorer, and 4 speaks "处理完成" while the
            // message is shown. Other values do nothing.
            switch (config.PostProcessAction)
            {
                case 1: Application.Exit(); return;
                case 2: MessageBox.Show("所有文件处理完成！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information); break;
                case 3: Process.Start("explorer.exe", $"\"{outputDirectory}\""); break;
                case 4:
                    // The speech runs on a pool thread with its own temporary synthesizer, so the
                    // message box is not blocked and _previewSynth is not touched.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        using (var tempSynth = new System.Speech.Synthesis.SpeechSynthesizer())
                        {
                            if (!string.IsNullOrEmpty(config.VoiceName))
                            {
                                try { tempSynth.SelectVoice(config.VoiceName); } catch { }
                            }
                            tempSynth.Rate = config.VoiceRate;
                            tempSynth.Volume = config.VoiceVolume;
                            tempSynth.Speak("处理完成");
                        }
                    });
                    MessageBox.Show("所有文件处理完成！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
            }

            // Runs for cancelled and completed runs alike: the cancel button is disabled, the bar
            // reset, the counts refreshed and the controls enabled again.
            btnCancelProcess.Enabled = false;
            progressBar1.Value = 0;
            UpdateStatus();
            SetUiState(true);
        }

        /// <summary>
        /// Only signals the token. StartProcessing notices it and restores the UI when its workers
        /// return.
        /// </summary>
        private void btnCancelProcess_Click(object sender, EventArgs e)
        {
            if (_processCts != null && !_processCts.IsCancellationRequested)
            {
                _processCts.Cancel();
                lblStatus.Text = "正在取消...";
            }
        }

        // ==========================================
        // 合并与分割控件事件处理
        // ==========================================
        private async void btnMergeStart_Click(object sender, EventArgs e)
        {
            // A merge needs at least two input rows. The rows are merged in list order into the
            // single file chosen in the save dialog.
            if (lvPending.Items.Count < 2)
            {
                MessageBox.Show("至少需要输入列表中有2个文件才能合并。\r\n请通过「文件」菜单添加文件。", "提示");
                return;
            }

            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "MP3 文件|*.mp3|FLAC 文件|*.flac|WAV 文件|*.wav";
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // Previews are stopped only after the save dialog returns OK, so cancelling
                    // the dialog leaves playback running.
                    ForceStopPreviewAndPlayback();
                    SetUiState(false);
                    btnMergeSplitCancel.Enabled = true;
                    _mergeSplitCts?.Cancel();
                    _mergeSplitCts?.Dispose();
                    _mergeSplitCts = new CancellationTokenSource();
                    lblStatus.Text = "正在合并音频...";
                    progressBar1.Style = ProgressBarStyle.Continuous;
                    progressBar1.Maximum = 100;
                    progressBar1.Value = 0;

                    // Values outside 0..100 are ignored because ProgressBar.Value throws when
                    // given a value outside its range.
                    var progress = new Progress<int>(p =>
                    {
                        if (p >= 0 && p <= 100)
                        {
                            progressBar1.Value = p;
                            lblStatus.Text = $"正在合并... {p}%";
                        }
                    });

                    List<string> files = new List<string>();
                    foreach (ListViewItem item in lvPending.Items)
                        files.Add(item.SubItems[1].Text);

                    try
                    {
                        // Passes the merge combo's SelectedIndex, which stays -1 until the user
                        // picks a mode.
                        await Mp3Announcer.AudioMerger.MergeAudioAsync(files, sfd.FileName, cmbMergeMode.SelectedIndex, progress, _mergeSplitCts.Token);
                        lblStatus.Text = "合并完成";
                        progressBar1.Value = 100;

                        // The result row uses the processed-row layout, with the path in
                        // SubItems[2] and Tag.
                        ListViewItem outItem = new ListViewItem(Path.GetFileName(sfd.FileName));
                        outItem.SubItems.Add("合并成功");
                        outItem.SubItems.Add(sfd.FileName);
                        outItem.Tag = sfd.FileName;
                        lvProcessed.Items.Add(outItem);

                        if (ConfigManager.Current.PromptClearListAfterProcess)
                        {
                            if (MessageBox.Show("合并完成！\r\n清空输入列表？", "完成", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                lvPending.Items.Clear();
                            }
                        }
                        else
                        {
                            MessageBox.Show("合并完成！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        lblStatus.Text = "合并已被取消";
                    }
                    catch (Exception ex)
                    {
                        lblStatus.Text = "合并失败";
                        MessageBox.Show("合并失败：" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    // Reached after success, cancellation or error, because every exception is
                    // caught above.
                    btnMergeSplitCancel.Enabled = false;
                    progressBar1.Value = 0;
                    UpdateStatus();
                    SetUiState(true);
                }
            }
        }

        /// <summary>
        /// Index 0 means the number is minutes per part; any other index means the number of equal
        /// parts.
        /// </summary>
        private void cmbSplitMode_SelectedIndexChanged(object sender, EventArgs e) => lblSplitValue.Text = cmbSplitMode.SelectedIndex == 0 ? "时长(分钟):" : "平均分割份数:";

        /// <summary>
        /// The fade-length controls are shown only while fading is checked. The value is read at
        /// split time whether or not they are visible.
        /// </summary>
        private void chkSplitFadeInOut_CheckedChanged(object sender, EventArgs e)
        {
            lblSplitFadeDuration.Visible = chkSplitFadeInOut.Checked;
            numSplitFadeDuration.Visible = chkSplitFadeInOut.Checked;
        }

        /// <summary>
        /// Splits only the first input row, as the button text says. Its parts go to the chosen
        /// folder.
        /// </summary>
        private async void btnSplitStart_Click(object sender, EventArgs e)
        {
            if (lvPending.Items.Count == 0)
            {
                MessageBox.Show("请先添加要分割的文件到输入列表。", "提示");
                return;
            }

            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    ForceStopPreviewAndPlayback();
                    SetUiState(false);
                    btnMergeSplitCancel.Enabled = true;
                    _mergeSplitCts?.Cancel();
                    _mergeSplitCts?.Dispose();
                    _mergeSplitCts = new CancellationTokenSource();
                    lblStatus.Text = "正在分割音频...";
                    progressBar1.Style = ProgressBarStyle.Continuous;
                    progressBar1.Maximum = 100;
                    progressBar1.Value = 0;

                    var progress = new Progress<int>(p =>
                    {
                        if (p >= 0 && p <= 100)
                        {
                            progressBar1.Value = p;
                            lblStatus.Text = $"正在分割... {p}%";
                        }
                    });
                    string fileToSplit = lvPending.Items[0].SubItems[1].Text;
                    // The meaning of val depends on the mode: minutes for index 0 and a part count
                    // otherwise, within the 1 to 600 range set on the control.
                    int val = (int)numSplitValue.Value;
                    bool fade = chkSplitFadeInOut.Checked;
                    int fadeDur = (int)numSplitFadeDuration.Value;

                    try
                    {
                        if (cmbSplitMode.SelectedIndex == 0)
                        {
                            await Mp3Announcer.AudioMerger.SplitAudioAsync(fileToSplit, fbd.SelectedPath, val, fade, fadeDur, progress, _mergeSplitCts.Token);
                        }
                        else
                        {
                            await Mp3Announcer.AudioMerger.SplitAudioByPartsAsync(fileToSplit, fbd.SelectedPath, val, fade, fadeDur, progress, _mergeSplitCts.Token);
                        }

                        lblStatus.Text = "分割完成";
                        progressBar1.Value = 100;

                        string baseName = Path.GetFileNameWithoutExtension(fileToSplit);
                        // Result rows are the files in the target folder named as the split names its
                        // parts: {baseName}_Part{N}{ext}.
                        string partPattern = "^" + System.Text.RegularExpressions.Regex.Escape(baseName + "_Part") + @"\d+" + System.Text.RegularExpressions.Regex.Escape(Path.GetExtension(fileToSplit).ToLower()) + "$";
                        // Matching files are ordered ordinally and ignoring case, so "_Part10"
                        // comes before "_Part2".
                        foreach (var f in Directory.GetFiles(fbd.SelectedPath)
                                                   .Where(f => System.Text.RegularExpressions.Regex.IsMatch(Path.GetFileName(f), partPattern))
                                                   .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                                                   .ToArray())
                        {
                            ListViewItem outItem = new ListViewItem(Path.GetFileName(f));
                            outItem.SubItems.Add("分割成功");
                            outItem.SubItems.Add(f);
                            outItem.Tag = f;
                            lvProcessed.Items.Add(outItem);
                        }

                        MessageBox.Show("分割完成！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (OperationCanceledException)
                    {
                        lblStatus.Text = "分割已被取消";
                    }
                    catch (Exception ex)
                    {
                        lblStatus.Text = "分割失败";
                        MessageBox.Show("分割失败：" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    btnMergeSplitCancel.Enabled = false;
                    progressBar1.Value = 0;
                    UpdateStatus();
                    SetUiState(true);
                }
            }
        }

        // 合并/分割 取消按钮
        private void btnMergeSplitCancel_Click(object sender, EventArgs e)
        {
            if (_mergeSplitCts != null && !_mergeSplitCts.IsCancellationRequested)
            {
                _mergeSplitCts.Cancel();
                lblStatus.Text = "正在取消...";
            }
        }

        // ==========================================
        // 片头片尾 UI 事件
        // ==========================================
        private void btnSelectIntro_Click(object sender, EventArgs e)
        {
            // Only the chosen path is stored, in the read-only box. Whether the file exists is
            // checked when the job starts.
            using (var ofd = new OpenFileDialog())
            {
                ofd.Filter = "音频文件|*.mp3;*.wav;*.flac|所有文件|*.*";
                ofd.Title = "选择片头音频";
                if (ofd.ShowDialog() == DialogResult.OK)
                    txtIntroFile.Text = ofd.FileName;
            }
        }

        /// <summary>
        /// Clearing one box means that side is skipped. The job needs at least one of the two boxes
        /// filled.
        /// </summary>
        private void btnClearIntro_Click(object sender, EventArgs e) => txtIntroFile.Text = "";

        private void btnSelectOutro_Click(object sender, EventArgs e)
        {
            using (var ofd = new OpenFileDialog())
            {
                ofd.Filter = "音频文件|*.mp3;*.wav;*.flac|所有文件|*.*";
                ofd.Title = "选择片尾音频";
                if (ofd.ShowDialog() == DialogResult.OK)
                    txtOutroFile.Text = ofd.FileName;
            }
        }

        private void btnClearOutro_Click(object sender, EventArgs e) => txtOutroFile.Text = "";

        /// <summary>
        /// The intro fade length is shown when either fade box is checked, because both share one
        /// duration.
        /// </summary>
        private void chkIntroFade_CheckedChanged(object sender, EventArgs e)
        {
            bool show = chkIntroFadeIn.Checked || chkIntroFadeOut.Checked;
            lblIntroFadeDuration.Visible = show;
            numIntroFadeDuration.Visible = show;
        }

        private void chkOutroFade_CheckedChanged(object sender, EventArgs e)
        {
            bool show = chkOutroFadeIn.Checked || chkOutroFadeOut.Checked;
            lblOutroFadeDuration.Visible = show;
            numOutroFadeDuration.Visible = show;
        }

        // 添加片头片尾 取消按钮
        private void btnIntroOutroCancel_Click(object sender, EventArgs e)
        {
            // Only signals the token. The loop in btnIntroOutroStart_Click throws at its next
            // check and resets the UI in finally.
            if (_introOutroCts != null && !_introOutroCts.IsCancellationRequested)
            {
                _introOutroCts.Cancel();
                lblStatus.Text = "正在取消...";
            }
        }

        /// <summary>
        /// Wraps each input file with the chosen intro and outro, one file at a time. The output
        /// keeps the source's relative subfolder and file name under the chosen folder.
        /// </summary>
        private async void btnIntroOutroStart_Click(object sender, EventArgs e)
        {
            if (lvPending.Items.Count == 0)
            {
                MessageBox.Show("请先通过「文件」菜单添加音频文件到输入列表。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string introFile = txtIntroFile.Text.Trim();
            string outroFile = txtOutroFile.Text.Trim();

            if (string.IsNullOrEmpty(introFile) && string.IsNullOrEmpty(outroFile))
            {
                MessageBox.Show("请至少选择一个片头或片尾音频。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (!string.IsNullOrEmpty(introFile) && !File.Exists(introFile))
            {
                MessageBox.Show("片头音频文件不存在。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (!string.IsNullOrEmpty(outroFile) && !File.Exists(outroFile))
            {
                MessageBox.Show("片尾音频文件不存在。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.Description = "选择输出目录";
                if (!string.IsNullOrEmpty(ConfigManager.Current.LastExportDirectory) && Directory.Exists(ConfigManager.Current.LastExportDirectory))
                    fbd.SelectedPath = ConfigManager.Current.LastExportDirectory;

                if (fbd.ShowDialog() != DialogResult.OK) return;

                string outputDirectory = fbd.SelectedPath;
                ConfigManager.Current.LastExportDirectory = outputDirectory;
                ConfigManager.Save();

                ForceStopPreviewAndPlayback();
                SetUiState(false);
                btnIntroOutroCancel.Enabled = true;
                _introOutroCts?.Cancel();
                _introOutroCts?.Dispose();
                _introOutroCts = new CancellationTokenSource();
                progressBar1.Style = ProgressBarStyle.Continuous;
                progressBar1.Maximum = 100;
                progressBar1.Value = 0;

                // The control values are read once before the loop, so the fade settings stay the
                // same for every file.
                bool introFadeIn = chkIntroFadeIn.Checked;
                bool introFadeOut = chkIntroFadeOut.Checked;
                int introFadeDuration = (int)numIntroFadeDuration.Value;
                bool outroFadeIn = chkOutroFadeIn.Checked;
                bool outroFadeOut = chkOutroFadeOut.Checked;
                int outroFadeDuration = (int)numOutroFadeDuration.Value;

                var itemsToProcess = lvPending.Items.Cast<ListViewItem>().ToList();
                int total = itemsToProcess.Count;
                int completed = 0;
                int failed = 0;

                try
                {
                    foreach (var item in itemsToProcess)
                    {
                        // Cancellation is checked before each file. The exception goes to the
                        // outer catch, which stops the whole loop.
                        _introOutroCts.Token.ThrowIfCancellationRequested();

                        string inputFile = item.SubItems[1].Text;
                        string baseDir = item.SubItems.Count > 2 ? item.SubItems[2].Text : Path.GetDirectoryName(inputFile);

                        // 计算保留子目录结构
                        string inputDir = Path.GetDirectoryName(inputFile);
                        string relativeSubDir = "";
                        // Same relative-subfolder rule as StartProcessing: the part of the file's
                        // folder below its base folder is recreated under the output folder.
                        if (inputDir.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                        {
                            relativeSubDir = inputDir.Substring(baseDir.Length).TrimStart(Path.DirectorySeparatorChar);
                        }
                        string currentOutputFolder = Path.Combine(outputDirectory, relativeSubDir);
                        if (!Directory.Exists(currentOutputFolder))
                            Directory.CreateDirectory(currentOutputFolder);

                        // 保留原始文件名
                        string outputFile = Path.Combine(currentOutputFolder, Path.GetFileName(inputFile));

                        // The counter is 1-based for display, so the first file shows "(1/N)".
                        lblStatus.Text = $"正在处理 ({completed + 1}/{total}): {Path.GetFileName(inputFile)}";

                        var progress = new Progress<int>(p =>
                        {
                            // Combines finished files and the current file's percent. With 4
                            // files, 1 finished and the current at 50, that gives (100+50)/4 = 37.
                            int overall = (completed * 100 + p) / total;
                            if (overall > 100) overall = 100;
                            progressBar1.Value = overall;
                        });

                        try
                        {
                            await Mp3Announcer.AudioMerger.AddIntroOutroAsync(
                                inputFile, outputFile,
                                introFile, outroFile,
                                introFadeIn, introFadeOut, introFadeDuration,
                                outroFadeIn, outroFadeOut, outroFadeDuration,
                                progress, _introOutroCts.Token);

                            // Success rows use the processed layout, so they can be previewed,
                            // renamed and deleted like batch output.
                            var resultItem = new ListViewItem(Path.GetFileName(outputFile));
                            resultItem.SubItems.Add("成功");
                            resultItem.SubItems.Add(outputFile);
                            resultItem.Tag = outputFile;
                            lvProcessed.Items.Add(resultItem);
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation is thrown again so that the outer handler stops the
                            // loop. Any other error only marks this file.
                            throw; // 重新抛出取消异常
                        }
                        catch (Exception ex)
                        {
                            // A failed file gets a red row with an empty path, and the loop goes
                            // on to the next file.
                            failed++;
                            var errorItem = new ListViewItem(Path.GetFileName(inputFile));
                            errorItem.SubItems.Add($"失败: {ex.Message}");
                            errorItem.SubItems.Add("");
                            errorItem.ForeColor = System.Drawing.Color.Red;
                            lvProcessed.Items.Add(errorItem);
                        }

                        // Counts failures as well, so the final "共处理 N" includes failed files and
                        // the failure count is shown separately.
                        completed++;
                    }

                    if (_introOutroCts.Token.IsCancellationRequested)
                    {
                        lblStatus.Text = "处理已取消";
                        return;
                    }

                    progressBar1.Value = 100;
                    string msg = $"片头片尾处理完成！共处理 {completed} 个文件" + (failed > 0 ? $"，{failed} 个失败" : "");
                    lblStatus.Text = msg;
                    MessageBox.Show(msg, "完成", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (OperationCanceledException)
                {
                    lblStatus.Text = "处理已取消";
                }
                finally
                {
                    // Restores the UI after completion, cancellation or an early return inside
                    // try.
                    btnIntroOutroCancel.Enabled = false;
                    progressBar1.Value = 0;
                    UpdateStatus();
                    SetUiState(true);
                }
            }
        }

        // ==========================================
        // U盘整理相关事件
        // ==========================================
        private void btnLoadUDisk_Click(object sender, EventArgs e)
        {
            // Same scan as "add folder": subfolders are searched recursively, the three audio
            // extensions are kept, files are sorted naturally and the chosen folder becomes their
            // base.
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.Description = "选择要载入的 U盘/TF卡 文件夹";
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        string[] files = Directory.GetFiles(fbd.SelectedPath, "*.*", SearchOption.AllDirectories)
                            .Where(f => f.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase) ||
                                        f.EndsWith(".wav", StringComparison.OrdinalIgnoreCase) ||
                                        f.EndsWith(".flac", StringComparison.OrdinalIgnoreCase))
                            .ToArray();
                        Array.Sort(files, new Comparison<string>((x, y) => StrCmpLogicalW(x, y)));

                        AddFilesToList(files, fbd.SelectedPath);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"扫描文件夹时出错: {ex.Message}", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Reorders the input rows by the chosen mode. Index 0 sorts names A–Z and 1 sorts them
        /// Z–A, both with natural ordering; 2 puts older timestamps first and 3 newer ones. A row
        /// whose Tag is not a DateTime is treated as the current time.
        /// </summary>
        private void btnTFSort_Click(object sender, EventArgs e)
        {
            if (lvPending.Items.Count == 0) return;

            var itemsToSort = lvPending.Items.Cast<ListViewItem>().ToList();
            int sortMode = cmbTFSort.SelectedIndex;
            itemsToSort.Sort((a, b) =>
            {
                if (sortMode == 0 || sortMode == 1)
                {
                    int res = StrCmpLogicalW(a.Text, b.Text);
                    return sortMode == 0 ? res : -res;
                }
                else
                {
                    DateTime ta = a.Tag is DateTime d1 ? d1 : DateTime.Now;
                    DateTime tb = b.Tag is DateTime d2 ? d2 : DateTime.Now;
                    int res = ta.CompareTo(tb);
                    return sortMode == 2 ? res : -res;
                }
            });

            // The sorted rows replace the list between BeginUpdate and EndUpdate, so the list
            // redraws once.
            lvPending.BeginUpdate();
            lvPending.Items.Clear();
            lvPending.Items.AddRange(itemsToSort.ToArray());
            lvPending.EndUpdate();
        }

        /// <summary>
        /// Rewrites the on-disk order in place. Every listed file is moved into a temporary folder
        /// and then moved back to its own path in list order, so the files are recreated in their
        /// folders in that order. Moves stay on one volume only when all files share a drive with
        /// the first file's base folder, which is what the confirmation asks the user to make sure
        /// of.
        /// </summary>
        private async void btnFastSort_Click(object sender, EventArgs e)
        {
            if (lvPending.Items.Count == 0) return;

            if (MessageBox.Show("此操作将在原文件夹内通过移动(Move)来重构文件物理顺序。\n\n警告：请确保输入列表中的文件都属于同一个U盘/磁盘目录！\n是否继续执行？",
                "再次确认", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            btnFastSort.Enabled = false;
            SetUiState(false);
            lblCopyStatus.Text = "状态: 正在初始化原地重排...";
            // Two passes each move the bar by one per file, so the maximum is twice the row count.
            progressBarCopy.Maximum = lvPending.Items.Count * 2;
            progressBarCopy.Value = 0;

            var items = lvPending.Items.Cast<ListViewItem>().ToList();
            List<string> tempPaths = new List<string>();
            string tempExtDir = null;

            try
            {
                await Task.Run(() =>
                {
                    // The temporary folder sits under the first row's base folder (or its own
                    // folder) and has a random 8-character suffix, so earlier runs cannot clash
                    // with it.
                    string firstFile = items[0].SubItems[1].Text;
                    string firstFileBaseDir = items[0].SubItems.Count > 2 && !string.IsNullOrEmpty(items[0].SubItems[2].Text)
                                           ? items[0].SubItems[2].Text
                                           : Path.GetDirectoryName(firstFile);
                    tempExtDir = Path.Combine(firstFileBaseDir, ".temp_fast_sort_" + Guid.NewGuid().ToString("N").Substring(0, 8));
                    Directory.CreateDirectory(tempExtDir);

                    int progress = 0;

                    for (int i = 0; i < items.Count; i++)
                    {
                        string realPath = items[i].SubItems[1].Text;
                        string fileName = Path.GetFileName(realPath);
                        // The temporary name starts with the row index, as in "0003_a.mp3", so
                        // files with the same name from different folders do not collide.
                        string tempPath = Path.Combine(tempExtDir, i.ToString("D4") + "_" + fileName);

                        // A missing file gets an empty entry, so tempPaths stays aligned with
                        // items by index in the second pass.
                        if (File.Exists(realPath))
                        {
                            File.Move(realPath, tempPath);
                            tempPaths.Add(tempPath);
                        }
                        else
                        {
                            tempPaths.Add("");
                        }

                        progress++;
                        // Invoke waits until the UI has updated, so the label and bar show this
                        // iteration's i and progress.
                        this.Invoke(new Action(() =>
                        {
                            lblCopyStatus.Text = $"状态: 正在打散物理结构 ({i + 1}/{items.Count})";
                            progressBarCopy.Value = progress;
                        }));
                    }

                    // The second pass moves each file back to its original path in list order and
                    // first recreates the parent folder if it is gone.
                    for (int i = 0; i < items.Count; i++)
                    {
                        string realPath = items[i].SubItems[1].Text;
                        string tempPath = tempPaths[i];

                        if (!string.IsNullOrEmpty(tempPath) && File.Exists(tempPath))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(realPath));
                            File.Move(tempPath, realPath);
                        }

                        progress++;
                        this.Invoke(new Action(() =>
                        {
                            lblCopyStatus.Text = $"状态: 正在重建顺序写入 ({i + 1}/{items.Count})";
                            progressBarCopy.Value = progress;
                        }));
                    }

                    // The temporary folder is deleted recursively at the end, and failures are
                    // ignored.
                    try { Directory.Delete(tempExtDir, true); } catch { }
                });

                lblCopyStatus.Text = "状态: 原地秒排完成！";
                MessageBox.Show("已完成！\n\n底层 FAT 表记录已按照列表顺序重新生成。", "秒排成功", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // Files already moved into the temporary folder go back to their own paths where
                // they can, and the folder is removed once it is empty.
                for (int i = 0; i < tempPaths.Count; i++)
                {
                    string realPath = items[i].SubItems[1].Text;
                    // A file goes back only if it is still in the temporary folder and nothing has
                    // taken its original path.
                    if (File.Exists(tempPaths[i]) && !File.Exists(realPath)) try { File.Move(tempPaths[i], realPath); } catch { }
                }
                // The delete is not recursive, so a temporary folder that still holds files is
                // kept.
                if (tempExtDir != null) try { Directory.Delete(tempExtDir); } catch { }
                MessageBox.Show($"秒排过程中发生错误 (请确保未跨盘符操作或文件被占用):\n{ex.Message}", "致命错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                lblCopyStatus.Text = "状态: 发生错误。";
            }
            finally
            {
                // Enables every control again, including btnFastSort, which was disabled
                // separately at the start.
                SetUiState(true);
            }
        }

        private void btnSelectCopyTarget_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.Description = "选择 TF卡 / U盘 的目标盘符路径 (建议选择空目录)";
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    txtCopyTarget.Text = fbd.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Copies the input files one by one in list order to the chosen target, keeping paths
        /// relative to each row's base folder. Failed files are counted, and the copy goes on with
        /// the next file.
        /// </summary>
        private async void btnStartCopy_Click(object sender, EventArgs e)
        {
            string target = txtCopyTarget.Text;
            if (string.IsNullOrWhiteSpace(target))
            {
                MessageBox.Show("请先选择目标盘符/文件夹！", "提示");
                return;
            }
            if (lvPending.Items.Count == 0)
            {
                MessageBox.Show("输入列表为空，请先添加文件！", "提示");
                return;
            }

            btnStartCopy.Enabled = false;
            SetUiState(false);
            lblCopyStatus.Text = "状态: 正在准备写入...";
            progressBarCopy.Maximum = lvPending.Items.Count;
            progressBarCopy.Value = 0;

            var itemsToCopy = lvPending.Items.Cast<ListViewItem>().ToList();

            try
            {
                await Task.Run(() =>
                {
                    int errors = 0;
                    for (int i = 0; i < itemsToCopy.Count; i++)
                    {
                        // SubItems[2] is read directly. Rows created by AddFilesToList and by
                        // paste always have this column.
                        string file = itemsToCopy[i].SubItems[1].Text;
                        string baseDir = itemsToCopy[i].SubItems[2].Text;

                        string relativePath = "";
                        // With base "D:\music" and file "D:\music\A\1.mp3", the relative path is
                        // "A\1.mp3", so the file goes to "<target>\A\1.mp3". A file outside its
                        // base keeps only its name at the target root.
                        if (!string.IsNullOrEmpty(baseDir) && file.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                        {
                            relativePath = file.Substring(baseDir.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                        }
                        else
                        {
                            relativePath = Path.GetFileName(file);
                        }

                        string destPath = Path.Combine(target, relativePath);

                        try
                        {
                            // A file whose destination equals its source is counted as a failure
                            // and not copied onto itself.
                            if (file.Equals(destPath, StringComparison.OrdinalIgnoreCase))
                                throw new Exception("源文件与目标文件路径相同");

                            Directory.CreateDirectory(Path.GetDirectoryName(destPath));

                            this.Invoke(new Action(() =>
                            {
                                lblCopyStatus.Text = $"状态: 正在写入 ({i + 1}/{itemsToCopy.Count}) - {Path.GetFileName(file)}";
                            }));

                            // Existing files at the destination are overwritten.
                            File.Copy(file, destPath, true);
                        }
                        catch
                        {
                            errors++;
                        }

                        this.Invoke(new Action(() =>
                        {
                            progressBarCopy.Value = i + 1;
                        }));
                    }

                    // The warning for partial failures is shown on the UI thread. The completion
                    // message after the await is still shown after it.
                    if (errors > 0)
                    {
                        this.Invoke(new Action(() =>
                        {
                            MessageBox.Show($"写入完成，但有 {errors} 个文件复制失败，请检查目标空间是否充足或文件是否被占用。", "部分成功", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }));
                    }
                });

                lblCopyStatus.Text = "状态: 跨盘复制写入完成！建议从系统右下角安全弹出磁盘。";
                MessageBox.Show("文件已严格按照您指定的顺序(物理顺序)跨盘写入完成！现在拔卡插音箱不会串台啦！", "写入完成", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"复制过程中发生全局错误: {ex.Message}", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                lblCopyStatus.Text = "状态: 发生错误。";
            }
            finally
            {
                btnStartCopy.Enabled = true;
                SetUiState(true);
            }
        }

        /// <summary>
        /// Turns the job-starting and editing controls on or off together. The cancel buttons and
        /// the two lists are not touched, so each job handles its own cancel button, and list
        /// shortcuts such as Delete and paste stay active during a job.
        /// </summary>
        private void SetUiState(bool enabled)
        {
            menuItemAddFiles.Enabled = enabled;
            menuItemAddFolder.Enabled = enabled;
            menuItemSettings.Enabled = enabled;
            menuItemClearInput.Enabled = enabled;
            menuItemClearTaskFiles.Enabled = enabled;

            btnMoveUp.Enabled = enabled;
            btnMoveDown.Enabled = enabled;
            btnRemoveSelected.Enabled = enabled;

            btnProcess.Enabled = enabled;

            btnMergeStart.Enabled = enabled;
            cmbMergeMode.Enabled = enabled;

            btnSplitStart.Enabled = enabled;
            cmbSplitMode.Enabled = enabled;
            numSplitValue.Enabled = enabled;
            chkSplitFadeInOut.Enabled = enabled;
            numSplitFadeDuration.Enabled = enabled;

            btnSelectIntro.Enabled = enabled;
            btnClearIntro.Enabled = enabled;
            btnSelectOutro.Enabled = enabled;
            btnClearOutro.Enabled = enabled;
            chkIntroFadeIn.Enabled = enabled;
            chkIntroFadeOut.Enabled = enabled;
            numIntroFadeDuration.Enabled = enabled;
            chkOutroFadeIn.Enabled = enabled;
            chkOutroFadeOut.Enabled = enabled;
            numOutroFadeDuration.Enabled = enabled;
            btnIntroOutroStart.Enabled = enabled;

            btnLoadUDisk.Enabled = enabled;
            cmbTFSort.Enabled = enabled;
            btnTFSort.Enabled = enabled;
            btnFastSort.Enabled = enabled;
            btnSelectCopyTarget.Enabled = enabled;
            btnStartCopy.Enabled = enabled;
        }

        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+P opens settings, the same shortcut as the settings menu item.
            if (e.Control && e.KeyCode == Keys.P)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                OpenSettings();
            }
        }

        private void OpenSettings()
        {
            // Settings open as a modal dialog, and the form is disposed when it closes.
            using (FormSettings fs = new FormSettings())
            {
                fs.ShowDialog();
            }
        }
    }
}
