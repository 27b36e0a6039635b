using System;

/// <summary>
/// What the save keeps of a wrestler, indexed by the wrestler's ID.
/// </summary>
[Serializable]
public class WrestlerSaveData
{
    public bool locked;
}
