/*
 * Plain stand-in for the native editing engine's COM type library: the effect creator and the
 * scene points it takes. On a machine that has the engine, the engine's interop assembly replaces
 * this library. The creator keeps the effects it is asked to create; it encodes nothing and writes
 * no effect file.
 */
using System.Collections.Generic;

namespace EditingEngineLib
{
    public interface IScenes
    {
        void AddScene(tagPOINT topLeft, tagPOINT topRight, tagPOINT bottomRight, tagPOINT bottomLeft);
    }

    public interface Scenes : IScenes
    {
    }

    public class ScenesClass : Scenes
    {
        /// <summary>
        /// Each scene's four corners, clockwise from the top left.
        /// </summary>
        private List<tagPOINT[]> _scenes = new List<tagPOINT[]>();

        public void AddScene(tagPOINT topLeft, tagPOINT topRight, tagPOINT bottomRight, tagPOINT bottomLeft)
        {
            _scenes.Add(new tagPOINT[] { topLeft, topRight, bottomRight, bottomLeft });
        }
    }

    public interface IEffectCreator
    {
        void CreateEffect(EffectType type, string sourceName, string fullName, int x, int y, Scenes scenes);
        void CreateDisEffect(string sourceName, string fullName, EffectAlgorithm algorithm);
    }

    public class EffectCreatorClass : IEffectCreator
    {
        private List<effect> _created = new List<effect>();

        /// <summary>
        /// Keeps an effect of the type under the target name; the picture, position and scenes
        /// are not encoded.
        /// </summary>
        public void CreateEffect(EffectType type, string sourceName, string fullName, int x, int y, Scenes scenes)
        {
            _created.Add(new effectClass(type, fullName));
        }

        /// <summary>
        /// Keeps a distortion effect under the target name; the algorithm is not applied.
        /// </summary>
        public void CreateDisEffect(string sourceName, string fullName, EffectAlgorithm algorithm)
        {
            _created.Add(new effectClass(EffectType.EFFECT_DISTORTION, fullName));
        }
    }
}
