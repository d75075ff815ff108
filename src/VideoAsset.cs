/*
 * Represents a video file as an Asset and keeps its thumbnail in the application cache folder.
 * LoadThumbnail grabs the frame at time 0 at 80 by 60 through ImageUtils, decodes it, writes it as
 * a PNG named after the video's cache file name, and points Thumbnail at that file. Serialize
 * stores the thumbnail path in a VideoInfo wrapped in an AssetCache XML file. Deserialize restores
 * Thumbnail from such a VideoInfo.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using VirtualCamera.UICore;
using VirtualCamera.Serialization;

namespace VirtualCamera
{
    /// <summary>
    /// VideoAsset class
    /// </summary>
    public class VideoAsset : Asset
    {
        private long _duration;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fullName"></param>
        public VideoAsset(Uri fullName)
            : base(fullName, MediaTypes.Video)
        {

        }

        /// <summary>
        /// Video Duration
        /// </summary>
        public long Duration
        {
            get
            {
                return _duration;
            }

            set
            {
                _duration = value;
            }
        }

        /// <summary>
        /// Load Thumbnail
        /// </summary>
        public void LoadThumbnail()
        {
            // Every failure, including a missing or unreadable video, is swallowed and Thumbnail
            // keeps its previous value. Thumbnail is replaced only after the PNG has been written.
            IStream stream = null;
            try
            {
                stream = ImageUtils.GrabFrame(FullName.LocalPath, 0, 80, 60);
                if (stream != null)
                {
                    BitmapFrame thumbnail = ImageUtils.CreateBitmapFromStream(stream);
                    if (thumbnail != null)
                    {
                        // The thumbnail and the XML cache file written by Serialize share one base
                        // name from CacheHelper and differ only by extension.
                        string thumbnailFile = ApplicationSettings.AppCacheFolder + "\\" + CacheHelper.GetCacheFileName(FullName.LocalPath) + ApplicationSettings.ThumbnailExtension;
                        if (ImageUtils.CreatePngFromBitmap(thumbnail, thumbnailFile))
                        {
                            Thumbnail = new Uri(thumbnailFile);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The COM stream is released after CreateBitmapFromStream has copied its bytes
                // into a buffer, also when decoding or writing threw.
                if (stream != null)
                {
                    Marshal.ReleaseComObject(stream);
                }
            }
        }

        /// <summary>
        /// Deserialize video object.
        /// </summary>
        /// <param name="info"></param>
        public void Deserialize(VideoInfo info)
        {
            if (info != null)
            {
                if (info.Thumbnail != null)
                {
                    // The stored value is the local file path written by Serialize; a null entry
                    // leaves Thumbnail unchanged.
                    Thumbnail = new Uri(info.Thumbnail);
                }
            }
        }

        /// <summary>
        /// VideoAsset serialization.
        /// </summary>
        public override void Serialize()
        {
            base.Serialize();
            VideoInfo info = new VideoInfo();
            if (info != null)
            {
                // Only the thumbnail path is stored; with no thumbnail the entry is written as
                // null.
                info.Thumbnail = Thumbnail != null ? Thumbnail.LocalPath : null;
            }

            AssetCache cache = new AssetCache();
            cache.CacheInfo = info;
            try
            {
                XmlSerializer s = new XmlSerializer(typeof(AssetCache));
                string cachePath = ApplicationSettings.AppCacheFolder + "\\" + CacheHelper.GetCacheFileName(FullName.LocalPath) + ApplicationSettings.CacheExtension;
                // FileMode.Create replaces any earlier cache file for the same video. Write
                // failures are swallowed, as in LoadThumbnail.
                using (Stream w = new FileStream(cachePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    s.Serialize(w, cache);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
