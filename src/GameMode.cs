/// <summary>
/// Match rules: ClosingBorder shrinks the area and hurts those outside it; Death runs without
/// either.
/// </summary>
public enum GameMode
{
    ClosingBorder,
    Death
}
