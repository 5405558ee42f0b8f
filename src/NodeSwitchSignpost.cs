/*
 * Holds the image and text of one signpost, whose text NodeSwitchGraphic fills in.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NodeSwitchSignpost : MonoBehaviour
{
    public Image image;
    public TextMeshProUGUI text;
}
