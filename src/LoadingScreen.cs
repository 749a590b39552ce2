/*
 * Overrides ShowScreen with an empty body, skipping the base show step.
 */
using UnityEngine;

public class LoadingScreen : UIScreen
{
    protected override void ShowScreen()
    {
    }
}
