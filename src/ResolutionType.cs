/// <summary>
/// Resolution settings kept in SaveConfig.resolution; Auto is 0, the default.
/// </summary>
public enum ResolutionType
{
    Auto,
    Native,
    x2Downscale,
    x3Downscale
}
