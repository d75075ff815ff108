/*
 * Request types for building effect assets in the background. An EffectRequest carries its kind,
 * its parameter (an EnumEffectParam to list a page of effects of one type, or a ParseEffectParam
 * to look one effect up by GUID) and a progress event. EffectAssetManager reports each created
 * asset by raising that event with an EffectCreatedProgressEventArgs that points back to the same
 * request, so callers can tell which request a result belongs to.
 */
using System.ComponentModel;
using EditingEngineLib;

namespace VirtualCamera
{
    /// <summary>
    /// Parameter of an Enum request: the effects of Type from StartIndex on, at most EffectsCount
    /// of them (0 for no limit).
    /// </summary>
    public class EnumEffectParam
    {
        public EffectType Type { get; set; }
        public uint StartIndex { get; set; }
        public uint EffectsCount { get; set; }
    }

    /// <summary>
    /// Parameter of a Parse request: EffectGuid holds the effect's GUID as a string.
    /// </summary>
    public class ParseEffectParam
    {
        public string EffectGuid { get; set; }
    }

    public class EffectCreatedProgressEventArgs
    {
        /// <summary>
        /// Request that produced the result; Result is the created effect asset.
        /// </summary>
        public EffectRequest Request { get; set; }
        public Asset Result { get; set; }

        public EffectCreatedProgressEventArgs(EffectRequest request, EffectAsset asset)
        {
            Request = request;
            Result = asset;
        }
    }

    /// <summary>
    /// It's responsible for asking the effect asset manager for effect assets.
    /// </summary>
    public sealed class EffectRequest
    {
        /// <summary>
        /// Raised on the thread that calls NotifyProgressChanged; the UserState of its arguments is
        /// the EffectCreatedProgressEventArgs.
        /// </summary>
        public event ProgressChangedEventHandler OnProgressChanged;

        public RequestType RequestType { get; set; }

        /// <summary>
        /// An EnumEffectParam or a ParseEffectParam, as RequestType says.
        /// </summary>
        public object Param { get; set; }

        public void NotifyProgressChanged(int percentProgress, EffectCreatedProgressEventArgs e)
        {
            // With no subscribers, the notice is dropped.
            if (OnProgressChanged != null)
            {
                OnProgressChanged(this, new ProgressChangedEventArgs(percentProgress, e));
            }
        }
    }
}
