// Stand-in for NAudio's MediaFoundationReader, the wrapper of Windows Media Foundation (part of
// Windows, in the Windows-only NAudio.Wasapi). A .wav file is read as it is through
// WaveFileReader. Any other file is decoded by Debian's sox into a temporary 16-bit PCM WAV,
// read through WaveFileReader and deleted on Dispose. A file sox cannot decode throws, as Media
// Foundation does.
using System;
using System.Diagnostics;
using System.IO;

namespace NAudio.Wave
{
    public class MediaFoundationReader : WaveStream
    {
        private readonly WaveFileReader reader;
        private readonly string tempFile;

        public MediaFoundationReader(string file)
        {
            if (!Path.GetExtension(file).Equals(".wav", StringComparison.OrdinalIgnoreCase))
            {
                tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");
                file = Decode(file, tempFile);
            }
            reader = new WaveFileReader(file);
        }

        private static string Decode(string file, string wavFile)
        {
            var startInfo = new ProcessStartInfo("sox", $"\"{file}\" -b 16 -e signed-integer \"{wavFile}\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            string error;
            using (var sox = Process.Start(startInfo))
            {
                error = sox.StandardError.ReadToEnd();
                sox.WaitForExit();
                if (sox.ExitCode == 0) return wavFile;
            }
            File.Delete(wavFile);
            throw new InvalidDataException(error.Trim());
        }

        public override WaveFormat WaveFormat => reader.WaveFormat;

        public override long Length => reader.Length;

        public override long Position
        {
            get => reader.Position;
            set => reader.Position = value;
        }

        public override int Read(byte[] buffer, int offset, int count) => reader.Read(buffer, offset, count);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                reader.Dispose();
                if (tempFile != null) File.Delete(tempFile);
            }
            base.Dispose(disposing);
        }
    }
}
