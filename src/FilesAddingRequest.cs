/*
 * Argument and request types for adding media files in the background. A FilesAddingRequest
 * carries the file URIs and a progress event. The loader reports each created asset by raising
 * that event with an AssetCreatedProgressEventArgs that points back to the same request, so
 * callers can tell which batch a result belongs to. AssetCreatedCompleteEventArgs carries no data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using VirtualCamera.Resources;
using VirtualCamera.UICore;

namespace VirtualCamera
{
    /// <summary>
    /// Event arguments when the video asset is created.
    /// </summary>
    public class NewMediaAssetCreatedArgs : EventArgs
    {
        #region Properties
        public Asset VideoAsset { get; private set; }
        #endregion

        #region Constructor
        /// <param name="videoAsset">Video asset created.</param>
        public NewMediaAssetCreatedArgs(Asset videoAsset)
        {
            VideoAsset = videoAsset;
        }
        #endregion
    }

    public class AssetCreatedProgressEventArgs
    {

        /// <summary>
        /// Request that produced the result; Result is the created asset, and both may be
        /// reassigned after construction.
        /// </summary>
        public FilesAddingRequest Request { get; set; }
        public Asset Result {get; set; }

        public AssetCreatedProgressEventArgs(FilesAddingRequest request, Asset asset)
        {
            Request = request;
            Result = asset;
        }
    }

    public class AssetCreatedCompleteEventArgs 
    {
        #region Constructor

        /// <summary>
        /// Initializes a AssetCreatedCompletedEventArgs instance.
        /// </summary>
        public AssetCreatedCompleteEventArgs()
        {
        }

        #endregion
    }

    /// <summary>
    /// It's repsonsible for adding files (video file and image file) to the video and image collection. 
    /// </summary>

    public sealed class FilesAddingRequest
    {
        /// <summary>
        /// Raised on the thread that calls NotifyProgressChanged; the UserState of its arguments is
        /// the AssetCreatedProgressEventArgs.
        /// </summary>
        public event ProgressChangedEventHandler OnProgressChanged;

        public IList<Uri> Files { get; set; }

        public void NotifyProgressChanged(int percentProgress, AssetCreatedProgressEventArgs e)
        {
            // With no subscribers, the notice is dropped.
            if (OnProgressChanged != null)
            {
                OnProgressChanged(this, new ProgressChangedEventArgs(percentProgress, e));
            }
        }

        public void NotifyCreatingCompleted()
        {
            
        }
    }
}
