/*
 * Shared Fungus vocabulary: enums that pick modes for audio, clicks, comparisons, tweens, stage
 * and portrait display, variable scope and writer progress, plus interfaces for dialog input,
 * localizable text, string substitution, timed execution setup and writer event callbacks. None of
 * the enums sets explicit values, so each member's number is its position in the declaration,
 * counted from zero. Inserting or reordering members shifts the numbers of every later member and
 * changes what any stored integer value means.
 */
using UnityEngine;

namespace Fungus
{
    public enum AudioMode
    {
        Beeps,
        SoundEffect
    }

    public enum CallMode
    {
        Stop,
        Continue,
        WaitUntilFinished
    }

    public enum ClickMode
    {
        Disabled,
        ClickAnywhere,
        ClickOnDialog,
        ClickOnButton
    }

    public enum CompareOperator
    {
        Equals,
        NotEquals,
        LessThan,
        GreaterThan,
        LessThanOrEquals,
        GreaterThanOrEquals
    }

    public enum ControlAudioType
    {
        PlayOnce,
        PlayLoop,
        PauseLoop,
        StopLoop,
        ChangeVolume
    }

    public enum DebugLogType
    {
        Info,
        Warning,
        Error
    }


    public enum DisplayType
    {
        None,
        Show,
        Hide,
        Replace,
        MoveToFront
    }

    public enum ExecutionState
    {
        Idle,
        Executing
    }

    public enum FacingDirection
    {
        None,
        Left,
        Right
    }

    public enum FadeMode
    {
        Alpha,
        Color
    }

    public enum FullscreenMode
    {
        Toggle,
        Fullscreen,
        Windowed
    }

    public enum FungusModuleOptions
    {
        UseGlobalVariables,
        UseFungusVariable,
        NoFungusModule
    }

    public interface IDialogInputListener
    {
        void OnNextLineEvent();
    }

    /// <summary>
    /// Every property is set-only, so a configurator can push update-frame and timing settings into
    /// a handler but cannot read them back; the handler itself is reached through Component.
    /// </summary>
    public interface IExecuteHandlerConfigurator
    {
        int UpdateExecuteStartOnFrame { set; }

        int UpdateExecuteRepeatFrequency { set; }

        bool UpdateExecuteRepeat { set; }

        float TimeExecuteStartAfter { set; }

        float TimeExecuteRepeatFrequency { set; }

        bool TimeExecuteRepeat { set; }

        ExecuteHandler Component { get; }
    }

    public interface ILocalizable
    {
        string GetStandardText();

        void SetStandardText(string standardText);

        string GetDescription();

        string GetStringId();
    }

    /// <summary>
    /// Offers substitution on a plain string and, in place, on a StringBuilder, and also exposes a
    /// StringBuilder through _StringBuilder.
    /// </summary>
    public interface IStringSubstituter
    {
        System.Text.StringBuilder _StringBuilder { get; }

        string SubstituteStrings(string input);

        bool SubstituteStrings(System.Text.StringBuilder input);
    }

    /// <summary>
    /// A narrower contract than IStringSubstituter: it has only the in-place StringBuilder form.
    /// </summary>
    public interface ISubstitutionHandler
    {
        bool SubstituteStrings(System.Text.StringBuilder input);
    }

    /// <summary>
    /// Declared without an access modifier, so it is internal to its assembly; UpdateToVersion
    /// receives both the old and the new version number.
    /// </summary>
    interface IUpdateable
    {
        void UpdateToVersion(int oldVersion, int newVersion);
    }

    /// <summary>
    /// Callbacks for each stage of a text writer's run: start with an audio clip, pause, resume,
    /// end with a flag for stopping audio, each glyph, input and voiceover.
    /// </summary>
    public interface IWriterListener
    {
        void OnInput();

        void OnStart(AudioClip audioClip);

        void OnPause();

        void OnResume();

        void OnEnd(bool stopAudio);

        void OnGlyph();

        void OnVoiceover(AudioClip voiceOverClip);
    }

    public enum InvokeType
    {
        Static,
        DynamicBoolean,
        DynamicInteger,
        DynamicFloat,
        DynamicString
    }

    public enum KeyPressType
    {
        KeyDown,
        KeyUp,
        KeyRepeat
    }

    public enum MessageTarget
    {
        SameFlowchart,
        AllFlowcharts
    }

    public enum PositionOffset
    {
        None,
        OffsetLeft,
        OffsetRight
    }

    public enum SetOperator
    {
        Assign,
        Negate,
        Add,
        Subtract,
        Multiply,
        Divide
    }

    public enum iTweenAxis
    {
        None,
        X,
        Y,
        Z
    }

    public enum StageDisplayType
    {
        None,
        Show,
        Hide,
        Swap,
        MoveToFront,
        UndimAllPortraits,
        DimNonSpeakingPortraits
    }

    public enum TextColor
    {
        Default,
        SetVisible,
        SetAlpha,
        SetColor
    }

    public enum VariableScope
    {
        Private,
        Public,
        Global
    }

    public enum WriterState
    {
        Invalid,
        Start,
        Pause,
        Resume,
        End
    }

}
