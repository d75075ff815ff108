/*
 * Keeps a list of favourite effect file paths and stores it as XML in FavEffects.xml under the
 * application data folder. Save rewrites the whole file and the static Load reads it back.
 */
using System.Xml.Serialization;
using System.IO;
using System;
using System.Collections.Generic;

namespace VirtualCamera.Serialization
{
    [Serializable()]
    public class FavEffectCache
    {
        private List<string> _effectFiles;
        public List<string> EffectFiles
        {
            get { return _effectFiles; }
            set { _effectFiles = value; }
        }

        /// <summary>
        /// FileMode.Create truncates any existing file, so the saved list replaces the previous one
        /// instead of merging with it.
        /// </summary>
        public void Save()
        {
            XmlSerializer xml = new XmlSerializer(typeof(FavEffectCache));
            using (Stream writer = new FileStream(ApplicationSettings.AppDataFolder + "\\FavEffects.xml", System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
            {
                xml.Serialize(writer, this);
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the file is missing, unreadable or not a
        /// FavEffectCache document, so callers must treat null as no saved favourites; the finally
        /// block closes the stream on every path.
        /// </summary>
        public static FavEffectCache Load()
        {
            Stream reader = null;
            try
            {
                XmlSerializer xml = new XmlSerializer(typeof(FavEffectCache));
                reader = new FileStream(ApplicationSettings.AppDataFolder + "\\FavEffects.xml", System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                FavEffectCache cache = xml.Deserialize(reader) as FavEffectCache;
                return cache;
            }
            catch (System.Exception)
            {
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return null;
        }
    }
}
