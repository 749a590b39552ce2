/*
 * Turns pointer events on a UI element into the player's move direction. Entering records the
 * touch point, each drag sets a unit vector from that point towards the pointer, and lifting or
 * ending the drag clears the flag and stops the player. The state sits in a serializable
 * AnalogData, so the start point is kept between events.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

[Serializable]
public class AnalogData
{
    public bool isActive;
    public Vector2 startPosition;
}

/// <summary>
/// Joystick: a touch starts it, dragging steers the player by the offset from the touch point,
/// releasing stops the player.
/// </summary>
public class AnalogController : MonoBehaviour, IPointerEnterHandler, IDragHandler, IPointerUpHandler, IEndDragHandler
{
    public AnalogData analogData = new AnalogData();

    public void OnPointerEnter(PointerEventData eventData)
    {
        analogData.isActive = true;
        analogData.startPosition = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Drags with no recorded start, or with no player, change nothing.
        if (!analogData.isActive || GameManager.Instance.playerCharacter == null)
        {
            return;
        }
        Vector2 offset = eventData.position - analogData.startPosition;
        // Normalising makes speed independent of drag length: an offset of (30, 40) becomes (0.6,
        // 0.8). A zero offset stays zero, so the player stands still.
        GameManager.Instance.playerCharacter.MoveDirection = offset.normalized;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Release();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Release();
    }

    private void Release()
    {
        analogData.isActive = false;
        if (GameManager.Instance.playerCharacter != null)
        {
            GameManager.Instance.playerCharacter.MoveDirection = Vector2.zero;
        }
    }
}
