/*
 * Wraps one native editing engine object behind a single shared wrapper instance and forwards each
 * public call to it. Status callbacks from the engine are mapped to the app's own status values
 * and published through the control panel's event aggregator. For video file sources, a dispatcher
 * timer also publishes the current position on a fixed interval. The expected order is: get
 * Instance, call Init, call OpenSource, then use playback, adjustments, effects and capture.
 * Release is called last.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using EditingEngineLib;

namespace VirtualCamera
{
    /// <summary>
    /// 媒体编辑流引擎封装。
    /// 将非托管的媒体编辑对象进行托管封装。
    /// </summary>
    public class EditingEngineWrapper : IDisposable, IEditingEngineWrapper, IEditingEventCallback
    {
        /// <summary>
        /// Tick period of the position timer in milliseconds; at 50 ms it publishes about 20
        /// PositionChanged events per second while running.
        /// </summary>
        internal const int TIMEPROGRESS_INTERVAL = 50;

        /// <summary>
        /// The single wrapper, created lazily by Instance and kept for the life of the process.
        /// </summary>
        private static IEditingEngineWrapper _editingEngineWrapper;
        /// <summary>
        /// Static native engine object, created once in the private constructor; every public
        /// method forwards to it.
        /// </summary>
        private static IEditingEngine _editingEngine;
        /// <summary>
        /// Null until OpenSource first opens a source of type Video; Play and Stop check for null
        /// because of this.
        /// </summary>
        private DispatcherTimer _currentPositionTimer;

        /// <summary>
        /// IEditingEngineWrapper实例。
        /// </summary>
        public static IEditingEngineWrapper Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // building a separate wrapper and engine.
                if (_editingEngineWrapper == null)
                {
                    lock (typeof(EditingEngineWrapper))
                    {
                        if (_editingEngineWrapper == null)
                        {
                            _editingEngineWrapper = new EditingEngineWrapper();
                        }
                    }
                }

                return _editingEngineWrapper;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The position timer is stopped first, so no tick reads the released engine.
                if (_currentPositionTimer != null)
                {
                    _currentPositionTimer.Stop();
                }
                // Drops the runtime callable wrapper's reference to the native engine; the static
                // field still points to it afterwards.
                Marshal.ReleaseComObject(_editingEngine);
            }
        }

        /// <summary>
        /// 构造函数Wrapper。
        /// 初始化非托管编辑引擎对象
        /// </summary>
        private EditingEngineWrapper()
        {
            // Runs only once, because the constructor is private and Instance guards creation.
            _editingEngine = new EditingEngine();
        }

        #region Public interfaces

        /// <summary>
        /// 初始化非托管编辑引擎对象 
        /// </summary>
        /// <returns>返回0</returns>
        public int Init(VideoRenderMethod method, IntPtr windowHandle)
        {
            // Init on the engine comes first, so the render method and callback below are set on
            // an initialised engine.
            _editingEngine.Init();
            // The requested render method is sent with the window handle that rendering targets.
            _editingEngine.SetRenderMethod(method, null, windowHandle);

            // Registers this object for engine events, so OnEditingEvent starts receiving status
            // changes from here on.
            _editingEngine.RegisterEditingEventCallback(this);

            // Always returns 0; failures in the engine calls above surface as COM exceptions, not
            // as this return value.
            return 0;
        }

        /// <summary>
        /// 释放非托管编辑引擎对象 
        /// </summary>
        public void Release()
        {
            // Same as Dispose; it releases the shared engine object.
            Dispose();
        }

        /// <summary>
        /// 视频输出
        /// 
        /// 重要:调用次接口前需要指定视频编辑引擎在输出后停止，具体调用方式：m_pEventCallback->OnStop();当OnStop返回S_OK时则可以调用该方法
        /// </summary>
        ///<param name="audioSource">音频源</param>
        ///<param name="outputName">输出视频文件全路径</param>
        ///<param name="fileType">输出文件类型。</param>
        public void Export(string audioSource, string outputName, FileType fileType)
        {
            if (_editingEngine != null)
            {
                _editingEngine.Export(audioSource, outputName, fileType);
            }
        }

        /// <summary>
        /// 秒快进
        /// </summary>
        /// <param name="lPos">指定位置</param>
        public void Seek(long pos)
        {
            if (_editingEngine != null)
            {
                // The position is passed to the engine unchanged, in the same units that
                // GetDuration and GetCurrentPosition return.
                _editingEngine.Seek(pos);
            }
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void Play()
        {
            if (_editingEngine != null)
            {
                _editingEngine.Play();
                // The timer only exists after a Video source was opened, so playing a camera-only
                // session publishes no position events. The IsEnabled test avoids restarting a
                // timer that is already running.
                if (_currentPositionTimer != null && !_currentPositionTimer.IsEnabled)
                {
                    _currentPositionTimer.Start();
                }
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            if (_editingEngine != null)
            {
                // The position timer is left running, so PositionChanged events keep arriving
                // while paused, with the same position each time.
                _editingEngine.Pause();
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            if (_editingEngine != null)
            {
                _editingEngine.Stop();
                // Stopping the timer ends position publishing until Play or OpenSource starts it
                // again.
                if (_currentPositionTimer != null)
                {
                    _currentPositionTimer.Stop();
                }
            }
        }

        /// <summary>
        /// 获取媒体内容持续时间
        /// </summary>
        /// <returns></returns>
        public long GetDuration()
        {
            if (_editingEngine != null)
            {
                // Returns 0 when there is no engine, the same value as an empty source.
                return _editingEngine.GetDuration();
            }

            return 0;
        }

        /// <summary>
        /// 获取媒体内容当前播放位置
        /// </summary>
        public long GetCurrentPosition()
        {
            if (_editingEngine != null)
            {
                return _editingEngine.GetCurrentPosition();
            }

            return 0;
        }

        /// <summary>
        /// 目前参数取值范围为0～100.
        /// </summary>
        /// <param name="nValue">亮度</param>
        /// <returns></returns>
        public void AdjustBrightness(int value)
        {
            // No range check or clamping is done here; the value goes straight to the engine. The
            // same holds for the other Adjust methods below.
            if (_editingEngine != null)
            {
                _editingEngine.AdjustBrightness(value);
            }
        }

        /// <summary>
        /// 同时改变RGB（红绿蓝）颜色信息。目前参数取值范围为0～100.
        /// </summary>
        /// <param name="nValue">对比度</param>
        /// <returns></returns>
        public void AdjustContrast(int value)
        {
            if (_editingEngine != null)
            {
                _editingEngine.AdjustContrast(value);
            }
        }

        /// <summary>
        /// 调整色调（主要通过改变色轮色系列比变化来决定）目前参数取值范围为0～100.
        /// </summary>
        /// <param name="nValue">色调</param>
        /// <returns></returns>
        public void AdjustHue(int value)
        {
            if (_editingEngine != null)
            {
                _editingEngine.AdjustHue(value);
            }
        }

        /// <summary>
        /// 调节红蓝绿（RGB）（通过改变RGB的颜色信息来改变视频色调）目前参数取值范围为0～100.
        /// </summary>
        /// <param name="nValue">红</param>
        /// <returns></returns>
        public void AdjustRed(int value)
        {
            if (_editingEngine != null)
            {
                _editingEngine.AdjustRed(value);
            }
        }

        /// <summary>
        /// 调节绿
        /// </summary>
        /// <param name="nValue"></param>
        public void AdjustGreen(int value)
        {
            if (_editingEngine != null)
            {
                _editingEngine.AdjustGreen(value);
            }
        }

        /// <summary>
        /// 调节蓝
        /// </summary>
        /// <param name="nValue"></param>
        public void AdjustBlue(int value)
        {
            if (_editingEngine != null)
            {
                _editingEngine.AdjustBlue(value);
            }
        }

        /// <summary>
        /// 接收视频编辑事件
        /// </summary>
        /// <param name="status">视频编辑状态</param>
        /// <param name="message">视频编辑描述</param>
        /// <returns></returns>
        public void OnEditingEvent(EditingEngineStatus status, string message)
        {
            // Publishes on whatever thread the engine raises the callback on, with the engine's
            // message passed along unchanged.
            ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Publish(
                new EditingStatusEventArgs(ConvertEditingStatus(status), message));
        }

        /// <summary>
        /// 设置视频和音频源
        /// </summary>
        /// <param name="videoSourceType">视频<see cref="SourceType"/>类型</param>
        /// <param name="videoSourceName">视频源名称</param>
        /// <param name="audioSourceType">音频源<see cref="SourceType"/>类型</param>
        /// <param name="audioSourceName">音频源名称</param>
        /// <returns></returns>
        public int OpenSource(SourceType videoSourceType, string videoSourceName, SourceType audioSourceType, string audioSourceName)
        {
            if (_editingEngine != null)
            {
                // Both source types go through ConvertSourceType; a value it cannot map reaches
                // the engine as Unknown.
                _editingEngine.OpenSource(ConvertSourceType(videoSourceType), videoSourceName, ConvertSourceType(audioSourceType), audioSourceName);
                // Only file video sources drive the position timer. A Camera or Audio source
                // neither starts it nor stops one that is already running from an earlier video.
                if (videoSourceType == SourceType.Video)
                {
                    // The timer is built once and reused on later opens, so the Tick handler is
                    // attached only once. A DispatcherTimer ticks on the dispatcher of the thread
                    // that created it, so the first OpenSource call should come from the UI
                    // thread.
                    if (_currentPositionTimer == null)
                    {
                        _currentPositionTimer = new DispatcherTimer();
                        _currentPositionTimer.Interval = TimeSpan.FromMilliseconds(TIMEPROGRESS_INTERVAL);
                        _currentPositionTimer.Tick += new EventHandler(_currentPositionTimer_Tick);
                    }
                    // Restarting after every video open makes position reporting resume even if
                    // Stop had halted it.
                    _currentPositionTimer.Start();
                }
            }

            return -1;
        }

        /// <summary>
        /// 获得指定索引视频设备信息
        /// </summary>
        /// <param name="lIndex">视频设备索引</param>
        /// <param name="lpwstrMonikerName">监测器名称</param>
        /// <param name="lpwstrFriendlyName">友好名</param>
        /// <returns></returns>
        public void GetVideoCaptureDeviceByIndex(int lIndex, out string lpwstrMonikerName, out string lpwstrFriendlyName)
        {
            // Out parameters must be assigned before they can be passed by ref to the interop call
            // below; the engine then fills them in.
            lpwstrMonikerName = null;
            lpwstrFriendlyName = null;

            if (_editingEngine != null)
            {
                _editingEngine.GetVideoCaptureDeviceByIndex(lIndex, ref lpwstrMonikerName, ref lpwstrFriendlyName);
            }
            else
            {
                // With no engine, callers get empty strings rather than null.
                lpwstrMonikerName = string.Empty;
                lpwstrFriendlyName = string.Empty;
            }
        }

        /// <summary>
        /// 获得视频设备数量
        /// </summary>
        /// <returns></returns>
        public int GetVideoCaptureDeviceCount()
        {
            if (_editingEngine != null)
            {
                // Returns 0 when there is no engine, so a caller looping from 0 up to this count
                // looks up no devices.
                return _editingEngine.GetVideoCaptureDeviceCount();
            }

            return 0;
        }

        /// <summary>
        /// 获得指定索引音频设备信息
        /// </summary>
        /// <param name="lIndex">音频设备索引</param>
        /// <param name="lpwstrMonikerName">监测器名称</param>
        /// <param name="lpwstrFriendlyName">友好名</param>
        public void GetAudioCaptureDeviceByIndex(int lIndex, out string lpwstrMonikerName, out string lpwstrFriendlyName)
        {
            lpwstrMonikerName = null;
            lpwstrFriendlyName = null;

            if (_editingEngine != null)
            {
                // Same pattern as the video lookup: null placeholders, then filled in by the
                // engine.
                _editingEngine.GetAudioCaptureDeviceByIndex(lIndex, ref lpwstrMonikerName, ref lpwstrFriendlyName);
            }
            else
            {
                lpwstrMonikerName = string.Empty;
                lpwstrFriendlyName = string.Empty;
            }
        }

        /// <summary>
        /// 获得音频设备数量
        /// </summary>
        /// <returns></returns>
        public int GetAudioCaptureDeviceCount()
        {
            if (_editingEngine != null)
            {
                return _editingEngine.GetAudioCaptureDeviceCount();
            }

            return 0;
        }

        /// <summary>
        /// 添加特效
        /// </summary>
        /// <param name="szCLSID">特效ID</param>
        /// <returns></returns>
        public void AddEffect(Guid guid)
        {
            if (_editingEngine != null)
            {
                // The Guid identifies the effect to the engine. DeleteEffect takes the same Guid
                // to remove it again.
                _editingEngine.AddEffect(guid);
            }
        }

        /// <summary>
        /// 移除特效
        /// </summary>
        /// <param name="szCLSID">特效ID</param>
        /// <returns></returns>
        public void DeleteEffect(Guid guid)
        {
            if (_editingEngine != null)
            {
                _editingEngine.DeleteEffect(guid);
            }
        }

        /// <summary>
        /// 图片捕获
        /// </summary>
        /// <param name="enumImageType">捕获后的图片格式</param>
        /// <param name="szPath">图片存储的路径</param>
        /// <returns></returns>
        public void CaptureImage(ImageType type, string path)
        {
            if (_editingEngine != null)
            {
                // Completion is reported later through OnEditingEvent as ImageCreated, not by this
                // call's return.
                _editingEngine.CaptureImage(type, path);
            }
        }

        /// <summary>
        /// 抓取动画
        /// </summary>
        /// <param name="nWidth">动画宽度</param>
        /// <param name="nHeight">动画高度</param>
        /// <param name="nDelay">每帧延长时间）</param>
        /// <param name="szPath">存储位置全路径</param>
        /// <returns></returns>
        public void CaptureToGif(ushort width, ushort height, ushort delay, string path)
        {
            if (_editingEngine != null)
            {
                // Width, height and per-frame delay are forwarded as unsigned 16-bit values, so
                // each is limited to the range 0 to 65535. Completion arrives as AnimationCreated.
                _editingEngine.CaptureToGif(width, height, delay, path);
            }
        }

        /// <summary>
        /// 设置当前信息
        /// </summary>
        /// <param name="pszInfo">需要显示的信息</param>
        /// <returns></returns>
        public void DisplayInfo(string info)
        {
            if (_editingEngine != null)
            {
                _editingEngine.DisplayInfo(info);
            }
        }

        /// <summary>
        /// 设置虚拟摄影机后台抄录句柄
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        public void InitBackgroundSnap(IntPtr hWnd)
        {
            if (_editingEngine != null)
            {
                // Hands the target window handle to the engine. SnapBackground and
                // StopSnapBackground take no handle of their own.
                _editingEngine.InitBackgroundSnap(hWnd);
            }
        }

        /// <summary>
        ///  开始抄录当前编辑流
        /// </summary>
        /// <returns></returns>
        public void SnapBackground()
        {
            if (_editingEngine != null)
            {
                // Starts mirroring the current editing stream to the window given to
                // InitBackgroundSnap.
                _editingEngine.SnapBackground();
            }
        }

        /// <summary>
        /// 停止抄录当前编辑流
        /// </summary>
        /// <returns></returns>
        public void StopSnapBackground()
        {
            if (_editingEngine != null)
            {
                _editingEngine.StopSnapBackground();
            }
        }

        #endregion

        private void _currentPositionTimer_Tick(object sender, EventArgs e)
        {
            // Reads the position directly from the engine on each tick, every
            // TIMEPROGRESS_INTERVAL milliseconds.
            long current = _editingEngine.GetCurrentPosition();
            // This is the only place PositionChanged is published; ConvertEditingStatus never
            // produces it from engine events.
            ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Publish(
                new EditingStatusEventArgs(EditingStatus.PositionChanged, current));
        }

        #region Private Methods

        /// <summary>
        /// Gets the IUnknown pointer of a COM object.
        /// </summary>
        private static IntPtr GetComPointer(Object comObj)
        {
            if (!Marshal.IsComObject(comObj))
            {
                throw new ArgumentException("The argument is not a COM object", "COMObj");
            }

            // GetIUnknownForObject adds a reference. Releasing it straight away keeps the object's
            // count unchanged, so the returned pointer stays valid only while comObj itself is
            // alive.
            IntPtr pUnk = Marshal.GetIUnknownForObject(comObj);
            Marshal.Release(pUnk); // get rid of any additional count that was added
            return pUnk;
        }

        /// <summary>
        /// Converts the type of the source.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private EditingEngineLib.SourceType ConvertSourceType(SourceType type)
        {
            // Maps the app's source types one to one onto the engine library's types.
            switch (type)
            {
                case SourceType.Video:
                    return EditingEngineLib.SourceType.VIDEO;

                case SourceType.Audio:
                    return EditingEngineLib.SourceType.AUDIO;

                case SourceType.Camera:
                    return EditingEngineLib.SourceType.CAMERA;
            }

            // Any source type not listed above, such as a newly added value, becomes the engine's
            // Unknown.
            return EditingEngineLib.SourceType.Unknown;
        }

        /// <summary>
        /// Converts the type of the editing status.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private EditingStatus ConvertEditingStatus(EditingEngineStatus type)
        {
            switch (type)
            {
                // The engine's Init status is reported to listeners as AnalyzeComplete; the other
                // cases keep their own name.
                case EditingEngineStatus.Init:
                    return EditingStatus.AnalyzeComplete;

                case EditingEngineStatus.Pause:
                    return EditingStatus.Pause;

                case EditingEngineStatus.Play:
                    return EditingStatus.Play;

                case EditingEngineStatus.Stop:
                    return EditingStatus.Stop;

                case EditingEngineStatus.EndOfStream:
                    return EditingStatus.EndOfStream;

                case EditingEngineStatus.DeviceAdded:
                    return EditingStatus.DeviceAdded;

                case EditingEngineStatus.DeviceRemoved:
                    return EditingStatus.DeviceRemoved;

                case EditingEngineStatus.ImageCreated:
                    return EditingStatus.ImageCreated;

                case EditingEngineStatus.AnimationCreated:
                    return EditingStatus.AnimationCreated;

                case EditingEngineStatus.Error:
                    return EditingStatus.Error;
            }

            // Engine statuses not listed above are published as Unknown rather than throwing.
            return EditingStatus.Unknown;
        }
        #endregion
    }
}
