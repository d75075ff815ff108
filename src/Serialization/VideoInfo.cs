/*
 * Cache record for a video asset, serialized under the XML root element VideoAssetInformation;
 * it adds a thumbnail path to the CacheInfo data.
 */
using System.Xml.Serialization;

namespace VirtualCamera.Serialization
{
    [XmlRootAttribute("VideoAssetInformation")]
    public class VideoInfo : CacheInfo
    {
        /// <summary>
        /// Local path of the thumbnail file.
        /// </summary>
        private string _thumbnail;
        /// <summary>
        /// Gets or sets the thumbnail path.
        /// </summary>
        public string Thumbnail
        {
            get { return _thumbnail; }
            set { _thumbnail = value; }
        }

    }
}
