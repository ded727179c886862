/*
 * Edits the shared settings object ConfigManager.Current through a tabbed dialog. On Load, the
 * handler fills the preset lists, copies each setting into its control, then runs the
 * linked-control handlers and restores the encoder choices. While the dialog is open, the handlers
 * keep dependent controls enabled or visible to match the preset, checkbox and format choices.
 * Only btnSave_Click writes back: it copies the controls into the same object, calls
 * ConfigManager.Save and closes with OK, so Cancel or Escape leaves the settings as they were. A
 * preview synthesizer is kept in a field between clicks and is disposed when the form closes.
 */
using System;
using System.Windows.Forms;
using System.Speech.Synthesis;
using System.Collections.Generic;

namespace Mp3Announcer
{
    public partial class FormSettings : Form
    {
        /// <summary>
        /// Stays alive after btnPreviewVoice_Click returns, because SpeakAsync keeps talking in the
        /// background. It is replaced on each preview and disposed in OnFormClosing.
        /// </summary>
        private SpeechSynthesizer previewSynth;

        public FormSettings()
        {
            InitializeComponent();

            // Escape 键关闭
            this.KeyPreview = true;
            // KeyPreview lets the form see Escape before the focused control does, so the dialog
            // closes from any tab or field.
            this.KeyDown += FormSettings_KeyDown;
        }

        private void FormSettings_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Handled stops the focused control from acting on the same Escape key. Closing
                // with Cancel skips btnSave_Click, so no setting is changed.
                e.Handled = true;
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Close();
            }
        }

        private void FormSettings_Load(object sender, EventArgs e)
        {
            // 初始化播报方式
            cmbAnnouncementPreset.Items.Clear();
            cmbAnnouncementPreset.Items.Add("仅文件序号");
            cmbAnnouncementPreset.Items.Add("目录名 + 文件序号");
            cmbAnnouncementPreset.Items.Add("目录序号 + 文件序号");
            cmbAnnouncementPreset.Items.Add("仅文件名");
            cmbAnnouncementPreset.Items.Add("文件序号 + 文件名");
            cmbAnnouncementPreset.Items.Add("目录名 + 文件名");
            cmbAnnouncementPreset.Items.Add("目录名 + 文件序号 + 文件名");
            cmbAnnouncementPreset.Items.Add("目录前缀 + 文件序号 + 文件名");
            cmbAnnouncementPreset.Items.Add("完全自定义...");
            cmbAnnouncementPreset.Items.Add("不播报 (仅转换格式/处理)");

            // This is the live shared object, not a copy, but this method only reads it. Writes
            // happen only in btnSave_Click.
            AppSettings config = ConfigManager.Current;

            // 加载当前配置
            cmbAnnouncementPreset.SelectedIndex = (config.AnnouncementPresetIndex >= 0 && config.AnnouncementPresetIndex <= 9) 
                ? config.AnnouncementPresetIndex : 0;
            // Setting SelectedIndex just above has already fired the preset handler. This line
            // puts back the stored template, but the handler call further down replaces it again
            // for presets 0 to 7. Only the custom preset (8) keeps the saved text, and "none" (9)
            // clears it.
            txtAnnouncementTemplate.Text = config.AnnouncementTemplate;
            chkAppendContent.Checked = config.AppendContent;
            txtCustomAnnouncement.Text = config.CustomAnnouncement;
            chkAnnounceExtension.Checked = config.AnnounceExtension;
            chkAnnounceDuration.Checked = config.AnnounceDuration;

            chkAnnounceAttribute.Checked = config.AnnounceAttribute;
            cmbAttributeTag.Items.Clear();
            // Tags are stored as one comma-joined string. Each entry is trimmed and empty pieces
            // are dropped, so "Rock, ,Jazz" loads as two items: Rock and Jazz.
            if (!string.IsNullOrWhiteSpace(config.AttributeTags))
            {
                string[] tags = config.AttributeTags.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var tag in tags)
                {
                    cmbAttributeTag.Items.Add(tag.Trim());
                }
                if (cmbAttributeTag.Items.Count > 0)
                    cmbAttributeTag.SelectedIndex = 0;
            }
            else if (!string.IsNullOrWhiteSpace(config.AttributeText))
            {
                // A single AttributeText is used only when AttributeTags is blank. It becomes the
                // one list item, which Save then folds into AttributeTags.
                cmbAttributeTag.Items.Add(config.AttributeText);
                cmbAttributeTag.SelectedIndex = 0;
            }
            numSequenceDigits.Value = config.SequenceDigits;
            chkIndependentSubdirNum.Checked = config.IndependentSubdirNum;
            // Separators are kept comma-joined but edited one per line. Save reverses this, so
            // "_,-" shows as two lines.
            txtCustomSeparators.Text = config.CustomSeparators.Replace(",", "\r\n");

            // Out-of-range stored indexes fall back to a default. Post-process action falls back
            // to index 2 and the others to 0.
            cmbExportFormat.SelectedIndex = (config.ExportFormat >= 0 && config.ExportFormat <= 3) 
                ? config.ExportFormat : 0;
            cmbFileNamingFormat.SelectedIndex = (config.FileNamingFormat >= 0 && config.FileNamingFormat <= 2) 
                ? config.FileNamingFormat : 0;
            cmbPostProcessAction.SelectedIndex = (config.PostProcessAction >= 0 && config.PostProcessAction <= 4) 
                ? config.PostProcessAction : 2;

            chkPromptClearListAfterProcess.Checked = config.PromptClearListAfterProcess;
            cmbGenerationMode.SelectedIndex = (config.GenerationMode >= 0 && config.GenerationMode <= 1) 
                ? config.GenerationMode : 0;
            chkStandaloneDirectoryIntro.Checked = config.StandaloneDirectoryIntro;
            chkSmallSpeakerMode.Checked = config.SmallSpeakerMode;
            chkEnableMp3Gain.Checked = config.EnableMp3Gain;

            chkEnableWatermark.Checked = config.EnableWatermark;
            txtWatermarkText.Text = config.WatermarkText;
            numWatermarkInterval.Value = config.WatermarkIntervalSec;
            numWatermarkVolume.Value = config.WatermarkVolume;

            tbVoiceRate.Value = config.VoiceRate;
            tbVoiceVolume.Value = config.VoiceVolume;

            // Voices are loaded before the linked handlers run and after the trackbar values are
            // set, so UpdateTrackBarLabels below shows the restored numbers.
            LoadVoices();

            // 初始状态联动（先触发联动初始化控件状态，再恢复导出参数选择，以避免 SelectedIndexChanged 覆盖）
            chkAppendContent_CheckedChanged(null, null);
            chkEnableWatermark_CheckedChanged(null, null);
            chkAnnounceAttribute_CheckedChanged(null, null);
            cmbAnnouncementPreset_SelectedIndexChanged(null, null);
            // This call rebuilds the quality and sample-rate lists with default selections.
            // RestoreQualityParamSelection must run after it, or the stored choices would be lost.
            cmbExportFormat_SelectedIndexChanged(null, null);

            RestoreQualityParamSelection(config);
            UpdateTrackBarLabels();
        }

        /// <summary>
        /// Builds a short-lived synthesizer only to list the installed voices. The stored VoiceName
        /// is matched ignoring case, and the first voice is used when nothing matches.
        /// </summary>
        private void LoadVoices()
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                using (SpeechSynthesizer synth = new SpeechSynthesizer())
                {
                    cmbVoices.Items.Clear();
                    foreach (var v in synth.GetInstalledVoices())
                    {
                        var info = v.VoiceInfo;
                        cmbVoices.Items.Add(info.Name);
                        if (info.Name.Equals(ConfigManager.Current.VoiceName, StringComparison.OrdinalIgnoreCase))
                        {
                            cmbVoices.SelectedItem = info.Name;
                        }
                    }
                    if (cmbVoices.SelectedIndex == -1 && cmbVoices.Items.Count > 0)
                    {
                        cmbVoices.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure leaves the voice list as far as it got. The finally block always
                // restores the cursor.
                MessageBox.Show("加载系统语音失败：" + ex.Message);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void chkAppendContent_CheckedChanged(object sender, EventArgs e)
        {
            // Preset 9 is "no announcement", so extra text has no use. The field stays disabled
            // even when the box is checked.
            bool isNone = (cmbAnnouncementPreset.SelectedIndex == 9);
            txtCustomAnnouncement.Enabled = chkAppendContent.Checked && !isNone;
        }

        private void chkEnableWatermark_CheckedChanged(object sender, EventArgs e)
        {
            txtWatermarkText.Enabled = chkEnableWatermark.Checked;
            numWatermarkInterval.Enabled = chkEnableWatermark.Checked;
            numWatermarkVolume.Enabled = chkEnableWatermark.Checked;
        }

        /// <summary>
        /// Same rule as the append box: the tag combo and both tag buttons work only when attribute
        /// announcing is on and the preset is not 9.
        /// </summary>
        private void chkAnnounceAttribute_CheckedChanged(object sender, EventArgs e)
        {
            bool isNone = (cmbAnnouncementPreset.SelectedIndex == 9);
            cmbAttributeTag.Enabled = chkAnnounceAttribute.Checked && !isNone;
            btnAddTag.Enabled = chkAnnounceAttribute.Checked && !isNone;
            btnRemoveTag.Enabled = chkAnnounceAttribute.Checked && !isNone;
        }

        private void btnAddTag_Click(object sender, EventArgs e)
        {
            string newTag = cmbAttributeTag.Text.Trim();
            if (string.IsNullOrWhiteSpace(newTag))
            {
                MessageBox.Show("请输入标签文本。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Items.Contains uses exact string equality, so "Rock" and "rock" can both be added.
            // Leading and trailing spaces are trimmed first.
            if (cmbAttributeTag.Items.Contains(newTag))
            {
                MessageBox.Show("该标签已存在。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            cmbAttributeTag.Items.Add(newTag);
            cmbAttributeTag.SelectedItem = newTag;
        }

        /// <summary>
        /// Removes the selected tag, or else the item whose text exactly matches what was typed.
        /// Example: with items [A, B, C] and C selected (index 2), the remaining count is 2, so
        /// Math.Min(2, 1) selects B.
        /// </summary>
        private void btnRemoveTag_Click(object sender, EventArgs e)
        {
            if (cmbAttributeTag.SelectedIndex >= 0)
            {
                int idx = cmbAttributeTag.SelectedIndex;
                cmbAttributeTag.Items.RemoveAt(idx);
                if (cmbAttributeTag.Items.Count > 0)
                {
                    cmbAttributeTag.SelectedIndex = Math.Min(idx, cmbAttributeTag.Items.Count - 1);
                }
                else
                {
                    // An empty list also clears the edit text, so a removed tag does not stay
                    // visible and get re-added by mistake.
                    cmbAttributeTag.Text = "";
                }
            }
            else if (!string.IsNullOrWhiteSpace(cmbAttributeTag.Text))
            {
                string current = cmbAttributeTag.Text.Trim();
                int existing = cmbAttributeTag.Items.IndexOf(current);
                if (existing >= 0)
                {
                    cmbAttributeTag.Items.RemoveAt(existing);
                    cmbAttributeTag.Text = "";
                }
            }
        }

        /// <summary>
        /// Applies a preset in two parts. It enables or disables every announcement-related
        /// control, then for presets 0 to 7 writes that preset's fixed template. The template box
        /// is editable only for preset 8, and preset 9 clears it and turns off generation mode and
        /// the directory intro.
        /// </summary>
        private void cmbAnnouncementPreset_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool isCustom = (cmbAnnouncementPreset.SelectedIndex == 8);
            bool isNone = (cmbAnnouncementPreset.SelectedIndex == 9);

            txtAnnouncementTemplate.ReadOnly = (!isCustom) || isNone;
            txtAnnouncementTemplate.Enabled = !isNone;
            chkAppendContent.Enabled = !isNone;
            txtCustomAnnouncement.Enabled = (!isNone && chkAppendContent.Checked);
            chkAnnounceExtension.Enabled = !isNone;
            chkAnnounceDuration.Enabled = !isNone;
            chkAnnounceAttribute.Enabled = !isNone;
            cmbAttributeTag.Enabled = (!isNone && chkAnnounceAttribute.Checked);
            btnAddTag.Enabled = (!isNone && chkAnnounceAttribute.Checked);
            btnRemoveTag.Enabled = (!isNone && chkAnnounceAttribute.Checked);

            cmbGenerationMode.Enabled = !isNone;
            chkStandaloneDirectoryIntro.Enabled = !isNone;

            if (isNone)
            {
                txtAnnouncementTemplate.Text = "";
            }
            else if (!isCustom)
            {
                // Placeholders in braces are filled in elsewhere. These strings are what gets
                // saved as AnnouncementTemplate for the chosen preset.
                if (cmbAnnouncementPreset.SelectedIndex == 0) txtAnnouncementTemplate.Text = "{FileSeq}";
                else if (cmbAnnouncementPreset.SelectedIndex == 1) txtAnnouncementTemplate.Text = "{DirName} {FileSeq}";
                else if (cmbAnnouncementPreset.SelectedIndex == 2) txtAnnouncementTemplate.Text = "{DirSeq} {FileSeq}";
                else if (cmbAnnouncementPreset.SelectedIndex == 3) txtAnnouncementTemplate.Text = "{FileName}";
                else if (cmbAnnouncementPreset.SelectedIndex == 4) txtAnnouncementTemplate.Text = "{FileSeq} {FileName}";
                else if (cmbAnnouncementPreset.SelectedIndex == 5) txtAnnouncementTemplate.Text = "{DirName} {FileName}";
                else if (cmbAnnouncementPreset.SelectedIndex == 6) txtAnnouncementTemplate.Text = "{DirName} {FileSeq} {FileName}";
                else if (cmbAnnouncementPreset.SelectedIndex == 7) txtAnnouncementTemplate.Text = "{DirPrefix} {FileSeq} {FileName}";
            }
        }

        /// <summary>
        /// Index 0 (keep original) hides both encoder rows, FLAC (3) shows only the quality row,
        /// and MP3 and WAV show both. The lists are cleared and refilled each time, which resets
        /// their selections to the defaults set below.
        /// </summary>
        private void cmbExportFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            int fmt = cmbExportFormat.SelectedIndex;
            bool showQual = (fmt >= 1 && fmt <= 3);
            bool showSamp = (fmt == 1 || fmt == 2);

            lblQualityParam.Visible = showQual;
            cmbQualityParam.Visible = showQual;
            lblSampleRate.Visible = showSamp;
            cmbSampleRate.Visible = showSamp;

            cmbQualityParam.Items.Clear();
            cmbSampleRate.Items.Clear();

            if (fmt == 1) // MP3
            {
                lblQualityParam.Text = "MP3 比特率：";
                cmbQualityParam.Items.AddRange(new object[] { "跟随原文件(ABR)", "64 kbps", "128 kbps", "192 kbps", "256 kbps", "320 kbps" });
                cmbQualityParam.SelectedIndex = 0;

                cmbSampleRate.Items.AddRange(new object[] { "跟随原文件", "22050 Hz", "32000 Hz", "44100 Hz", "48000 Hz" });
                cmbSampleRate.SelectedIndex = 0;
            }
            else if (fmt == 2) // WAV
            {
                lblQualityParam.Text = "WAV 位深：";
                cmbQualityParam.Items.AddRange(new object[] { "16 bit", "24 bit", "32 bit" });
                cmbQualityParam.SelectedIndex = 0;

                cmbSampleRate.Items.AddRange(new object[] { "跟随原文件", "22050 Hz", "32000 Hz", "44100 Hz", "48000 Hz" });
                cmbSampleRate.SelectedIndex = 0;
            }
            else if (fmt == 3) // FLAC
            {
                lblQualityParam.Text = "FLAC 压缩级别：";
                for (int i = 0; i <= 8; i++)
                {
                    cmbQualityParam.Items.Add(i == 0 ? "0 (最快)" : (i == 8 ? "8 (最慢/最小)" : i.ToString()));
                }
                // Level 5 is the default when no saved value is restored.
                cmbQualityParam.SelectedIndex = 5;
            }
        }

        /// <summary>
        /// Turns stored numbers back into list positions. Example: Mp3BitrateKbps 192 is found at
        /// index 3 of bitrateMap and selects "192 kbps". A value not in the map, such as 160, gives
        /// -1 and leaves the default index 0.
        /// </summary>
        private void RestoreQualityParamSelection(AppSettings config)
        {
            int fmt = cmbExportFormat.SelectedIndex;
            if (fmt == 1) // MP3
            {
                int[] bitrateMap = { 0, 64, 128, 192, 256, 320 };
                int idx = Array.IndexOf(bitrateMap, config.Mp3BitrateKbps);
                if (idx >= 0) cmbQualityParam.SelectedIndex = idx;

                int[] sampleMap = { 0, 22050, 32000, 44100, 48000 };
                int idxSamp = Array.IndexOf(sampleMap, config.Mp3SampleRate);
                if (idxSamp >= 0) cmbSampleRate.SelectedIndex = idxSamp;
            }
            else if (fmt == 2) // WAV
            {
                // WavBitDepth holds a list index (0 to 2), not a bit count. For example, 1 means
                // "24 bit".
                if (config.WavBitDepth >= 0 && config.WavBitDepth <= 2) cmbQualityParam.SelectedIndex = config.WavBitDepth;
                int[] sampleMap = { 0, 22050, 32000, 44100, 48000 };
                // WAV reads its sample rate from the same Mp3SampleRate field that MP3 uses, so
                // both formats share one stored rate.
                int idxSamp = Array.IndexOf(sampleMap, config.Mp3SampleRate);
                if (idxSamp >= 0) cmbSampleRate.SelectedIndex = idxSamp;
            }
            else if (fmt == 3) // FLAC
            {
                if (config.FlacCompression >= 0 && config.FlacCompression <= 8) cmbQualityParam.SelectedIndex = config.FlacCompression;
            }
        }

        private void tbVoiceRate_Scroll(object sender, EventArgs e)
        {
            UpdateTrackBarLabels();
        }

        private void tbVoiceVolume_Scroll(object sender, EventArgs e)
        {
            UpdateTrackBarLabels();
        }

        private void UpdateTrackBarLabels()
        {
            lblVoiceRateVal.Text = tbVoiceRate.Value.ToString();
            lblVoiceVolVal.Text = tbVoiceVolume.Value.ToString();
        }

        private void btnPreviewVoice_Click(object sender, EventArgs e)
        {
            try
            {
                if (previewSynth != null)
                {
                    previewSynth.Dispose();
                }
                previewSynth = new SpeechSynthesizer();
                if (cmbVoices.SelectedItem != null)
                {
                    // SelectVoice throws if the name is not an installed voice. The catch below
                    // reports this instead of letting it escape.
                    previewSynth.SelectVoice(cmbVoices.SelectedItem.ToString());
                }
                // The trackbar ranges, -10 to 10 for rate and 0 to 100 for volume, match the
                // ranges SpeechSynthesizer accepts for Rate and Volume.
                previewSynth.Rate = tbVoiceRate.Value;
                previewSynth.Volume = tbVoiceVolume.Value;
                previewSynth.SpeakAsync("你好，这是一段语音发音和语速试听测试。");
            }
            catch (Exception ex)
            {
                MessageBox.Show("试听失败：" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            AppSettings config = ConfigManager.Current;
            config.AnnouncementPresetIndex = cmbAnnouncementPreset.SelectedIndex;
            config.AnnouncementTemplate = txtAnnouncementTemplate.Text;
            config.AppendContent = chkAppendContent.Checked;
            config.CustomAnnouncement = txtCustomAnnouncement.Text;
            config.AnnounceExtension = chkAnnounceExtension.Checked;
            
            config.SequenceDigits = (int)numSequenceDigits.Value;
            config.IndependentSubdirNum = chkIndependentSubdirNum.Checked;
            // Splitting on both CR and LF with RemoveEmptyEntries drops blank lines. Lines are not
            // trimmed. Example: "_\r\n-\r\n\r\n" is saved as "_,-".
            string[] lines = txtCustomSeparators.Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            config.CustomSeparators = string.Join(",", lines);

            config.AnnounceDuration = chkAnnounceDuration.Checked;
            config.AnnounceAttribute = chkAnnounceAttribute.Checked;
            List<string> tagsList = new List<string>();
            // The whole item list is saved, not just the selected tag. Text typed but never added
            // is not saved.
            foreach (var item in cmbAttributeTag.Items)
            {
                tagsList.Add(item.ToString());
            }
            config.AttributeTags = string.Join(",", tagsList);
            // A legacy AttributeText was loaded into the list above, so it is saved there or removed.
            config.AttributeText = "";

            config.ExportFormat = cmbExportFormat.SelectedIndex;
            config.FileNamingFormat = cmbFileNamingFormat.SelectedIndex;
            config.PostProcessAction = cmbPostProcessAction.SelectedIndex;

            config.PromptClearListAfterProcess = chkPromptClearListAfterProcess.Checked;
            config.GenerationMode = cmbGenerationMode.SelectedIndex;
            config.StandaloneDirectoryIntro = chkStandaloneDirectoryIntro.Checked;
            config.SmallSpeakerMode = chkSmallSpeakerMode.Checked;
            config.EnableMp3Gain = chkEnableMp3Gain.Checked;

            config.EnableWatermark = chkEnableWatermark.Checked;
            config.WatermarkText = txtWatermarkText.Text;
            config.WatermarkIntervalSec = (int)numWatermarkInterval.Value;
            config.WatermarkVolume = (int)numWatermarkVolume.Value;

            // With no voice selected, for example when none are installed, the previous VoiceName
            // is kept.
            if (cmbVoices.SelectedItem != null)
            {
                config.VoiceName = cmbVoices.SelectedItem.ToString();
            }
            config.VoiceRate = tbVoiceRate.Value;
            config.VoiceVolume = tbVoiceVolume.Value;

            // Only the settings of the current format are written, so values saved earlier for
            // other formats stay unchanged. Format 0 writes none of them.
            int fmt = cmbExportFormat.SelectedIndex;
            if (fmt == 1) // MP3
            {
                int[] bitrateMap = { 0, 64, 128, 192, 256, 320 };
                // Bitrate index 0 is stored as 0, which stands for the follow-original (ABR)
                // entry. Example: index 5 is stored as 320.
                config.Mp3BitrateKbps = (cmbQualityParam.SelectedIndex >= 0 && cmbQualityParam.SelectedIndex < bitrateMap.Length) 
                    ? bitrateMap[cmbQualityParam.SelectedIndex] : 0;

                int[] sampleMap = { 0, 22050, 32000, 44100, 48000 };
                config.Mp3SampleRate = (cmbSampleRate.SelectedIndex >= 0 && cmbSampleRate.SelectedIndex < sampleMap.Length) 
                    ? sampleMap[cmbSampleRate.SelectedIndex] : 0;
            }
            else if (fmt == 2) // WAV
            {
                config.WavBitDepth = (cmbQualityParam.SelectedIndex >= 0) ? cmbQualityParam.SelectedIndex : 0;
                int[] sampleMap = { 0, 22050, 32000, 44100, 48000 };
                config.Mp3SampleRate = (cmbSampleRate.SelectedIndex >= 0 && cmbSampleRate.SelectedIndex < sampleMap.Length) 
                    ? sampleMap[cmbSampleRate.SelectedIndex] : 0;
            }
            else if (fmt == 3) // FLAC
            {
                // This stores the list index, which equals the FLAC level because the list runs
                // from 0 to 8.
                config.FlacCompression = (cmbQualityParam.SelectedIndex >= 0) ? cmbQualityParam.SelectedIndex : 5;
            }

            // Every setting is copied into the shared object before it is persisted. OK then tells
            // the caller the dialog was saved.
            ConfigManager.Save();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Disposing also ends any preview still playing, so it does not outlive the dialog.
            if (previewSynth != null)
            {
                previewSynth.Dispose();
            }
            base.OnFormClosing(e);
        }
    }
}
