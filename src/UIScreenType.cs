/// <summary>
/// Screen kinds, one for each Open method of UIScreenController.
/// </summary>
public enum UIScreenType
{
    Menu,
    Tutorial,
    Achievement,
    Skins,
    Loading,
    Game,
    Result,
    Screenshot
}
