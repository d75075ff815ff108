/*
 * Wraps the native effects manager reached through COM and turns its effects into EffectAsset
 * objects, reusing a per-effect XML cache on disk when its version is recent enough. Callers queue
 * EffectRequest objects, and one BackgroundWorker drains the queue in FIFO order, either
 * enumerating a page of effects of one type or looking one up by GUID. Each asset built is handed
 * back through ReportProgress to the request's NotifyProgressChanged. Every call the worker makes
 * into the COM manager goes through a synchronous Invoke on the application dispatcher. Effects
 * added on the native side arrive through OnEffectChanged and are republished as EffectChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using EditingEngineLib;
using VirtualCamera.Serialization;
using VirtualCamera.UICore;

namespace VirtualCamera
{
    public class EffectAssetManager : IDisposable, IEffectChangedCallback
    {
        public delegate void EffectChangedEvent(EffectChangedType type, EffectAsset effect);
        public event EffectChangedEvent EffectChanged;

        private BackgroundWorker _worker;
        private bool _isAbort;
        /// <summary>
        /// FIFO queue of pending requests, shared between callers and the worker thread and only
        /// touched under _locker.
        /// </summary>
        private List<EffectRequest> _requests;
        private IEffectsManager _effectsManager;
        private DefaultDispatcher _appDispatcher;
        /// <summary>
        /// Guards _requests and _isAbort.
        /// </summary>
        private object _locker = new object();

        public EffectAssetManager()
        {
            _appDispatcher = new DefaultDispatcher();

            _effectsManager = new EffectsManagerClass();
            // Registers this object so the manager calls OnEffectChanged for later changes.
            _effectsManager.AddEffectChangedCallback(this);

            this._requests = new List<EffectRequest>();
            _worker = new BackgroundWorker();
            _worker.DoWork += new DoWorkEventHandler(_worker_DoWork);
            _worker.ProgressChanged += new ProgressChangedEventHandler(_worker_ProgressChanged); 
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);
            _worker.WorkerSupportsCancellation = true;
            _worker.WorkerReportsProgress = true;
        }

        /// <summary>
        /// Read by the worker at the start of each enumeration request. When set, the worker
        /// reports progress 0 with no user state, which _worker_ProgressChanged does not forward
        /// because it carries no request, and ends; the requests still queued stay queued and the
        /// worker is not restarted until a request is added.
        /// </summary>
        public bool IsAbort
        {
            get
            {
                lock (_locker)
                {
                    return this._isAbort;
                }
            }
            set
            {
                lock (_locker)
                {
                    this._isAbort = value;
                }
            }
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed path releases the COM manager. This class declares no finalizer, so the
        /// GC does not call Dispose(false) for it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_effectsManager != null)
                {
                    Marshal.ReleaseComObject(_effectsManager);
                }
            }

        }
        #endregion

        public uint GetEffectCountByType(EffectType type)
        {
            return _effectsManager.GetEffectCountByType(type);
        }

        /// <summary>
        /// Enqueues under the lock, then starts the worker if it is idle. A worker that is already
        /// running picks the request up on its next GetCurrentRequest call, or
        /// _worker_RunWorkerCompleted starts it again, so requests are served in the order they were
        /// added.
        /// </summary>
        public void AddEffectRequest(EffectRequest request)
        {
            lock (_locker)
            {
                this._requests.Add(request);
            }
            if (!_worker.IsBusy)
            {
                _worker.RunWorkerAsync();
            }
        }

        public void AddEffect(string effectPath)
        {
            if (_effectsManager != null)
            {
                _effectsManager.AddEffect(effectPath);
            }
        }

        public void DelEffect(Guid guid)
        {
            if (_effectsManager != null)
            {
                _effectsManager.DelEffect(guid);
            }
        }

        /// <summary>
        /// Only additions with a non-null effect are forwarded; other change types are dropped. The
        /// asset comes from CreateEffectAsset, so it is null when the effect's file is missing or
        /// its thumbnail fails to load, and subscribers then receive null.
        /// </summary>
        public void OnEffectChanged(EffectChangedType type, EditingEngineLib.effect pEffect)
        {
            if (pEffect != null && type == EffectChangedType.EffChged_Add)
            {
                var cacheAsset = CreateEffectAsset(ConvertEffectType(pEffect.type), pEffect.Guid,
                            pEffect);
                if (EffectChanged != null)
                {
                    EffectChanged(type, cacheAsset);
                }
            }
        }

        /// <summary>
        /// Routes each report to the request that produced it. Reports without an
        /// EffectCreatedProgressEventArgs have nothing to deliver.
        /// </summary>
        private void _worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var args = e.UserState as EffectCreatedProgressEventArgs;
            if(args != null && args.Request != null)
            {
                args.Request.NotifyProgressChanged(e.ProgressPercentage, args);
            }  
        }

        /// <summary>
        /// A request added after the loop found the queue empty, while the worker still counted as
        /// busy, is started here, unless the worker ended on IsAbort.
        /// </summary>
        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lock (_locker)
            {
                if (this._requests.Count > 0 && !IsAbort)
                {
                    _worker.RunWorkerAsync();
                }
            }
        }

        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            
            // Loops until the queue is empty or IsAbort is set, so requests added while it runs are
            // handled in the same run.
            var request = GetCurrentRequest();
            
            #region GetEffectsList
            while(request != null)
            {
                if(request.RequestType == RequestType.Enum)
                {
                    if (IsAbort)
                    {
                        this._worker.ReportProgress(0);
                        break;
                    }

                    // An exception anywhere in the enumeration ends this request only. The empty
                    // catch lets the loop go on to the next queued request.
                    try
                    {
                        var param = request.Param as EnumEffectParam;
                        if (param == null)
                        { 
                            // A request without an EnumEffectParam leaves the whole loop. Any
                            // requests still queued are started again by
                            // _worker_RunWorkerCompleted.
                            break;
                        } 

                        uint effectsCount=0;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            effectsCount = _effectsManager.GetEffectCount();
                        }));

                        // effectIndex counts only effects whose type matches param.Type, while i
                        // walks every effect. The page is the matching effects from StartIndex to
                        // StartIndex + EffectsCount - 1, and an EffectsCount of 0 means no upper
                        // limit. With StartIndex 2 and EffectsCount 3, assets are built for
                        // matches 2, 3 and 4, and the loop stops once effectIndex reaches 5.
                        int effectIndex = 0;
                        for (uint i = 0; i < effectsCount; i++)
                        {
                            if (param.EffectsCount != 0 &&
                                effectIndex > (param.EffectsCount - 1 + param.StartIndex))
                            {
                                break;
                            }

                            IEffect effect= null;

                            // 确保在UI事件里创建，因为部分控件需要访问远程资源（模型）
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                effect = _effectsManager.GetEffectByIndex(i);

                                if (effect != null && effect.type == param.Type)
                                {
                                    if(effectIndex  >= param.StartIndex)
                                    {
                                        if (effectIndex <= (param.EffectsCount-1+param.StartIndex) ||
                                            param.EffectsCount==0)
                                        {
                                            var asset = CreateEffectAsset(ConvertEffectType(effect.type), effect.Guid,
                                                    effect);

                                            if (asset != null)
                                            {
                                                // The percentage follows position among all effects,
                                                // not among matches. At i = 4 of 20 effects it
                                                // reports (5 * 100) / 20 = 25.
                                                this._worker.ReportProgress(
                                                    (int)(((i + 1) * 100) / effectsCount),
                                                    new EffectCreatedProgressEventArgs(request, asset));
                                            }
                                        }
                                    }                   
                                    // The matching effect's COM reference is released after its
                                    // asset, if any, has been built.
                                    Marshal.ReleaseComObject(effect);
                                    effectIndex++;
                                }
                                else if (effect != null)
                                {
                                    Marshal.ReleaseComObject(effect);
                                }
                            }));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else if(request.RequestType == RequestType.Parse)
                {
                    var param = request.Param as ParseEffectParam;
                    if(param != null)
                    {
                        Action search = null;

                        Guid guid;
                        // EffectGuid must hold a GUID string; anything else produces no report for
                        // the request.
                        if (Guid.TryParse(param.EffectGuid, out guid))
                        {
                            search = () =>
                                {
                                    IEffect effect = this._effectsManager.GetEffectByGuid(guid);
                                    if (effect != null)
                                    {
                                        var asset = CreateEffectAsset(ConvertEffectType(effect.type), effect.Guid, effect);
                                        if (asset != null)
                                        {
                                            // A single lookup completes the request, so it reports
                                            // 100 percent.
                                            this._worker.ReportProgress(100, new EffectCreatedProgressEventArgs(request, asset));
                                        }
                                        Marshal.ReleaseComObject(effect);
                                    }
                                };

                            Application.Current.Dispatcher.Invoke(search);
                        }
                    }
                }

                request = GetCurrentRequest();
            }

            #endregion
        }

        /// <summary>
        /// Returns null when the effect's file is absent, and otherwise tries the disk cache first.
        /// On a cache miss it builds a fresh asset and keeps it only when LoadThumbnail succeeds.
        /// It then stamps GUID and FullName and serializes the asset.
        /// </summary>
        private EffectAsset CreateEffectAsset(VideoEffectType type, Guid guid, IEffect effect)
        {
            EffectAsset asset = null;

            if (File.Exists(effect.FullName))
            {
                asset = CreateAssetByCache(type, guid, effect.FullName);
                if (asset == null)
                {
                    asset = new EffectAsset(type);
                    if (asset != null && asset.LoadThumbnail(effect))
                    {
                        asset.GUID = guid;
                        asset.FullName = new Uri(effect.FullName);
                        asset.Serialize();
                        return asset;
                    }
                    return null;
                }
            }

            return asset;
        }

        /// <summary>
        /// The path argument is the effect's full name. Its cache file sits in AppCacheFolder,
        /// named by CacheHelper.GetCacheFileName with CacheExtension appended.
        /// </summary>
        private EffectAsset CreateAssetByCache(VideoEffectType type, Guid guid, string effectFile) 
        {
            //-- effect file does not exist.
            if (File.Exists(effectFile) == false)
            {
                return null;
            }

            var filename = ApplicationSettings.AppCacheFolder + "\\" +
                VirtualCamera.Serialization.CacheHelper.GetCacheFileName(effectFile) +
                ApplicationSettings.CacheExtension;

            if (File.Exists(filename)) // -- cache file exists
            {
                FileStream stream = null;
                AssetCache cache = null;
                try
                {
                    var serializer = new XmlSerializer(typeof(AssetCache));
                    stream = new FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    cache = serializer.Deserialize(stream) as AssetCache;
                }
                catch (IOException)
                {
                }
                catch (InvalidOperationException)
                {
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }

                // A cache with a version newer than SettingVersion is rejected, as is one that
                // could not be read, held malformed XML (which XmlSerializer wraps in an
                // InvalidOperationException) or did not deserialize to AssetCache. The caller then
                // rebuilds the asset.
                if (cache != null && cache.Version <= ApplicationSettings.SettingVersion)
                {
                    var asset = new EffectAsset(type);
                    if (asset != null)
                    {
                        asset.FullName = new Uri(effectFile);
                        asset.GUID = guid;
                        asset.Deserialize(cache.CacheInfo as EffectInfo);
                        return asset;
                    }
                } 
            }

            return null;
        }

        /// <summary>
        /// Maps native effect types onto the app's categories; any type not listed becomes Unknown.
        /// </summary>
        private VideoEffectType ConvertEffectType(EffectType type)
        {
            switch (type)
            {
                case EffectType.EffTyp_Decorate: // 装饰:动画效果
                    return VideoEffectType.Animation;
                case EffectType.EffTyp_Distort:  // 装饰:变形镜头
                    return VideoEffectType.Distortion;
                case EffectType.EffTyp_Pendant:  // 装饰:挂件效果
                    return VideoEffectType.Pendant;
                case EffectType.EffTyp_Background:
                    return VideoEffectType.Background;
                case EffectType.EffTyp_LogoFrame: // 装饰:场景框/画中画
                    return VideoEffectType.Scene;
                case EffectType.EffTyp_Shader:
                    return VideoEffectType.Border;
                default:
                    return VideoEffectType.Unknown;
            }
        }

        /// <summary>
        /// Takes and removes the oldest request under the lock. A null result means the queue is
        /// empty and ends the worker loop.
        /// </summary>
        private EffectRequest GetCurrentRequest()
        {
            lock (_locker)
            {
                if (this._requests.Count > 0)
                {
                    EffectRequest value = this._requests[0];
                    this._requests.RemoveAt(0);
                    return value;
                }
            }
            return null;
        }
    }
}
