using UnityEngine;

/// <summary>
/// A screen the UIScreenController opens and closes. The base shows its child elements and hides
/// the ones it showed.
/// </summary>
public class UIScreen : MonoBehaviour
{
    public UIScreenType screenType;

    private bool contentShown;

    protected virtual void ShowScreen()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(true);
        }
        contentShown = true;
    }

    protected virtual void HideScreen()
    {
        if (contentShown)
        {
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(false);
            }
            contentShown = false;
        }
    }

    internal void Show()
    {
        gameObject.SetActive(true);
        ShowScreen();
    }

    internal void Hide()
    {
        HideScreen();
        gameObject.SetActive(false);
    }
}
