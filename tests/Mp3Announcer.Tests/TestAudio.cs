/*
 * Shared helpers for the tests. They make tone files with sox, measure durations with soxi, decode
 * audio to mono float samples through sox and NAudio, and compute RMS over time windows. They also
 * reset the settings, reach private fields and methods of forms through reflection, and run every
 * window on one dedicated STA UI thread. A timer answers modal dialogs automatically. Tests run
 * one at a time, set by the assembly attribute, because they share config.json, this UI thread and
 * the audio player.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using NAudio.Wave;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mp3Announcer.Tests
{
    /// <summary>Audio made with sox, and the program's window driven as a user would.</summary>
    public static class TestAudio
    {
        public static string NewFolder()
        {
            // A GUID-named folder keeps each test's files apart.
            string dir = Path.Combine(Path.GetTempPath(), "mp3announcer-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A sine tone; the extension of path picks the format.</summary>
        public static string Tone(string path, double seconds, int frequency = 440, int sampleRate = 44100, int channels = 2)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // vol 0.5 gives a peak of 0.5 and an RMS of about 0.354, so two overlapping tones sum
            // to at most 1.0 and do not clip.
            Run("sox", $"-n -r {sampleRate} -c {channels} \"{path}\" synth {seconds} sine {frequency} vol 0.5");
            return path;
        }

        public static string Run(string program, string args)
        {
            var psi = new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                // A non-zero exit fails the test, with the command line and sox's error text in
                // the message.
                Assert.True(p.ExitCode == 0, $"{program} {args}: {error}");
                // Trimmed so that soxi output can be compared or parsed directly.
                return output.Trim();
            }
        }

        /// <summary>
        /// soxi -D prints the duration in seconds, parsed with the invariant culture so the decimal
        /// point always reads the same.
        /// </summary>
        public static double Seconds(string path) => double.Parse(Run("soxi", $"-D \"{path}\""), System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>Decodes any file sox reads into mono-mixed float samples.</summary>
        public static float[] Samples(string path, out int sampleRate)
        {
            string wav = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");
            // sox converts any format it reads into a 16-bit mono WAV, mixing the channels down,
            // which NAudio can then read.
            Run("sox", $"\"{path}\" -b 16 -c 1 \"{wav}\"");
            try
            {
                using (var reader = new WaveFileReader(wav))
                {
                    sampleRate = reader.WaveFormat.SampleRate;
                    var provider = reader.ToSampleProvider();
                    // For a mono file the sample count equals the frame count. Take(read) trims
                    // the array if fewer samples come back.
                    var samples = new float[reader.SampleCount];
                    int read = provider.Read(samples, 0, samples.Length);
                    return samples.Take(read).ToArray();
                }
            }
            finally { File.Delete(wav); }
        }

        public static double Rms(float[] samples, int sampleRate, double from, double seconds)
        {
            // Times become sample indices. For example, 3.25 s for 0.5 s at 44100 Hz skips 143325
            // samples and takes 22050. A window that lies wholly past the end leaves nothing to
            // average, and Average throws on an empty sequence.
            int start = (int)(from * sampleRate), count = (int)(seconds * sampleRate);
            return Math.Sqrt(samples.Skip(start).Take(count).Select(s => (double)s * s).Average());
        }

        /// <summary>Fresh default settings, as on a first start.</summary>
        public static AppSettings Settings()
        {
            // Deleting the file before loading gives the defaults. The two settings changed next
            // keep processing from prompting to clear the list and set the post-process action to
            // 0.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json"));
            ConfigManager.Load();
            ConfigManager.Current.PromptClearListAfterProcess = false;
            ConfigManager.Current.PostProcessAction = 0;
            return ConfigManager.Current;
        }

        /// <summary>
        /// Finds only non-public instance fields declared on the object's runtime type.
        /// </summary>
        public static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        /// <summary>
        /// Looks the method up by name alone, so the arguments must match its parameters in count
        /// and type.
        /// </summary>
        public static object Call(object target, string name, params object[] args) =>
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

        /// <summary>Processes window messages until done() holds.</summary>
        public static void Pump(Func<bool> done, int timeoutMs = 60000)
        {
            // DoEvents lets timers, dialogs and await continuations run. On the UI thread this is
            // what lets the program make progress while the test waits. Past the timeout the
            // assertion fails the test.
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.ElapsedMilliseconds < timeoutMs, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Queued actions run in order, one at a time, on the UI thread.
        /// </summary>
        private static readonly BlockingCollection<Action> UiWork = new BlockingCollection<Action>();

        /// <summary>
        /// Windows Forms under Mono has one UI thread, so every window of every test lives on this
        /// one, where, as under Application.Run, the program's awaits resume.
        /// </summary>
        static TestAudio()
        {
            // The thread is a background thread so it does not keep the test process alive. STA is
            // set because Windows Forms and the clipboard need it.
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (var work in UiWork.GetConsumingEnumerable()) work();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>Opens the main window on the UI thread and runs the test there.</summary>
        public static void WithMainWindow(Action<Form1> test)
        {
            // An exception thrown on the UI thread is kept here and rethrown on the test thread
            // with its original stack, so xUnit reports it.
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                UiWork.Add(() =>
                {
                    try
                    {
                        using (var form = new Form1())
                        {
                            form.Show();
                            // Pumping once after Show lets the form's load-time handlers run
                            // before the test touches it.
                            Application.DoEvents();
                            test(form);
                        }
                    }
                    catch (Exception ex) { error = ex; }
                    // Set runs after the catch and after the form is disposed, so the waiting test
                    // thread always wakes, even when the test throws.
                    done.Set();
                });
                // The test thread blocks until its work has finished on the UI thread.
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// The fields are read on every timer tick, so a test can change Answer, Typed or Folder
        /// between steps.
        /// </summary>
        public class Dialogs
        {
            public DialogResult Answer;
            public string Typed;
            public string Folder;
            public readonly List<string> Captions = new List<string>();
        }

        /// <summary>
        /// Answers every modal dialog (message boxes, confirmations, input boxes) with Answer and
        /// the Typed text, as a user would, and records their captions. A folder dialog gets
        /// Folder, opened from My Computer down through its tree, then OK.
        /// </summary>
        public static Dialogs AnswerDialogs(Form owner, DialogResult answer)
        {
            var dialogs = new Dialogs { Answer = answer };
            // A Windows Forms timer ticks on the UI thread whenever messages are pumped. That
            // includes the message loop a modal dialog runs while its ShowDialog call blocks the
            // code that opened it.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The list is copied first because closing a dialog changes OpenForms while the
                // loop runs.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f != owner && f.Modal && f.Visible)
                    {
                        dialogs.Captions.Add(f.Text);
                        // A null Typed leaves each text box as it was.
                        foreach (var box in f.Controls.OfType<TextBox>()) box.Text = dialogs.Typed ?? box.Text;
                        var tree = f.Controls.OfType<TreeView>().FirstOrDefault();
                        if (tree != null && dialogs.Folder != null)
                        {
                            TreeNode node = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => (string)n.Tag == "MyComputer://");
                            while ((string)node.Tag != dialogs.Folder)
                            {
                                node.Expand();
                                node = node.Nodes.Cast<TreeNode>().First(n => dialogs.Folder == (string)n.Tag || dialogs.Folder.StartsWith(((string)n.Tag).TrimEnd('/') + "/"));
                            }
                            tree.SelectedNode = node;
                            // The folder dialog is confirmed by clicking its button labelled OK,
                            // not by setting DialogResult.
                            f.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                        }
                        else f.DialogResult = dialogs.Answer;
                    }
                }
            };
            // The timer is disposed along with the owner form, so it stops answering dialogs once
            // that test's window is gone.
            owner.Disposed += (s, e) => timer.Dispose();
            timer.Start();
            return dialogs;
        }
    }
}
