/*
 * Stores the lists of produced video, image and animation paths as OpusFiles.xml in the
 * application data folder, and reads them back from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

namespace VirtualCamera.Serialization
{
    /// <summary>
    /// Serialization Class while exiting and load while launching 
    /// </summary>
    [Serializable()]
    public class OpusCache
    {
        /// <summary>
        /// The lists are null until something assigns them. XmlSerializer writes and reads them
        /// through the public properties.
        /// </summary>
        private List<string> _videoFiles;
        private List<string> _imageFiles;
        private List<string> _animationFiles;
        #region Properties
        public List<string> VideoFiles
        {
            get
            {
                return _videoFiles;
            }
            set
            {
                _videoFiles = value;
            }
        }
        public List<string> ImageFiles
        {
            get
            {
                return _imageFiles;
            }
            set
            {
                _imageFiles = value;
            }
        }
        public List<string> AnimationFiles
        {
            get
            {
                return _animationFiles;
            }
            set
            {
                _animationFiles = value;
            }
        }
        #endregion
        /// <summary>
        /// save this cache
        /// </summary>
        public void Save()
        {
            // FileMode.Create replaces any earlier file, so each save stores exactly the current
            // lists. Readers may open the file while it is being written.
            XmlSerializer serializer = new XmlSerializer(typeof(OpusCache));
            Stream stream = new FileStream(ApplicationSettings.AppDataFolder + "\\" + "OpusFiles.xml",
               FileMode.Create, FileAccess.Write, FileShare.Read);
            serializer.Serialize(stream, this);
            stream.Close();
        }
        /// <summary>
        /// load object from xml file
        /// </summary>
        /// <returns></returns>
        public OpusCache Load()
        {
            // Returns a new object read from the file and leaves this instance unchanged. A
            // missing file, unreadable XML or any other failure returns null, and the finally
            // closes the file on every path.
            Stream stream = null;
            try
            {
                XmlSerializer s = new XmlSerializer(typeof(OpusCache));
                stream = new FileStream(ApplicationSettings.AppDataFolder + "\\" + "OpusFiles.xml",
                    FileMode.Open, FileAccess.Read, FileShare.Read);
                OpusCache cache = s.Deserialize(stream) as OpusCache;
                return cache;
            }
            catch (Exception) { }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return null;
        }
    }
}
