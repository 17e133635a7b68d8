/*
 * Raises one Unity event when a pointer drag starts on this object and another when it ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollDrag : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Handlers invoke these without a null check.
    /// </summary>
    public UnityEngine.Events.UnityEvent eventBeginDrag, eventEndDrag;

    public void OnBeginDrag(PointerEventData data)
    {
        eventBeginDrag.Invoke();
    }

    public void OnEndDrag(PointerEventData data)
    {
        eventEndDrag.Invoke();
    }
}
