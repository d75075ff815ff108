/*
 * The program's own enumerations: editing states and actions, source and media kinds, effect and
 * settings categories, animation options, hot-key commands and effect request kinds. Where a
 * field of one of these types is left at its default, the first member is the idle or unknown
 * value it starts from.
 */
namespace VirtualCamera
{
    /// <summary>
    /// State of the editing engine, mapped from the engine's own status or set by the control
    /// panel around captures and recordings.
    /// </summary>
    public enum EditingStatus
    {
        Unknown,
        AnalyzeComplete,
        Play,
        Pause,
        Stop,
        EndOfStream,
        PositionChanged,
        DeviceAdded,
        DeviceRemoved,
        ImageCreated,
        AnimationCreated,
        CaptureGif,
        CaptureGifStop,
        Recording,
        RecordingStop,
        Error
    }

    /// <summary>
    /// Kind of source opened in the editing engine.
    /// </summary>
    public enum SourceType
    {
        Unknown,
        Video,
        Audio,
        Camera,
        Picture
    }

    /// <summary>
    /// Action asked of the control panel through the EditingActionEvent.
    /// </summary>
    public enum EditingAction
    {
        Open,
        Play,
        Pause,
        Stop,
        AddEffect,
        DeleteEffect
    }

    /// <summary>
    /// Kind of EffectEvent.
    /// </summary>
    public enum EffectEventType
    {
        Selected,
        Removed,
        AddToFavorites,
        Cancel
    }

    /// <summary>
    /// Kind of work produced by a capture, carried by the OpusEvent.
    /// </summary>
    public enum OpusType
    {
        Image,
        Animation,
        Video
    }

    /// <summary>
    /// What the control panel is doing with the opened source; Preview is the state it starts in.
    /// </summary>
    public enum UserAction
    {
        Preview,
        CaptureGif,
        Export
    }

    /// <summary>
    /// Category of video effects, in the order the effect panel lists them.
    /// </summary>
    public enum VideoEffectType
    {
        Unknown,
        Favorites,
        Animation,
        Pendant,
        Distortion,
        Border,
        Scene,
        Background,
        Color
    }

    /// <summary>
    /// Category of video sources, in the order the video-source panel lists them.
    /// </summary>
    public enum VideoSourceType
    {
        Webcam,
        VideoFile,
        ImageFile
    }

    /// <summary>
    /// Media type of an asset.
    /// </summary>
    public enum MediaTypes
    {
        Video,
        Image,
        Animation
    }

    /// <summary>
    /// Page of the settings dialog, in the order the dialog lists them.
    /// </summary>
    public enum SettingsCategory
    {
        General,
        HotKey,
        Folder,
        Recording,
        Animation
    }

    /// <summary>
    /// Speed of a captured animation; None is no choice.
    /// </summary>
    public enum AnimationSpeed
    {
        None,
        Slow,
        Normal,
        Fast
    }

    /// <summary>
    /// Size of a captured animation; None is no choice.
    /// </summary>
    public enum AnimationSize
    {
        None,
        Small,
        Medium,
        Large
    }

    /// <summary>
    /// Command run by a global hot key. The value is stored in the settings file, packed as
    /// command * 10000 + modifiers * 1000 + key, so the members keep their numbers.
    /// </summary>
    public enum HotKeyCommand
    {
        None = 0,
        Play = 1,
        Stop = 2,
        Snap = 3,
        Recording = 4,
        CreateAnimation = 5,
        Expand = 6
    }

    /// <summary>
    /// Kind of EffectRequest: Enum lists a page of effects of one type, Parse looks one effect up
    /// by its GUID.
    /// </summary>
    public enum RequestType
    {
        Enum,
        Parse
    }
}
