/*
 * Component pool: Warm clones the prefab under the pool at initialPosition into a queue, GetItem
 * takes the oldest item or gives null when the queue is empty, and ReturnItem re-parents an item
 * to the pool and parks it at initialPosition. SetInitialPosition must come before Warm, because
 * clones take whatever position is set at that moment.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pool<T> : MonoBehaviour where T : Component
{
    public T prefab;

    protected Queue<T> items = new Queue<T>();

    protected Vector3 initialPosition;

    public void SetInitialPosition(Vector3 position)
    {
        initialPosition = position;
    }

    /// <summary>Clones the prefab count times under the pool, parked at initialPosition.</summary>
    public void Warm(int count)
    {
        for (int i = 0; i < count; i++)
        {
            items.Enqueue(Instantiate(prefab, initialPosition, Quaternion.identity, transform));
        }
    }

    /// <summary>Null when the pool is empty.</summary>
    public virtual T GetItem()
    {
        return items.Count > 0 ? items.Dequeue() : null;
    }

    public virtual void ReturnItem(T item)
    {
        if (item.transform.parent != transform)
        {
            item.transform.SetParent(transform);
        }
        item.transform.position = initialPosition;
        items.Enqueue(item);
    }
}
