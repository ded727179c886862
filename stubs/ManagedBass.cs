// Stand-in for ManagedBass and ManagedBass.Fx, the .NET wrapper of BASS, a native sound engine
// that drives the sound card. These machines have no sound device, so nothing is heard: a
// channel only keeps the state a real one would have. Device 0 is "no sound" and device 1 the
// one default output; a playing channel's position advances with the clock, scaled by its Tempo,
// and at the end it stops and calls its End syncs on a thread of its own. Files are opened
// through the Media Foundation stand-in to learn their length.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using NAudio.Wave;

namespace ManagedBass
{
    public enum DeviceType { Speakers, Network }

    [Flags]
    public enum DeviceInitFlags { Default = 0 }

    [Flags]
    public enum BassFlags { Default = 0, Float = 0x100, FxFreeSource = 0x10000, Decode = 0x200000 }

    public enum PlaybackState { Stopped, Playing, Paused }

    public enum ChannelAttribute { Volume, Tempo, Pitch }

    public enum PositionFlags { Bytes }

    [Flags]
    public enum SyncFlags { End = 2 }

    public enum Errors { OK, Handle, FileFormat, Device }

    public delegate void SyncProcedure(int Handle, int Channel, int Data, IntPtr User);

    public struct DeviceInfo
    {
        public string Name { get; internal set; }
        public bool IsEnabled { get; internal set; }
        public DeviceType Type { get; internal set; }
    }

    public static class Bass
    {
        private class Channel
        {
            public long Length;
            public double BytesPerSecond;
            public int Source;
            public bool FreeSource;
            public PlaybackState State = PlaybackState.Stopped;
            public long StartPosition;
            public readonly Stopwatch Clock = new Stopwatch();
            public readonly Dictionary<ChannelAttribute, float> Attributes = new Dictionary<ChannelAttribute, float>();
            public readonly Dictionary<int, SyncProcedure> EndSyncs = new Dictionary<int, SyncProcedure>();
            public Timer EndTimer;

            public double Speed => 1 + (Attributes.TryGetValue(ChannelAttribute.Tempo, out float t) ? t : 0) / 100.0;
            public long Position => Math.Min(Length, StartPosition + (long)(Clock.Elapsed.TotalSeconds * BytesPerSecond * Speed));
        }

        private static readonly string[] DeviceNames = { "No sound", "Default" };
        private static readonly object Sync = new object();
        private static readonly Dictionary<int, Channel> Channels = new Dictionary<int, Channel>();
        private static int _lastHandle;

        public static int DeviceCount => DeviceNames.Length;

        public static int CurrentDevice { get; set; }

        /// <summary>
        /// This stub sets OK only when a channel is added, and a later call that succeeds leaves an
        /// earlier error in place. BASS itself sets the error code on every call, including OK on
        /// success.
        /// </summary>
        public static Errors LastError { get; private set; }

        public static bool GetDeviceInfo(int Device, out DeviceInfo Info)
        {
            Info = new DeviceInfo();
            if (Device < 0 || Device >= DeviceCount) return Fail(Errors.Device);
            Info = new DeviceInfo { Name = DeviceNames[Device], IsEnabled = true, Type = DeviceType.Speakers };
            return true;
        }

        public static DeviceInfo GetDeviceInfo(int Device)
        {
            GetDeviceInfo(Device, out DeviceInfo info);
            return info;
        }

        /// <summary>
        /// This stub ignores Frequency and Flags and succeeds again when already initialized.
        /// BASS_Init fails with an "already" error when the device is in use.
        /// </summary>
        public static bool Init(int Device = -1, int Frequency = 44100, DeviceInitFlags Flags = DeviceInitFlags.Default, IntPtr Win = default, IntPtr ClassID = default)
        {
            if (Device == -1) Device = 1;
            if (Device < 0 || Device >= DeviceCount) return Fail(Errors.Device);
            CurrentDevice = Device;
            return true;
        }

        /// <summary>
        /// This stub frees nothing, and every channel stays usable. BASS_Free releases the device
        /// and every stream on it.
        /// </summary>
        public static bool Free() => true;

        /// <summary>
        /// This stub ignores Offset, Length and Flags and needs no Init first. BASS fails with an
        /// init error before Init, and with Decode gives a channel that cannot be played.
        /// </summary>
        public static int CreateStream(string File, long Offset = 0, long Length = 0, BassFlags Flags = BassFlags.Default)
        {
            try
            {
                using (var reader = new MediaFoundationReader(File))
                {
                    return Add(new Channel { Length = reader.Length, BytesPerSecond = reader.WaveFormat.AverageBytesPerSecond });
                }
            }
            catch
            {
                Fail(Errors.FileFormat);
                return 0;
            }
        }

        internal static int TempoCreate(int Channel, BassFlags Flags)
        {
            lock (Sync)
            {
                if (!Channels.TryGetValue(Channel, out Channel source)) { Fail(Errors.Handle); return 0; }
                return Add(new Channel { Length = source.Length, BytesPerSecond = source.BytesPerSecond, Source = Channel, FreeSource = Flags.HasFlag(BassFlags.FxFreeSource) });
            }
        }

        public static bool StreamFree(int Handle)
        {
            lock (Sync)
            {
                if (!Channels.TryGetValue(Handle, out Channel ch)) return Fail(Errors.Handle);
                Halt(ch, PlaybackState.Stopped);
                Channels.Remove(Handle);
                if (ch.FreeSource) Channels.Remove(ch.Source);
                return true;
            }
        }

        /// <summary>
        /// This stub ignores Restart, so a playing channel keeps its position. BASS restarts from
        /// the beginning when Restart is true.
        /// </summary>
        public static bool ChannelPlay(int Handle, bool Restart = false)
        {
            lock (Sync)
            {
                if (!Channels.TryGetValue(Handle, out Channel ch)) return Fail(Errors.Handle);
                if (ch.State != PlaybackState.Playing)
                {
                    ch.State = PlaybackState.Playing;
                    ch.Clock.Restart();
                    ch.EndTimer = new Timer(_ => CheckEnd(Handle), null, 20, 20);
                }
                return true;
            }
        }

        public static bool ChannelPause(int Handle) => SetState(Handle, PlaybackState.Paused);

        public static bool ChannelStop(int Handle) => SetState(Handle, PlaybackState.Stopped);

        public static PlaybackState ChannelIsActive(int Handle)
        {
            lock (Sync) return Channels.TryGetValue(Handle, out Channel ch) ? ch.State : PlaybackState.Stopped;
        }

        public static bool ChannelSetAttribute(int Handle, ChannelAttribute Attribute, float Value)
        {
            lock (Sync)
            {
                if (!Channels.TryGetValue(Handle, out Channel ch)) return Fail(Errors.Handle);
                // The position so far is kept at the old tempo before the new one applies.
                ch.StartPosition = ch.Position;
                if (ch.State == PlaybackState.Playing) ch.Clock.Restart();
                ch.Attributes[Attribute] = Value;
                return true;
            }
        }

        /// <summary>
        /// This stub ignores Time and sets the value at once. BASS moves the attribute to Value
        /// gradually over Time milliseconds.
        /// </summary>
        public static bool ChannelSlideAttribute(int Handle, ChannelAttribute Attribute, float Value, int Time) => ChannelSetAttribute(Handle, Attribute, Value);

        public static long ChannelGetPosition(int Handle, PositionFlags Mode = PositionFlags.Bytes)
        {
            lock (Sync) return Channels.TryGetValue(Handle, out Channel ch) ? ch.Position : -1;
        }

        public static bool ChannelSetPosition(int Handle, long Position, PositionFlags Mode = PositionFlags.Bytes)
        {
            lock (Sync)
            {
                if (!Channels.TryGetValue(Handle, out Channel ch)) return Fail(Errors.Handle);
                ch.StartPosition = Math.Max(0, Math.Min(ch.Length, Position));
                if (ch.State == PlaybackState.Playing) ch.Clock.Restart();
                else ch.Clock.Reset();
                return true;
            }
        }

        public static long ChannelGetLength(int Handle, PositionFlags Mode = PositionFlags.Bytes)
        {
            lock (Sync) return Channels.TryGetValue(Handle, out Channel ch) ? ch.Length : -1;
        }

        public static double ChannelBytes2Seconds(int Handle, long Position)
        {
            lock (Sync) return Channels.TryGetValue(Handle, out Channel ch) ? Position / ch.BytesPerSecond : -1;
        }

        public static long ChannelSeconds2Bytes(int Handle, double Position)
        {
            lock (Sync) return Channels.TryGetValue(Handle, out Channel ch) ? (long)(Position * ch.BytesPerSecond) : -1;
        }

        public static int ChannelSetSync(int Handle, SyncFlags Type, long Parameter, SyncProcedure Procedure, IntPtr User = default)
        {
            lock (Sync)
            {
                if (!Channels.TryGetValue(Handle, out Channel ch)) { Fail(Errors.Handle); return 0; }
                int sync = Interlocked.Increment(ref _lastHandle);
                ch.EndSyncs[sync] = Procedure;
                return sync;
            }
        }

        public static bool ChannelRemoveSync(int Handle, int Sync)
        {
            lock (Bass.Sync) return Channels.TryGetValue(Handle, out Channel ch) && ch.EndSyncs.Remove(Sync);
        }

        /// <summary>
        /// This stub only checks the device number and moves nothing. BASS moves the channel and
        /// fails for a device that has not been initialized.
        /// </summary>
        public static bool ChannelSetDevice(int Handle, int Device)
        {
            lock (Sync)
            {
                if (!Channels.ContainsKey(Handle)) return Fail(Errors.Handle);
                return Device >= 0 && Device < DeviceCount || Fail(Errors.Device);
            }
        }

        private static void CheckEnd(int handle)
        {
            List<SyncProcedure> syncs;
            lock (Sync)
            {
                if (!Channels.TryGetValue(handle, out Channel ch) || ch.State != PlaybackState.Playing || ch.Position < ch.Length) return;
                Halt(ch, PlaybackState.Stopped);
                syncs = new List<SyncProcedure>(ch.EndSyncs.Values);
            }
            foreach (var sync in syncs) sync(0, handle, 0, IntPtr.Zero);
        }

        private static bool SetState(int handle, PlaybackState state)
        {
            lock (Sync)
            {
                if (!Channels.TryGetValue(handle, out Channel ch)) return Fail(Errors.Handle);
                Halt(ch, state);
                return true;
            }
        }

        private static void Halt(Channel ch, PlaybackState state)
        {
            ch.StartPosition = ch.Position;
            ch.Clock.Reset();
            ch.EndTimer?.Dispose();
            ch.EndTimer = null;
            ch.State = state;
        }

        private static int Add(Channel ch)
        {
            lock (Sync)
            {
                int handle = Interlocked.Increment(ref _lastHandle);
                Channels[handle] = ch;
                LastError = Errors.OK;
                return handle;
            }
        }

        private static bool Fail(Errors error)
        {
            LastError = error;
            return false;
        }
    }
}

namespace ManagedBass.Fx
{
    public static class BassFx
    {
        /// <summary>Wraps a decoding stream in a new channel whose Tempo attribute sets its speed.</summary>
        public static int TempoCreate(int Channel, BassFlags Flags) => Bass.TempoCreate(Channel, Flags);
    }
}
