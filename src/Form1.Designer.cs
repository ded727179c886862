using System.Windows.Forms;
using System.Drawing;

namespace Mp3Announcer
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        // MenuStrip
        private MenuStrip menuStrip1;
        private ToolStripMenuItem menuItemFile;
        private ToolStripMenuItem menuItemAddFiles;
        private ToolStripMenuItem menuItemAddFolder;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuItemClearInput;
        private ToolStripMenuItem menuItemClearTaskFiles;
        private ToolStripMenuItem menuItemSettings;
        private ToolStripMenuItem menuItemAbout;

        // Core UI
        private SplitContainer splitContainer1;
        private TableLayoutPanel tableLayoutPanelLists;
        private GroupBox groupBoxInput;
        private ListView lvPending;
        private ColumnHeader colInputName;
        private ColumnHeader colInputPath;

        private GroupBox groupBoxOutput;
        private ListView lvProcessed;
        private ColumnHeader colOutputName;
        private ColumnHeader colOutputStatus;

        private Panel panelListButtons;
        private Button btnMoveUp;
        private Button btnMoveDown;
        private Button btnRemoveSelected;

        private TabControl tabControlFeatures;
        private TabPage tabPageAnnounce;
        private Label lblAnnounceDesc;
        private Button btnProcess;
        private Button btnCancelProcess;
        private TabPage tabPageMergeSplit;
        private Label lblMergeMode;
        private ComboBox cmbMergeMode;
        private Button btnMergeStart;
        private Label lblSplitMode;
        private ComboBox cmbSplitMode;
        private Label lblSplitValue;
        private NumericUpDown numSplitValue;
        private CheckBox chkSplitFadeInOut;
        private Label lblSplitFadeDuration;
        private NumericUpDown numSplitFadeDuration;
        private Button btnSplitStart;
        private Button btnMergeSplitCancel;
        private TabPage tabPageIntroOutro;
        private Label lblIntroFile;
        private TextBox txtIntroFile;
        private Button btnSelectIntro;
        private Button btnClearIntro;
        private CheckBox chkIntroFadeIn;
        private CheckBox chkIntroFadeOut;
        private Label lblIntroFadeDuration;
        private NumericUpDown numIntroFadeDuration;
        private Label lblOutroFile;
        private TextBox txtOutroFile;
        private Button btnSelectOutro;
        private Button btnClearOutro;
        private CheckBox chkOutroFadeIn;
        private CheckBox chkOutroFadeOut;
        private Label lblOutroFadeDuration;
        private NumericUpDown numOutroFadeDuration;
        private Button btnIntroOutroStart;
        private Button btnIntroOutroCancel;
        private TabPage tabPageTFCard;
        private Label lblCopyWarning;
        private Button btnLoadUDisk;
        private Label lblSortMode;
        private ComboBox cmbTFSort;
        private Button btnTFSort;
        private Button btnFastSort;
        private Label lblCopyTarget;
        private TextBox txtCopyTarget;
        private Button btnSelectCopyTarget;
        private Button btnStartCopy;
        private Label lblCopyStatus;
        private ProgressBar progressBarCopy;

        // Status Bar
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel lblStatus;
        private ToolStripProgressBar progressBar1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

#region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip1 = new MenuStrip();
            this.menuItemFile = new ToolStripMenuItem();
            this.menuItemAddFiles = new ToolStripMenuItem();
            this.menuItemAddFolder = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.menuItemClearInput = new ToolStripMenuItem();
            this.menuItemClearTaskFiles = new ToolStripMenuItem();
            this.menuItemSettings = new ToolStripMenuItem();
            this.menuItemAbout = new ToolStripMenuItem();
            this.splitContainer1 = new SplitContainer();
            this.tableLayoutPanelLists = new TableLayoutPanel();
            this.groupBoxInput = new GroupBox();
            this.lvPending = new ListView();
            this.colInputName = new ColumnHeader();
            this.colInputPath = new ColumnHeader();
            this.groupBoxOutput = new GroupBox();
            this.lvProcessed = new ListView();
            this.colOutputName = new ColumnHeader();
            this.colOutputStatus = new ColumnHeader();
            this.panelListButtons = new Panel();
            this.btnMoveUp = new Button();
            this.btnMoveDown = new Button();
            this.btnRemoveSelected = new Button();
            this.tabControlFeatures = new TabControl();
            this.tabPageAnnounce = new TabPage();
            this.lblAnnounceDesc = new Label();
            this.btnProcess = new Button();
            this.btnCancelProcess = new Button();
            this.tabPageMergeSplit = new TabPage();
            this.lblMergeMode = new Label();
            this.cmbMergeMode = new ComboBox();
            this.btnMergeStart = new Button();
            this.lblSplitMode = new Label();
            this.cmbSplitMode = new ComboBox();
            this.lblSplitValue = new Label();
            this.numSplitValue = new NumericUpDown();
            this.chkSplitFadeInOut = new CheckBox();
            this.lblSplitFadeDuration = new Label();
            this.numSplitFadeDuration = new NumericUpDown();
            this.btnSplitStart = new Button();
            this.btnMergeSplitCancel = new Button();
            this.tabPageIntroOutro = new TabPage();
            this.lblIntroFile = new Label();
            this.txtIntroFile = new TextBox();
            this.btnSelectIntro = new Button();
            this.btnClearIntro = new Button();
            this.chkIntroFadeIn = new CheckBox();
            this.chkIntroFadeOut = new CheckBox();
            this.lblIntroFadeDuration = new Label();
            this.numIntroFadeDuration = new NumericUpDown();
            this.lblOutroFile = new Label();
            this.txtOutroFile = new TextBox();
            this.btnSelectOutro = new Button();
            this.btnClearOutro = new Button();
            this.chkOutroFadeIn = new CheckBox();
            this.chkOutroFadeOut = new CheckBox();
            this.lblOutroFadeDuration = new Label();
            this.numOutroFadeDuration = new NumericUpDown();
            this.btnIntroOutroStart = new Button();
            this.btnIntroOutroCancel = new Button();
            this.tabPageTFCard = new TabPage();
            this.lblCopyWarning = new Label();
            this.btnLoadUDisk = new Button();
            this.lblSortMode = new Label();
            this.cmbTFSort = new ComboBox();
            this.btnTFSort = new Button();
            this.btnFastSort = new Button();
            this.lblCopyTarget = new Label();
            this.txtCopyTarget = new TextBox();
            this.btnSelectCopyTarget = new Button();
            this.btnStartCopy = new Button();
            this.lblCopyStatus = new Label();
            this.progressBarCopy = new ProgressBar();
            this.statusStrip1 = new StatusStrip();
            this.lblStatus = new ToolStripStatusLabel();
            this.progressBar1 = new ToolStripProgressBar();

            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanelLists.SuspendLayout();
            this.groupBoxInput.SuspendLayout();
            this.groupBoxOutput.SuspendLayout();
            this.panelListButtons.SuspendLayout();
            this.tabControlFeatures.SuspendLayout();
            this.tabPageAnnounce.SuspendLayout();
            this.tabPageMergeSplit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSplitValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSplitFadeDuration)).BeginInit();
            this.tabPageIntroOutro.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numIntroFadeDuration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numOutroFadeDuration)).BeginInit();
            this.tabPageTFCard.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();

            // menuStrip1
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.menuItemFile,
            this.menuItemSettings,
            this.menuItemAbout});
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(900, 25);
            this.menuStrip1.TabIndex = 0;

            this.menuItemFile.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuItemAddFiles,
            this.menuItemAddFolder,
            this.toolStripSeparator1,
            this.menuItemClearInput,
            this.menuItemClearTaskFiles});
            this.menuItemFile.Name = "menuItemFile";
            this.menuItemFile.Size = new Size(58, 21);
            this.menuItemFile.Text = "文件(&F)";

            this.menuItemAddFiles.Name = "menuItemAddFiles";
            this.menuItemAddFiles.Size = new Size(161, 22);
            this.menuItemAddFiles.Text = "添加文件(&F)";
            this.menuItemAddFiles.Click += new System.EventHandler(this.menuItemAddFiles_Click);

            this.menuItemAddFolder.Name = "menuItemAddFolder";
            this.menuItemAddFolder.Size = new Size(161, 22);
            this.menuItemAddFolder.Text = "添加文件夹(&D)";
            this.menuItemAddFolder.Click += new System.EventHandler(this.menuItemAddFolder_Click);

            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(158, 6);

            this.menuItemClearInput.Name = "menuItemClearInput";
            this.menuItemClearInput.Size = new Size(161, 22);
            this.menuItemClearInput.Text = "清空输入列表(&C)";
            this.menuItemClearInput.Click += new System.EventHandler(this.menuItemClearInput_Click);

            this.menuItemClearTaskFiles.Name = "menuItemClearTaskFiles";
            this.menuItemClearTaskFiles.Size = new Size(161, 22);
            this.menuItemClearTaskFiles.Text = "清空任务文件(&X)";
            this.menuItemClearTaskFiles.Click += new System.EventHandler(this.menuItemClearTaskFiles_Click);

            this.menuItemSettings.Name = "menuItemSettings";
            this.menuItemSettings.ShortcutKeys = (Keys)(Keys.Control | Keys.P);
            this.menuItemSettings.Size = new Size(59, 21);
            this.menuItemSettings.Text = "设置(&P)";
            this.menuItemSettings.Click += new System.EventHandler(this.menuItemSettings_Click);

            this.menuItemAbout.Name = "menuItemAbout";
            this.menuItemAbout.Size = new Size(60, 21);
            this.menuItemAbout.Text = "关于(&A)";
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);

            // splitContainer1
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 25);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;

            // Panel1
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanelLists);

            // Panel2
            this.splitContainer1.Panel2.Controls.Add(this.tabControlFeatures);
            this.splitContainer1.Size = new Size(900, 475);
            this.splitContainer1.SplitterDistance = 250;
            this.splitContainer1.TabIndex = 1;
            this.splitContainer1.TabStop = false;

            // tableLayoutPanelLists
            this.tableLayoutPanelLists.ColumnCount = 2;
            this.tableLayoutPanelLists.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelLists.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelLists.Controls.Add(this.groupBoxInput, 0, 0);
            this.tableLayoutPanelLists.Controls.Add(this.groupBoxOutput, 1, 0);
            this.tableLayoutPanelLists.Controls.Add(this.panelListButtons, 0, 1);
            this.tableLayoutPanelLists.Dock = DockStyle.Fill;
            this.tableLayoutPanelLists.Location = new Point(0, 0);
            this.tableLayoutPanelLists.Name = "tableLayoutPanelLists";
            this.tableLayoutPanelLists.RowCount = 2;
            this.tableLayoutPanelLists.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelLists.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Absolute, 38F));
            this.tableLayoutPanelLists.Size = new Size(900, 250);
            this.tableLayoutPanelLists.TabIndex = 0;

            // groupBoxInput
            this.groupBoxInput.Controls.Add(this.lvPending);
            this.groupBoxInput.Dock = DockStyle.Fill;
            this.groupBoxInput.Location = new Point(6, 6);
            this.groupBoxInput.Margin = new Padding(6);
            this.groupBoxInput.Name = "groupBoxInput";
            this.groupBoxInput.TabIndex = 0;
            this.groupBoxInput.TabStop = false;
            this.groupBoxInput.Text = "输入列表";

            // lvPending
            this.lvPending.Columns.AddRange(new ColumnHeader[] {
            this.colInputName,
            this.colInputPath});
            this.lvPending.Dock = DockStyle.Fill;
            this.lvPending.FullRowSelect = true;
            this.lvPending.HideSelection = false;
            this.lvPending.Location = new Point(3, 17);
            this.lvPending.Name = "lvPending";
            this.lvPending.Size = new Size(438, 186);
            this.lvPending.TabIndex = 0;
            this.lvPending.UseCompatibleStateImageBehavior = false;
            this.lvPending.View = View.Details;

            this.colInputName.Text = "文件名";
            this.colInputName.Width = 200;
            this.colInputPath.Text = "路径";
            this.colInputPath.Width = 200;

            // groupBoxOutput
            this.groupBoxOutput.Controls.Add(this.lvProcessed);
            this.groupBoxOutput.Dock = DockStyle.Fill;
            this.groupBoxOutput.Location = new Point(456, 6);
            this.groupBoxOutput.Margin = new Padding(6);
            this.groupBoxOutput.Name = "groupBoxOutput";
            this.groupBoxOutput.TabIndex = 1;
            this.groupBoxOutput.TabStop = false;
            this.groupBoxOutput.Text = "已处理";

            // lvProcessed
            this.lvProcessed.Columns.AddRange(new ColumnHeader[] {
            this.colOutputName,
            this.colOutputStatus});
            this.lvProcessed.Dock = DockStyle.Fill;
            this.lvProcessed.FullRowSelect = true;
            this.lvProcessed.HideSelection = false;
            this.lvProcessed.Location = new Point(3, 17);
            this.lvProcessed.Name = "lvProcessed";
            this.lvProcessed.Size = new Size(438, 186);
            this.lvProcessed.TabIndex = 0;
            this.lvProcessed.UseCompatibleStateImageBehavior = false;
            this.lvProcessed.View = View.Details;

            this.colOutputName.Text = "文件名";
            this.colOutputName.Width = 200;
            this.colOutputStatus.Text = "状态";
            this.colOutputStatus.Width = 200;

            // panelListButtons
            this.tableLayoutPanelLists.SetColumnSpan(this.panelListButtons, 2);
            this.panelListButtons.Controls.Add(this.btnMoveUp);
            this.panelListButtons.Controls.Add(this.btnMoveDown);
            this.panelListButtons.Controls.Add(this.btnRemoveSelected);
            this.panelListButtons.Dock = DockStyle.Fill;
            this.panelListButtons.Location = new Point(3, 215);
            this.panelListButtons.Name = "panelListButtons";
            this.panelListButtons.Size = new Size(894, 32);
            this.panelListButtons.TabIndex = 2;

            // btnMoveUp
            this.btnMoveUp.Location = new Point(6, 4);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.Size = new Size(80, 28);
            this.btnMoveUp.TabIndex = 0;
            this.btnMoveUp.Text = "上移(&U)";
            this.btnMoveUp.UseVisualStyleBackColor = true;
            this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);

            // btnMoveDown
            this.btnMoveDown.Location = new Point(92, 4);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.Size = new Size(80, 28);
            this.btnMoveDown.TabIndex = 1;
            this.btnMoveDown.Text = "下移(&D)";
            this.btnMoveDown.UseVisualStyleBackColor = true;
            this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);

            // btnRemoveSelected
            this.btnRemoveSelected.Location = new Point(178, 4);
            this.btnRemoveSelected.Name = "btnRemoveSelected";
            this.btnRemoveSelected.Size = new Size(100, 28);
            this.btnRemoveSelected.TabIndex = 2;
            this.btnRemoveSelected.Text = "移除选中";
            this.btnRemoveSelected.UseVisualStyleBackColor = true;
            this.btnRemoveSelected.Click += new System.EventHandler(this.btnRemoveSelected_Click);

            // tabControlFeatures
            this.tabControlFeatures.Controls.Add(this.tabPageAnnounce);
            this.tabControlFeatures.Controls.Add(this.tabPageMergeSplit);
            this.tabControlFeatures.Controls.Add(this.tabPageIntroOutro);
            this.tabControlFeatures.Controls.Add(this.tabPageTFCard);
            this.tabControlFeatures.Dock = DockStyle.Fill;
            this.tabControlFeatures.Location = new Point(0, 0);
            this.tabControlFeatures.Name = "tabControlFeatures";
            this.tabControlFeatures.SelectedIndex = 0;
            this.tabControlFeatures.Size = new Size(900, 221);
            this.tabControlFeatures.TabIndex = 0;

            // tabPageAnnounce
            this.tabPageAnnounce.Controls.Add(this.lblAnnounceDesc);
            this.tabPageAnnounce.Controls.Add(this.btnProcess);
            this.tabPageAnnounce.Controls.Add(this.btnCancelProcess);
            this.tabPageAnnounce.Location = new Point(4, 22);
            this.tabPageAnnounce.Name = "tabPageAnnounce";
            this.tabPageAnnounce.Padding = new Padding(10);
            this.tabPageAnnounce.Size = new Size(892, 195);
            this.tabPageAnnounce.TabIndex = 0;
            this.tabPageAnnounce.Text = "批量报幕";
            this.tabPageAnnounce.UseVisualStyleBackColor = true;

            this.lblAnnounceDesc.AutoSize = true;
            this.lblAnnounceDesc.Location = new Point(15, 15);
            this.lblAnnounceDesc.Name = "lblAnnounceDesc";
            this.lblAnnounceDesc.Size = new Size(437, 12);
            this.lblAnnounceDesc.TabIndex = 0;
            this.lblAnnounceDesc.Text = "将为输入列表中的每个音频文件添加 TTS 报幕。请先在「设置」中配置报幕规则。";

            this.btnProcess.Location = new Point(15, 45);
            this.btnProcess.Name = "btnProcess";
            this.btnProcess.Size = new Size(120, 30);
            this.btnProcess.TabIndex = 1;
            this.btnProcess.Text = "开始处理(&S)";
            this.btnProcess.UseVisualStyleBackColor = true;
            this.btnProcess.Click += new System.EventHandler(this.btnProcess_Click);

            this.btnCancelProcess.Enabled = false;
            this.btnCancelProcess.Location = new Point(145, 45);
            this.btnCancelProcess.Name = "btnCancelProcess";
            this.btnCancelProcess.Size = new Size(120, 30);
            this.btnCancelProcess.TabIndex = 2;
            this.btnCancelProcess.Text = "取消(&X)";
            this.btnCancelProcess.UseVisualStyleBackColor = true;
            this.btnCancelProcess.Click += new System.EventHandler(this.btnCancelProcess_Click);

            // tabPageMergeSplit
            this.tabPageMergeSplit.Controls.Add(this.lblMergeMode);
            this.tabPageMergeSplit.Controls.Add(this.cmbMergeMode);
            this.tabPageMergeSplit.Controls.Add(this.btnMergeStart);
            this.tabPageMergeSplit.Controls.Add(this.lblSplitMode);
            this.tabPageMergeSplit.Controls.Add(this.cmbSplitMode);
            this.tabPageMergeSplit.Controls.Add(this.lblSplitValue);
            this.tabPageMergeSplit.Controls.Add(this.numSplitValue);
            this.tabPageMergeSplit.Controls.Add(this.chkSplitFadeInOut);
            this.tabPageMergeSplit.Controls.Add(this.lblSplitFadeDuration);
            this.tabPageMergeSplit.Controls.Add(this.numSplitFadeDuration);
            this.tabPageMergeSplit.Controls.Add(this.btnSplitStart);
            this.tabPageMergeSplit.Controls.Add(this.btnMergeSplitCancel);
            this.tabPageMergeSplit.Location = new Point(4, 22);
            this.tabPageMergeSplit.Name = "tabPageMergeSplit";
            this.tabPageMergeSplit.Padding = new Padding(10);
            this.tabPageMergeSplit.Size = new Size(892, 195);
            this.tabPageMergeSplit.TabIndex = 1;
            this.tabPageMergeSplit.Text = "合并与分割";
            this.tabPageMergeSplit.UseVisualStyleBackColor = true;

            this.lblMergeMode.AutoSize = true;
            this.lblMergeMode.Location = new Point(15, 15);
            this.lblMergeMode.Name = "lblMergeMode";
            this.lblMergeMode.Size = new Size(59, 12);
            this.lblMergeMode.TabIndex = 0;
            this.lblMergeMode.Text = "合并方式:";

            this.cmbMergeMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbMergeMode.FormattingEnabled = true;
            this.cmbMergeMode.Items.AddRange(new object[] { "直接拼接", "添加3秒间隔空白", "无缝淡入淡出" });
            this.cmbMergeMode.Location = new Point(80, 12);
            this.cmbMergeMode.Name = "cmbMergeMode";
            this.cmbMergeMode.Size = new Size(140, 20);
            this.cmbMergeMode.TabIndex = 1;

            this.btnMergeStart.Location = new Point(230, 10);
            this.btnMergeStart.Name = "btnMergeStart";
            this.btnMergeStart.Size = new Size(120, 28);
            this.btnMergeStart.TabIndex = 2;
            this.btnMergeStart.Text = "开始合并";
            this.btnMergeStart.UseVisualStyleBackColor = true;
            this.btnMergeStart.Click += new System.EventHandler(this.btnMergeStart_Click);

            this.lblSplitMode.AutoSize = true;
            this.lblSplitMode.Location = new Point(15, 50);
            this.lblSplitMode.Name = "lblSplitMode";
            this.lblSplitMode.Size = new Size(59, 12);
            this.lblSplitMode.TabIndex = 3;
            this.lblSplitMode.Text = "分割方式:";

            this.cmbSplitMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbSplitMode.FormattingEnabled = true;
            this.cmbSplitMode.Items.AddRange(new object[] { "按时长(分钟)", "按等份(数量)" });
            this.cmbSplitMode.Location = new Point(80, 47);
            this.cmbSplitMode.Name = "cmbSplitMode";
            this.cmbSplitMode.Size = new Size(140, 20);
            this.cmbSplitMode.TabIndex = 4;
            this.cmbSplitMode.SelectedIndexChanged += new System.EventHandler(this.cmbSplitMode_SelectedIndexChanged);

            this.lblSplitValue.AutoSize = true;
            this.lblSplitValue.Location = new Point(230, 50);
            this.lblSplitValue.Name = "lblSplitValue";
            this.lblSplitValue.Size = new Size(71, 12);
            this.lblSplitValue.TabIndex = 5;
            this.lblSplitValue.Text = "时长(分钟):";

            this.numSplitValue.Location = new Point(305, 48);
            this.numSplitValue.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
            this.numSplitValue.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numSplitValue.Name = "numSplitValue";
            this.numSplitValue.Size = new Size(60, 21);
            this.numSplitValue.TabIndex = 6;
            this.numSplitValue.Value = new decimal(new int[] { 5, 0, 0, 0 });

            this.chkSplitFadeInOut.AutoSize = true;
            this.chkSplitFadeInOut.Location = new Point(380, 50);
            this.chkSplitFadeInOut.Name = "chkSplitFadeInOut";
            this.chkSplitFadeInOut.Size = new Size(96, 16);
            this.chkSplitFadeInOut.TabIndex = 7;
            this.chkSplitFadeInOut.Text = "首尾淡入淡出";
            this.chkSplitFadeInOut.UseVisualStyleBackColor = true;
            this.chkSplitFadeInOut.CheckedChanged += new System.EventHandler(this.chkSplitFadeInOut_CheckedChanged);

            this.lblSplitFadeDuration.AutoSize = true;
            this.lblSplitFadeDuration.Location = new Point(500, 50);
            this.lblSplitFadeDuration.Name = "lblSplitFadeDuration";
            this.lblSplitFadeDuration.Size = new Size(59, 12);
            this.lblSplitFadeDuration.TabIndex = 8;
            this.lblSplitFadeDuration.Text = "时长(秒):";
            this.lblSplitFadeDuration.Visible = false;

            this.numSplitFadeDuration.Location = new Point(560, 48);
            this.numSplitFadeDuration.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.numSplitFadeDuration.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numSplitFadeDuration.Name = "numSplitFadeDuration";
            this.numSplitFadeDuration.Size = new Size(50, 21);
            this.numSplitFadeDuration.TabIndex = 9;
            this.numSplitFadeDuration.Value = new decimal(new int[] { 3, 0, 0, 0 });
            this.numSplitFadeDuration.Visible = false;

            this.btnSplitStart.Location = new Point(80, 80);
            this.btnSplitStart.Name = "btnSplitStart";
            this.btnSplitStart.Size = new Size(140, 28);
            this.btnSplitStart.TabIndex = 10;
            this.btnSplitStart.Text = "开始分割(首个文件)";
            this.btnSplitStart.UseVisualStyleBackColor = true;
            this.btnSplitStart.Click += new System.EventHandler(this.btnSplitStart_Click);

            this.btnMergeSplitCancel.Enabled = false;
            this.btnMergeSplitCancel.Location = new Point(230, 80);
            this.btnMergeSplitCancel.Name = "btnMergeSplitCancel";
            this.btnMergeSplitCancel.Size = new Size(120, 28);
            this.btnMergeSplitCancel.TabIndex = 11;
            this.btnMergeSplitCancel.Text = "取消(&X)";
            this.btnMergeSplitCancel.UseVisualStyleBackColor = true;
            this.btnMergeSplitCancel.Click += new System.EventHandler(this.btnMergeSplitCancel_Click);

            // tabPageIntroOutro
            this.tabPageIntroOutro.Controls.Add(this.lblIntroFile);
            this.tabPageIntroOutro.Controls.Add(this.txtIntroFile);
            this.tabPageIntroOutro.Controls.Add(this.btnSelectIntro);
            this.tabPageIntroOutro.Controls.Add(this.btnClearIntro);
            this.tabPageIntroOutro.Controls.Add(this.chkIntroFadeIn);
            this.tabPageIntroOutro.Controls.Add(this.chkIntroFadeOut);
            this.tabPageIntroOutro.Controls.Add(this.lblIntroFadeDuration);
            this.tabPageIntroOutro.Controls.Add(this.numIntroFadeDuration);
            this.tabPageIntroOutro.Controls.Add(this.lblOutroFile);
            this.tabPageIntroOutro.Controls.Add(this.txtOutroFile);
            this.tabPageIntroOutro.Controls.Add(this.btnSelectOutro);
            this.tabPageIntroOutro.Controls.Add(this.btnClearOutro);
            this.tabPageIntroOutro.Controls.Add(this.chkOutroFadeIn);
            this.tabPageIntroOutro.Controls.Add(this.chkOutroFadeOut);
            this.tabPageIntroOutro.Controls.Add(this.lblOutroFadeDuration);
            this.tabPageIntroOutro.Controls.Add(this.numOutroFadeDuration);
            this.tabPageIntroOutro.Controls.Add(this.btnIntroOutroStart);
            this.tabPageIntroOutro.Controls.Add(this.btnIntroOutroCancel);
            this.tabPageIntroOutro.Location = new Point(4, 22);
            this.tabPageIntroOutro.Name = "tabPageIntroOutro";
            this.tabPageIntroOutro.Padding = new Padding(10);
            this.tabPageIntroOutro.Size = new Size(892, 195);
            this.tabPageIntroOutro.TabIndex = 2;
            this.tabPageIntroOutro.Text = "片头片尾";
            this.tabPageIntroOutro.UseVisualStyleBackColor = true;

            this.lblIntroFile.AutoSize = true;
            this.lblIntroFile.Location = new Point(15, 15);
            this.lblIntroFile.Name = "lblIntroFile";
            this.lblIntroFile.Size = new Size(59, 12);
            this.lblIntroFile.TabIndex = 0;
            this.lblIntroFile.Text = "片头音频:";

            this.txtIntroFile.Location = new Point(80, 12);
            this.txtIntroFile.Name = "txtIntroFile";
            this.txtIntroFile.ReadOnly = true;
            this.txtIntroFile.Size = new Size(280, 21);
            this.txtIntroFile.TabIndex = 1;

            this.btnSelectIntro.Location = new Point(365, 10);
            this.btnSelectIntro.Name = "btnSelectIntro";
            this.btnSelectIntro.Size = new Size(32, 25);
            this.btnSelectIntro.TabIndex = 2;
            this.btnSelectIntro.Text = "...";
            this.btnSelectIntro.UseVisualStyleBackColor = true;
            this.btnSelectIntro.Click += new System.EventHandler(this.btnSelectIntro_Click);

            this.btnClearIntro.Location = new Point(400, 10);
            this.btnClearIntro.Name = "btnClearIntro";
            this.btnClearIntro.Size = new Size(32, 25);
            this.btnClearIntro.TabIndex = 3;
            this.btnClearIntro.Text = "×";
            this.btnClearIntro.UseVisualStyleBackColor = true;
            this.btnClearIntro.Click += new System.EventHandler(this.btnClearIntro_Click);

            this.chkIntroFadeIn.AutoSize = true;
            this.chkIntroFadeIn.Location = new Point(450, 14);
            this.chkIntroFadeIn.Name = "chkIntroFadeIn";
            this.chkIntroFadeIn.Size = new Size(48, 16);
            this.chkIntroFadeIn.TabIndex = 4;
            this.chkIntroFadeIn.Text = "淡入";
            this.chkIntroFadeIn.UseVisualStyleBackColor = true;
            this.chkIntroFadeIn.CheckedChanged += new System.EventHandler(this.chkIntroFade_CheckedChanged);

            this.chkIntroFadeOut.AutoSize = true;
            this.chkIntroFadeOut.Location = new Point(510, 14);
            this.chkIntroFadeOut.Name = "chkIntroFadeOut";
            this.chkIntroFadeOut.Size = new Size(48, 16);
            this.chkIntroFadeOut.TabIndex = 5;
            this.chkIntroFadeOut.Text = "淡出";
            this.chkIntroFadeOut.UseVisualStyleBackColor = true;
            this.chkIntroFadeOut.CheckedChanged += new System.EventHandler(this.chkIntroFade_CheckedChanged);

            this.lblIntroFadeDuration.AutoSize = true;
            this.lblIntroFadeDuration.Location = new Point(570, 15);
            this.lblIntroFadeDuration.Name = "lblIntroFadeDuration";
            this.lblIntroFadeDuration.Size = new Size(59, 12);
            this.lblIntroFadeDuration.TabIndex = 6;
            this.lblIntroFadeDuration.Text = "时长(秒):";
            this.lblIntroFadeDuration.Visible = false;

            this.numIntroFadeDuration.Location = new Point(630, 12);
            this.numIntroFadeDuration.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.numIntroFadeDuration.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numIntroFadeDuration.Name = "numIntroFadeDuration";
            this.numIntroFadeDuration.Size = new Size(50, 21);
            this.numIntroFadeDuration.TabIndex = 7;
            this.numIntroFadeDuration.Value = new decimal(new int[] { 2, 0, 0, 0 });
            this.numIntroFadeDuration.Visible = false;

            this.lblOutroFile.AutoSize = true;
            this.lblOutroFile.Location = new Point(15, 50);
            this.lblOutroFile.Name = "lblOutroFile";
            this.lblOutroFile.Size = new Size(59, 12);
            this.lblOutroFile.TabIndex = 8;
            this.lblOutroFile.Text = "片尾音频:";

            this.txtOutroFile.Location = new Point(80, 47);
            this.txtOutroFile.Name = "txtOutroFile";
            this.txtOutroFile.ReadOnly = true;
            this.txtOutroFile.Size = new Size(280, 21);
            this.txtOutroFile.TabIndex = 9;

            this.btnSelectOutro.Location = new Point(365, 45);
            this.btnSelectOutro.Name = "btnSelectOutro";
            this.btnSelectOutro.Size = new Size(32, 25);
            this.btnSelectOutro.TabIndex = 10;
            this.btnSelectOutro.Text = "...";
            this.btnSelectOutro.UseVisualStyleBackColor = true;
            this.btnSelectOutro.Click += new System.EventHandler(this.btnSelectOutro_Click);

            this.btnClearOutro.Location = new Point(400, 45);
            this.btnClearOutro.Name = "btnClearOutro";
            this.btnClearOutro.Size = new Size(32, 25);
            this.btnClearOutro.TabIndex = 11;
            this.btnClearOutro.Text = "×";
            this.btnClearOutro.UseVisualStyleBackColor = true;
            this.btnClearOutro.Click += new System.EventHandler(this.btnClearOutro_Click);

            this.chkOutroFadeIn.AutoSize = true;
            this.chkOutroFadeIn.Location = new Point(450, 49);
            this.chkOutroFadeIn.Name = "chkOutroFadeIn";
            this.chkOutroFadeIn.Size = new Size(48, 16);
            this.chkOutroFadeIn.TabIndex = 12;
            this.chkOutroFadeIn.Text = "淡入";
            this.chkOutroFadeIn.UseVisualStyleBackColor = true;
            this.chkOutroFadeIn.CheckedChanged += new System.EventHandler(this.chkOutroFade_CheckedChanged);

            this.chkOutroFadeOut.AutoSize = true;
            this.chkOutroFadeOut.Location = new Point(510, 49);
            this.chkOutroFadeOut.Name = "chkOutroFadeOut";
            this.chkOutroFadeOut.Size = new Size(48, 16);
            this.chkOutroFadeOut.TabIndex = 13;
            this.chkOutroFadeOut.Text = "淡出";
            this.chkOutroFadeOut.UseVisualStyleBackColor = true;
            this.chkOutroFadeOut.CheckedChanged += new System.EventHandler(this.chkOutroFade_CheckedChanged);

            this.lblOutroFadeDuration.AutoSize = true;
            this.lblOutroFadeDuration.Location = new Point(570, 50);
            this.lblOutroFadeDuration.Name = "lblOutroFadeDuration";
            this.lblOutroFadeDuration.Size = new Size(59, 12);
            this.lblOutroFadeDuration.TabIndex = 14;
            this.lblOutroFadeDuration.Text = "时长(秒):";
            this.lblOutroFadeDuration.Visible = false;

            this.numOutroFadeDuration.Location = new Point(630, 47);
            this.numOutroFadeDuration.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.numOutroFadeDuration.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numOutroFadeDuration.Name = "numOutroFadeDuration";
            this.numOutroFadeDuration.Size = new Size(50, 21);
            this.numOutroFadeDuration.TabIndex = 15;
            this.numOutroFadeDuration.Value = new decimal(new int[] { 2, 0, 0, 0 });
            this.numOutroFadeDuration.Visible = false;

            this.btnIntroOutroStart.Location = new Point(80, 85);
            this.btnIntroOutroStart.Name = "btnIntroOutroStart";
            this.btnIntroOutroStart.Size = new Size(120, 30);
            this.btnIntroOutroStart.TabIndex = 16;
            this.btnIntroOutroStart.Text = "开始处理";
            this.btnIntroOutroStart.UseVisualStyleBackColor = true;
            this.btnIntroOutroStart.Click += new System.EventHandler(this.btnIntroOutroStart_Click);

            this.btnIntroOutroCancel.Enabled = false;
            this.btnIntroOutroCancel.Location = new Point(210, 85);
            this.btnIntroOutroCancel.Name = "btnIntroOutroCancel";
            this.btnIntroOutroCancel.Size = new Size(120, 30);
            this.btnIntroOutroCancel.TabIndex = 17;
            this.btnIntroOutroCancel.Text = "取消(&X)";
            this.btnIntroOutroCancel.UseVisualStyleBackColor = true;
            this.btnIntroOutroCancel.Click += new System.EventHandler(this.btnIntroOutroCancel_Click);

            // tabPageTFCard
            this.tabPageTFCard.Controls.Add(this.lblCopyWarning);
            this.tabPageTFCard.Controls.Add(this.btnLoadUDisk);
            this.tabPageTFCard.Controls.Add(this.lblSortMode);
            this.tabPageTFCard.Controls.Add(this.cmbTFSort);
            this.tabPageTFCard.Controls.Add(this.btnTFSort);
            this.tabPageTFCard.Controls.Add(this.btnFastSort);
            this.tabPageTFCard.Controls.Add(this.lblCopyTarget);
            this.tabPageTFCard.Controls.Add(this.txtCopyTarget);
            this.tabPageTFCard.Controls.Add(this.btnSelectCopyTarget);
            this.tabPageTFCard.Controls.Add(this.btnStartCopy);
            this.tabPageTFCard.Controls.Add(this.lblCopyStatus);
            this.tabPageTFCard.Controls.Add(this.progressBarCopy);
            this.tabPageTFCard.Location = new Point(4, 22);
            this.tabPageTFCard.Name = "tabPageTFCard";
            this.tabPageTFCard.Padding = new Padding(10);
            this.tabPageTFCard.Size = new Size(892, 195);
            this.tabPageTFCard.TabIndex = 3;
            this.tabPageTFCard.Text = "物理写入(防串台)";
            this.tabPageTFCard.UseVisualStyleBackColor = true;

            this.lblCopyWarning.AutoSize = true;
            this.lblCopyWarning.ForeColor = Color.DarkRed;
            this.lblCopyWarning.Location = new Point(15, 10);
            this.lblCopyWarning.Name = "lblCopyWarning";
            this.lblCopyWarning.Size = new Size(569, 12);
            this.lblCopyWarning.TabIndex = 0;
            this.lblCopyWarning.Text = "解决U盘插卡音箱乱串台问题：支持【跨盘拷贝物理顺序写入】与【同U盘原地秒排重建FAT表】。";

            this.btnLoadUDisk.Location = new Point(15, 35);
            this.btnLoadUDisk.Name = "btnLoadUDisk";
            this.btnLoadUDisk.Size = new Size(180, 30);
            this.btnLoadUDisk.TabIndex = 1;
            this.btnLoadUDisk.Text = "1. 载入 U盘/TF卡 文件夹";
            this.btnLoadUDisk.UseVisualStyleBackColor = true;
            this.btnLoadUDisk.Click += new System.EventHandler(this.btnLoadUDisk_Click);

            this.lblSortMode.AutoSize = true;
            this.lblSortMode.Location = new Point(210, 44);
            this.lblSortMode.Name = "lblSortMode";
            this.lblSortMode.Size = new Size(119, 12);
            this.lblSortMode.TabIndex = 2;
            this.lblSortMode.Text = "2. 排序输入的列表:";

            this.cmbTFSort.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbTFSort.FormattingEnabled = true;
            this.cmbTFSort.Items.AddRange(new object[] {
                "按名称/字母升序 (A-Z, 0-9)",
                "按名称/字母降序 (Z-A, 9-0)",
                "按时间升序 (旧文件在前)",
                "按时间降序 (新文件在前)"
            });
            this.cmbTFSort.Location = new Point(330, 41);
            this.cmbTFSort.Name = "cmbTFSort";
            this.cmbTFSort.Size = new Size(200, 20);
            this.cmbTFSort.TabIndex = 3;

            this.btnTFSort.Location = new Point(540, 39);
            this.btnTFSort.Name = "btnTFSort";
            this.btnTFSort.Size = new Size(80, 25);
            this.btnTFSort.TabIndex = 4;
            this.btnTFSort.Text = "应用排序";
            this.btnTFSort.UseVisualStyleBackColor = true;
            this.btnTFSort.Click += new System.EventHandler(this.btnTFSort_Click);

            this.btnFastSort.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnFastSort.ForeColor = Color.DarkBlue;
            this.btnFastSort.Location = new Point(640, 35);
            this.btnFastSort.Name = "btnFastSort";
            this.btnFastSort.Size = new Size(160, 32);
            this.btnFastSort.TabIndex = 5;
            this.btnFastSort.Text = "3. U盘原地秒排";
            this.btnFastSort.UseVisualStyleBackColor = true;
            this.btnFastSort.Click += new System.EventHandler(this.btnFastSort_Click);

            this.lblCopyTarget.AutoSize = true;
            this.lblCopyTarget.Location = new Point(15, 85);
            this.lblCopyTarget.Name = "lblCopyTarget";
            this.lblCopyTarget.Size = new Size(125, 12);
            this.lblCopyTarget.TabIndex = 6;
            this.lblCopyTarget.Text = "写入目标(U盘/TF卡):";

            this.txtCopyTarget.Location = new Point(150, 82);
            this.txtCopyTarget.Name = "txtCopyTarget";
            this.txtCopyTarget.ReadOnly = true;
            this.txtCopyTarget.Size = new Size(250, 21);
            this.txtCopyTarget.TabIndex = 7;

            this.btnSelectCopyTarget.Location = new Point(410, 80);
            this.btnSelectCopyTarget.Name = "btnSelectCopyTarget";
            this.btnSelectCopyTarget.Size = new Size(30, 25);
            this.btnSelectCopyTarget.TabIndex = 8;
            this.btnSelectCopyTarget.Text = "...";
            this.btnSelectCopyTarget.UseVisualStyleBackColor = true;
            this.btnSelectCopyTarget.Click += new System.EventHandler(this.btnSelectCopyTarget_Click);

            this.btnStartCopy.Location = new Point(15, 120);
            this.btnStartCopy.Name = "btnStartCopy";
            this.btnStartCopy.Size = new Size(200, 40);
            this.btnStartCopy.TabIndex = 9;
            this.btnStartCopy.Text = "跨盘复制：按顺序写入目标盘";
            this.btnStartCopy.UseVisualStyleBackColor = true;
            this.btnStartCopy.Click += new System.EventHandler(this.btnStartCopy_Click);

            this.lblCopyStatus.AutoSize = true;
            this.lblCopyStatus.Location = new Point(15, 172);
            this.lblCopyStatus.Name = "lblCopyStatus";
            this.lblCopyStatus.Size = new Size(89, 12);
            this.lblCopyStatus.TabIndex = 10;
            this.lblCopyStatus.Text = "状态: 准备就绪";

            this.progressBarCopy.Location = new Point(120, 170);
            this.progressBarCopy.Name = "progressBarCopy";
            this.progressBarCopy.Size = new Size(760, 18);
            this.progressBarCopy.TabIndex = 11;

            // statusStrip1
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
            this.lblStatus,
            this.progressBar1});
            this.statusStrip1.Location = new Point(0, 500);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new Size(900, 25);
            this.statusStrip1.TabIndex = 2;

            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(32, 20);
            this.lblStatus.Text = "就绪";

            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(200, 19);
            this.progressBar1.Style = ProgressBarStyle.Continuous;

            // Form1
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(900, 525);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "团团音频批量报幕程序 - v 1.6";
            this.FormClosed += new FormClosedEventHandler(this.Form1_FormClosed);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);

            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanelLists.ResumeLayout(false);
            this.groupBoxInput.ResumeLayout(false);
            this.groupBoxOutput.ResumeLayout(false);
            this.panelListButtons.ResumeLayout(false);
            this.tabControlFeatures.ResumeLayout(false);
            this.tabPageAnnounce.ResumeLayout(false);
            this.tabPageAnnounce.PerformLayout();
            this.tabPageMergeSplit.ResumeLayout(false);
            this.tabPageMergeSplit.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSplitValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSplitFadeDuration)).EndInit();
            this.tabPageIntroOutro.ResumeLayout(false);
            this.tabPageIntroOutro.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numIntroFadeDuration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numOutroFadeDuration)).EndInit();
            this.tabPageTFCard.ResumeLayout(false);
            this.tabPageTFCard.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
#endregion
    }
}
