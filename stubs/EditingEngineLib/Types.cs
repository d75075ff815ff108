/*
 * Plain stand-in for the native editing engine's COM type library: the enums and the point type
 * its interfaces take. On a machine that has the engine, the engine's interop assembly replaces
 * this library.
 */
namespace EditingEngineLib
{
    /// <summary>
    /// Status the engine reports through IEditingEventCallback.OnEditingEvent.
    /// </summary>
    public enum EditingEngineStatus
    {
        Init,
        Play,
        Pause,
        Stop,
        EndOfStream,
        DeviceAdded,
        DeviceRemoved,
        ImageCreated,
        AnimationCreated,
        Error
    }

    public enum SourceType
    {
        Unknown,
        VIDEO,
        AUDIO,
        CAMERA
    }

    public enum VideoRenderMethod
    {
        EVR,
        D3D9
    }

    public enum FileType
    {
        AVI,
        WMV
    }

    public enum ImageType
    {
        JPEG
    }

    /// <summary>
    /// The six effect kinds. Callers spell them three ways (ET_*, EffTyp_*, EFFECT_*); each
    /// spelling of one kind has the same value.
    /// </summary>
    public enum EffectType
    {
        ET_NOTHING = 0,

        ET_STICKER = 1,
        ET_FLY = 2,
        ET_BACKGROUND = 3,
        ET_SCENE = 4,
        ET_BORDER = 5,
        ET_DISTORTION = 6,

        EffTyp_Decorate = ET_STICKER,
        EffTyp_Pendant = ET_FLY,
        EffTyp_Background = ET_BACKGROUND,
        EffTyp_LogoFrame = ET_SCENE,
        EffTyp_Shader = ET_BORDER,
        EffTyp_Distort = ET_DISTORTION,

        EFFECT_ANIMATION = ET_STICKER,
        EFFECT_PENDANT = ET_FLY,
        EFFECT_BACKGROUND = ET_BACKGROUND,
        EFFECT_SCENE = ET_SCENE,
        EFFECT_BORDER = ET_BORDER,
        EFFECT_DISTORTION = ET_DISTORTION
    }

    /// <summary>
    /// Change reported through IEffectChangedCallback.OnEffectChanged; callers spell the one kind
    /// they use two ways.
    /// </summary>
    public enum EffectChangedType
    {
        EffChged_Add = 0,
        Added = EffChged_Add
    }

    /// <summary>
    /// Distortion algorithm of IEffectCreator.CreateDisEffect; callers pass it as a number.
    /// </summary>
    public enum EffectAlgorithm
    {
    }

    /// <summary>
    /// Win32 POINT as the type library imports it.
    /// </summary>
    public struct tagPOINT
    {
        public int x;
        public int y;
    }
}
