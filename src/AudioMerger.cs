/*
 * Merges, splits and wraps audio files. It decodes inputs with NAudio readers, builds a
 * sample-provider chain and writes an intermediate WAV to a Temp folder under the application
 * directory. That WAV is then encoded with lame.exe or flac.exe when the output extension is .mp3
 * or .flac, or copied for any other extension. Each public method does its blocking work inside
 * Task.Run, checks the cancellation token between blocks and reports progress from 0 to 90 while
 * writing WAV data, then 100 when finished. The merge and intro/outro paths also report 95 before
 * encoding. Finally blocks delete temp files and dispose readers. TrimmedSampleProvider,
 * TrackFaderSampleProvider and TakeSampleProvider cut a span of samples, apply linear fades and
 * cap a stream's length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System.Linq;

namespace Mp3Announcer
{
    public static class AudioMerger
    {
        /// <summary>
        /// mergeMode 0 concatenates tracks back to back, and any value other than 1 or 2 behaves
        /// the same. Mode 1 appends 3 seconds of silence after every track but the last. Mode 2
        /// trims leading and trailing silence from each track and overlaps neighbours by a 3-second
        /// crossfade. The output format follows the extension of outputFile.
        /// </summary>
        public static async System.Threading.Tasks.Task MergeAudioAsync(List<string> inputFiles, string outputFile, int mergeMode = 0, IProgress<int> progress = null, System.Threading.CancellationToken token = default)
        {


            // The decoding, file writing and external encoders run on a pool thread. Any
            // exception, including OperationCanceledException from the token checks, reaches the
            // caller when the task is awaited.
            await System.Threading.Tasks.Task.Run(() =>
            {
                AppSettings settings = ConfigManager.Current;
                string tempDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
                Directory.CreateDirectory(tempDir);
                // A GUID name keeps runs that share the Temp folder from overwriting each other's
                // intermediate file.
                string tempFile = Path.Combine(tempDir, Guid.NewGuid().ToString() + "_merged.wav");

                List<WaveStream> waves = new List<WaveStream>();
                List<ISampleProvider> providers = new List<ISampleProvider>();

                try
                {
                    // These defaults stand only when inputFiles is empty; otherwise the first file
                    // overrides them.
                    int targetSampleRate = 44100;
                    int targetChannels = 2;
                    int targetBitrateForMp3 = 256;
                    
                    if (inputFiles.Count > 0)
                    {
                        // The first file alone fixes the target rate, channel count and MP3
                        // bitrate for every track. It is opened in a separate reader that is
                        // disposed at once.
                        using (var r = new MediaFoundationReader(inputFiles[0]))
                        {
                            targetSampleRate = settings.SmallSpeakerMode ? 44100 : r.WaveFormat.SampleRate;
                            targetChannels = settings.SmallSpeakerMode ? 1 : r.WaveFormat.Channels;
                            if (settings.SmallSpeakerMode) targetBitrateForMp3 = 64;
                            else
                            {
                                long length = new FileInfo(inputFiles[0]).Length;
                                double seconds = r.TotalTime.TotalSeconds;
                                if (seconds > 0)
                                {
                                    // Average bitrate from file size and duration: a
                                    // 5,000,000-byte file lasting 200 s gives 40,000,000 bits /
                                    // 200 = 200,000 bit/s, which is 200 kbps. An uncompressed 44.1
                                    // kHz stereo 16-bit WAV works out near 1411 and is clamped to
                                    // 320.
                                    targetBitrateForMp3 = (int)Math.Round((length * 8.0 / seconds) / 1000.0);
                                    if (targetBitrateForMp3 < 32) targetBitrateForMp3 = 32;
                                    if (targetBitrateForMp3 > 320) targetBitrateForMp3 = 320;
                                }
                            }
                        }
                    }

                    for (int i = 0; i < inputFiles.Count; i++)
                    {
                        token.ThrowIfCancellationRequested();
                        string inputFile = inputFiles[i];
                        WaveStream waveReader;
                        try
                        {
                            // Media Foundation is tried first and the WAV reader is the fallback.
                            // If both fail, the exception ends the merge and the finally block
                            // disposes the readers already opened.
                            waveReader = new MediaFoundationReader(inputFile);
                        }
                        catch
                        {
                            waveReader = new WaveFileReader(inputFile);
                        }
                        
                        // The reader is recorded before it is wrapped, so it is disposed even if
                        // building the provider throws.
                        waves.Add(waveReader);

                        // The trim and crossfade math below treats the returned provider as
                        // delivering targetSampleRate and targetChannels.
                        ISampleProvider sampleProvider = AudioProcessor.GetStandardizedProvider(waveReader, targetSampleRate, targetChannels);
                        
                        providers.Add(sampleProvider);
                    }

                    ISampleProvider mergedProvider;
                    double estimatedTotalDuration = 0;

                    // Each track is read twice in this mode. The first pass reads the whole
                    // provider to locate the first and last audible samples. The reader is then
                    // rewound and a fresh provider is wrapped in TrimmedSampleProvider, so only
                    // the audible span reaches the mixer.
                    if (mergeMode == 2)
                    {
                        double crossfadeSeconds = 3.0;
                        List<ISampleProvider> trimmedProviders = new List<ISampleProvider>();
                        List<double> actualDurations = new List<double>();

                        for (int i = 0; i < inputFiles.Count; i++)
                        {
                            token.ThrowIfCancellationRequested();
                            ISampleProvider baseProvider = providers[i];
                            // The scan buffer holds one second of interleaved samples.
                            float[] trimBuffer = new float[targetSampleRate * targetChannels];
                            long totalSamples = 0;
                            long firstNonSilentSample = -1;
                            long lastNonSilentSample = -1;
                            int samplesRead;

                            while ((samplesRead = baseProvider.Read(trimBuffer, 0, trimBuffer.Length)) > 0)
                            {
                                token.ThrowIfCancellationRequested();
                                for (int j = 0; j < samplesRead; j++)
                                {
                                    // A sample counts as audible when its absolute value exceeds
                                    // 0.005, on any channel.
                                    if (Math.Abs(trimBuffer[j]) > 0.005f)
                                    {
                                        if (firstNonSilentSample == -1) firstNonSilentSample = totalSamples + j;
                                        lastNonSilentSample = totalSamples + j;
                                    }
                                }
                                totalSamples += samplesRead;
                            }

                            if (firstNonSilentSample != -1)
                            {
                                // align to channels boundary
                                firstNonSilentSample = (firstNonSilentSample / targetChannels) * targetChannels;
                                lastNonSilentSample = ((lastNonSilentSample / targetChannels) + 1) * targetChannels;
                            }
                            else
                            {
                                // A track with no audible sample yields a zero-length span and a
                                // duration of 0.
                                firstNonSilentSample = 0;
                                lastNonSilentSample = 0;
                            }

                            // reset position
                            waves[i].Position = 0;
                            // The first pass consumed the old provider, so a new one is built over
                            // the rewound reader instead of reusing it.
                            baseProvider = AudioProcessor.GetStandardizedProvider(waves[i], targetSampleRate, targetChannels);

                            long takeSamples = lastNonSilentSample - firstNonSilentSample;
                            if (takeSamples < 0) takeSamples = 0;

                            // Seconds equal kept samples divided by samples per second: 441,000
                            // samples at 44100 Hz stereo gives 5 s. These durations drive the fade
                            // positions and track offsets.
                            double actualSec = (double)takeSamples / (targetSampleRate * targetChannels);
                            actualDurations.Add(actualSec);

                            var trimmedProvider = new TrimmedSampleProvider(baseProvider, firstNonSilentSample, takeSamples);
                            trimmedProviders.Add(trimmedProvider);
                        }

                        mergedProvider = MergeWithCrossfade(trimmedProviders, actualDurations, crossfadeSeconds);
                        
                        // This estimate mirrors the start times in MergeWithCrossfade and is used
                        // only for progress. For durations 10, 20 and 30 s the running sum is 7,
                        // 24 and 51, plus 3 gives 54. That is where the last track, starting at
                        // 24, ends.
                        double totalDur = 0;
                        for(int i=0; i<actualDurations.Count; i++) {
                            totalDur += actualDurations[i] - crossfadeSeconds;
                            if (totalDur < 0) totalDur = 0;
                        }
                        estimatedTotalDuration = totalDur + crossfadeSeconds;
                    }
                    else
                    {
                        for (int i = 0; i < inputFiles.Count; i++)
                        {
                            ISampleProvider currentProvider = providers[i];
                            // The estimate uses each reader's TotalTime, not the converted
                            // provider's length.
                            estimatedTotalDuration += waves[i].TotalTime.TotalSeconds;

                            // LeadOutSamples appends silence after the source ends. At 44100 Hz
                            // stereo, 3 seconds is 264,600 samples.
                            if (mergeMode == 1 && i < inputFiles.Count - 1)
                            {
                                // Add 3 seconds tail
                                var offsetProvider = new NAudio.Wave.SampleProviders.OffsetSampleProvider(currentProvider)
                                {
                                    LeadOutSamples = targetSampleRate * targetChannels * 3
                                };
                                providers[i] = offsetProvider;
                                estimatedTotalDuration += 3.0;
                            }
                        }
                        mergedProvider = new ConcatenatingSampleProvider(providers);
                    }


                    token.ThrowIfCancellationRequested();

                    int outBits = 16;
                    // Bit depth follows WavBitDepth only when ExportFormat is 2. Otherwise the
                    // intermediate WAV is 16-bit, and that is also what lame.exe or flac.exe then
                    // read.
                    if (settings.ExportFormat == 2)
                    {
                        if (settings.WavBitDepth == 0) outBits = 16;
                        else if (settings.WavBitDepth == 1) outBits = 24;
                        else if (settings.WavBitDepth == 2) outBits = 32;
                    }

                    NAudio.Wave.IWaveProvider provider;
                    // SampleToWaveProvider emits 32-bit IEEE float, while the other two convert to
                    // integer PCM.
                    if (outBits == 24) provider = new SampleToWaveProvider24(mergedProvider);
                    else if (outBits == 32) provider = new SampleToWaveProvider(mergedProvider); // 32bit Float
                    else provider = new SampleToWaveProvider16(mergedProvider);

                    using (var outFileWriter = new WaveFileWriter(tempFile, provider.WaveFormat))
                    {
                        // One second of output bytes per block: 44100 Hz stereo 16-bit gives
                        // 176,400 bytes.
                        int blockSize = provider.WaveFormat.AverageBytesPerSecond; // 1 second buffer
                        byte[] buffer = new byte[blockSize];
                        int read;
                        double writtenSeconds = 0;
                        int lastPercent = -1;
                        
                            while ((read = provider.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                token.ThrowIfCancellationRequested();
                                outFileWriter.Write(buffer, 0, read);
                                writtenSeconds += (double)read / provider.WaveFormat.AverageBytesPerSecond;
                                
                                if (estimatedTotalDuration > 0)
                                {
                                    // Written seconds map onto 0 to 90: 27 s written of an
                                    // estimated 54 s reports 45. The <= 90 check drops values
                                    // beyond 90 when the estimate is too short.
                                    int percent = (int)((writtenSeconds / estimatedTotalDuration) * 90.0);
                                    if (percent != lastPercent && percent <= 90)
                                    {
                                        progress?.Report(percent);
                                        lastPercent = percent;
                                    }
                                }
                            }
                    }
                    
                    // 95 marks the end of WAV writing, before the external encoder runs.
                    progress?.Report(95);


                    // Inputs are released before encoding, so their files are no longer held open.
                    // Clearing the list keeps the finally block from disposing them a second time.
                    foreach (var w in waves) w.Dispose();
                    waves.Clear();


                    // The extension of outputFile alone chooses the encoder, compared in lower
                    // case.
                    string ext = Path.GetExtension(outputFile).ToLower();
                    if (ext == ".mp3")
                    {
                        // The MP3 bitrate passed here is the value estimated from the first input,
                        // or 64 in small speaker mode.
                        string args = AudioProcessor.GetLameArgs(settings, tempFile, outputFile, targetBitrateForMp3);
                        AudioProcessor.RunEncoder("lame.exe", args, token);
                        
                        if (settings.EnableMp3Gain)
                        {
                            // The gain pass runs in place on the finished MP3.
                            AudioProcessor.RunEncoder("mp3gain.exe", $"/r /c /k /q \"{outputFile}\"", token);
                        }
                    }
                    else if (ext == ".flac")
                    {
                        string args = AudioProcessor.GetFlacArgs(settings, tempFile, outputFile);
                        AudioProcessor.RunEncoder("flac.exe", args, token);
                    }
                    else
                    {
                        // Any extension other than .mp3 or .flac receives the intermediate WAV
                        // unchanged, overwriting an existing file.
                        File.Copy(tempFile, outputFile, true);
                    }
                    
                    progress?.Report(100);
                }
                finally
                {
                    // This runs on success, failure and cancellation. It disposes any readers
                    // still open and removes the intermediate WAV.
                    foreach (var w in waves) w.Dispose();
                    if (File.Exists(tempFile)) File.Delete(tempFile);
                }
            });
        }

        /// <summary>
        /// Returns null for no providers and the only provider unchanged when there is one, so a
        /// single track gets no fades. Otherwise every track starts crossfadeSeconds before the
        /// previous one ends. The first track gets no fade-in and the last no fade-out. For
        /// durations 10 s and 20 s with a 3 s crossfade, the second track starts at 7 s and the
        /// output lasts max(10, 27) = 27 s.
        /// </summary>
        private static ISampleProvider MergeWithCrossfade(List<ISampleProvider> providers, List<double> actualDurations, double crossfadeSeconds)
        {
            if (providers == null || providers.Count == 0) return null;
            if (providers.Count == 1) return providers[0];

            // The mixer's format comes from the first provider, and the other inputs are mixed as
            // if they share it.
            int sampleRate = providers[0].WaveFormat.SampleRate;
            int channels = providers[0].WaveFormat.Channels;
            var mixer = new MixingSampleProvider(WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, channels));
            // With ReadFully set, the mixer keeps returning silence after its inputs end instead
            // of stopping. The TakeSampleProvider returned below is what ends the stream.
            mixer.ReadFully = true;

            double currentTime = 0;
            double totalDuration = 0;
            for (int i = 0; i < providers.Count; i++)
            {
                var p = providers[i];
                double actualDur = actualDurations[i];
                
                double fadeInSec = i > 0 ? crossfadeSeconds : 0;
                double fadeOutSec = i < providers.Count - 1 ? crossfadeSeconds : 0;

                var faded = new TrackFaderSampleProvider(p, actualDur, fadeInSec, fadeOutSec);
                // DelayBy prepends silence, so each faded track enters the mix at its own start
                // time.
                var offset = new NAudio.Wave.SampleProviders.OffsetSampleProvider(faded) { DelayBy = TimeSpan.FromSeconds(currentTime) };

                mixer.AddMixerInput(offset);
                // The output ends where the latest-ending track ends.
                totalDuration = Math.Max(totalDuration, currentTime + actualDur);
                // The next track starts crossfadeSeconds before this one ends.
                currentTime += actualDur - crossfadeSeconds;
                // A track shorter than the crossfade could push the start time below zero. For
                // example, a first track of 2 s gives 0 + 2 − 3 = −1, which is clamped so the next
                // track starts at 0.
                if (currentTime < 0) currentTime = 0;
            }
            
            // The endless mixer output is cut at the end of the latest-ending track.
            return new TakeSampleProvider(mixer, TimeSpan.FromSeconds(totalDuration));
        }

        /// <summary>
        /// Cuts the decoded audio into parts of splitMinutes each, with the last part taking the
        /// remainder. Parts are named &lt;input name&gt;_Part1, _Part2 and so on in outputFolder,
        /// with the input's extension, and are encoded as that extension implies. Each part is
        /// first written as a WAV in the reader's decoded format and optionally faded in and out.
        /// </summary>
        public static async System.Threading.Tasks.Task SplitAudioAsync(string inputFile, string outputFolder, int splitMinutes, bool fadeInOut = false, int fadeDuration = 0, IProgress<int> progress = null, System.Threading.CancellationToken token = default)
        {


            await System.Threading.Tasks.Task.Run(() =>
            {
                AppSettings settings = ConfigManager.Current;
                string tempDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
                Directory.CreateDirectory(tempDir);

                string ext = Path.GetExtension(inputFile).ToLower();
                string baseName = Path.GetFileNameWithoutExtension(inputFile);

                using (var reader = new MediaFoundationReader(inputFile))
                {
                    // Without small speaker mode, the bitrate is estimated only for .mp3 inputs;
                    // others keep 256.
                    int origBitrateK = 256;
                    if (settings.SmallSpeakerMode) origBitrateK = 64;
                    else if (ext == ".mp3")
                    {
                        long length = new FileInfo(inputFile).Length;
                        double seconds = reader.TotalTime.TotalSeconds;
                        if (seconds > 0)
                        {
                            origBitrateK = (int)Math.Round((length * 8.0 / seconds) / 1000.0);
                            if (origBitrateK < 32) origBitrateK = 32;
                            if (origBitrateK > 320) origBitrateK = 320;
                        }
                    }

                    // Length and AverageBytesPerSecond describe the decoded PCM stream, not the
                    // compressed file, so the split is by playing time.
                    long totalBytes = reader.Length;
                    int bytesPerSecond = reader.WaveFormat.AverageBytesPerSecond;
                    // For example, 10 minutes at 176,400 bytes per second gives 105,840,000 bytes.
                    // The 60L keeps the product in long arithmetic.
                    long maxBytesPerFile = splitMinutes * 60L * bytesPerSecond;

                    int blockSize = reader.WaveFormat.BlockAlign;
                    // Rounding down to BlockAlign makes each part end on a whole frame. With
                    // 4-byte frames, 1,000,002 bytes becomes 1,000,000.
                    maxBytesPerFile -= maxBytesPerFile % blockSize;

                    long currentTotalBytes = 0;
                    int fileIndex = 1;
                    byte[] readBuffer = new byte[81920];
                    int lastPercent = -1;

                    // Inside the loop totalBytes is above zero, so the percent division below
                    // never divides by zero. An empty stream writes no parts and reports only 100.
                    while (currentTotalBytes < totalBytes)
                    {
                        token.ThrowIfCancellationRequested();
                        string splitWav = Path.Combine(tempDir, Guid.NewGuid().ToString() + "_split.wav");
                        string partName = $"{baseName}_Part{fileIndex}{ext}";
                        string partPath = Path.Combine(outputFolder, partName);

                        long bytesToWrite = maxBytesPerFile;
                        if (currentTotalBytes + bytesToWrite > totalBytes)
                        {
                            bytesToWrite = totalBytes - currentTotalBytes;
                        }

                        using (WaveFileWriter writer = new WaveFileWriter(splitWav, reader.WaveFormat))
                        {
                            long bytesWritten = 0;
                            while (bytesWritten < bytesToWrite)
                            {
                                int toRead = (int)Math.Min(readBuffer.Length, bytesToWrite - bytesWritten);
                                int read = reader.Read(readBuffer, 0, toRead);
                                // A reader that delivers fewer bytes than Length ends this part
                                // early.
                                if (read == 0) break;

                                writer.Write(readBuffer, 0, read);
                                bytesWritten += read;
                                
                                // Progress over 0 to 90 is based on bytes of all parts written so
                                // far. Multiplying by 90L keeps the intermediate value in long
                                // arithmetic.
                                int currentPercent = (int)(((currentTotalBytes + bytesWritten) * 90L) / totalBytes);
                                if (currentPercent != lastPercent)
                                {
                                    progress?.Report(currentPercent);
                                    lastPercent = currentPercent;
                                }
                            }
                        }
                        
                        // The offset advances by the planned size, not the bytes actually written,
                        // so a short read still lets the loop finish.
                        currentTotalBytes += bytesToWrite;
                        fileIndex++;

                        string fadedWav = null;
                        try
                        {
                            string fileToConvert = splitWav;

                            // The fade is applied to a second temp WAV over the part's own
                            // duration. CreateWaveFile16 makes that file 16-bit whatever the
                            // source depth was.
                            if (fadeInOut && fadeDuration > 0)
                            {
                                fadedWav = Path.Combine(tempDir, Guid.NewGuid().ToString() + "_faded.wav");
                                using (var splitReader = new WaveFileReader(splitWav))
                                {
                                    var fadedProvider = new TrackFaderSampleProvider(splitReader.ToSampleProvider(), splitReader.TotalTime.TotalSeconds, fadeDuration, fadeDuration);
                                    WaveFileWriter.CreateWaveFile16(fadedWav, fadedProvider);
                                }
                                fileToConvert = fadedWav;
                            }

                            if (ext == ".mp3")
                            {
                                string args = AudioProcessor.GetLameArgs(settings, fileToConvert, partPath, origBitrateK);
                                AudioProcessor.RunEncoder("lame.exe", args, token);
                                
                                if (settings.EnableMp3Gain)
                                {
                                    AudioProcessor.RunEncoder("mp3gain.exe", $"/r /c /k /q \"{partPath}\"", token);
                                }
                            }
                            else if (ext == ".flac")
                            {
                                string args = AudioProcessor.GetFlacArgs(settings, fileToConvert, partPath);
                                AudioProcessor.RunEncoder("flac.exe", args, token);
                            }
                            else
                            {
                                File.Copy(fileToConvert, partPath, true);
                            }
                        }
                        finally
                        {
                            // Both temp WAVs for this part are deleted before the next part,
                            // including when encoding throws.
                            if (fadedWav != null && File.Exists(fadedWav)) File.Delete(fadedWav);
                            if (File.Exists(splitWav)) File.Delete(splitWav);
                        }
                    }

                    progress?.Report(100);
                }
            });
        }

        /// <summary>
        /// Builds intro, main and outro into one output, in that order. An intro or outro is
        /// skipped when its path is empty or the file does not exist. Fades apply only to the intro
        /// and outro: each enabled end uses that clip's fade duration in seconds, and a duration of
        /// 0 disables fading for the clip.
        /// </summary>
        public static async System.Threading.Tasks.Task AddIntroOutroAsync(string inputFile, string outputFile, 
            string introFile, string outroFile, 
            bool introFadeIn, bool introFadeOut, int introFadeDuration, 
            bool outroFadeIn, bool outroFadeOut, int outroFadeDuration, 
            IProgress<int> progress = null, System.Threading.CancellationToken token = default)
        {


            await System.Threading.Tasks.Task.Run(() =>
            {
                AppSettings settings = ConfigManager.Current;
                string tempDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
                Directory.CreateDirectory(tempDir);

                string tempFile = Path.Combine(tempDir, Guid.NewGuid().ToString() + "_introoutro.wav");
                
                List<WaveStream> openedWaves = new List<WaveStream>();

                try
                {
                    WaveStream mainWave;
                    try { mainWave = new MediaFoundationReader(inputFile); }
                    catch { mainWave = new WaveFileReader(inputFile); }
                    
                    openedWaves.Add(mainWave);

                    // The main file, not the intro or outro, sets the target rate and channel
                    // count, except that small speaker mode forces 44100 Hz mono.
                    int targetSampleRate = settings.SmallSpeakerMode ? 44100 : mainWave.WaveFormat.SampleRate;
                    int targetChannels = settings.SmallSpeakerMode ? 1 : mainWave.WaveFormat.Channels;

                    int targetBitrateForMp3 = 256;
                    if (settings.SmallSpeakerMode)
                    {
                        targetBitrateForMp3 = 64;
                    }
                    else
                    {
                        // Unlike the split methods, the bitrate is estimated from the main file
                        // whatever its extension.
                        long length = new FileInfo(inputFile).Length;
                        double seconds = mainWave.TotalTime.TotalSeconds;
                        if (seconds > 0)
                        {
                            targetBitrateForMp3 = (int)Math.Round((length * 8.0 / seconds) / 1000.0);
                            if (targetBitrateForMp3 < 32) targetBitrateForMp3 = 32;
                            if (targetBitrateForMp3 > 320) targetBitrateForMp3 = 320;
                        }
                    }

                    List<ISampleProvider> introAndMainProviders = new List<ISampleProvider>();

                    if (!string.IsNullOrEmpty(introFile) && File.Exists(introFile))
                    {
                        token.ThrowIfCancellationRequested();
                        WaveStream introWaveReader;
                        try { introWaveReader = new MediaFoundationReader(introFile); }
                        catch { introWaveReader = new WaveFileReader(introFile); }
                        
                        openedWaves.Add(introWaveReader);

                        ISampleProvider introProvider = AudioProcessor.GetStandardizedProvider(introWaveReader, targetSampleRate, targetChannels);
                        // The fade-out position comes from the reader's TotalTime, which is taken
                        // to match the length of the converted provider.
                        double dur = introWaveReader.TotalTime.TotalSeconds;

                        if ((introFadeIn || introFadeOut) && introFadeDuration > 0)
                        {
                            double fIn = introFadeIn ? introFadeDuration : 0;
                            double fOut = introFadeOut ? introFadeDuration : 0;
                            introProvider = new TrackFaderSampleProvider(introProvider, dur, fIn, fOut);
                        }
                        introAndMainProviders.Add(introProvider);
                    }

                    ISampleProvider mainProvider = AudioProcessor.GetStandardizedProvider(mainWave, targetSampleRate, targetChannels);
                    introAndMainProviders.Add(mainProvider);

                    List<ISampleProvider> allProviders = new List<ISampleProvider>();
                    allProviders.AddRange(introAndMainProviders);

                    if (!string.IsNullOrEmpty(outroFile) && File.Exists(outroFile))
                    {
                        token.ThrowIfCancellationRequested();
                        WaveStream outroWaveReader;
                        try { outroWaveReader = new MediaFoundationReader(outroFile); }
                        catch { outroWaveReader = new WaveFileReader(outroFile); }
                        
                        openedWaves.Add(outroWaveReader);

                        ISampleProvider outroProvider = AudioProcessor.GetStandardizedProvider(outroWaveReader, targetSampleRate, targetChannels);
                        double dur = outroWaveReader.TotalTime.TotalSeconds;

                        if ((outroFadeIn || outroFadeOut) && outroFadeDuration > 0)
                        {
                            double fIn = outroFadeIn ? outroFadeDuration : 0;
                            double fOut = outroFadeOut ? outroFadeDuration : 0;
                            outroProvider = new TrackFaderSampleProvider(outroProvider, dur, fIn, fOut);
                        }
                        allProviders.Add(outroProvider);
                    }

                    token.ThrowIfCancellationRequested();
                    // The clips play back to back with no gap or crossfade.
                    ISampleProvider mergedProvider = new ConcatenatingSampleProvider(allProviders);

                    int outBits = 16;
                    if (settings.ExportFormat == 2)
                    {
                        if (settings.WavBitDepth == 0) outBits = 16;
                        else if (settings.WavBitDepth == 1) outBits = 24;
                        else if (settings.WavBitDepth == 2) outBits = 32;
                    }

                    NAudio.Wave.IWaveProvider provider;
                    if (outBits == 24) provider = new SampleToWaveProvider24(mergedProvider);
                    else if (outBits == 32) provider = new SampleToWaveProvider(mergedProvider);
                    else provider = new SampleToWaveProvider16(mergedProvider);

                    using (var writer = new WaveFileWriter(tempFile, provider.WaveFormat))
                    {
                        byte[] buffer = new byte[provider.WaveFormat.AverageBytesPerSecond];
                        int read;
                        double estimatedTotalDuration = 0;
                        double writtenSeconds = 0;
                        int lastPercent = -1;

                        // The progress estimate sums the TotalTime of every opened reader, which
                        // covers the intro and outro only when they were opened.
                        foreach(var prov in openedWaves)
                        {
                            estimatedTotalDuration += prov.TotalTime.TotalSeconds;
                        }

                        while ((read = provider.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            token.ThrowIfCancellationRequested();
                            writer.Write(buffer, 0, read);
                            writtenSeconds += (double)read / provider.WaveFormat.AverageBytesPerSecond;
                            
                            if (estimatedTotalDuration > 0)
                            {
                                int percent = (int)((writtenSeconds / estimatedTotalDuration) * 90.0);
                                if (percent != lastPercent && percent <= 90)
                                {
                                    progress?.Report(percent);
                                    lastPercent = percent;
                                }
                            }
                        }
                    }
                    
                    progress?.Report(95);


                    // Readers are released before encoding, and the list is cleared so the finally
                    // block does not dispose them again.
                    foreach (var w in openedWaves) w.Dispose();
                    openedWaves.Clear();

                    string ext = Path.GetExtension(outputFile).ToLower();
                    if (ext == ".mp3")
                    {
                        string args = AudioProcessor.GetLameArgs(settings, tempFile, outputFile, targetBitrateForMp3);
                        AudioProcessor.RunEncoder("lame.exe", args, token);
                        
                        if (settings.EnableMp3Gain)
                        {
                            AudioProcessor.RunEncoder("mp3gain.exe", $"/r /c /k /q \"{outputFile}\"", token);
                        }
                    }
                    else if (ext == ".flac")
                    {
                        string args = AudioProcessor.GetFlacArgs(settings, tempFile, outputFile);
                        AudioProcessor.RunEncoder("flac.exe", args, token);
                    }
                    else
                    {
                        File.Copy(tempFile, outputFile, true);
                    }
                    
                    progress?.Report(100);
                }
                finally
                {
                    foreach (var w in openedWaves) w.Dispose();
                    if (File.Exists(tempFile)) File.Delete(tempFile);
                }
            });
        }

        /// <summary>
        /// Cuts the decoded audio into a given number of parts of equal byte size, with the last
        /// part taking the remainder. Naming, fading and encoding work as in SplitAudioAsync.
        /// </summary>
        public static async System.Threading.Tasks.Task SplitAudioByPartsAsync(string inputFile, string outputFolder, int parts, bool fadeInOut = false, int fadeDuration = 0, IProgress<int> progress = null, System.Threading.CancellationToken token = default)
        {


            await System.Threading.Tasks.Task.Run(() =>
            {
                AppSettings settings = ConfigManager.Current;
                // One part or fewer returns at once, writing nothing and reporting no progress.
                if (parts <= 1) return;
                
                string tempDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
                Directory.CreateDirectory(tempDir);

                string ext = Path.GetExtension(inputFile).ToLower();
                string baseName = Path.GetFileNameWithoutExtension(inputFile);

                using (var reader = new MediaFoundationReader(inputFile))
                {
                    int origBitrateK = 256;
                    if (settings.SmallSpeakerMode) origBitrateK = 64;
                    else if (ext == ".mp3")
                    {
                        long length = new FileInfo(inputFile).Length;
                        double seconds = reader.TotalTime.TotalSeconds;
                        if (seconds > 0)
                        {
                            origBitrateK = (int)Math.Round((length * 8.0 / seconds) / 1000.0);
                            if (origBitrateK < 32) origBitrateK = 32;
                            if (origBitrateK > 320) origBitrateK = 320;
                        }
                    }

                    long totalBytes = reader.Length;
                    long bytesPerChunk = totalBytes / parts;
                    
                    int blockSize = reader.WaveFormat.BlockAlign;
                    // Each chunk is rounded down to whole frames. For 1000 bytes, 3 parts and
                    // 4-byte frames, 333 becomes 332, giving parts of 332, 332 and 336 bytes.
                    bytesPerChunk -= bytesPerChunk % blockSize;

                    long currentTotalBytes = 0;
                    byte[] readBuffer = new byte[81920];
                    int lastPercent = -1;

                    for (int i = 1; i <= parts; i++)
                    {
                        token.ThrowIfCancellationRequested();
                        string splitWav = Path.Combine(tempDir, Guid.NewGuid().ToString() + "_split.wav");
                        string partName = $"{baseName}_Part{i}{ext}";
                        string partPath = Path.Combine(outputFolder, partName);

                        // The last part takes everything left, including the bytes lost to
                        // rounding and integer division.
                        long bytesToWrite = (i == parts) ? (totalBytes - currentTotalBytes) : bytesPerChunk;

                        using (WaveFileWriter writer = new WaveFileWriter(splitWav, reader.WaveFormat))
                        {
                            long bytesWritten = 0;
                            while (bytesWritten < bytesToWrite)
                            {
                                int toRead = (int)Math.Min(readBuffer.Length, bytesToWrite - bytesWritten);
                                int read = reader.Read(readBuffer, 0, toRead);
                                if (read == 0) break;

                                writer.Write(readBuffer, 0, read);
                                bytesWritten += read;
                                
                                // Progress over 0 to 90 counts bytes written across all parts so
                                // far.
                                int currentPercent = (int)(((currentTotalBytes + bytesWritten) * 90L) / totalBytes);
                                if (currentPercent != lastPercent)
                                {
                                    progress?.Report(currentPercent);
                                    lastPercent = currentPercent;
                                }
                            }
                        }
                        
                        // The running offset advances by the planned size even if the reader ended
                        // early.
                        currentTotalBytes += bytesToWrite;

                        string fadedWav = null;
                        try
                        {
                            string fileToConvert = splitWav;

                            if (fadeInOut && fadeDuration > 0)
                            {
                                fadedWav = Path.Combine(tempDir, Guid.NewGuid().ToString() + "_faded.wav");
                                using (var splitReader = new WaveFileReader(splitWav))
                                {
                                    var fadedProvider = new TrackFaderSampleProvider(splitReader.ToSampleProvider(), splitReader.TotalTime.TotalSeconds, fadeDuration, fadeDuration);
                                    WaveFileWriter.CreateWaveFile16(fadedWav, fadedProvider);
                                }
                                fileToConvert = fadedWav;
                            }

                            if (ext == ".mp3")
                            {
                                string args = AudioProcessor.GetLameArgs(settings, fileToConvert, partPath, origBitrateK);
                                AudioProcessor.RunEncoder("lame.exe", args, token);
                                
                                if (settings.EnableMp3Gain)
                                {
                                    AudioProcessor.RunEncoder("mp3gain.exe", $"/r /c /k /q \"{partPath}\"", token);
                                }
                            }
                            else if (ext == ".flac")
                            {
                                string args = AudioProcessor.GetFlacArgs(settings, fileToConvert, partPath);
                                AudioProcessor.RunEncoder("flac.exe", args, token);
                            }
                            else
                            {
                                File.Copy(fileToConvert, partPath, true);
                            }
                        }
                        finally
                        {
                            if (fadedWav != null && File.Exists(fadedWav)) File.Delete(fadedWav);
                            if (File.Exists(splitWav)) File.Delete(splitWav);
                        }
                    }

                    progress?.Report(100);
                }
            });
        }

    }

    /// <summary>
    /// Discards a leading number of samples from its source, then passes on at most a fixed number
    /// more and reports end of stream after that. Both counts are in interleaved samples, so
    /// callers give multiples of the channel count to stay frame-aligned.
    /// </summary>
    internal class TrimmedSampleProvider : ISampleProvider
    {
        private readonly ISampleProvider source;
        /// <summary>
        /// Counts down to zero as leading samples are discarded; it stays zero after the first read
        /// that finishes skipping.
        /// </summary>
        private long skipSamples;
        private readonly long takeSamples;
        private long samplesRead;

        public TrimmedSampleProvider(ISampleProvider source, long skipSamples, long takeSamples)
        {
            this.source = source;
            this.skipSamples = skipSamples;
            this.takeSamples = takeSamples;
            this.WaveFormat = source.WaveFormat;
        }

        public WaveFormat WaveFormat { get; }

        public int Read(float[] buffer, int offset, int count)
        {
            // Skip initial samples
            while (skipSamples > 0)
            {
                // The caller's buffer serves as scratch space for discarded samples, at most count
                // at a time. The real read below overwrites it.
                int toClear = (int)Math.Min(skipSamples, count);
                int read = source.Read(buffer, offset, toClear);
                // If the source ends during the skip, skipping stops, and the read below then gets
                // nothing from the source.
                if (read == 0)
                {
                    skipSamples = 0;
                    break;
                }
                skipSamples -= read;
            }

            // Once takeSamples have been delivered, the stream ends even if the source holds more.
            if (samplesRead >= takeSamples) return 0;

            // Only the samples still allowed are requested. With takeSamples 1000, 900 already
            // read and count 4410, just 100 are asked for.
            int toRead = (int)Math.Min(count, takeSamples - samplesRead);
            int actualRead = source.Read(buffer, offset, toRead);
            samplesRead += actualRead;
            return actualRead;
        }
    }

    /// <summary>
    /// Gain rises linearly from 0 to 1 over the first fadeInSeconds and falls from 1 to 0 over the
    /// last fadeOutSeconds before durationSeconds. Position is counted in frames, so all channels
    /// of a frame get the same gain. A fade of 0 leaves that end untouched.
    /// </summary>
    internal class TrackFaderSampleProvider : ISampleProvider
    {
        private readonly ISampleProvider source;
        /// <summary>
        /// Frame counts are seconds times sample rate, truncated toward zero.
        /// </summary>
        private readonly long totalFrames;
        private readonly long fadeInFrames;
        private readonly long fadeOutFrames;
        /// <summary>
        /// Running count of interleaved samples delivered, which gives the current frame position.
        /// </summary>
        private long samplesRead;

        public TrackFaderSampleProvider(ISampleProvider source, double durationSeconds, double fadeInSeconds, double fadeOutSeconds)
        {
            this.source = source;
            int sampleRate = source.WaveFormat.SampleRate;
            this.totalFrames = (long)(durationSeconds * sampleRate);
            this.fadeInFrames = (long)(fadeInSeconds * sampleRate);
            this.fadeOutFrames = (long)(fadeOutSeconds * sampleRate);
            this.WaveFormat = source.WaveFormat;
        }

        public WaveFormat WaveFormat { get; }

        public int Read(float[] buffer, int offset, int count)
        {
            int read = source.Read(buffer, offset, count);
            for (int i = 0; i < read; i++)
            {
                // Dividing the running sample count by the channel count gives the frame, so both
                // samples of a stereo frame share one gain.
                long frame = samplesRead++ / WaveFormat.Channels;
                float gain = 1f;
                // A 3 s fade-in at 44100 Hz spans 132,300 frames, so frame 66,150 gets gain 0.5.
                if (frame < fadeInFrames) gain = (float)frame / fadeInFrames;
                long framesLeft = totalFrames - frame;
                // Within the last fadeOutFrames, gain is framesLeft / fadeOutFrames, and it is
                // clamped at 0 past the stated duration. With 441,000 total frames and a
                // 132,300-frame fade-out, frame 400,000 gets 41,000 / 132,300 ≈ 0.31. Taking the
                // minimum lets overlapping fades use the lower gain.
                if (fadeOutFrames > 0 && framesLeft < fadeOutFrames) gain = Math.Min(gain, Math.Max(0f, (float)framesLeft / fadeOutFrames));
                buffer[offset + i] *= gain;
            }
            return read;
        }
    }

    /// <summary>
    /// Passes on samples from its source until a duration is used up, then returns 0. This turns
    /// the never-ending mixer output into a finite stream.
    /// </summary>
    internal class TakeSampleProvider : ISampleProvider
    {
        private readonly ISampleProvider source;
        private int samplesToRead;

        public TakeSampleProvider(ISampleProvider source, TimeSpan duration)
        {
            this.source = source;
            // The duration becomes a count of interleaved samples: 27 s at 44100 Hz stereo is
            // 2,381,400.
            this.samplesToRead = (int)(duration.TotalSeconds * source.WaveFormat.SampleRate * source.WaveFormat.Channels);
            // Whole frames only, so the output never ends in a partial sample frame.
            this.samplesToRead -= this.samplesToRead % source.WaveFormat.Channels;
            this.WaveFormat = source.WaveFormat;
        }

        public WaveFormat WaveFormat { get; }

        public int Read(float[] buffer, int offset, int count)
        {
            // Returning 0 ends the stream for the WAV writing loop.
            if (samplesToRead <= 0) return 0;
            int toRead = Math.Min(count, samplesToRead);
            int read = source.Read(buffer, offset, toRead);
            // The count drops by what was actually read, so a short source read does not shorten
            // the total.
            samplesToRead -= read;
            return read;
        }
    }
}
