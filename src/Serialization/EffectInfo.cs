/*
 * Cache record for an effect asset, serialized under the XML root element EffectAssetInformation;
 * it adds a thumbnail string to the CacheInfo data.
 */
using System.Xml.Serialization;

namespace VirtualCamera.Serialization
{
    [XmlRootAttribute("EffectAssetInformation")]
    public class EffectInfo : CacheInfo
    {
        /// <summary>
        /// Thumbnail image byte array.
        /// </summary>
        private string _thumbnail;
        /// <summary>
        /// Gets or sets the thumbnail image.
        /// </summary>
        public string Thumbnail
        {
            get { return _thumbnail; }
            set { _thumbnail = value; }
        }

    }
}
