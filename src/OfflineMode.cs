/// <summary>
/// A GameMode asset type that adds nothing to its base class.
/// </summary>
public class OfflineMode : GameMode
{
}
