/*
 * Turns lists of media file paths into video assets on a single BackgroundWorker, reusing cached
 * thumbnail data when a cache file exists. AddFiles queues a request under a lock and starts the
 * worker if it is idle. The worker takes requests from the front of the queue until it is empty
 * and reports each created asset through ReportProgress. The progress handler then forwards the
 * asset to the request that asked for it, so results reach callers through that request's
 * OnProgressChanged event. When no cache is usable, a new asset loads its thumbnail and serializes
 * itself for the next import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.ComponentModel;

using VirtualCamera.Resources;
using VirtualCamera.Serialization;

namespace VirtualCamera
{
    /// <summary>
    /// It's responsible for loading files (video file and image file) added to the browser.
    /// </summary>
    public class FileAssetManager
    {


        #region Properties

        /// <summary>
        /// Created lazily on the first read of Instance.
        /// </summary>
        private static FileAssetManager _assetManager;
        /// <summary>
        /// An instance of the FileAssetManager.
        /// </summary>                
        public static FileAssetManager Instance
        {
            get
            {
                if (_assetManager == null)
                {
                    _assetManager = new FileAssetManager();
                }
                return _assetManager;
            }
        }

        /// <summary>
        /// Gets or sets flag to abort loading files.
        /// </summary>
        public bool IsAbort
        {
            get
            {
                // Read and written under _locker, like the request queue.
                lock (_locker)
                {
                    return _isAbort;
                }
            }
            set
            {
                lock (_locker)
                {
                    _isAbort = value;
                }
            }
        }


        #endregion

        #region Fields

        private object _locker = new Object();
        private object _createdLocker = new Object();
        BackgroundWorker _worker;
        bool _isAbort = false;
        /// <summary>
        /// Pending requests in arrival order, shared by AddFiles callers and the worker thread, so
        /// every access holds _locker.
        /// </summary>
        private List<FilesAddingRequest> _requests;
        #endregion

        #region Ctor
        private FileAssetManager()
        {
            _requests = new List<FilesAddingRequest>();
            _worker = new BackgroundWorker();
            _worker.DoWork += new DoWorkEventHandler(_worker_DoWork);
            _worker.ProgressChanged += new ProgressChangedEventHandler(_worker_ProgressChanged);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);
            _worker.WorkerSupportsCancellation = true;
            // Progress reporting must be on, or ReportProgress throws an
            // InvalidOperationException.
            _worker.WorkerReportsProgress = true;
        }
        #endregion

        #region AddFiles

        /// <summary>
        /// A request added while the worker is busy is picked up by the running loop, because
        /// DoWork reads the queue again after finishing each request, or else by
        /// _worker_RunWorkerCompleted.
        /// </summary>
        public void AddFiles(FilesAddingRequest request)
        {
            lock (_locker)
            {
                _requests.Add(request);
            }
            if (!_worker.IsBusy)
            {
                _worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the synchronization context that called RunWorkerAsync,
        /// such as the UI thread; reports without an AssetCreatedProgressEventArgs, such as those
        /// for missing files, stop here.
        /// </summary>
        void _worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            AssetCreatedProgressEventArgs assetCreatedProgressEventArgs = e.UserState as AssetCreatedProgressEventArgs;
            if (assetCreatedProgressEventArgs != null && assetCreatedProgressEventArgs.Request != null)
            {
                assetCreatedProgressEventArgs.Request.NotifyProgressChanged(e.ProgressPercentage, assetCreatedProgressEventArgs);
            }
        }

        /// <summary>
        /// A request added after the loop found the queue empty, while the worker still counted as
        /// busy, is started here. After an abort the requests stay queued and the worker is not
        /// restarted.
        /// </summary>
        void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lock (_locker)
            {
                if (_requests.Count > 0 && !IsAbort)
                {
                    _worker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Processes requests one after another until GetCurrentRequest returns null or IsAbort is
        /// set, either of which ends the worker.
        /// </summary>
        void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            FilesAddingRequest request = GetCurrentRequest();
            while (request != null)
            {                
                if (IsAbort)
                {
                    _worker.ReportProgress(0);
                    break;
                }
                int nCount = 0;

                foreach (Uri uri in request.Files)
                {
                    // Per-file try block: any exception skips only that file, and the loop moves
                    // on to the next one.
                    try
                    {
                        // The count rises before the checks, so percentages include skipped files;
                        // with 4 files the reports are 25, 50, 75 and 100.
                        nCount++;
                        // Each Uri is read through LocalPath as a file path; a missing file sends
                        // only a percentage, which reaches no request.
                        if (!File.Exists(uri.LocalPath))
                        {
                            _worker.ReportProgress(nCount * 100 / request.Files.Count);
                            continue;
                        }
                        Asset asset = CreateVideoAsset(uri.LocalPath);
                        if (asset != null)
                        {
                            _worker.ReportProgress(nCount * 100 / request.Files.Count, new AssetCreatedProgressEventArgs(request, asset));
                        }

                    }
                    catch (Exception)
                    {
                    }
                }
                request = GetCurrentRequest();
            }
        }

        /// <summary>
        /// Creates a video asset according to the imported file path.
        /// </summary>
        /// <param name="file">The path of the imported video file.</param>
        /// <returns>Returns a new video asset.</returns>
        private Asset CreateVideoAsset(string file)
        {
            // The cache is tried first; a fresh asset loads its thumbnail and writes its own
            // cache, so the next import of the same file takes the cached path.
            if (File.Exists(file))
            {
                VideoAsset asset = CreateAssetByCache(file);
                if (asset == null)
                {
                    asset = new VideoAsset(new Uri(file));
                    if (asset != null)
                    {
                        asset.LoadThumbnail();
                        asset.Serialize();
                    }
                }
                return asset;
            }
            return null;
        }

        /// <summary>
        /// Creates a video asset from the cached information of the imported file.
        /// </summary>
        /// <param name="file">The path of the imported video file.</param>
        /// <returns>Returns the cached video asset, or null if there is no usable cache.</returns>
        private VideoAsset CreateAssetByCache(string file)
        {
            if (!File.Exists(file))
            {
                return null;
            }
            // The cache file name comes from the media path through CacheHelper and is placed in
            // the app cache folder with the cache extension.
            string fileName = ApplicationSettings.AppCacheFolder + @"\" + Serialization.CacheHelper.GetCacheFileName(file) + ApplicationSettings.CacheExtension;
            if (File.Exists(fileName))
            {
                FileStream fileStream = null;
                AssetCache cache = null;
                // An unreadable cache file or malformed XML, which XmlSerializer wraps in an
                // InvalidOperationException, leaves cache null, and the finally closes the stream
                // in every case.
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(AssetCache));

                    fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                    cache = serializer.Deserialize(fileStream) as AssetCache;
                }
                catch (IOException)
                {
                }
                catch (InvalidOperationException)
                {
                }
                finally
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }

                // A cache written at this setting version or an older one is accepted; a higher
                // version falls back to building a new asset.
                if (cache != null && cache.Version <= ApplicationSettings.SettingVersion)
                {
                    VideoAsset asset = new VideoAsset(new Uri(file));
                    if (asset != null)
                    {
                        asset.Deserialize(cache.CacheInfo as VideoInfo);
                        return asset;
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// Takes and removes the oldest request under _locker, so each request is processed exactly
        /// once; it returns null when the queue is empty.
        /// </summary>
        private FilesAddingRequest GetCurrentRequest()
        {
            lock (_locker)
            {
                if (_requests.Count > 0)
                {
                    FilesAddingRequest request = _requests[0];
                    _requests.RemoveAt(0);
                    return request;
                }
            }
            return null;
        }

        #endregion
    }
}
