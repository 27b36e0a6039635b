/// <summary>
/// The AI's intellect level, set per difficulty in WrestlerAIStats.intellectType.
/// </summary>
public enum IntellectType
{
    Dumb,
    Average,
    Smart
}
