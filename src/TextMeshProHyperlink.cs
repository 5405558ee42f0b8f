/*
 * Reports which TextMeshPro link was pressed, as an index into the label's link info.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using System;

public class TextMeshProHyperlink : MonoBehaviour, IPointerDownHandler
{
    TextMeshProUGUI label;

    public event Action<int> Triggered = delegate
    {
    };


    void Awake()
    {
        label = GetComponent<TextMeshProUGUI>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Uses the press position and the press camera, so the link under the initial press
        // counts.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(label, eventData.pressPosition, eventData.pressEventCamera);

        // -1 means no link was hit, so nothing is raised.
        if (linkIndex > -1)
        {
            Triggered.Dispatch(linkIndex);
        }
    }
}
