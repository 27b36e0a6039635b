/// <summary>
/// The game's languages, as chosen in SaveConfig.language; English is 0.
/// </summary>
public enum LanguageType
{
    English,
    Filipino
}
