namespace Mp3Announcer
{
    partial class FormSettings
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabRules;
        private System.Windows.Forms.TabPage tabExport;
        private System.Windows.Forms.TabPage tabVoice;

        private System.Windows.Forms.GroupBox grpTemplate;
        private System.Windows.Forms.GroupBox grpSeq;
        private System.Windows.Forms.GroupBox grpOutput;
        private System.Windows.Forms.GroupBox grpAdvanced;
        private System.Windows.Forms.GroupBox grpWatermark;
        private System.Windows.Forms.GroupBox grpVoice;

        private System.Windows.Forms.Label lblAnnouncementPreset;
        private System.Windows.Forms.ComboBox cmbAnnouncementPreset;
        private System.Windows.Forms.Label lblAnnouncementTemplate;
        private System.Windows.Forms.TextBox txtAnnouncementTemplate;
        private System.Windows.Forms.Label lblTemplateHint;
        private System.Windows.Forms.CheckBox chkAppendContent;
        private System.Windows.Forms.TextBox txtCustomAnnouncement;
        private System.Windows.Forms.CheckBox chkAnnounceExtension;

        private System.Windows.Forms.Label lblSeqDigits;
        private System.Windows.Forms.NumericUpDown numSequenceDigits;
        private System.Windows.Forms.CheckBox chkIndependentSubdirNum;
        private System.Windows.Forms.Label lblCustomSeparators;
        private System.Windows.Forms.TextBox txtCustomSeparators;

        private System.Windows.Forms.CheckBox chkAnnounceDuration;
        private System.Windows.Forms.CheckBox chkAnnounceAttribute;
        private System.Windows.Forms.ComboBox cmbAttributeTag;
        private System.Windows.Forms.Button btnAddTag;
        private System.Windows.Forms.Button btnRemoveTag;

        private System.Windows.Forms.Label lblExportFormat;
        private System.Windows.Forms.ComboBox cmbExportFormat;
        private System.Windows.Forms.Label lblQualityParam;
        private System.Windows.Forms.ComboBox cmbQualityParam;
        private System.Windows.Forms.Label lblSampleRate;
        private System.Windows.Forms.ComboBox cmbSampleRate;
        private System.Windows.Forms.Label lblNamingFormat;
        private System.Windows.Forms.ComboBox cmbFileNamingFormat;
        private System.Windows.Forms.Label lblPostProcessAction;
        private System.Windows.Forms.ComboBox cmbPostProcessAction;
        private System.Windows.Forms.CheckBox chkPromptClearListAfterProcess;

        private System.Windows.Forms.Label lblGenerationMode;
        private System.Windows.Forms.ComboBox cmbGenerationMode;
        private System.Windows.Forms.CheckBox chkStandaloneDirectoryIntro;
        private System.Windows.Forms.CheckBox chkSmallSpeakerMode;
        private System.Windows.Forms.CheckBox chkEnableMp3Gain;

        private System.Windows.Forms.CheckBox chkEnableWatermark;
        private System.Windows.Forms.Label lblWatermarkText;
        private System.Windows.Forms.TextBox txtWatermarkText;
        private System.Windows.Forms.Label lblWmInt;
        private System.Windows.Forms.NumericUpDown numWatermarkInterval;
        private System.Windows.Forms.Label lblWmVm;
        private System.Windows.Forms.NumericUpDown numWatermarkVolume;

        private System.Windows.Forms.Label lblVoiceName;
        private System.Windows.Forms.ComboBox cmbVoices;
        private System.Windows.Forms.Label lblVoiceRate;
        private System.Windows.Forms.TrackBar tbVoiceRate;
        private System.Windows.Forms.Label lblVoiceRateVal;
        private System.Windows.Forms.Label lblVoiceVol;
        private System.Windows.Forms.TrackBar tbVoiceVolume;
        private System.Windows.Forms.Label lblVoiceVolVal;
        private System.Windows.Forms.Button btnPreviewVoice;

        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabRules = new System.Windows.Forms.TabPage();
            this.grpTemplate = new System.Windows.Forms.GroupBox();
            this.lblAnnouncementPreset = new System.Windows.Forms.Label();
            this.cmbAnnouncementPreset = new System.Windows.Forms.ComboBox();
            this.lblAnnouncementTemplate = new System.Windows.Forms.Label();
            this.txtAnnouncementTemplate = new System.Windows.Forms.TextBox();
            this.lblTemplateHint = new System.Windows.Forms.Label();
            this.chkAppendContent = new System.Windows.Forms.CheckBox();
            this.txtCustomAnnouncement = new System.Windows.Forms.TextBox();
            this.chkAnnounceExtension = new System.Windows.Forms.CheckBox();
            this.chkAnnounceDuration = new System.Windows.Forms.CheckBox();
            this.chkAnnounceAttribute = new System.Windows.Forms.CheckBox();
            this.cmbAttributeTag = new System.Windows.Forms.ComboBox();
            this.btnAddTag = new System.Windows.Forms.Button();
            this.btnRemoveTag = new System.Windows.Forms.Button();

            this.grpSeq = new System.Windows.Forms.GroupBox();
            this.lblSeqDigits = new System.Windows.Forms.Label();
            this.numSequenceDigits = new System.Windows.Forms.NumericUpDown();
            this.chkIndependentSubdirNum = new System.Windows.Forms.CheckBox();
            this.lblCustomSeparators = new System.Windows.Forms.Label();
            this.txtCustomSeparators = new System.Windows.Forms.TextBox();

            this.tabExport = new System.Windows.Forms.TabPage();
            this.grpOutput = new System.Windows.Forms.GroupBox();
            this.lblExportFormat = new System.Windows.Forms.Label();
            this.cmbExportFormat = new System.Windows.Forms.ComboBox();
            this.lblQualityParam = new System.Windows.Forms.Label();
            this.cmbQualityParam = new System.Windows.Forms.ComboBox();
            this.lblSampleRate = new System.Windows.Forms.Label();
            this.cmbSampleRate = new System.Windows.Forms.ComboBox();
            this.lblNamingFormat = new System.Windows.Forms.Label();
            this.cmbFileNamingFormat = new System.Windows.Forms.ComboBox();
            this.lblPostProcessAction = new System.Windows.Forms.Label();
            this.cmbPostProcessAction = new System.Windows.Forms.ComboBox();
            this.chkPromptClearListAfterProcess = new System.Windows.Forms.CheckBox();
            this.lblGenerationMode = new System.Windows.Forms.Label();
            this.cmbGenerationMode = new System.Windows.Forms.ComboBox();

            this.grpAdvanced = new System.Windows.Forms.GroupBox();
            this.chkStandaloneDirectoryIntro = new System.Windows.Forms.CheckBox();
            this.chkSmallSpeakerMode = new System.Windows.Forms.CheckBox();
            this.chkEnableMp3Gain = new System.Windows.Forms.CheckBox();

            this.grpWatermark = new System.Windows.Forms.GroupBox();
            this.chkEnableWatermark = new System.Windows.Forms.CheckBox();
            this.lblWatermarkText = new System.Windows.Forms.Label();
            this.txtWatermarkText = new System.Windows.Forms.TextBox();
            this.lblWmInt = new System.Windows.Forms.Label();
            this.numWatermarkInterval = new System.Windows.Forms.NumericUpDown();
            this.lblWmVm = new System.Windows.Forms.Label();
            this.numWatermarkVolume = new System.Windows.Forms.NumericUpDown();

            this.tabVoice = new System.Windows.Forms.TabPage();
            this.grpVoice = new System.Windows.Forms.GroupBox();
            this.lblVoiceName = new System.Windows.Forms.Label();
            this.cmbVoices = new System.Windows.Forms.ComboBox();
            this.lblVoiceRate = new System.Windows.Forms.Label();
            this.tbVoiceRate = new System.Windows.Forms.TrackBar();
            this.lblVoiceRateVal = new System.Windows.Forms.Label();
            this.lblVoiceVol = new System.Windows.Forms.Label();
            this.tbVoiceVolume = new System.Windows.Forms.TrackBar();
            this.lblVoiceVolVal = new System.Windows.Forms.Label();
            this.btnPreviewVoice = new System.Windows.Forms.Button();

            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();

            this.tabControl1.SuspendLayout();
            this.tabRules.SuspendLayout();
            this.grpTemplate.SuspendLayout();
            this.grpSeq.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSequenceDigits)).BeginInit();
            this.tabExport.SuspendLayout();
            this.grpOutput.SuspendLayout();
            this.grpAdvanced.SuspendLayout();
            this.grpWatermark.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numWatermarkInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWatermarkVolume)).BeginInit();
            this.tabVoice.SuspendLayout();
            this.grpVoice.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbVoiceRate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbVoiceVolume)).BeginInit();
            this.SuspendLayout();

            // tabControl1
            this.tabControl1.Controls.Add(this.tabRules);
            this.tabControl1.Controls.Add(this.tabExport);
            this.tabControl1.Controls.Add(this.tabVoice);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(460, 560);
            this.tabControl1.TabIndex = 0;

            // tabRules
            this.tabRules.Controls.Add(this.grpTemplate);
            this.tabRules.Controls.Add(this.grpSeq);
            this.tabRules.Location = new System.Drawing.Point(4, 22);
            this.tabRules.Name = "tabRules";
            this.tabRules.Size = new System.Drawing.Size(452, 534);
            this.tabRules.TabIndex = 0;
            this.tabRules.Text = "播报规则";
            this.tabRules.UseVisualStyleBackColor = true;

            // grpTemplate
            this.grpTemplate.Controls.Add(this.lblAnnouncementPreset);
            this.grpTemplate.Controls.Add(this.cmbAnnouncementPreset);
            this.grpTemplate.Controls.Add(this.lblAnnouncementTemplate);
            this.grpTemplate.Controls.Add(this.txtAnnouncementTemplate);
            this.grpTemplate.Controls.Add(this.lblTemplateHint);
            this.grpTemplate.Controls.Add(this.chkAppendContent);
            this.grpTemplate.Controls.Add(this.txtCustomAnnouncement);
            this.grpTemplate.Controls.Add(this.chkAnnounceExtension);
            this.grpTemplate.Controls.Add(this.chkAnnounceDuration);
            this.grpTemplate.Controls.Add(this.chkAnnounceAttribute);
            this.grpTemplate.Controls.Add(this.cmbAttributeTag);
            this.grpTemplate.Controls.Add(this.btnAddTag);
            this.grpTemplate.Controls.Add(this.btnRemoveTag);

            this.grpTemplate.Location = new System.Drawing.Point(10, 10);
            this.grpTemplate.Name = "grpTemplate";
            this.grpTemplate.Size = new System.Drawing.Size(430, 275);
            this.grpTemplate.TabIndex = 0;
            this.grpTemplate.TabStop = false;
            this.grpTemplate.Text = "播报内容模板";

            this.lblAnnouncementPreset.AutoSize = true;
            this.lblAnnouncementPreset.Location = new System.Drawing.Point(15, 28);
            this.lblAnnouncementPreset.Name = "lblAnnouncementPreset";
            this.lblAnnouncementPreset.Size = new System.Drawing.Size(89, 12);
            this.lblAnnouncementPreset.Text = "选择播报方式：";

            this.cmbAnnouncementPreset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAnnouncementPreset.Location = new System.Drawing.Point(120, 25);
            this.cmbAnnouncementPreset.Name = "cmbAnnouncementPreset";
            this.cmbAnnouncementPreset.Size = new System.Drawing.Size(290, 20);
            this.cmbAnnouncementPreset.SelectedIndexChanged += new System.EventHandler(this.cmbAnnouncementPreset_SelectedIndexChanged);

            this.lblAnnouncementTemplate.AutoSize = true;
            this.lblAnnouncementTemplate.Location = new System.Drawing.Point(15, 58);
            this.lblAnnouncementTemplate.Name = "lblAnnouncementTemplate";
            this.lblAnnouncementTemplate.Size = new System.Drawing.Size(89, 12);
            this.lblAnnouncementTemplate.Text = "对应模板变量：";

            this.txtAnnouncementTemplate.Location = new System.Drawing.Point(120, 55);
            this.txtAnnouncementTemplate.Name = "txtAnnouncementTemplate";
            this.txtAnnouncementTemplate.Size = new System.Drawing.Size(290, 21);

            this.lblTemplateHint.AutoSize = true;
            this.lblTemplateHint.ForeColor = System.Drawing.Color.Gray;
            this.lblTemplateHint.Location = new System.Drawing.Point(120, 80);
            this.lblTemplateHint.Name = "lblTemplateHint";
            this.lblTemplateHint.Size = new System.Drawing.Size(269, 12);
            this.lblTemplateHint.Text = "如 {DirName}, {FileSeq}, {FileName}, {DirPrefix} 等";

            this.chkAppendContent.AutoSize = true;
            this.chkAppendContent.Location = new System.Drawing.Point(15, 110);
            this.chkAppendContent.Name = "chkAppendContent";
            this.chkAppendContent.Size = new System.Drawing.Size(96, 16);
            this.chkAppendContent.Text = "末尾追加内容";
            this.chkAppendContent.CheckedChanged += new System.EventHandler(this.chkAppendContent_CheckedChanged);

            this.txtCustomAnnouncement.Location = new System.Drawing.Point(120, 108);
            this.txtCustomAnnouncement.Name = "txtCustomAnnouncement";
            this.txtCustomAnnouncement.Size = new System.Drawing.Size(290, 21);

            this.chkAnnounceExtension.AutoSize = true;
            this.chkAnnounceExtension.Location = new System.Drawing.Point(15, 145);
            this.chkAnnounceExtension.Name = "chkAnnounceExtension";
            this.chkAnnounceExtension.Size = new System.Drawing.Size(270, 16);
            this.chkAnnounceExtension.Text = "播报文件扩展名 ";

            this.chkAnnounceDuration.AutoSize = true;
            this.chkAnnounceDuration.Location = new System.Drawing.Point(200, 145);
            this.chkAnnounceDuration.Name = "chkAnnounceDuration";
            this.chkAnnounceDuration.Size = new System.Drawing.Size(200, 16);
            this.chkAnnounceDuration.Text = "播报音频时长";

            this.chkAnnounceAttribute.AutoSize = true;
            this.chkAnnounceAttribute.Location = new System.Drawing.Point(15, 175);
            this.chkAnnounceAttribute.Name = "chkAnnounceAttribute";
            this.chkAnnounceAttribute.Size = new System.Drawing.Size(96, 16);
            this.chkAnnounceAttribute.Text = "播报流派标签";
            this.chkAnnounceAttribute.CheckedChanged += new System.EventHandler(this.chkAnnounceAttribute_CheckedChanged);

            this.cmbAttributeTag.Location = new System.Drawing.Point(120, 173);
            this.cmbAttributeTag.Name = "cmbAttributeTag";
            this.cmbAttributeTag.Size = new System.Drawing.Size(180, 21);

            this.btnAddTag.Location = new System.Drawing.Point(310, 172);
            this.btnAddTag.Name = "btnAddTag";
            this.btnAddTag.Size = new System.Drawing.Size(50, 23);
            this.btnAddTag.Text = "添加";
            this.btnAddTag.Click += new System.EventHandler(this.btnAddTag_Click);

            this.btnRemoveTag.Location = new System.Drawing.Point(365, 172);
            this.btnRemoveTag.Name = "btnRemoveTag";
            this.btnRemoveTag.Size = new System.Drawing.Size(50, 23);
            this.btnRemoveTag.Text = "删除";
            this.btnRemoveTag.Click += new System.EventHandler(this.btnRemoveTag_Click);

            // grpSeq
            this.grpSeq.Controls.Add(this.lblSeqDigits);
            this.grpSeq.Controls.Add(this.numSequenceDigits);
            this.grpSeq.Controls.Add(this.chkIndependentSubdirNum);
            this.grpSeq.Controls.Add(this.lblCustomSeparators);
            this.grpSeq.Controls.Add(this.txtCustomSeparators);
            this.grpSeq.Location = new System.Drawing.Point(10, 300);
            this.grpSeq.Name = "grpSeq";
            this.grpSeq.Size = new System.Drawing.Size(430, 150);
            this.grpSeq.TabIndex = 1;
            this.grpSeq.TabStop = false;
            this.grpSeq.Text = "序号与前缀提取规则";

            this.lblSeqDigits.AutoSize = true;
            this.lblSeqDigits.Location = new System.Drawing.Point(15, 30);
            this.lblSeqDigits.Name = "lblSeqDigits";
            this.lblSeqDigits.Size = new System.Drawing.Size(89, 12);
            this.lblSeqDigits.Text = "文件序号位数：";

            this.numSequenceDigits.Location = new System.Drawing.Point(120, 28);
            this.numSequenceDigits.Minimum = 1;
            this.numSequenceDigits.Maximum = 10;
            this.numSequenceDigits.Name = "numSequenceDigits";
            this.numSequenceDigits.Size = new System.Drawing.Size(60, 21);
            this.numSequenceDigits.Value = 3;

            this.chkIndependentSubdirNum.AutoSize = true;
            this.chkIndependentSubdirNum.Location = new System.Drawing.Point(210, 31);
            this.chkIndependentSubdirNum.Name = "chkIndependentSubdirNum";
            this.chkIndependentSubdirNum.Size = new System.Drawing.Size(180, 16);
            this.chkIndependentSubdirNum.Text = "子目录独立序号";

            this.lblCustomSeparators.AutoSize = true;
            this.lblCustomSeparators.Location = new System.Drawing.Point(15, 68);
            this.lblCustomSeparators.Name = "lblCustomSeparators";
            this.lblCustomSeparators.Size = new System.Drawing.Size(77, 24);
            this.lblCustomSeparators.Text = "前缀分隔符：\n(每行写一个)";

            this.txtCustomSeparators.Location = new System.Drawing.Point(120, 65);
            this.txtCustomSeparators.Multiline = true;
            this.txtCustomSeparators.Name = "txtCustomSeparators";
            this.txtCustomSeparators.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtCustomSeparators.Size = new System.Drawing.Size(290, 60);

            // tabExport
            this.tabExport.Controls.Add(this.grpOutput);
            this.tabExport.Controls.Add(this.grpAdvanced);
            this.tabExport.Controls.Add(this.grpWatermark);
            this.tabExport.Location = new System.Drawing.Point(4, 22);
            this.tabExport.Name = "tabExport";
            this.tabExport.Size = new System.Drawing.Size(452, 534);
            this.tabExport.TabIndex = 1;
            this.tabExport.Text = "处理与导出";
            this.tabExport.UseVisualStyleBackColor = true;

            // grpOutput
            this.grpOutput.Controls.Add(this.lblExportFormat);
            this.grpOutput.Controls.Add(this.cmbExportFormat);
            this.grpOutput.Controls.Add(this.lblQualityParam);
            this.grpOutput.Controls.Add(this.cmbQualityParam);
            this.grpOutput.Controls.Add(this.lblSampleRate);
            this.grpOutput.Controls.Add(this.cmbSampleRate);
            this.grpOutput.Controls.Add(this.lblNamingFormat);
            this.grpOutput.Controls.Add(this.cmbFileNamingFormat);
            this.grpOutput.Controls.Add(this.lblPostProcessAction);
            this.grpOutput.Controls.Add(this.cmbPostProcessAction);
            this.grpOutput.Controls.Add(this.chkPromptClearListAfterProcess);
            this.grpOutput.Controls.Add(this.lblGenerationMode);
            this.grpOutput.Controls.Add(this.cmbGenerationMode);

            this.grpOutput.Location = new System.Drawing.Point(10, 10);
            this.grpOutput.Name = "grpOutput";
            this.grpOutput.Size = new System.Drawing.Size(430, 260);
            this.grpOutput.TabIndex = 0;
            this.grpOutput.TabStop = false;
            this.grpOutput.Text = "文件输出行为";

            this.lblExportFormat.AutoSize = true;
            this.lblExportFormat.Location = new System.Drawing.Point(15, 30);
            this.lblExportFormat.Name = "lblExportFormat";
            this.lblExportFormat.Size = new System.Drawing.Size(89, 12);
            this.lblExportFormat.Text = "音频导出格式：";

            this.cmbExportFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbExportFormat.Items.AddRange(new object[] { "按原格式或自动分配", "强制转码为 MP3", "强制转码为 WAV", "强制转码为 FLAC" });
            this.cmbExportFormat.Location = new System.Drawing.Point(140, 27);
            this.cmbExportFormat.Name = "cmbExportFormat";
            this.cmbExportFormat.Size = new System.Drawing.Size(270, 20);
            this.cmbExportFormat.SelectedIndexChanged += new System.EventHandler(this.cmbExportFormat_SelectedIndexChanged);

            this.lblQualityParam.AutoSize = true;
            this.lblQualityParam.Location = new System.Drawing.Point(15, 57);
            this.lblQualityParam.Name = "lblQualityParam";
            this.lblQualityParam.Size = new System.Drawing.Size(89, 12);
            this.lblQualityParam.Text = "编码质量参数：";

            this.cmbQualityParam.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbQualityParam.Location = new System.Drawing.Point(140, 54);
            this.cmbQualityParam.Name = "cmbQualityParam";
            this.cmbQualityParam.Size = new System.Drawing.Size(270, 20);

            this.lblSampleRate.AutoSize = true;
            this.lblSampleRate.Location = new System.Drawing.Point(15, 87);
            this.lblSampleRate.Name = "lblSampleRate";
            this.lblSampleRate.Size = new System.Drawing.Size(89, 12);
            this.lblSampleRate.Text = "输出采样率：";

            this.cmbSampleRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSampleRate.Location = new System.Drawing.Point(140, 84);
            this.cmbSampleRate.Name = "cmbSampleRate";
            this.cmbSampleRate.Size = new System.Drawing.Size(270, 20);

            this.lblNamingFormat.AutoSize = true;
            this.lblNamingFormat.Location = new System.Drawing.Point(15, 127);
            this.lblNamingFormat.Name = "lblNamingFormat";
            this.lblNamingFormat.Size = new System.Drawing.Size(101, 12);
            this.lblNamingFormat.Text = "生成文件命名法：";

            this.cmbFileNamingFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFileNamingFormat.Items.AddRange(new object[] { "新序号 + 原文件名", "仅保留原文件名", "仅保留生成的新序号" });
            this.cmbFileNamingFormat.Location = new System.Drawing.Point(140, 124);
            this.cmbFileNamingFormat.Name = "cmbFileNamingFormat";
            this.cmbFileNamingFormat.Size = new System.Drawing.Size(270, 20);

            this.lblPostProcessAction.AutoSize = true;
            this.lblPostProcessAction.Location = new System.Drawing.Point(15, 160);
            this.lblPostProcessAction.Name = "lblPostProcessAction";
            this.lblPostProcessAction.Size = new System.Drawing.Size(101, 12);
            this.lblPostProcessAction.Text = "处理完成后执行：";

            this.cmbPostProcessAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPostProcessAction.Items.AddRange(new object[] { "无操作", "关闭程序", "弹窗提示", "自动打开输出文件夹", "弹窗并语音提示" });
            this.cmbPostProcessAction.Location = new System.Drawing.Point(140, 157);
            this.cmbPostProcessAction.Name = "cmbPostProcessAction";
            this.cmbPostProcessAction.Size = new System.Drawing.Size(270, 20);

            this.chkPromptClearListAfterProcess.AutoSize = true;
            this.chkPromptClearListAfterProcess.Location = new System.Drawing.Point(15, 194);
            this.chkPromptClearListAfterProcess.Name = "chkPromptClearListAfterProcess";
            this.chkPromptClearListAfterProcess.Size = new System.Drawing.Size(204, 16);
            this.chkPromptClearListAfterProcess.Text = "完成任务后弹窗询问是否清空列表";

            this.lblGenerationMode.AutoSize = true;
            this.lblGenerationMode.Location = new System.Drawing.Point(15, 227);
            this.lblGenerationMode.Name = "lblGenerationMode";
            this.lblGenerationMode.Size = new System.Drawing.Size(89, 12);
            this.lblGenerationMode.Text = "报幕生成模式：";

            this.cmbGenerationMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbGenerationMode.Items.AddRange(new object[] { "拼接模式（报幕+音频合一）", "独立生成（报幕音频单独输出）" });
            this.cmbGenerationMode.Location = new System.Drawing.Point(140, 224);
            this.cmbGenerationMode.Name = "cmbGenerationMode";
            this.cmbGenerationMode.Size = new System.Drawing.Size(270, 20);

            // grpAdvanced
            this.grpAdvanced.Controls.Add(this.chkStandaloneDirectoryIntro);
            this.grpAdvanced.Controls.Add(this.chkSmallSpeakerMode);
            this.grpAdvanced.Controls.Add(this.chkEnableMp3Gain);
            this.grpAdvanced.Location = new System.Drawing.Point(10, 285);
            this.grpAdvanced.Name = "grpAdvanced";
            this.grpAdvanced.Size = new System.Drawing.Size(430, 110);
            this.grpAdvanced.TabIndex = 1;
            this.grpAdvanced.TabStop = false;
            this.grpAdvanced.Text = "高级处理";

            this.chkStandaloneDirectoryIntro.AutoSize = true;
            this.chkStandaloneDirectoryIntro.Location = new System.Drawing.Point(15, 28);
            this.chkStandaloneDirectoryIntro.Name = "chkStandaloneDirectoryIntro";
            this.chkStandaloneDirectoryIntro.Size = new System.Drawing.Size(354, 16);
            this.chkStandaloneDirectoryIntro.Text = "生成独立目录引导音";

            this.chkSmallSpeakerMode.AutoSize = true;
            this.chkSmallSpeakerMode.Location = new System.Drawing.Point(15, 54);
            this.chkSmallSpeakerMode.Name = "chkSmallSpeakerMode";
            this.chkSmallSpeakerMode.Size = new System.Drawing.Size(342, 16);
            this.chkSmallSpeakerMode.Text = "小音箱极致省空间模式";

            this.chkEnableMp3Gain.AutoSize = true;
            this.chkEnableMp3Gain.Location = new System.Drawing.Point(15, 80);
            this.chkEnableMp3Gain.Name = "chkEnableMp3Gain";
            this.chkEnableMp3Gain.Size = new System.Drawing.Size(306, 16);
            this.chkEnableMp3Gain.Text = "启用响度标准化 (任务全部结束后自动统一音量大小，如出现个别文件音量过大或过小的问题可关闭此开关。)";

            // grpWatermark
            this.grpWatermark.Controls.Add(this.chkEnableWatermark);
            this.grpWatermark.Controls.Add(this.lblWatermarkText);
            this.grpWatermark.Controls.Add(this.txtWatermarkText);
            this.grpWatermark.Controls.Add(this.lblWmInt);
            this.grpWatermark.Controls.Add(this.numWatermarkInterval);
            this.grpWatermark.Controls.Add(this.lblWmVm);
            this.grpWatermark.Controls.Add(this.numWatermarkVolume);

            this.grpWatermark.Location = new System.Drawing.Point(10, 410);
            this.grpWatermark.Name = "grpWatermark";
            this.grpWatermark.Size = new System.Drawing.Size(430, 130);
            this.grpWatermark.TabIndex = 2;
            this.grpWatermark.TabStop = false;
            this.grpWatermark.Text = "防盗水印";

            this.chkEnableWatermark.AutoSize = true;
            this.chkEnableWatermark.Location = new System.Drawing.Point(15, 28);
            this.chkEnableWatermark.Name = "chkEnableWatermark";
            this.chkEnableWatermark.Size = new System.Drawing.Size(216, 16);
            this.chkEnableWatermark.Text = "开启防盗水印";
            this.chkEnableWatermark.CheckedChanged += new System.EventHandler(this.chkEnableWatermark_CheckedChanged);

            this.lblWatermarkText.AutoSize = true;
            this.lblWatermarkText.Location = new System.Drawing.Point(15, 60);
            this.lblWatermarkText.Name = "lblWatermarkText";
            this.lblWatermarkText.Size = new System.Drawing.Size(65, 12);
            this.lblWatermarkText.Text = "水印文案：";

            this.txtWatermarkText.Location = new System.Drawing.Point(100, 57);
            this.txtWatermarkText.Name = "txtWatermarkText";
            this.txtWatermarkText.Size = new System.Drawing.Size(310, 21);

            this.lblWmInt.AutoSize = true;
            this.lblWmInt.Location = new System.Drawing.Point(15, 93);
            this.lblWmInt.Name = "lblWmInt";
            this.lblWmInt.Size = new System.Drawing.Size(65, 12);
            this.lblWmInt.Text = "播报间隔：";

            this.numWatermarkInterval.Location = new System.Drawing.Point(100, 91);
            this.numWatermarkInterval.Minimum = 5;
            this.numWatermarkInterval.Maximum = 3600;
            this.numWatermarkInterval.Name = "numWatermarkInterval";
            this.numWatermarkInterval.Size = new System.Drawing.Size(70, 21);
            this.numWatermarkInterval.Value = 30;

            this.lblWmVm.AutoSize = true;
            this.lblWmVm.Location = new System.Drawing.Point(210, 93);
            this.lblWmVm.Name = "lblWmVm";
            this.lblWmVm.Size = new System.Drawing.Size(89, 12);
            this.lblWmVm.Text = "水印相对音量：";

            this.numWatermarkVolume.Location = new System.Drawing.Point(305, 91);
            this.numWatermarkVolume.Minimum = 0;
            this.numWatermarkVolume.Maximum = 100;
            this.numWatermarkVolume.Name = "numWatermarkVolume";
            this.numWatermarkVolume.Size = new System.Drawing.Size(70, 21);
            this.numWatermarkVolume.Value = 50;

            // tabVoice
            this.tabVoice.Controls.Add(this.grpVoice);
            this.tabVoice.Location = new System.Drawing.Point(4, 22);
            this.tabVoice.Name = "tabVoice";
            this.tabVoice.Size = new System.Drawing.Size(452, 534);
            this.tabVoice.TabIndex = 2;
            this.tabVoice.Text = "语音设置";
            this.tabVoice.UseVisualStyleBackColor = true;

            // grpVoice
            this.grpVoice.Controls.Add(this.lblVoiceName);
            this.grpVoice.Controls.Add(this.cmbVoices);
            this.grpVoice.Controls.Add(this.lblVoiceRate);
            this.grpVoice.Controls.Add(this.tbVoiceRate);
            this.grpVoice.Controls.Add(this.lblVoiceRateVal);
            this.grpVoice.Controls.Add(this.lblVoiceVol);
            this.grpVoice.Controls.Add(this.tbVoiceVolume);
            this.grpVoice.Controls.Add(this.lblVoiceVolVal);
            this.grpVoice.Controls.Add(this.btnPreviewVoice);

            this.grpVoice.Location = new System.Drawing.Point(10, 10);
            this.grpVoice.Name = "grpVoice";
            this.grpVoice.Size = new System.Drawing.Size(430, 250);
            this.grpVoice.TabIndex = 0;
            this.grpVoice.TabStop = false;
            this.grpVoice.Text = "发音人";

            this.lblVoiceName.AutoSize = true;
            this.lblVoiceName.Location = new System.Drawing.Point(15, 38);
            this.lblVoiceName.Name = "lblVoiceName";
            this.lblVoiceName.Size = new System.Drawing.Size(77, 12);
            this.lblVoiceName.Text = "发音人选择：";

            this.cmbVoices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVoices.Location = new System.Drawing.Point(95, 35);
            this.cmbVoices.Name = "cmbVoices";
            this.cmbVoices.Size = new System.Drawing.Size(315, 20);

            this.lblVoiceRate.AutoSize = true;
            this.lblVoiceRate.Location = new System.Drawing.Point(15, 93);
            this.lblVoiceRate.Name = "lblVoiceRate";
            this.lblVoiceRate.Size = new System.Drawing.Size(65, 12);
            this.lblVoiceRate.Text = "全局语速：";

            this.tbVoiceRate.Location = new System.Drawing.Point(90, 85);
            this.tbVoiceRate.Minimum = -10;
            this.tbVoiceRate.Maximum = 10;
            this.tbVoiceRate.Name = "tbVoiceRate";
            this.tbVoiceRate.Size = new System.Drawing.Size(280, 45);
            this.tbVoiceRate.Scroll += new System.EventHandler(this.tbVoiceRate_Scroll);

            this.lblVoiceRateVal.AutoSize = true;
            this.lblVoiceRateVal.Location = new System.Drawing.Point(380, 93);
            this.lblVoiceRateVal.Name = "lblVoiceRateVal";
            this.lblVoiceRateVal.Size = new System.Drawing.Size(11, 12);
            this.lblVoiceRateVal.Text = "0";

            this.lblVoiceVol.AutoSize = true;
            this.lblVoiceVol.Location = new System.Drawing.Point(15, 153);
            this.lblVoiceVol.Name = "lblVoiceVol";
            this.lblVoiceVol.Size = new System.Drawing.Size(65, 12);
            this.lblVoiceVol.Text = "合成音量：";

            this.tbVoiceVolume.Location = new System.Drawing.Point(90, 145);
            this.tbVoiceVolume.Minimum = 0;
            this.tbVoiceVolume.Maximum = 100;
            this.tbVoiceVolume.Name = "tbVoiceVolume";
            this.tbVoiceVolume.Size = new System.Drawing.Size(280, 45);
            this.tbVoiceVolume.Value = 100;
            this.tbVoiceVolume.Scroll += new System.EventHandler(this.tbVoiceVolume_Scroll);

            this.lblVoiceVolVal.AutoSize = true;
            this.lblVoiceVolVal.Location = new System.Drawing.Point(380, 153);
            this.lblVoiceVolVal.Name = "lblVoiceVolVal";
            this.lblVoiceVolVal.Size = new System.Drawing.Size(23, 12);
            this.lblVoiceVolVal.Text = "100";

            this.btnPreviewVoice.Location = new System.Drawing.Point(95, 205);
            this.btnPreviewVoice.Name = "btnPreviewVoice";
            this.btnPreviewVoice.Size = new System.Drawing.Size(120, 28);
            this.btnPreviewVoice.Text = "? 试听语音效果";
            this.btnPreviewVoice.Click += new System.EventHandler(this.btnPreviewVoice_Click);

            // 底部按钮
            this.btnSave.Location = new System.Drawing.Point(300, 580);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(80, 28);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "保存应用";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);

            this.btnCancel.Location = new System.Drawing.Point(390, 580);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 28);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

            // 窗体
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 621);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "高级设置与参数配置";
            this.Load += new System.EventHandler(this.FormSettings_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabRules.ResumeLayout(false);
            this.grpTemplate.ResumeLayout(false);
            this.grpTemplate.PerformLayout();
            this.grpSeq.ResumeLayout(false);
            this.grpSeq.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSequenceDigits)).EndInit();
            this.tabExport.ResumeLayout(false);
            this.grpOutput.ResumeLayout(false);
            this.grpOutput.PerformLayout();
            this.grpAdvanced.ResumeLayout(false);
            this.grpAdvanced.PerformLayout();
            this.grpWatermark.ResumeLayout(false);
            this.grpWatermark.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numWatermarkInterval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWatermarkVolume)).EndInit();
            this.tabVoice.ResumeLayout(false);
            this.grpVoice.ResumeLayout(false);
            this.grpVoice.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbVoiceRate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbVoiceVolume)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
