/*
 * The calls the program makes on the editing engine, all through EditingEngineWrapper.Instance:
 * set-up and release, opening a source, playback and position, colour adjustments, effects,
 * capture and recording, the capture-device lists and the background snap.
 */
using System;
using EditingEngineLib;

namespace VirtualCamera
{
    public interface IEditingEngineWrapper
    {
        int Init(VideoRenderMethod method, IntPtr windowHandle);
        void Release();

        int OpenSource(SourceType videoSourceType, string videoSourceName, SourceType audioSourceType, string audioSourceName);
        void Play();
        void Pause();
        void Stop();
        void Seek(long pos);
        long GetDuration();
        long GetCurrentPosition();

        void AdjustBrightness(int value);
        void AdjustContrast(int value);
        void AdjustHue(int value);
        void AdjustRed(int value);
        void AdjustGreen(int value);
        void AdjustBlue(int value);

        void AddEffect(Guid guid);
        void DeleteEffect(Guid guid);

        void Export(string audioSource, string outputName, FileType fileType);
        void CaptureImage(ImageType type, string path);
        void CaptureToGif(ushort width, ushort height, ushort delay, string path);

        int GetVideoCaptureDeviceCount();
        void GetVideoCaptureDeviceByIndex(int lIndex, out string lpwstrMonikerName, out string lpwstrFriendlyName);
        int GetAudioCaptureDeviceCount();
        void GetAudioCaptureDeviceByIndex(int lIndex, out string lpwstrMonikerName, out string lpwstrFriendlyName);

        void InitBackgroundSnap(IntPtr hWnd);
        void SnapBackground();
        void StopSnapBackground();
    }
}
