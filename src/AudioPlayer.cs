/*
 * Plays one audio file at a time through the BASS library, using a lazily created singleton. The
 * file is read by a decode stream that is wrapped in a tempo stream, so speed and pitch can change
 * independently. PlayFile first calls Stop to free any earlier chain, then builds the new chain,
 * applies the stored speed and pitch, hooks an end sync that raises PlaybackStopped, and fades the
 * volume in. Volume, Speed and Pitch keep clamped values that are reapplied on every PlayFile and
 * pushed to a live stream when one exists. Dispose stops playback and frees each BASS device.
 */
using System.Speech.Synthesis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ManagedBass;
using ManagedBass.Fx;

namespace Mp3Announcer
{
    /// <summary>
    /// 音频播放引擎封装 (基于 BASS 高精度引擎)
    /// 支持多声卡选择、渐入渐出播放、音量钳制
    /// </summary>
    public class AudioPlayer : IDisposable
    {
        /// <summary>
        /// Created on the first read of Instance; its constructor initializes the system default
        /// device.
        /// </summary>
        private static AudioPlayer _instance;
        /// <summary>
        /// 全局单例实例
        /// </summary>
        public static AudioPlayer Instance => _instance ?? (_instance = new AudioPlayer());

        /// <summary>
        /// 播放状态变更事件 (当播放结束时触发)
        /// </summary>
        public event EventHandler PlaybackStopped;

        /// <summary>
        /// After TempoCreate with FxFreeSource, the tempo stream owns this handle, so freeing
        /// _stream also frees it.
        /// </summary>
        private int _decodeStream; // 原始解码句柄
        /// <summary>
        /// A value of 0 means nothing is loaded, and every member checks for it before calling BASS
        /// on the channel.
        /// </summary>
        private int _stream;       // 现代变速变调处理流句柄
        private float _volume = 1.0f;
        private float _speed = 1.0f;
        private float _pitch = 0f;
        /// <summary>
        /// -1 keeps the channel on the device it was created on; SetDevice changes it, and PlayFile
        /// reads it.
        /// </summary>
        private int _currentDevice = -1; // 当前物理设备 (-1 为系统默认)

        private SyncProcedure _endSync; // 回调引用防止垃圾回收
        /// <summary>
        /// Stop removes this sync before it frees the stream, so a stopped stream does not raise
        /// PlaybackStopped.
        /// </summary>
        private int _syncHandle;

        private AudioPlayer()
        {
            // 初始化 BASS 默认声卡
            InitDevice(-1);
        }

        /// <summary>
        /// 获取所有可用输出音频声卡
        /// </summary>
        public static List<ManagedBass.DeviceInfo> GetAvailableDevices()
        {
            var list = new List<ManagedBass.DeviceInfo>();
            // The loop starts at 1 because BASS device 0 is the no-sound device. List positions
            // are not BASS device numbers: if device 2 is disabled, list[1] is device 3.
            for (int i = 1; i < Bass.DeviceCount; i++)
            {
                var info = Bass.GetDeviceInfo(i);
                if (info.IsEnabled && info.Type != DeviceType.Network)
                {
                    list.Add(info);
                }
            }
            return list;
        }

        /// <summary>
        /// 设置强制输出物理声卡。
        /// 支持即时切换声卡路由。
        /// </summary>
        public void SetDevice(int deviceIndex)
        {
            // Starting up calls InitDevice(-1) and leaves _currentDevice at -1, so SetDevice(-1)
            // returns here at once.
            if (_currentDevice == deviceIndex) return;
            // The target device is initialized first because BASS can only move a channel to an
            // initialized device.
            InitDevice(deviceIndex);
            _currentDevice = deviceIndex;

            // 若处于播放状态，即时将当前频道路由定向至新设备
            if (_stream != 0)
            {
                Bass.ChannelSetDevice(_stream, deviceIndex);
            }
        }

        private void InitDevice(int deviceIndex)
        {
            // 初始化指定声卡 (-1 表示系统默认设备)
            Bass.Init(deviceIndex, 44100, DeviceInitFlags.Default, IntPtr.Zero, IntPtr.Zero);
        }

        public float Volume
        {
            get => _volume;
            set
            {
                // For example, VolumeUp at 0.99 gives 1.01, which is clamped to 1.0.
                _volume = Math.Max(0f, Math.Min(1.0f, value));
                // While paused or stopped, the value is only stored. Resuming slides to _volume,
                // and PlayFile fades in to it.
                if (_stream != 0 && Bass.ChannelIsActive(_stream) == PlaybackState.Playing)
                {
                    Bass.ChannelSetAttribute(_stream, ChannelAttribute.Volume, _volume);
                }
            }
        }

        /// <summary>
        /// 获取或设置变速处理播放倍速 (0.1 - 5.0)
        /// 基于 Tempo 模块在保留原音高的条件下独立调整速度
        /// </summary>
        public float Speed
        {
            get => _speed;
            set
            {
                _speed = Math.Max(0.1f, Math.Min(5.0f, value));
                if (_stream != 0)
                {
                    // BASS_FX tempo is a percent change: 1.5 gives +50, 5.0 gives +400 and 0.1
                    // gives -90.
                    float tempoVal = (_speed - 1.0f) * 100.0f; // 0.5倍速 => -50%
                    Bass.ChannelSetAttribute(_stream, ChannelAttribute.Tempo, tempoVal);
                }
            }
        }

        /// <summary>
        /// 获取或设置变调调节量 (-60.0 - 60.0半音)
        /// </summary>
        public float Pitch
        {
            get => _pitch;
            set
            {
                // The pitch is in semitones; 72 is stored as 60.
                _pitch = Math.Max(-60f, Math.Min(60f, value));
                if (_stream != 0)
                {
                    Bass.ChannelSetAttribute(_stream, ChannelAttribute.Pitch, _pitch);
                }
            }
        }

        /// <summary>音量调高 2% (最高钳制至 1.0f)</summary>
        public void VolumeUp()
        {
            Volume += 0.02f;
        }

        /// <summary>音量调低 2% (最低钳制至 0f)</summary>
        public void VolumeDown()
        {
            Volume -= 0.02f;
        }

        /// <summary>
        /// 以系统蜂鸣音提示开关状态。
        /// </summary>
        public void PlayBeep(bool isOn)
        {
            // Console.Beep blocks for each 150 ms tone, so both tones run on a pool thread. On
            // plays a rising pair and off plays a falling pair.
            Task.Run(() =>
            {
                if (isOn)
                {
                    System.Console.Beep(200, 150);
                    System.Console.Beep(500, 150);
                }
                else
                {
                    System.Console.Beep(600, 150);
                    System.Console.Beep(120, 150);
                }
            });
        }

        /// <summary>是否正在处于播放激活状态</summary>
        public bool IsPlaying => _stream != 0 && Bass.ChannelIsActive(_stream) == PlaybackState.Playing;

        /// <summary>是否处于暂停状态</summary>
        public bool IsPaused => _stream != 0 && Bass.ChannelIsActive(_stream) == PlaybackState.Paused;

        /// <summary>
        /// 播放指定音频文件。
        /// 以音量渐入方式开始播放。
        /// </summary>
        public void PlayFile(string filePath)
        {
            // Freeing the previous chain and its sync here means an old end callback cannot fire
            // for the new file.
            Stop(); // 释放原有播放历史

            try
            {
                // 1. 创建解码流
                _decodeStream = Bass.CreateStream(filePath, 0, 0, BassFlags.Float | BassFlags.Decode);
                // With the Decode flag, the stream cannot be played directly; the tempo stream
                // pulls float samples from it.
                if (_decodeStream == 0)
                {
                    throw new Exception($"音频解码失败 (BASS 错误码: {Bass.LastError})");
                }

                // 2. 将原始流包裹为变速变调效果流
                _stream = BassFx.TempoCreate(_decodeStream, BassFlags.FxFreeSource);
                // If this fails, _decodeStream is still set, and the catch's Stop frees it through
                // its else branch.
                if (_stream == 0)
                {
                    throw new Exception($"FX 引擎加载失败 (BASS 错误码: {Bass.LastError})");
                }

                // 3. 声卡定向路由
                if (_currentDevice != -1)
                {
                    // With no device chosen, the channel stays on the device that was current when
                    // it was created.
                    Bass.ChannelSetDevice(_stream, _currentDevice);
                }

                // 4. 应用音调设置
                Bass.ChannelSetAttribute(_stream, ChannelAttribute.Tempo, (_speed - 1.0f) * 100.0f);
                Bass.ChannelSetAttribute(_stream, ChannelAttribute.Pitch, _pitch);

                // 5. 冷启动声卡建议：从零音量渐入
                Bass.ChannelSetAttribute(_stream, ChannelAttribute.Volume, 0f);

                // 6. 注册播放完毕自动钩子
                _endSync = OnPlaybackEnded;
                // The End sync fires only when playback reaches the end of the file;
                // OnPlaybackEnded turns it into the PlaybackStopped event.
                _syncHandle = Bass.ChannelSetSync(_stream, SyncFlags.End, 0, _endSync, IntPtr.Zero);

                // 7. 开启播放输出并 300ms 渐入
                Bass.ChannelPlay(_stream);
                // The volume starts at 0, set just before, and slides to the stored volume over
                // 300 ms.
                Bass.ChannelSlideAttribute(_stream, ChannelAttribute.Volume, _volume, 300);
            }
            catch (Exception)
            {
                // This releases whatever handles were created before the failure; the exception
                // then goes to the caller.
                Stop();
                throw;
            }
        }

        /// <summary>
        /// 播放/暂停 切换。
        /// 采用 300ms 平滑渐变，避免启停时的爆破噪音。
        /// </summary>
        public void TogglePlayPause()
        {
            if (_stream == 0) return;

            // States other than Playing and Paused, such as Stopped after the end of the file,
            // match neither branch; a new PlayFile is needed.
            var state = Bass.ChannelIsActive(_stream);
            if (state == PlaybackState.Playing)
            {
                // 暂停前滑行至 0
                Bass.ChannelSlideAttribute(_stream, ChannelAttribute.Volume, 0f, 300);
                // The pause waits for the 300 ms fade to finish and runs on a pool thread; the
                // check skips it if the stream was stopped or replaced meanwhile.
                int pausingStream = _stream;
                Task.Delay(300).ContinueWith(_ =>
                {
                    if (_stream == pausingStream && Bass.ChannelIsActive(_stream) == PlaybackState.Playing)
                    {
                        Bass.ChannelPause(_stream);
                    }
                });
            }
            else if (state == PlaybackState.Paused)
            {
                // Setting 0 first makes the resume fade in from silence instead of jumping to full
                // volume.
                Bass.ChannelSetAttribute(_stream, ChannelAttribute.Volume, 0f);
                Bass.ChannelPlay(_stream);
                Bass.ChannelSlideAttribute(_stream, ChannelAttribute.Volume, _volume, 300);
            }
        }

        /// <summary>
        /// 播放进度快进/快退定位
        /// </summary>
        public void SeekRelative(double seconds)
        {
            if (_stream == 0) return;

            // The position is converted to seconds so the offset can be added directly. For
            // example, at 10 s a seek of -15 targets -5, which is clamped to 0.
            long currentPos = Bass.ChannelGetPosition(_stream, PositionFlags.Bytes);
            double currentSec = Bass.ChannelBytes2Seconds(_stream, currentPos);

            double targetSec = currentSec + seconds;
            if (targetSec < 0) targetSec = 0;

            long totalLen = Bass.ChannelGetLength(_stream, PositionFlags.Bytes);
            double totalSec = Bass.ChannelBytes2Seconds(_stream, totalLen);
            // For a 120 s file, seeking +30 from 100 s targets 130, which is clamped to 120.
            if (targetSec > totalSec) targetSec = totalSec;

            long targetPos = Bass.ChannelSeconds2Bytes(_stream, targetSec);
            Bass.ChannelSetPosition(_stream, targetPos, PositionFlags.Bytes);
        }

        /// <summary>
        /// 立即停止并释放当前播放流
        /// </summary>
        public void Stop()
        {
            if (_stream != 0)
            {
                if (_syncHandle != 0)
                {
                    // The sync is removed before the stream is stopped and freed, so it cannot
                    // fire for this channel.
                    Bass.ChannelRemoveSync(_stream, _syncHandle);
                    _syncHandle = 0;
                }

                Bass.ChannelStop(_stream);
                Bass.StreamFree(_stream);
                _stream = 0;
                // FxFreeSource already freed the decode stream with the tempo stream, so only the
                // field is cleared.
                _decodeStream = 0;
            }
            else if (_decodeStream != 0)
            {
                // A decode stream whose tempo stream was never created is freed on its own.
                Bass.StreamFree(_decodeStream);
                _decodeStream = 0;
            }
        }

        // 内部实现：播放已自然结束回调
        private void OnPlaybackEnded(int handle, int channel, int data, IntPtr user)
        {
            // The BASS arguments are not used; subscribers get only the sender and empty args.
            PlaybackStopped?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 释放 BASS 资源
        /// </summary>
        public void Dispose()
        {
            Stop();
            // Each device index from 0 up is selected in turn and freed, including devices other
            // than the one in use.
            for (int i = 0; i < Bass.DeviceCount; i++)
            {
                Bass.CurrentDevice = i;
                Bass.Free();
            }
        }
    }
}
