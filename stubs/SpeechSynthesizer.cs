// Stand-in for System.Speech.Synthesis, Windows' speech engine, which Mono does not have: the
// synthesis is handed to Debian's espeak-ng. The voices are espeak-ng's, the Mandarin voice (cmn)
// first, as it speaks when none is selected. These machines have no sound device, so speech that
// is not written to a wave file is synthesized and the sound discarded.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace System.Speech.Synthesis
{
    /// <summary>
    /// This VoiceInfo carries only Name. The System.Speech class also gives Culture, Gender, Age
    /// and Id.
    /// </summary>
    public class VoiceInfo
    {
        internal VoiceInfo(string name, string file)
        {
            Name = name;
            File = file;
        }

        public string Name { get; }

        internal string File { get; }
    }

    public class InstalledVoice
    {
        internal InstalledVoice(VoiceInfo info) => VoiceInfo = info;

        public VoiceInfo VoiceInfo { get; }
    }

    /// <summary>
    /// This Prompt has no public constructor and no IsCompleted. In System.Speech a Prompt can be
    /// built from text and reports IsCompleted.
    /// </summary>
    public class Prompt
    {
        internal volatile bool Cancelled;
    }

    public class SpeakCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal SpeakCompletedEventArgs(Prompt prompt, Exception error, bool cancelled) : base(error, cancelled, null) => Prompt = prompt;

        public Prompt Prompt { get; }
    }

    public class SpeechSynthesizer : IDisposable
    {
        private const string DefaultVoice = "sit/cmn";

        private readonly object _sync = new object();
        private readonly List<Prompt> _pending = new List<Prompt>();
        private string _voiceFile = DefaultVoice;
        private string _waveFile;
        private Task _queue = Task.CompletedTask;
        private Process _speaking;

        /// <summary>-10 to 10, as on Windows; 0 is espeak-ng's default of 175 words per minute.</summary>
        public int Rate { get; set; }

        /// <summary>0 to 100; espeak-ng's amplitude, whose default is 100.</summary>
        public int Volume { get; set; } = 100;

        public event EventHandler<SpeakCompletedEventArgs> SpeakCompleted;

        // The installed voices do not change while the program runs, so they are listed once.
        private static readonly Lazy<ReadOnlyCollection<InstalledVoice>> Voices = new Lazy<ReadOnlyCollection<InstalledVoice>>(() => new SpeechSynthesizer().ListVoices());

        public ReadOnlyCollection<InstalledVoice> GetInstalledVoices() => Voices.Value;

        private ReadOnlyCollection<InstalledVoice> ListVoices()
        {
            var voices = new List<InstalledVoice>();
            // Columns: Pty, Language, Age/Gender, VoiceName, File, Other Languages.
            foreach (string line in RunEspeak("--voices", null).Split('\n').Skip(1))
            {
                string[] cols = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (cols.Length < 5) continue;
                var voice = new InstalledVoice(new VoiceInfo(cols[3], cols[4]));
                if (cols[4] == DefaultVoice) voices.Insert(0, voice);
                else voices.Add(voice);
            }
            return voices.AsReadOnly();
        }

        public void SelectVoice(string name)
        {
            var voice = GetInstalledVoices().FirstOrDefault(v => v.VoiceInfo.Name == name);
            if (voice == null) throw new ArgumentException($"Cannot set voice. No matching voice '{name}' is installed.", nameof(name));
            _voiceFile = voice.VoiceInfo.File;
        }

        public void SetOutputToWaveFile(string path) => _waveFile = path;

        public void Speak(string text) => Synthesize(text, null);

        public Prompt SpeakAsync(string text)
        {
            var prompt = new Prompt();
            // Completion is raised where SpeakAsync was called, as on Windows, so a handler runs
            // after the caller has its prompt.
            var context = SynchronizationContext.Current;
            lock (_sync)
            {
                _pending.Add(prompt);
                _queue = _queue.ContinueWith(_ =>
                {
                    Exception error = null;
                    try
                    {
                        if (!prompt.Cancelled) Synthesize(text, prompt);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    lock (_sync) _pending.Remove(prompt);
                    var args = new SpeakCompletedEventArgs(prompt, prompt.Cancelled ? null : error, prompt.Cancelled);
                    if (context != null) context.Post(__ => SpeakCompleted?.Invoke(this, args), null);
                    else SpeakCompleted?.Invoke(this, args);
                }, TaskScheduler.Default);
            }
            return prompt;
        }

        public void SpeakAsyncCancelAll()
        {
            lock (_sync)
            {
                foreach (var prompt in _pending) prompt.Cancelled = true;
                try { _speaking?.Kill(); } catch (InvalidOperationException) { }
            }
        }

        /// <summary>
        /// This Dispose only cancels pending speech, and the synthesizer can still be used
        /// afterwards. System.Speech throws ObjectDisposedException on use after Dispose.
        /// </summary>
        public void Dispose() => SpeakAsyncCancelAll();

        private void Synthesize(string text, Prompt prompt)
        {
            // Rate and Volume take any value here. System.Speech's setters throw
            // ArgumentOutOfRangeException outside -10 to 10 and 0 to 100. Here Rate -10 gives
            // 175-90 = 85 and Rate 10 gives 175+270 = 445 words per minute.
            int wordsPerMinute = Rate < 0 ? 175 + Rate * 9 : 175 + Rate * 27;
            string args = $"-v {_voiceFile} -s {wordsPerMinute} -a {Volume} -w \"{_waveFile ?? "/dev/null"}\" --stdin";
            RunEspeak(args, text, prompt);
        }

        private string RunEspeak(string args, string input, Prompt prompt = null)
        {
            var startInfo = new ProcessStartInfo("espeak-ng", args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var proc = Process.Start(startInfo))
            {
                if (prompt != null)
                {
                    lock (_sync)
                    {
                        _speaking = proc;
                        if (prompt.Cancelled) proc.Kill();
                    }
                }
                try
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(input ?? "");
                    proc.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
                    proc.StandardInput.Close();
                }
                catch (IOException) when (prompt != null && prompt.Cancelled) { }
                var error = proc.StandardError.ReadToEndAsync();
                string output = proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();
                lock (_sync) if (_speaking == proc) _speaking = null;
                if (prompt != null && prompt.Cancelled) return output;
                if (proc.ExitCode != 0) throw new InvalidOperationException("espeak-ng: " + error.Result.Trim());
                return output;
            }
        }
    }
}
