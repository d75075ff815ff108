/*
 * Wraps a video effect as an image-typed asset that keeps an 80x60 PNG thumbnail in the
 * application cache folder and records that thumbnail's path in an XML cache file. A thumbnail can
 * come from a frame grabbed out of a media file or from the effect's own thumbnail stream. Both
 * paths decode the stream to a bitmap, write a PNG named through CacheHelper from the source name,
 * and set Thumbnail only when the write succeeds. Serialize stores the thumbnail's local path
 * inside an AssetCache. Deserialize turns a stored path back into the Thumbnail Uri.
 */
using EditingEngineLib;
using VirtualCamera.Serialization;
using VirtualCamera.UICore;
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace VirtualCamera
{
    public class EffectAsset : Asset
    {
        Guid            _guid;
        VideoEffectType _effectType;

        /// <summary>
        /// The base asset gets no full name and the Image media type. The effect type is fixed
        /// here, and EffectType exposes it without a setter.
        /// </summary>
        public EffectAsset(VideoEffectType type)
            : base(null, MediaTypes.Image)
        {
            _effectType = type;
        }

        #region Properties
        public Guid GUID
        {
            get { return _guid; }
            set { _guid = value; }
        }

        public VideoEffectType EffectType
        {
            get { return _effectType; }
        } 
        #endregion Properties

        #region Methods

        /// <summary>
        /// Takes the frame at position 0 of the named file, scaled to 80x60. The cache file name is
        /// derived from that same name, so loading again for one file overwrites one PNG. Any
        /// exception leaves Thumbnail as it was.
        /// </summary>
        public void LoadThumbnail(string name)
        {
            IStream istm = null;
            try
            {
                istm = ImageUtils.GrabFrame(name, 0, 80, 60);
                if (istm != null)
                {
                    BitmapFrame bitmap = ImageUtils.CreateBitmapFromStream(istm);
                    if (bitmap != null)
                    {
                        string file = ApplicationSettings.AppCacheFolder + @"\" + CacheHelper.GetCacheFileName(name) + ApplicationSettings.ThumbnailExtension;
                        if (ImageUtils.CreatePngFromBitmap(bitmap, file))
                            Thumbnail = new Uri(file);
                    }
                }
            }
            catch(Exception) { }
            finally
            {
                // The COM stream is released in finally, so it is freed whether bitmap creation or
                // the PNG write ran to the end or threw.
                if (istm != null)
                    Marshal.ReleaseComObject(istm);
            }
        }

        /// <summary>
        /// A null effect, a null stream or an exception all lead to false.
        /// </summary>
        public bool LoadThumbnail(IEffect effect)
        {
            IStream istm = null;
            try
            {
                if (effect == null)
                {
                    return false;
                }
                // Requests the effect's own thumbnail at the same 80x60 size the file-based
                // overload uses.
                istm = effect.Thumbnail[80, 60];
                if (istm != null)
                {
                    BitmapFrame bitmap = ImageUtils.CreateBitmapFromStream(istm);
                    if (bitmap != null)
                    {
                        string file = ApplicationSettings.AppCacheFolder + @"\" + CacheHelper.GetCacheFileName(effect.FullName) + ApplicationSettings.ThumbnailExtension;
                        if (ImageUtils.CreatePngFromBitmap(bitmap, file))
                        {
                            Thumbnail = new Uri(file);
                        }
                    }
                    // Success means the thumbnail was written and set.
                    return Thumbnail != null;
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (istm != null)
                {
                    Marshal.ReleaseComObject(istm);
                }
            }
            return false;
        }

        /// <summary>
        /// A null info or a null stored path leaves Thumbnail untouched. The stored value must be a
        /// path that Uri accepts.
        /// </summary>
        public void Deserialize(EffectInfo info)
        {
            if (info != null)
                if (info.Thumbnail != null)
                    Thumbnail = new Uri(info.Thumbnail);
        }

        /// <summary>
        /// Runs the base serialization first and then writes this asset's own cache file.
        /// FileMode.Create replaces any earlier file of the same name. The thumbnail is stored as a
        /// LocalPath string, which Deserialize reads back into a Uri.
        /// </summary>
        public override void Serialize()
        {
            base.Serialize();
            var info = new EffectInfo();
            if (info != null)
            {
                info.Thumbnail = Thumbnail != null ? Thumbnail.LocalPath : null;
            }
            var cache = new AssetCache();
            cache.CacheInfo = info;
            try
            {
                var ser = new XmlSerializer(typeof (AssetCache));
                string file = ApplicationSettings.AppCacheFolder + @"\" + CacheHelper.GetCacheFileName(FullName.LocalPath) + ApplicationSettings.CacheExtension;
                using (System.IO.Stream stream = new System.IO.FileStream(file, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                {
                    ser.Serialize(stream, cache);
                }
            }
            catch(Exception ex) { }
        } 
        #endregion
    }
}
