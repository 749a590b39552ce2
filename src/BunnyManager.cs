/*
 * Pools bunnies and tracks the ones currently on the field. Spawn adds to a pending count and, if
 * no spawn is running, starts a coroutine. Each frame the coroutine tries to take one pooled bunny
 * and place it at a random position outside the camera's LOD area. ReturnItem and ReturnAll reset
 * each bunny's sprite parts, scale and position before giving it back to the base pool.
 * bunnyOnField holds active bunnies in the order they were added.
 */
using System.Collections.Generic;
using UnityEngine;

public class BunnyManager : Pool<Bunny>
{
    private static BunnyManager instance;
    public static BunnyManager Instance
    {
        get { return instance; }
    }
    private bool spawning;
    private int spawnCount;
    private List<Bunny> bunnyOnField;
    private Coroutine spawnRoutine;
    public int bunnyCountOnField
    {
        get { return bunnyOnField.Count; }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        bunnyOnField = new List<Bunny>();

        SetInitialPosition(Utilities.v3_one * -2000f);
        // Warms the pool with Values.Instance.BunnyCount bunnies placed at the initial position
        // set just above.
        Warm(Values.Instance.BunnyCount);
    }

    public override void ReturnItem(Bunny item)
    {
        // Entries are matched by Index rather than by reference, and only the first match is
        // removed; a bunny that is not on the field leaves the list unchanged.
        for (int i = 0; i < bunnyOnField.Count; i++)
            if (bunnyOnField[i].Index == item.Index)
            {
                bunnyOnField.RemoveAt(i);
                break;
            }

        // Restores local positions, scales and opaque white colors on the parts so a reused bunny
        // starts from the same look; this reads CharacterParts up to index 5, so every bunny needs
        // at least six parts.
        item.gameObject.SetActive(false);
        item.CharacterParts[0].transform.parent.parent.localPosition = Vector3.zero;
        item.CharacterParts[0].transform.parent.localPosition = new Vector3(-0.5f, 0, 0);
        item.CharacterParts[2].transform.parent.localPosition = new Vector3(0.75f, 0, 0);
        item.CharacterParts[0].color = new Color(1, 1, 1, 1);
        item.CharacterParts[1].color = new Color(1, 1, 1, 1);
        item.CharacterParts[2].color = new Color(1, 1, 1, 1);
        item.CharacterParts[3].color = new Color(1, 1, 1, 1);
        item.CharacterParts[0].transform.localPosition = new Vector3(1f, 0.3f, 0);
        item.CharacterParts[1].transform.localPosition = new Vector3(1f, -0.3f, 0);
        item.CharacterParts[4].transform.localPosition = new Vector3(0, 0, 0);
        item.CharacterParts[4].transform.localScale = new Vector3(1, 1, 1);
        item.CharacterParts[4].color = new Color(1, 1, 1, 1);
        item.CharacterParts[5].transform.localScale = new Vector3(0, 0, 0);
        item.CharacterParts[5].color = new Color(1, 1, 1, 1);
        item.position = initialPosition;

        item.rigidbody.transform.localScale = new Vector3(1, 1, 1);
        item.IndexInField = 0;
        base.ReturnItem(item);
    }

    public void ReturnAll()
    {
        // A running spawn coroutine is stopped and its pending count cleared first, so no bunny is
        // added while the field is emptied or after it.
        if (spawning)
        {
            if (spawnRoutine != null)
            {
                StopCoroutine(spawnRoutine);
                spawnRoutine = null;
            }
            spawnCount = 0;
            spawning = false;
        }
        for (int i = 0; i < bunnyOnField.Count; i++)
        {
            // Kill is used rather than Die because Die calls ReturnItem, which would remove
            // entries from bunnyOnField during this loop; the list is cleared once after the loop
            // instead.
            bunnyOnField[i].Kill();
            bunnyOnField[i].gameObject.SetActive(false);
            bunnyOnField[i].CharacterParts[0].transform.parent.parent.localPosition = Vector3.zero;
            bunnyOnField[i].CharacterParts[0].transform.parent.localPosition = new Vector3(-0.5f, 0, 0);
            bunnyOnField[i].CharacterParts[2].transform.parent.localPosition = new Vector3(0.75f, 0, 0);
            bunnyOnField[i].CharacterParts[0].color = new Color(1, 1, 1, 1);
            bunnyOnField[i].CharacterParts[1].color = new Color(1, 1, 1, 1);
            bunnyOnField[i].CharacterParts[2].color = new Color(1, 1, 1, 1);
            bunnyOnField[i].CharacterParts[3].color = new Color(1, 1, 1, 1);
            bunnyOnField[i].CharacterParts[0].transform.localPosition = new Vector3(1f, 0.3f, 0);
            bunnyOnField[i].CharacterParts[1].transform.localPosition = new Vector3(1f, -0.3f, 0);
            bunnyOnField[i].CharacterParts[4].transform.localPosition = new Vector3(0, 0, 0);
            bunnyOnField[i].CharacterParts[4].transform.localScale = new Vector3(1, 1, 1);
            bunnyOnField[i].CharacterParts[4].color = new Color(1, 1, 1, 1);
            bunnyOnField[i].CharacterParts[5].transform.localScale = new Vector3(0, 0, 0);
            bunnyOnField[i].CharacterParts[5].color = new Color(1, 1, 1, 1);
            bunnyOnField[i].position = initialPosition;
            bunnyOnField[i].rigidbody.transform.localScale = new Vector3(1, 1, 1);
            base.ReturnItem(bunnyOnField[i]);
        }
        bunnyOnField.Clear();
    }

    public void Spawn(int count)
    {
        // Requests add up: Spawn(3) followed by Spawn(2) before the routine ends spawns five. Only
        // one coroutine runs, because SpawnRoutine sets spawning to true before its first yield.
        spawnCount += count;
        if (!spawning)
            spawnRoutine = StartCoroutine(SpawnRoutine());
    }

    private System.Collections.IEnumerator SpawnRoutine()
    {
        spawning = true;
        while (spawnCount > 0)
        {
            Vector3 tempPos;
            int sayac = 0;
            bool isInside;
            // Tries up to 10 random positions and stops at the first one outside the LOD area. If
            // all 10 fall inside, nothing spawns this frame and the outer loop tries again on the
            // next frame.
            do
            {
                sayac++;
                tempPos = GameManager.Instance.GetRandomPosition(4f);
                isInside = FollowingCamera.Instance.IsInsideOfLOD(tempPos);
            } while (sayac < 10 && isInside);
            if (!isInside)
            {
                Bunny c = GetItem();
                // When GetItem returns null, spawnCount is not lowered, so the request is retried
                // every frame until a bunny becomes available.
                if (c != null)
                {
                    spawnCount--;
                    PutBunnytoField(c, tempPos);
                }
            }
            // Yielding here caps spawning at one bunny per frame.
            yield return null;
        }
        spawning = false;
    }

    private void PutBunnytoField(Bunny bunny, Vector3 pos)
    {
        bunny.gameObject.SetActive(true);
        bunny.BunnyInit(pos);
        // IndexInField is the list position at the time of insertion.
        bunny.IndexInField = bunnyOnField.Count;
        bunnyOnField.Add(bunny);
    }

    public Character GetZombieFromField()
    {
        // Throws when the field is empty; callers must check bunnyCountOnField first.
        return bunnyOnField[0];
    }

    private void UpdateFieldIndexes()
    {
        // Renumbers IndexInField so that it matches each bunny's current position in the list.
        for (int i = 0; i < bunnyOnField.Count; i++)
        {
            bunnyOnField[i].IndexInField = i;
        }
    }

}
