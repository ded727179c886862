/*
 * Holds user options as settable properties with defaults. The audio code reads the current
 * instance through ConfigManager.Current. It uses SmallSpeakerMode, ExportFormat, WavBitDepth and
 * EnableMp3Gain to choose the sample rate, channel count, target MP3 bitrate, intermediate WAV bit
 * depth and whether to run a gain pass after MP3 encoding.
 */
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Mp3Announcer
{
    public class AppSettings
    {
        /// <summary>
        /// The audio code only checks for 2, and only to choose the WAV bit depth and sample
        /// rate. The actual output format follows the output file's extension.
        /// </summary>
        public int ExportFormat { get; set; } = 0; // 2: WAV
        public int FileNamingFormat { get; set; } = 0;
        public int AnnouncementPresetIndex { get; set; } = 0;
        public bool AnnounceExtension { get; set; } = false;
        public string CustomSeparators { get; set; } = "_,-, ";
        public bool IndependentSubdirNum { get; set; } = false;
        public bool AppendContent { get; set; } = false;
        public string LastExportDirectory { get; set; } = "";
        public bool IsFirstRun { get; set; } = true;
        
        public int PostProcessAction { get; set; } = 2;
        public bool PromptClearListAfterProcess { get; set; } = true;

        public bool AnnounceSequence { get; set; } = false;
        public string AnnouncementTemplate { get; set; } = "";
        public int SequenceDigits { get; set; } = 3;
        public bool AddDirNum { get; set; } = false;
        public string CustomAnnouncement { get; set; } = "";
        /// <summary>
        /// When true, merging and intro/outro output are forced to 44100 Hz mono with a 64 kbps MP3
        /// target. Splitting uses only the 64 kbps target and keeps the source's own rate and
        /// channels.
        /// </summary>
        public bool SmallSpeakerMode { get; set; } = false;
        public bool StandaloneDirectoryIntro { get; set; } = false;
        public string WatermarkText { get; set; } = "";
        public int WatermarkIntervalSec { get; set; } = 30;
        public int WatermarkVolume { get; set; } = 50;
        /// <summary>
        /// When true, mp3gain.exe runs on each finished MP3 after lame.exe; other output extensions
        /// ignore it.
        /// </summary>
        public bool EnableMp3Gain { get; set; } = false;
        public bool EnableWatermark { get; set; } = false;
        
        // TTS Settings
        public string VoiceName { get; set; } = "";
        public int VoiceRate { get; set; } = 0;
        public int VoiceVolume { get; set; } = 100;
        
        public bool AnnounceDuration { get; set; } = false;
        public bool AnnounceAttribute { get; set; } = false;
        public string AttributeTags { get; set; } = "";
        public string AttributeText { get; set; } = "";
        public int AttributeLevel { get; set; } = 0;
        
        // Export Options
        public int GenerationMode { get; set; } = 0;
        public int Mp3BitrateKbps { get; set; } = 0;
        public int Mp3SampleRate { get; set; } = 0;
        /// <summary>
        /// Read only when ExportFormat is 2; any value other than 1 or 2 gives 16-bit.
        /// </summary>
        public int WavBitDepth { get; set; } = 0; // 0: 16-bit, 1: 24-bit, 2: 32-float
        public int FlacCompression { get; set; } = 5;
    }
}
