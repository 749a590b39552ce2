/*
 * Pools the markers left where characters die. ShowIcon takes one from the pool, places it and
 * remembers it. ResetIcons returns every remembered marker and forgets them all. When the pool
 * yields null, the death simply gets no marker.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeathIconPool : Pool<Transform>
{
    private static DeathIconPool instance;

    public static DeathIconPool Instance { get { return instance; } }

    private List<Transform> shownIcons = new List<Transform>();

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(gameObject);
        SetInitialPosition(Vector3.one * -3000);
        // Every bunny and the player can die once a match.
        Warm(Values.Instance.BunnyCount + 1);
    }

    public void ShowIcon(Vector3 position)
    {
        Transform icon = GetItem();
        if (icon != null)
        {
            icon.position = position;
            shownIcons.Add(icon);
        }
    }

    /// <summary>
    /// Clearing after the loop lets the next match start with an empty record.
    /// </summary>
    public void ResetIcons()
    {
        for (int i = 0; i < shownIcons.Count; i++)
        {
            ReturnItem(shownIcons[i]);
        }
        shownIcons.Clear();
    }
}
