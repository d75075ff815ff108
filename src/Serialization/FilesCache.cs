/*
 * XML-serializable record of the video and image file paths from the previous session, stored as
 * Files.xml in the application data folder. Save overwrites that file with this instance. Load
 * reads a separate instance back and leaves the instance it is called on unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Windows;

namespace VirtualCamera.Serialization
{
    [Serializable()]
    public class FilesCache
    {
        #region Properties

        private List<String> _videoFiles;
        /// <summary>
        /// Gets or sets video files in the previous sessin.
        /// </summary>
        public List<String> VideoFiles
        {
            get { return _videoFiles; }
            set { _videoFiles = value; }
        }

        private List<String> _imageFiles;
        /// <summary>
        /// Gets or sets image files in the previous session.
        /// </summary>
        public List<String> ImageFiles
        {
            get { return _imageFiles; }
            set { _imageFiles = value; }
        }

        #endregion

        #region Methods

        public void Save()
        {
            XmlSerializer xmlSeri = new XmlSerializer(typeof(FilesCache));
            // FileMode.Create truncates any earlier file; FileShare.Read lets other readers open
            // it while it is being written.
            Stream stream = new FileStream(ApplicationSettings.AppDataFolder + @"\Files.xml", FileMode.Create, FileAccess.Write, FileShare.Read);
            xmlSeri.Serialize(stream, this);
            stream.Close();
        }

        /// <summary>
        /// Returns a new instance rather than this one, or null when the file is missing or
        /// unreadable, or its XML does not deserialize as this type. The finally closes the file on
        /// every path.
        /// </summary>
        public FilesCache Load()
        {            
            Stream stream = null;
            try
            {
                XmlSerializer xmlSeri = new XmlSerializer(typeof(FilesCache));
                stream = new FileStream(ApplicationSettings.AppDataFolder + @"\Files.xml", FileMode.Open, FileAccess.Read, FileShare.Read);

                FilesCache cache = xmlSeri.Deserialize(stream) as FilesCache;
                return cache;
            }
            catch (Exception)
            {
                // just return null
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return null;
        }

        #endregion
    }
}
