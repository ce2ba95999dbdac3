/// <summary>
/// Chest kind. 1-based: OpenBoxWindow shows boxSps[box - 1]; Green to Yellow are the match box qualities 1 to 4.
/// </summary>
public enum BoxLevel
{
    Green = 1,
    Blue,
    Red,
    Yellow,
    White,
    Master,
    Diamond,
    Ace,
    Champion,
    Valentine,
    General
}
