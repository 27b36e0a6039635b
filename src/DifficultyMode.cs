/// <summary>
/// Difficulty levels, held by SaveConfig and by each WrestlerAIStats entry.
/// </summary>
public enum DifficultyMode
{
    Easy,
    Normal,
    Hard
}
