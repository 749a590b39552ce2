/// <summary>
/// Two values, Coward and Brave, stored as 0 and 1.
/// </summary>
public enum AIType
{
    Coward,
    Brave
}
