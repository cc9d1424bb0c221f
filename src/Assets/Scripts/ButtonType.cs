/// <summary>
/// Holds one shared integer code, SQUARE, equal to 1.
/// </summary>
public static class ButtonType
{
    public const int SQUARE = 1;
}
