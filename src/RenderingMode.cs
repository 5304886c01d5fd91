/// <summary>
/// The four modes: opaque, cutout, fade and transparent.
/// </summary>
public enum RenderingMode
{
    Opaque,
    Cutout,
    Fade,
    Transparent,
}
