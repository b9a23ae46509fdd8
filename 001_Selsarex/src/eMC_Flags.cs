using System;

/// <summary>How a music track fades in and out when MusicManager changes tracks.</summary>
[Flags]
public enum eMC_Flags
{
    None              = 0,
    /// <summary>
    /// Bit flags that can be combined; for example IgnoreFadeIn | DontFadeOut is 5.
    /// </summary>
    IgnoreFadeIn      = 1 << 0,
    IgnoreCrossFadeIn = 1 << 1,
    DontFadeOut       = 1 << 2,
    DontCrossFadeOut  = 1 << 3,
}
