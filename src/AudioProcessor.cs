/*
 * Turns an input audio file into an announced copy. A spoken TTS announcement, built from the
 * settings and details of the file, is placed before or after the audio, and an optional spoken
 * watermark is looped underneath the audio. The result is written as a temporary WAV and then
 * handed to lame.exe, flac.exe or a plain copy for the final format. Every input stream passes
 * through GetStandardizedProvider so the pieces share one sample rate and channel count before
 * they are mixed or concatenated. Two standalone builders reuse the same TTS, WAV-writing and
 * encoder helpers to make a clip from text alone, and all temporary files live in a Temp folder
 * under the application directory and are deleted in finally blocks.
 */
using System;
using System.IO;
using System.Speech.Synthesis;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System.Collections.Generic;

namespace Mp3Announcer
{
    public static class AudioProcessor
    {
        /// <summary>
        /// Guards GenerateTTS so that only one synthesis runs at a time across all concurrent jobs
        /// that use this static class.
        /// </summary>
        private static readonly object _ttsLock = new object();
        /// <summary>
        /// Indexed by digit value 0–9; NumberToChinese relies on this order.
        /// </summary>
        private static readonly string[] ChineseDigits = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };

        /// <summary>
        /// Rounds to whole seconds and names only the non-zero hour, minute and second parts:
        /// 3725.4 rounds to 3725, giving h=1, m=2, s=5 and "一小时二分五秒", while 3600 gives only "一小时".
        /// </summary>
        public static string FormatDurationChinese(double totalSeconds)
        {
            int total = (int)Math.Round(totalSeconds);
            int h = total / 3600;
            int m = (total % 3600) / 60;
            int s = total % 60;
            
            string res = "";
            if (h > 0) res += NumberToChinese(h) + "小时";
            if (m > 0) res += NumberToChinese(m) + "分";
            // Zero seconds are spoken only when nothing came before, so 0.3 seconds rounds to 0
            // and yields "零秒" rather than an empty string.
            if (s > 0 || res == "") res += NumberToChinese(s) + "秒";
            
            return res;
        }
        
        /// <summary>
        /// Spells 0–99 in Chinese numerals: 15 becomes "十五", 30 becomes "三十" and 42 becomes "四十二".
        /// Negatives give an empty string, and 100 or more falls back to Arabic digits, so 120
        /// hours reads "120小时".
        /// </summary>
        private static string NumberToChinese(int num)
        {
            if (num < 0) return "";
            if (num < 10) return ChineseDigits[num];
            if (num < 20) {
                if (num == 10) return "十";
                return "十" + ChineseDigits[num % 10];
            }
            if (num < 100) {
                int tens = num / 10;
                int ones = num % 10;
                return ChineseDigits[tens] + "十" + (ones > 0 ? ChineseDigits[ones] : "");
            }
            return num.ToString();
        }

        /// <summary>
        /// Runs the whole pipeline on a thread-pool thread and returns the path of the written
        /// output. Progress runs 0–95 while the mix is written, 96 once it is on disk, and 100
        /// after encoding. When inputDurationSeconds is positive it is the length announced;
        /// otherwise the decoded length is used. Cancellation is checked between stages, inside the
        /// write loop and while an encoder runs, and surfaces as OperationCanceledException.
        /// </summary>
        public static async Task<string> ProcessAudioAsync(string inputFile, string outputFolder, AppSettings config, string ttsAnnouncementText, string filePrefixSequence, double inputDurationSeconds = 0, IProgress<int> progress = null, CancellationToken token = default)
        {
            return await Task.Run(() =>
            {
                // 确保临时目录存在
                string tempFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
                // CreateDirectory does nothing when the folder already exists, so every call can
                // run it.
                Directory.CreateDirectory(tempFolder);

                string inputExtension = Path.GetExtension(inputFile).ToLower();
                string baseName = Path.GetFileNameWithoutExtension(inputFile);

                // 1. 确定输出格式和文件名
                string outputExt;
                // Values 1 to 3 choose a fixed format. Any other value keeps the input's
                // extension, which is lower-cased; an input that no encoder below writes gets MP3.
                switch (config.ExportFormat)
                {
                    case 1: outputExt = ".mp3"; break;
                    case 2: outputExt = ".wav"; break;
                    case 3: outputExt = ".flac"; break;
                    default: outputExt = inputExtension == ".wav" || inputExtension == ".flac" ? inputExtension : ".mp3"; break;
                }

                string prefix = filePrefixSequence;
                string newBaseName;
                // With prefix "003" and input "song.wav": format 1 gives "song", 2 gives "003",
                // and any other value gives "003 song", each followed by outputExt.
                if (config.FileNamingFormat == 1) // 原文件名
                {
                    newBaseName = baseName;
                }
                else if (config.FileNamingFormat == 2) // 时序序号
                {
                    newBaseName = prefix;
                }
                else // 时序序号 + 原文件名
                {
                    newBaseName = prefix + " " + baseName;
                }

                string outputFile = Path.Combine(outputFolder, newBaseName + outputExt);

                // 2. 生成文本 播报文本
                string ttsText = "";
                // Preset index 9 suppresses the spoken announcement: ttsText stays empty, the
                // duration text below is skipped too, and no announcement clip is generated,
                // though a watermark still can be.
                if (config.AnnouncementPresetIndex != 9)
                {
                    if (!string.IsNullOrWhiteSpace(config.CustomAnnouncement))
                    {
                        // The trailing space separates the custom text from the per-file
                        // announcement that follows.
                        ttsText += config.CustomAnnouncement + " ";
                    }
                    ttsText += ttsAnnouncementText;

                    if (config.AnnounceExtension)
                        ttsText += " 点 " + outputExt.TrimStart('.');
                    
                    if (config.AnnounceAttribute)
                    {
                        // Only the first comma-separated tag is spoken, so "Rock,Pop" gives
                        // "Rock"; AttributeText is used only when AttributeTags is blank.
                        string selTag = !string.IsNullOrWhiteSpace(config.AttributeTags) ? config.AttributeTags.Split(',')[0] : config.AttributeText;
                        if (!string.IsNullOrWhiteSpace(selTag))
                            ttsText += "，流派：" + selTag;
                    }
                }

                // 3. 准备生成资源
                var resources = new List<IDisposable>();
                // Null means no clip was generated; the finally block deletes only non-null paths.
                string ttsPath = null;
                string watermarkTtsPath = null;
                // GUID-based names keep concurrent jobs from sharing a temp file.
                string mixedWavPath = Path.Combine(tempFolder, Guid.NewGuid().ToString() + "_mixed.wav");

                try
                {
                    // 读取输入音频文件
                    WaveStream inputReader;
                    // MediaFoundationReader is tried first; if it throws for any reason, the file
                    // is opened as a plain WAV, and an exception from that second attempt ends the
                    // job.
                    try {
                        inputReader = new MediaFoundationReader(inputFile);
                    } catch {
                        inputReader = new WaveFileReader(inputFile);
                    }
                    // Every reader goes into resources so the finally block disposes it even if a
                    // later step throws.
                    resources.Add(inputReader);

                    double totalDuration = inputReader.TotalTime.TotalSeconds;
                    int sampleRate = inputReader.WaveFormat.SampleRate;
                    // A WAV export with a chosen sample rate is resampled to it.
                    if (config.ExportFormat == 2 && config.Mp3SampleRate > 0) sampleRate = config.Mp3SampleRate;
                    // SmallSpeakerMode 强制设置为单声道
                    int channels = config.SmallSpeakerMode ? 1 : inputReader.WaveFormat.Channels;
                    
                    int inputBits = inputReader.WaveFormat.BitsPerSample;
                    // Formats that report no bit depth fall back to 16, which selects 16-bit
                    // output unless a WAV export overrides it.
                    if (inputBits <= 0) inputBits = 16;

                    // 如果生成综合报幕时长，并且此时还没有设置前面测量好的准确数据
                    if (config.AnnounceDuration && inputDurationSeconds <= 0 && totalDuration > 0)
                    {
                        // When the caller supplied no length, the decoded length becomes the
                        // announced one; 185.6 s rounds to 186 and is announced as "三分六秒".
                        inputDurationSeconds = totalDuration;
                        if(config.AnnouncementPresetIndex != 9) ttsText += "，时长：" + FormatDurationChinese(inputDurationSeconds);
                    }
                    else if (config.AnnounceDuration && inputDurationSeconds > 0 && config.AnnouncementPresetIndex != 9)
                    {
                        ttsText += "，时长：" + FormatDurationChinese(inputDurationSeconds);
                    }

                    // 创建 TTS
                    if (!string.IsNullOrWhiteSpace(ttsText))
                    {
                        // Built only after the duration text is appended, so the clip includes it.
                        ttsPath = GenerateTTS(ttsText, tempFolder, config);
                    }

                    // 创建水印 TTS
                    if (config.EnableWatermark)
                    {
                        // Without watermark text, the input file name without its extension is
                        // spoken.
                        string wText = string.IsNullOrWhiteSpace(config.WatermarkText) ? baseName : config.WatermarkText;
                        watermarkTtsPath = GenerateTTS(wText, tempFolder, config);
                    }

                    // 确定编码比特率
                    int targetBitrate = 320;
                    
                    // SmallSpeakerMode 强制降采样为 64kbps
                    if (config.SmallSpeakerMode) targetBitrate = 64;
                    else if (inputExtension == ".mp3" && totalDuration > 0) 
                    {
                        // Estimates the source bitrate from file size: 4,000,000 bytes over 200 s
                        // is 32,000,000 bits / 200 / 1000 = 160 kbps, then clamped to 32–320.
                        targetBitrate = (int)Math.Round((new FileInfo(inputFile).Length * 8.0) / totalDuration / 1000.0);
                        if (targetBitrate < 32) targetBitrate = 32;
                        if (targetBitrate > 320) targetBitrate = 320;
                    }

                    // Checked here because TTS generation and reader setup do not observe the
                    // token.
                    token.ThrowIfCancellationRequested();

                    // 创建主音频的 Provider (底层)
                    ISampleProvider mainMixerProvider = GetStandardizedProvider(inputReader, sampleRate, channels);

                    // 如果有水印，将其叠加 (叠加层)
                    if (watermarkTtsPath != null)
                    {
                        WaveStream wReader = new WaveFileReader(watermarkTtsPath);
                        resources.Add(wReader);
                        
                        var wProvider = GetStandardizedProvider(wReader, sampleRate, channels);
                        // WatermarkVolume is a percentage, so 30 scales samples by 0.3; the loop
                        // repeats the clip with WatermarkIntervalSec seconds of silence between
                        // repeats.
                        var wLoop = new WatermarkLoopProvider(new VolumeSampleProvider(wProvider) { Volume = config.WatermarkVolume / 100f }, config.WatermarkIntervalSec);
                        
                        // 混音：将 wLoop 叠加在 mainMixerProvider 之上
                        mainMixerProvider = new MainMixerProvider(mainMixerProvider, wLoop);
                    }

                    // 标准化播报音频和主音频，生成最终音频序列
                    if (ttsPath != null)
                    {
                        WaveStream ttsReader = new WaveFileReader(ttsPath);
                        resources.Add(ttsReader);
                        totalDuration += ttsReader.TotalTime.TotalSeconds; // 覆盖不影响，只计算大概长度

                        var ttsProvider = GetStandardizedProvider(ttsReader, sampleRate, channels);

                        // The watermark was mixed into mainMixerProvider before this point, so it
                        // covers only the original audio and never the announcement.
                        if (config.AppendContent) // 追加内容 (原音频 + 播报)
                        {
                            mainMixerProvider = new ConcatenatingSampleProvider(new[] { mainMixerProvider, ttsProvider });
                        }
                        else // 添加在前 (播报 + 原音频)
                        {
                            mainMixerProvider = new ConcatenatingSampleProvider(new[] { ttsProvider, mainMixerProvider });
                        }
                    }

                    // 转换位深到 WaveProvider 供 WaveFileWriter 使用
                    IWaveProvider finalWaveProvider;
                    // Output bit depth follows the input, or the WAV bit depth setting for a WAV
                    // export. 24 stays 24-bit PCM, 32 becomes 32-bit IEEE float (24-bit PCM for
                    // FLAC, which cannot encode float), and everything else becomes 16-bit PCM.
                    if (config.ExportFormat == 2) inputBits = GetTargetWavBitDepth(config);
                    if (inputBits == 32 && outputExt == ".flac") inputBits = 24;
                    if (inputBits == 24) finalWaveProvider = new SampleToWaveProvider24(mainMixerProvider);
                    else if (inputBits == 32) finalWaveProvider = new SampleToWaveProvider(mainMixerProvider);
                    else finalWaveProvider = new SampleToWaveProvider16(mainMixerProvider);

                    token.ThrowIfCancellationRequested();
                    // Expected output size for progress: total seconds (input plus announcement)
                    // times bytes per second, so 200 s of 16-bit stereo at 44.1 kHz is 200 ×
                    // 176,400 = 35,280,000 bytes.
                    long totalBytesMixed = (long)(totalDuration * finalWaveProvider.WaveFormat.AverageBytesPerSecond);

                    // 写入到 mixedWavPath
                    using (WaveFileWriter writer = new WaveFileWriter(mixedWavPath, finalWaveProvider.WaveFormat))
                    {
                        // Holds one second of output per read, so the cancellation check inside
                        // the loop runs about once per second of audio.
                        byte[] buffer = new byte[finalWaveProvider.WaveFormat.AverageBytesPerSecond];
                        int read;
                        long bytesWrittenTotal = 0;
                        int lastPct = -1;

                        while ((read = finalWaveProvider.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            token.ThrowIfCancellationRequested();
                            writer.Write(buffer, 0, read);
                            bytesWrittenTotal += read;

                            if (totalBytesMixed > 0 && progress != null)
                            {
                                // Writing maps onto 0–95%: 17,640,000 of 35,280,000 bytes reports
                                // 47. The cap covers an estimate that comes out short, and a
                                // percentage is reported only when it changes.
                                int pct = (int)((bytesWrittenTotal * 95.0) / totalBytesMixed);
                                if (pct > 95) pct = 95;
                                if (pct != lastPct)
                                {
                                    progress.Report(pct);
                                    lastPct = pct;
                                }
                            }
                        }
                    }

                    // 释放底层流，确保 LAME 这三方工具能读取文件
                    foreach (var res in resources) res.Dispose();
                    // Cleared so that the finally block does not dispose the same readers again.
                    resources.Clear();
                    
                    token.ThrowIfCancellationRequested();
                    // 96 marks the mix as written; the encoders report nothing until they finish.
                    if (progress != null) progress.Report(96);

                    if (outputExt == ".mp3")
                    {
                        string args = GetLameArgs(config, mixedWavPath, outputFile, targetBitrate);
                        // RunEncoder throws on a non-zero exit code or on cancellation, so a
                        // failed encode never reaches the 100% report.
                        RunEncoder("lame.exe", args, token);
                        
                        // 处理 MP3Gain
                        if (config.EnableMp3Gain)
                        {
                            // Runs on the finished outputFile, so it has to follow LAME.
                            RunEncoder("mp3gain.exe", $"/r /c /k /q /d 7 \"{outputFile}\"", token);
                        }
                    }
                    else if (outputExt == ".flac")
                    {
                        string args = GetFlacArgs(config, mixedWavPath, outputFile);
                        RunEncoder("flac.exe", args, token);
                    }
                    else if (outputExt == ".wav")
                    {
                        // The temp mix already has the target format, so WAV output is a copy that
                        // overwrites any existing file.
                        File.Copy(mixedWavPath, outputFile, true);
                    }

                    // 进度报告 100%
                    if (progress != null) progress.Report(100);
                    // The finally block still runs after this return and deletes the temp files.
                    return outputFile;
                }
                finally
                {
                    // Runs on success and failure alike; on success the list was already emptied.
                    foreach (var res in resources) res.Dispose();
                    if (ttsPath != null && File.Exists(ttsPath)) File.Delete(ttsPath);
                    if (watermarkTtsPath != null && File.Exists(watermarkTtsPath)) File.Delete(watermarkTtsPath);
                    // The mixed file is deleted even if it was only partly written.
                    if (File.Exists(mixedWavPath)) File.Delete(mixedWavPath);
                }
            });
        }

        // ========== 独立生成的功能 ==========
        public static async Task CreateStandaloneIntroAsync(string outputPath, string text, AppSettings config, CancellationToken token, IProgress<int> progress = null)
        {
            // Speaks text into a standalone clip at 44.1 kHz and 16 bits, in stereo or, in
            // small-speaker mode, mono. Progress runs 0–95 while writing, 96 after, then 100. An
            // .mp3 path is encoded by LAME with 128 kbps as the --abr fallback, followed by
            // MP3Gain when it is enabled.
            await Task.Run(() =>
            {
                string tempFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
                Directory.CreateDirectory(tempFolder);

                string ttsPath = null;
                string mixedWavPath = Path.Combine(tempFolder, Guid.NewGuid().ToString() + "_intro.wav");
                var resources = new List<IDisposable>();

                try
                {
                    ttsPath = GenerateTTS(text, tempFolder, config);
                    WaveStream ttsReader = new WaveFileReader(ttsPath);
                    resources.Add(ttsReader);

                    // The format is fixed rather than taken from an input, since this clip has no
                    // input audio.
                    int channels = config.SmallSpeakerMode ? 1 : 2;
                    int sampleRate = 44100;
                    IWaveProvider finalWaveProvider = new SampleToWaveProvider16(GetStandardizedProvider(ttsReader, sampleRate, channels));
                    
                    // Progress uses the clip's own length, so a 4 s clip at 44.1 kHz stereo 16-bit
                    // expects 4 × 176,400 = 705,600 bytes.
                    long totalBytesOut = (long)(ttsReader.TotalTime.TotalSeconds * finalWaveProvider.WaveFormat.AverageBytesPerSecond);

                    using (WaveFileWriter writer = new WaveFileWriter(mixedWavPath, finalWaveProvider.WaveFormat))
                    {
                        byte[] buffer = new byte[finalWaveProvider.WaveFormat.AverageBytesPerSecond];
                        int read;
                        long bytesWrittenTotal = 0;
                        int lastPct = -1;
                        while ((read = finalWaveProvider.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            token.ThrowIfCancellationRequested();
                            writer.Write(buffer, 0, read);
                            bytesWrittenTotal += read;

                            if (totalBytesOut > 0 && progress != null)
                            {
                                int pct = (int)((bytesWrittenTotal * 95.0) / totalBytesOut);
                                if (pct > 95) pct = 95;
                                if (pct != lastPct)
                                {
                                    progress.Report(pct);
                                    lastPct = pct;
                                }
                            }
                        }
                    }

                    foreach (var res in resources) res.Dispose();
                    resources.Clear();
                    if (progress != null) progress.Report(96);

                    if (Path.GetExtension(outputPath).ToLower() == ".mp3")
                    {
                        string args = GetLameArgs(config, mixedWavPath, outputPath, 128);
                        RunEncoder("lame.exe", args, token);
                        if (config.EnableMp3Gain) RunEncoder("mp3gain.exe", $"/r /c /k /q /d 7 \"{outputPath}\"", token);
                        if (progress != null) progress.Report(100);
                    }
                    else
                    {
                        // Any non-.mp3 extension, .flac included, receives the WAV mix bytes under
                        // that name.
                        File.Copy(mixedWavPath, outputPath, true);
                        if (progress != null) progress.Report(100);
                    }
                }
                finally
                {
                    foreach (var res in resources) res.Dispose();
                    if (ttsPath != null && File.Exists(ttsPath)) File.Delete(ttsPath);
                    if (File.Exists(mixedWavPath)) File.Delete(mixedWavPath);
                }
            });
        }

        /// <summary>
        /// Same as the intro builder, but it also encodes .flac, never runs MP3Gain and reports
        /// progress only at 80 and 100.
        /// </summary>
        public static async Task GenerateStandaloneAnnouncementAsync(string outputPath, string announcementText, AppSettings config, IProgress<int> progress = null, CancellationToken token = default)
        {
            await Task.Run(() =>
            {
                string tempFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
                Directory.CreateDirectory(tempFolder);

                string ttsPath = null;
                string mixedWavPath = Path.Combine(tempFolder, Guid.NewGuid().ToString() + "_announce.wav");
                var resources = new List<IDisposable>();

                try
                {
                    ttsPath = GenerateTTS(announcementText, tempFolder, config);
                    WaveStream ttsReader = new WaveFileReader(ttsPath);
                    resources.Add(ttsReader);

                    int channels = config.SmallSpeakerMode ? 1 : 2;
                    int sampleRate = 44100;
                    IWaveProvider finalWaveProvider = new SampleToWaveProvider16(GetStandardizedProvider(ttsReader, sampleRate, channels));

                    using (WaveFileWriter writer = new WaveFileWriter(mixedWavPath, finalWaveProvider.WaveFormat))
                    {
                        byte[] buffer = new byte[finalWaveProvider.WaveFormat.AverageBytesPerSecond];
                        int read;
                        while ((read = finalWaveProvider.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            token.ThrowIfCancellationRequested();
                            writer.Write(buffer, 0, read);
                        }
                    }

                    foreach (var res in resources) res.Dispose();
                    resources.Clear();
                    if (progress != null) progress.Report(80);

                    if (Path.GetExtension(outputPath).ToLower() == ".mp3")
                    {
                        string args = GetLameArgs(config, mixedWavPath, outputPath, 128);
                        RunEncoder("lame.exe", args, token);
                    }
                    else if (Path.GetExtension(outputPath).ToLower() == ".flac")
                    {
                        // FLAC output uses the same compression setting as full jobs, through
                        // GetFlacArgs.
                        RunEncoder("flac.exe", GetFlacArgs(config, mixedWavPath, outputPath), token);
                    }
                    else
                    {
                        // Any other extension receives the WAV mix unchanged.
                        File.Copy(mixedWavPath, outputPath, true);
                    }
                    if (progress != null) progress.Report(100);
                }
                finally
                {
                    foreach (var res in resources) res.Dispose();
                    if (ttsPath != null && File.Exists(ttsPath)) File.Delete(ttsPath);
                    if (File.Exists(mixedWavPath)) File.Delete(mixedWavPath);
                }
            });
        }

        // ========== 内部底层辅助方法 ==========

        public static ISampleProvider GetStandardizedProvider(WaveStream reader, int targetSampleRate, int targetChannels)
        {
            // Converts a reader to float samples, then fixes the channel count, then the sample
            // rate. Only mono-to-stereo and multi-channel-to-mono are handled; any other mismatch,
            // such as 6 channels to 2, passes through unchanged. Resampling comes last, so it
            // works on the already converted channel layout.
            ISampleProvider provider;
            // Extensible formats take the PCM path and are chosen by bit depth; other bit depths
            // and other encodings use NAudio's general ToSampleProvider conversion.
            if (reader.WaveFormat.Encoding == WaveFormatEncoding.Pcm || reader.WaveFormat.Encoding == WaveFormatEncoding.Extensible)
            {
                if (reader.WaveFormat.BitsPerSample == 8) provider = new Pcm8BitToSampleProvider(reader);
                else if (reader.WaveFormat.BitsPerSample == 16) provider = new Pcm16BitToSampleProvider(reader);
                else if (reader.WaveFormat.BitsPerSample == 24) provider = new Pcm24BitToSampleProvider(reader);
                else if (reader.WaveFormat.BitsPerSample == 32) provider = new Pcm32BitToSampleProvider(reader);
                else provider = reader.ToSampleProvider();
            }
            else if (reader.WaveFormat.Encoding == WaveFormatEncoding.IeeeFloat)
            {
                provider = new WaveToSampleProvider(reader);
            }
            else
            {
                provider = reader.ToSampleProvider();
            }

            if (provider.WaveFormat.Channels != targetChannels)
            {
                if (targetChannels == 2 && provider.WaveFormat.Channels == 1)
                    provider = new MonoToStereoSampleProvider(provider);
                else if (targetChannels == 1 && provider.WaveFormat.Channels >= 2)
                    provider = new StereoToMonoMixerProvider(provider);
            }

            if (provider.WaveFormat.SampleRate != targetSampleRate)
            {
                // Only the rate changes here, so a 22,050 Hz announcement becomes 44,100 Hz to
                // match the main audio.
                provider = new WdlResamplingSampleProvider(provider, targetSampleRate);
            }

            return provider;
        }


        // 立体声降为单声道
        private class StereoToMonoMixerProvider : ISampleProvider
        {
            private readonly ISampleProvider _source;
            public WaveFormat WaveFormat { get; }

            public StereoToMonoMixerProvider(ISampleProvider source)
            {
                _source = source;
                // Output is one float channel at the source rate, because the averaged values are
                // floats.
                WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(source.WaveFormat.SampleRate, 1);
            }

            /// <summary>
            /// Requests count frames' worth of source samples and averages each frame, so a stereo
            /// frame (0.4, 0.2) becomes 0.3. It returns one sample per source frame, so count is
            /// measured in output samples, and a new source buffer is allocated on every call.
            /// </summary>
            public int Read(float[] buffer, int offset, int count)
            {
                int sourceNeeded = count * _source.WaveFormat.Channels;
                float[] sourceBuffer = new float[sourceNeeded];
                int read = _source.Read(sourceBuffer, 0, sourceNeeded);
                int outCount = 0;

                for (int i = 0; i < read; i += _source.WaveFormat.Channels)
                {
                    float sum = 0;
                    for (int c = 0; c < _source.WaveFormat.Channels; c++)
                        sum += sourceBuffer[i + c];
                    
                    buffer[offset + outCount++] = sum / _source.WaveFormat.Channels;
                }
                return outCount;
            }
        }

        // 水印 TTS 定时播放循环
        private class WatermarkLoopProvider : ISampleProvider
        {
            /// <summary>
            /// The whole watermark clip, decoded once in the constructor and replayed from memory.
            /// </summary>
            private readonly float[] _audioData;
            /// <summary>
            /// Silence length in samples across every channel: 10 s at 44.1 kHz stereo is 10 ×
            /// 44,100 × 2 = 882,000.
            /// </summary>
            private readonly int _silenceSamples;
            /// <summary>
            /// Offset within the current phase, either the clip or the silence; it is reset to 0 at
            /// each switch.
            /// </summary>
            private int _position;
            private bool _inSilence;

            public WaveFormat WaveFormat { get; }

            /// <summary>
            /// Drains the source completely, one second of samples at a time, so the source must be
            /// finite.
            /// </summary>
            public WatermarkLoopProvider(ISampleProvider source, int silenceSeconds)
            {
                WaveFormat = source.WaveFormat;
                
                var list = new List<float>();
                float[] buffer = new float[WaveFormat.SampleRate * WaveFormat.Channels];
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < read; i++) list.Add(buffer[i]);
                }
                _audioData = list.ToArray();

                _silenceSamples = silenceSeconds * WaveFormat.SampleRate * WaveFormat.Channels;
                _position = 0;
                _inSilence = false;
            }

            /// <summary>
            /// Alternates clip and silence without end and fills the full count on every call, so
            /// it never ends the mix itself; MainMixerProvider stops when the main track does. With
            /// a zero interval the silence phase copies nothing and the clip repeats back to back.
            /// </summary>
            public int Read(float[] buffer, int offset, int count)
            {
                int outCount = 0;
                while (outCount < count)
                {
                    if (_inSilence)
                    {
                        int toCopy = Math.Min(count - outCount, _silenceSamples - _position);
                        Array.Clear(buffer, offset + outCount, toCopy);
                        outCount += toCopy;
                        _position += toCopy;
                        
                        if (_position >= _silenceSamples)
                        {
                            _inSilence = false;
                            _position = 0;
                        }
                    }
                    else
                    {
                        if (_audioData.Length == 0) return count; // 防止死循环

                        int toCopy = Math.Min(count - outCount, _audioData.Length - _position);
                        Array.Copy(_audioData, _position, buffer, offset + outCount, toCopy);
                        outCount += toCopy;
                        _position += toCopy;
                        
                        if (_position >= _audioData.Length)
                        {
                            _inSilence = true;
                            _position = 0;
                        }
                    }
                }
                return outCount;
            }
        }

        // 主音轨混合背景音轨（一直循环直到主音轨结束）
        private class MainMixerProvider : ISampleProvider
        {
            private readonly ISampleProvider _main;
            private readonly ISampleProvider _background;
            
            public WaveFormat WaveFormat => _main.WaveFormat;

            public MainMixerProvider(ISampleProvider main, ISampleProvider background)
            {
                _main = main;
                _background = background;
            }

            /// <summary>
            /// Reads the main track into the caller's buffer first, then the same number of
            /// background samples, and adds them sample by sample, clamping to ±1 so that 0.8 + 0.5
            /// = 1.3 becomes 1. The main track decides the length: once it returns 0 the mix ends,
            /// even though the background never does.
            /// </summary>
            public int Read(float[] buffer, int offset, int count)
            {
                int mainRead = _main.Read(buffer, offset, count);
                if (mainRead == 0) return 0;

                float[] bgBuffer = new float[mainRead];
                int bgRead = _background.Read(bgBuffer, 0, mainRead);
                
                for (int i = 0; i < bgRead; i++)
                {
                    buffer[offset + i] += bgBuffer[i];
                    
                    // Simple Clipping
                    if (buffer[offset + i] > 1f) buffer[offset + i] = 1f;
                    if (buffer[offset + i] < -1f) buffer[offset + i] = -1f;
                }
                return mainRead;
            }
        }

        /// <summary>
        /// Builds LAME's command line. Small-speaker mode always gives mono at 64 kbps and ignores
        /// the other MP3 settings. Otherwise, Mp3BitrateKbps above 0 gives a constant bitrate with
        /// -b; if not, fallbackBitrateKbps is used as an average bitrate with --abr. Paths are
        /// quoted so that spaces survive.
        /// </summary>
        public static string GetLameArgs(AppSettings config, string inputWav, string outputMp3, int fallbackBitrateKbps)
        {
            if (config.SmallSpeakerMode)
            {
                return $"-m m -b 64 \"{inputWav}\" \"{outputMp3}\"";
            }

            string bitrateCmd;
            if (config.Mp3BitrateKbps > 0) {
                bitrateCmd = $"-b {config.Mp3BitrateKbps}";
            } else {
                bitrateCmd = $"--abr {fallbackBitrateKbps}";
            }
            
            string resampleCmd = "";
            if (config.Mp3SampleRate > 0)
            {
                // LAME takes the rate in kHz, so 44100 becomes "44.1" and 48000 becomes "48"; the
                // invariant culture keeps the decimal point from turning into a comma in some
                // locales.
                resampleCmd = " --resample " + (config.Mp3SampleRate / 1000.0).ToString(CultureInfo.InvariantCulture);
            }
            return $"{bitrateCmd}{resampleCmd} \"{inputWav}\" \"{outputMp3}\"";
        }

        /// <summary>
        /// A level outside 0–8 falls back to 5, so 9 and -1 both give "-5"; the output path follows
        /// -o.
        /// </summary>
        public static string GetFlacArgs(AppSettings config, string inputWav, string outputFlac)
        {
            // 压缩级别 0-8，0最快，8最猛
            int finalLvl = config.FlacCompression; 
            if (finalLvl < 0 || finalLvl > 8) finalLvl = 5;
            
            return $"-{finalLvl} \"{inputWav}\" -o \"{outputFlac}\"";
        }

        /// <summary>
        /// Maps the stored choice to bits: 1 gives 24, 2 gives 32, and any other value gives 16.
        /// </summary>
        public static int GetTargetWavBitDepth(AppSettings config)
        {
            switch (config.WavBitDepth)
            {
                case 1: return 24;
                case 2: return 32;
                default: return 16;
            }
        }

        /// <summary>
        /// Writes speech for text to a new GUID-named WAV in tempFolder and returns its path; the
        /// caller must delete the file. A voice that cannot be selected is rethrown with its name
        /// in the message. SpeechSynthesizer throws when Rate is outside -10..10 or Volume is
        /// outside 0..100.
        /// </summary>
        private static string GenerateTTS(string text, string tempFolder, AppSettings config)
        {
            lock (_ttsLock)
            {
                string wavPath = Path.Combine(tempFolder, Guid.NewGuid().ToString() + ".wav");
                using (var synthesizer = new SpeechSynthesizer())
                {
                    if (!string.IsNullOrEmpty(config.VoiceName))
                    {
                        try {
                            synthesizer.SelectVoice(config.VoiceName);
                        } catch (Exception ex) {
                            throw new Exception($"无法应用所选语音 '{config.VoiceName}'，请检查系统语音包。详情: {ex.Message}");
                        }
                    }
                    synthesizer.Rate = config.VoiceRate;
                    synthesizer.Volume = config.VoiceVolume;
                    synthesizer.SetOutputToWaveFile(wavPath);
                    // Speak is synchronous, so the path is returned only after synthesis has
                    // finished.
                    synthesizer.Speak(text);
                }
                return wavPath;
            }
        }

        /// <summary>
        /// Runs a tool from the data folder under the application directory and waits for it to
        /// exit. It throws if the tool is missing, if the job was cancelled, or if the tool exits
        /// with a non-zero code, and the failure message carries everything the tool wrote to
        /// standard error.
        /// </summary>
        public static void RunEncoder(string exeName, string args, CancellationToken token = default)
        {
            string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", exeName);
            if (!File.Exists(exePath)) throw new FileNotFoundException($"找不到 {exeName}，请检查程序依赖释放是否成功！");
            
            var startInfo = new System.Diagnostics.ProcessStartInfo(exePath, args)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            
            using (var proc = new System.Diagnostics.Process { StartInfo = startInfo })
            {
                var errorLog = new System.Text.StringBuilder();
                proc.ErrorDataReceived += (sender, e) => {
                    if (!string.IsNullOrEmpty(e.Data)) errorLog.AppendLine(e.Data);
                };
                // Standard output is read and discarded; both streams are drained asynchronously
                // so a tool that writes a lot cannot stall on a full pipe.
                proc.OutputDataReceived += (sender, e) => { };
                
                proc.Start();
                proc.BeginErrorReadLine();
                proc.BeginOutputReadLine();
                
                // Cancellation kills the process, which makes WaitForExit return; errors from
                // killing a process that has just exited are ignored.
                using (token.Register(() => {
                    try { if (!proc.HasExited) proc.Kill(); } catch { }
                }))
                {
                    proc.WaitForExit();
                }
                
                // Cancellation is checked before the exit code, so a killed encoder is reported as
                // cancelled rather than as failed.
                if (token.IsCancellationRequested) throw new OperationCanceledException($"已取消 {exeName} 的处理。");
                if (proc.ExitCode != 0) throw new Exception($"{exeName} 处理失败，退出码 {proc.ExitCode}。详情: {errorLog.ToString()}");
            }
        }
    }
}
