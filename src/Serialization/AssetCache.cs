/*
 * XML-serialisable cache records. Every record carries Version and ID attributes. AssetCache is
 * the root "Asset" element and holds one CacheInfo, which the serializer accepts as an EffectInfo
 * or a VideoInfo.
 */
namespace VirtualCamera.Serialization
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Service object for serialization/deserialization with a common version interface.
    /// </summary>
    public abstract class SerializedObject
    {
        [XmlAttribute(AttributeName = "Version")]
        public int Version { get; set; }

        [XmlAttribute(AttributeName = "ID")]
        public int ObjectID { get; set; }
    }

    public abstract class CacheInfo : SerializedObject
    {
    }

    [XmlRoot("Asset")]
    [XmlInclude(typeof(EffectInfo))]
    [XmlInclude(typeof(VideoInfo))]
    public class AssetCache : SerializedObject
    {
        private const int VERSION = 1;

        public AssetCache()
        {
            // New records get version 1. On load, the serializer runs this constructor first and
            // then overwrites Version with the stored attribute.
            this.Version = VERSION;
        }

        [XmlElement(ElementName = "AssetInfomation")]
        public CacheInfo CacheInfo;
    }
}
