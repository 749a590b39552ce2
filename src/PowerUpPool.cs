/*
 * Singleton pool of power-up box transforms, parked far off the map at -4000 on each axis and
 * filled in Awake with Values' box count. SpreadOnMap empties the pool onto free map spots.
 * ResetPool returns every placed box, so SpreadOnMap can run again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUpPool : Pool<Transform>
{
    private static PowerUpPool instance;

    public static PowerUpPool Instance { get { return instance; } }

    private List<Transform> placedBoxes = new List<Transform>();

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(gameObject);
        SetInitialPosition(Vector3.one * -4000);
        Warm(Values.Instance.PowerupBoxCount);
    }

    /// <summary>Puts every box on a free spot (up to 20 tries each; a box with none stays parked).</summary>
    public void SpreadOnMap()
    {
        // Bit mask of the box, wall and tree layers, so a spot whose radius-4 circle touches any
        // of them is rejected.
        int mask = 1 << GameLayers.Box.Value | 1 << GameLayers.Wall.Value | 1 << GameLayers.Tree.Value;
        Transform box;
        while ((box = GetItem()) != null)
        {
            // The box is listed before placing, so ResetPool brings back even a box that found no
            // free spot.
            placedBoxes.Add(box);
            for (int i = 0; i < 20; i++)
            {
                Vector2 pos = GameManager.Instance.GetRandomPosition(8);
                if (Physics2D.OverlapCircle(pos, 4, mask) == null)
                {
                    box.position = pos;
                    break;
                }
            }
        }
    }

    public void ResetPool()
    {
        for (int i = 0; i < placedBoxes.Count; i++)
        {
            ReturnItem(placedBoxes[i]);
        }
        placedBoxes.Clear();
    }
}
