/*
 * Debug aid that logs every UI object under the mouse when the left button goes down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RaycastDebugger : MonoBehaviour
{
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A fresh PointerEventData at the mouse position lets RaycastAll query every active
            // raycaster, just as a real pointer event would.
            PointerEventData pointerData = new PointerEventData(EventSystem.current)
            {
                position = Input.mousePosition
            };

            var results = new System.Collections.Generic.List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerData, results);

            // Logs the hit count first, then one line per hit with its sorting order, to show
            // which element would take the event.
            Debug.Log($"Raycast hit {results.Count} objects:");
            foreach (RaycastResult result in results)
            {
                Debug.Log($"- {result.gameObject.name} (sortingOrder: {result.sortingOrder})");
            }
        }
    }
}
