using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An EventTrigger that forwards scroll events to the parent ScrollRect,
/// so that scrolling over items with pointer handlers still scrolls the list.
/// </summary>
public class ScrollRectEventTrigger : EventTrigger {

    /// <summary>
    /// Handles the basic pointer click event
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public override void OnPointerClick(PointerEventData eventData) {
        base.OnPointerClick(eventData);
    }

    /// <summary>
    /// Handles the scroll event and passes it on to the parent ScrollRect
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public override void OnScroll(PointerEventData eventData) {
        // EventTrigger receives every pointer event, scroll included, so a ScrollRect further up
        // would otherwise never see it. GetComponentInParent also searches this object and returns
        // null when no ScrollRect exists.
        base.OnScroll(eventData);

        // This forwards the onScroll event to the parent ScrollRect
        transform.GetComponentInParent<ScrollRect>().OnScroll(eventData);
    }
}
