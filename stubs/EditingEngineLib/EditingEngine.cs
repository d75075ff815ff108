/*
 * Plain stand-in for the native editing engine's COM type library: the editing engine. On a
 * machine that has the engine, the engine's interop assembly replaces this library. The stand-in
 * keeps the opened source, the position, the applied effects and the registered callback, and
 * raises the status callbacks of Play, Pause, Stop, CaptureImage and CaptureToGif. It reports no
 * capture devices and decodes, captures and renders nothing.
 */
using System;
using System.Collections.Generic;

namespace EditingEngineLib
{
    /// <summary>
    /// Status sink that the engine calls back.
    /// </summary>
    public interface IEditingEventCallback
    {
        void OnEditingEvent(EditingEngineStatus status, string message);
    }

    public interface IEditingEngine
    {
        void Init();
        void SetRenderMethod(VideoRenderMethod method, object renderer, IntPtr windowHandle);
        void RegisterEditingEventCallback(IEditingEventCallback callback);
        void OpenSource(SourceType videoSourceType, string videoSourceName, SourceType audioSourceType, string audioSourceName);
        void Play();
        void Pause();
        void Stop();
        void Seek(long position);
        long GetDuration();
        long GetCurrentPosition();
        void Export(string audioSource, string outputName, FileType fileType);
        void AdjustBrightness(int value);
        void AdjustContrast(int value);
        void AdjustHue(int value);
        void AdjustRed(int value);
        void AdjustGreen(int value);
        void AdjustBlue(int value);
        int GetVideoCaptureDeviceCount();
        void GetVideoCaptureDeviceByIndex(int index, ref string monikerName, ref string friendlyName);
        int GetAudioCaptureDeviceCount();
        void GetAudioCaptureDeviceByIndex(int index, ref string monikerName, ref string friendlyName);
        void AddEffect(Guid guid);
        void DeleteEffect(Guid guid);
        void CaptureImage(ImageType type, string path);
        void CaptureToGif(ushort width, ushort height, ushort delay, string path);
        void DisplayInfo(string info);
        void InitBackgroundSnap(IntPtr windowHandle);
        void SnapBackground();
        void StopSnapBackground();
    }

    public class EditingEngine : IEditingEngine
    {
        private IEditingEventCallback _callback;
        private SourceType _videoSourceType;
        private string _videoSourceName;
        private SourceType _audioSourceType;
        private string _audioSourceName;
        private long _position;
        /// <summary>
        /// Effects applied to the stream, in the order they were added.
        /// </summary>
        private List<Guid> _effects = new List<Guid>();

        public void RegisterEditingEventCallback(IEditingEventCallback callback)
        {
            _callback = callback;
        }

        #region Source and playback

        /// <summary>
        /// Keeps the source and starts it at position 0.
        /// </summary>
        public void OpenSource(SourceType videoSourceType, string videoSourceName, SourceType audioSourceType, string audioSourceName)
        {
            _videoSourceType = videoSourceType;
            _videoSourceName = videoSourceName;
            _audioSourceType = audioSourceType;
            _audioSourceName = audioSourceName;
            _position = 0;
        }

        public void Play()
        {
            RaiseEditingEvent(EditingEngineStatus.Play, string.Empty);
        }

        public void Pause()
        {
            RaiseEditingEvent(EditingEngineStatus.Pause, string.Empty);
        }

        /// <summary>
        /// Returns to the start of the source.
        /// </summary>
        public void Stop()
        {
            _position = 0;
            RaiseEditingEvent(EditingEngineStatus.Stop, string.Empty);
        }

        public void Seek(long position)
        {
            _position = position;
        }

        /// <summary>
        /// Nothing is decoded, so no source has a known length.
        /// </summary>
        public long GetDuration()
        {
            return 0;
        }

        public long GetCurrentPosition()
        {
            return _position;
        }

        #endregion

        #region Devices

        public int GetVideoCaptureDeviceCount()
        {
            return 0;
        }

        /// <summary>
        /// There are no devices, so every index is out of range.
        /// </summary>
        public void GetVideoCaptureDeviceByIndex(int index, ref string monikerName, ref string friendlyName)
        {
            throw new ArgumentOutOfRangeException("index");
        }

        public int GetAudioCaptureDeviceCount()
        {
            return 0;
        }

        public void GetAudioCaptureDeviceByIndex(int index, ref string monikerName, ref string friendlyName)
        {
            throw new ArgumentOutOfRangeException("index");
        }

        #endregion

        #region Effects and capture

        public void AddEffect(Guid guid)
        {
            _effects.Add(guid);
        }

        public void DeleteEffect(Guid guid)
        {
            _effects.Remove(guid);
        }

        /// <summary>
        /// Writes no picture; reports the snap as done at once, with its file name.
        /// </summary>
        public void CaptureImage(ImageType type, string path)
        {
            RaiseEditingEvent(EditingEngineStatus.ImageCreated, path);
        }

        /// <summary>
        /// Writes no animation; reports it as done at once, with its file name.
        /// </summary>
        public void CaptureToGif(ushort width, ushort height, ushort delay, string path)
        {
            RaiseEditingEvent(EditingEngineStatus.AnimationCreated, path);
        }

        #endregion

        #region Rendering

        // Nothing is rendered, recorded or shown, so these calls have no picture, file or window
        // to act on.

        public void Init()
        {
        }

        public void SetRenderMethod(VideoRenderMethod method, object renderer, IntPtr windowHandle)
        {
        }

        public void Export(string audioSource, string outputName, FileType fileType)
        {
        }

        public void AdjustBrightness(int value)
        {
        }

        public void AdjustContrast(int value)
        {
        }

        public void AdjustHue(int value)
        {
        }

        public void AdjustRed(int value)
        {
        }

        public void AdjustGreen(int value)
        {
        }

        public void AdjustBlue(int value)
        {
        }

        public void DisplayInfo(string info)
        {
        }

        public void InitBackgroundSnap(IntPtr windowHandle)
        {
        }

        public void SnapBackground()
        {
        }

        public void StopSnapBackground()
        {
        }

        #endregion

        private void RaiseEditingEvent(EditingEngineStatus status, string message)
        {
            if (_callback != null)
            {
                _callback.OnEditingEvent(status, message);
            }
        }
    }
}
