/*
 * Media asset records. Asset holds a file Uri, a display name derived from it, a media type and a
 * thumbnail Uri. AnimationAsset adds pixel width and height and fixes the type to Animation. The
 * virtual Serialize only makes sure the application cache folder exists.
 */
using System.IO;
using System;
using System.Windows;
using System.Windows.Threading;

namespace VirtualCamera
{
    public class Asset
    {
        #region Private Data Members
        private string _name;
        private Uri _thumbnail;
        private Uri _fullName;
        private MediaTypes _type;
        #endregion

        #region Constructors
        public Asset(Uri fullName, MediaTypes type)
        {
            // Assigned through the property, so Name is derived during construction.
            this.FullName = fullName;
            this._type = type;
        }
        #endregion

        #region Public Properties
        public virtual string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public Uri FullName
        {
            get { return _fullName; }
            set
            {
                if (_fullName != value)
                {
                    _fullName = value;
                    Name = Path.GetFileNameWithoutExtension(_fullName.LocalPath);
                }
            }
        }

        public MediaTypes Type
        {
            get { return _type; }
            // Nothing else depends on the type, so a change has no side effects.
            set { if (_type != value) _type = value; }
        }

        public virtual Uri Thumbnail
        {
            get { return _thumbnail; }
            set { _thumbnail = value; }
        }
        #endregion

        #region Public Methds
        public virtual void Serialize()
        {
            string cacheFolder = ApplicationSettings.AppCacheFolder;
            // Created when missing. CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(cacheFolder))
            {
                Directory.CreateDirectory(cacheFolder);
            }
        }
        #endregion
    }

    public class AnimationAsset : Asset
    {
        #region Private Data Members
        private int _width;
        private int _height;
        #endregion

        #region Constructors
        public AnimationAsset(Uri fullName) : base(fullName, MediaTypes.Animation) { }
        #endregion

        #region Public Properties
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }
        #endregion
    }

}
