using UnityEngine.EventSystems;
using UnityEngine;

public class AnalogField : MonoBehaviour, IEventSystemHandler, IPointerEnterHandler, IDragHandler
{

    public AnalogController analogController; //This lets us access the joystick to manipulate it via our function


    /// <summary>
    /// A touch that lands on the field is passed to the joystick only when the joystick is not
    /// already active.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        //if our joystick is not active
        if (!analogController.analogData.isActive)
        {
            //pretend the pointer is the joystick and just call the OnPointerEnter function
            eventData.pointerEnter = analogController.gameObject;
            analogController.OnPointerEnter(eventData);
        }
    }


    public void OnDrag(PointerEventData eventData)
    {
        //pretend the the mouse drag event is a joystick drag so we don't have to rewrite the code
        eventData.pointerDrag = analogController.gameObject;
    }
}
