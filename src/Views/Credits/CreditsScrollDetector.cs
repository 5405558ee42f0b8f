/*
 * Logs each drag and scroll event that reaches this object inside the credits view, and does
 * nothing else with them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Views.Credits
{
    public class CreditsScrollDetector : MonoBehaviour, IDragHandler, IScrollHandler
    {
        public void OnDrag(PointerEventData eventData)
        {
            Debug.Log($"Credits Child OnDrag {eventData}");
        }

        public void OnScroll(PointerEventData eventData)
        {
            Debug.Log($"Credits Child OnScroll {eventData}");
        }
    }
}
