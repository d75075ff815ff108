/*
 * Plain stand-in for the native editing engine's COM type library: effects and the effects
 * manager. On a machine that has the engine, the engine's interop assembly replaces this library.
 * The manager keeps the effects added to it and the registered change callbacks; it decodes no
 * effect file, so an effect has no thumbnail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace EditingEngineLib
{
    public interface IEffect
    {
        Guid Guid { get; }
        EffectType type { get; }
        string FullName { get; }
        /// <summary>
        /// Read as Thumbnail[width, height].
        /// </summary>
        EffectThumbnail Thumbnail { get; }
    }

    public interface effect : IEffect
    {
    }

    internal class effectClass : effect
    {
        private Guid _guid;
        private EffectType _type;
        private string _fullName;

        internal effectClass(EffectType type, string fullName)
        {
            _guid = Guid.NewGuid();
            _type = type;
            _fullName = fullName;
        }

        public Guid Guid
        {
            get { return _guid; }
        }

        public EffectType type
        {
            get { return _type; }
        }

        public string FullName
        {
            get { return _fullName; }
        }

        public EffectThumbnail Thumbnail
        {
            get { return new EffectThumbnail(); }
        }
    }

    /// <summary>
    /// The thumbnail of an effect at a given size.
    /// </summary>
    public class EffectThumbnail
    {
        /// <summary>
        /// No effect file is decoded, so there is no picture at any size.
        /// </summary>
        public IStream this[int width, int height]
        {
            get { return null; }
        }
    }

    /// <summary>
    /// Change sink that the effects manager calls back.
    /// </summary>
    public interface IEffectChangedCallback
    {
        void OnEffectChanged(EffectChangedType type, effect pEffect);
    }

    public interface IEffectsManager
    {
        void AddEffectChangedCallback(IEffectChangedCallback callback);
        void AddEffect(string fullName);
        void DelEffect(Guid guid);
        uint GetEffectCount();
        uint GetEffectCountByType(EffectType type);
        IEffect GetEffectByIndex(uint index);
        IEffect GetEffectByGuid(Guid guid);
    }

    public class EffectsManagerClass : IEffectsManager
    {
        private List<effect> _effects = new List<effect>();
        private List<IEffectChangedCallback> _callbacks = new List<IEffectChangedCallback>();

        public void AddEffectChangedCallback(IEffectChangedCallback callback)
        {
            _callbacks.Add(callback);
        }

        /// <summary>
        /// Adds the effect held in the file and reports it as added. Its type is taken from the
        /// name of the folder the file sits in.
        /// </summary>
        public void AddEffect(string fullName)
        {
            effect added = new effectClass(GetTypeByFolder(fullName), fullName);
            _effects.Add(added);
            foreach (IEffectChangedCallback callback in _callbacks)
            {
                callback.OnEffectChanged(EffectChangedType.EffChged_Add, added);
            }
        }

        public void DelEffect(Guid guid)
        {
            _effects.RemoveAll(e => e.Guid == guid);
        }

        public uint GetEffectCount()
        {
            return (uint)_effects.Count;
        }

        public uint GetEffectCountByType(EffectType type)
        {
            return (uint)_effects.FindAll(e => e.type == type).Count;
        }

        public IEffect GetEffectByIndex(uint index)
        {
            return _effects[(int)index];
        }

        /// <summary>
        /// Returns null when no effect has the Guid.
        /// </summary>
        public IEffect GetEffectByGuid(Guid guid)
        {
            return _effects.Find(e => e.Guid == guid);
        }

        private static EffectType GetTypeByFolder(string fullName)
        {
            switch (Path.GetFileName(Path.GetDirectoryName(fullName)))
            {
                case "Animation":
                    return EffectType.EFFECT_ANIMATION;
                case "Pendant":
                    return EffectType.EFFECT_PENDANT;
                case "Background":
                    return EffectType.EFFECT_BACKGROUND;
                case "Scene":
                    return EffectType.EFFECT_SCENE;
                case "Border":
                    return EffectType.EFFECT_BORDER;
                case "Distortion":
                    return EffectType.EFFECT_DISTORTION;
                default:
                    return EffectType.ET_NOTHING;
            }
        }
    }
}
