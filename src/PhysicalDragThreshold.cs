/*
 * Sets the EventSystem drag threshold from a physical distance in centimetres, so a drag needs
 * roughly the same finger travel on every screen density.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PhysicalDragThreshold : MonoBehaviour
{
    const float inchToCm = 2.54f;

    EventSystem eventSystem;

    public float dragThresholdCM = 1;

    // Use this for initialization
    void Start()
    {
        if (eventSystem == null)
            eventSystem = GetComponent<EventSystem>();

        SetDragThreshold();  // Set the drag threshold for press-drag-release behaviour
    }

    void SetDragThreshold()
    {
        if (eventSystem != null)
            eventSystem.pixelDragThreshold = (int)(dragThresholdCM * Screen.dpi / inchToCm);
    }
}
