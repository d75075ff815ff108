/*
 * Checks two things about the cache. An AssetCache keeps the concrete type and fields of its
 * CacheInfo through XML serialization, and CacheHelper names a cache file after a file's bytes
 * rather than its path.
 */
using System.IO;
using System.Xml.Serialization;
using VirtualCamera.Serialization;
using Xunit;

namespace VCam.Tests
{
    public class CacheTests
    {
        /// <summary>
        /// Serializes to an in-memory string and reads it back, so only what XmlSerializer writes
        /// survives; no file is touched.
        /// </summary>
        private static AssetCache RoundTrip(AssetCache cache)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(AssetCache));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, cache);
                using (StringReader reader = new StringReader(writer.ToString()))
                {
                    return (AssetCache)serializer.Deserialize(reader);
                }
            }
        }

        [Fact]
        public void AssetCacheKeepsVideoAndEffectRecords()
        {
            AssetCache video = RoundTrip(new AssetCache { CacheInfo = new VideoInfo { Thumbnail = "clip.thumb", Version = 3 } });
            VideoInfo videoInfo = Assert.IsType<VideoInfo>(video.CacheInfo);
            Assert.Equal("clip.thumb", videoInfo.Thumbnail);
            Assert.Equal(3, videoInfo.Version);
            // Version is never set on the outer AssetCache, so 1 is the value it carries after the
            // round trip.
            Assert.Equal(1, video.Version);

            AssetCache effect = RoundTrip(new AssetCache { CacheInfo = new EffectInfo { Thumbnail = "effect.thumb", Version = 2 } });
            EffectInfo effectInfo = Assert.IsType<EffectInfo>(effect.CacheInfo);
            Assert.Equal("effect.thumb", effectInfo.Thumbnail);
            Assert.Equal(2, effectInfo.Version);
        }

        [Fact]
        public void CacheFileNameFollowsContent()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                string first = Path.Combine(folder, "a.avi");
                string same = Path.Combine(folder, "b.avi");
                string other = Path.Combine(folder, "c.avi");
                File.WriteAllBytes(first, new byte[] { 1, 2, 3 });
                // a and b hold the same three bytes and c differs only in the last byte, so equal
                // names can come only from content, not path.
                File.WriteAllBytes(same, new byte[] { 1, 2, 3 });
                File.WriteAllBytes(other, new byte[] { 1, 2, 4 });

                Assert.Equal(CacheHelper.GetCacheFileName(first), CacheHelper.GetCacheFileName(same));
                Assert.NotEqual(CacheHelper.GetCacheFileName(first), CacheHelper.GetCacheFileName(other));
            }
            finally
            {
                // Deletes the random temporary folder and its three files even when an assertion
                // fails.
                Directory.Delete(folder, true);
            }
        }
    }
}
