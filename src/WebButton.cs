/*
 * Opens the configured url when a Button on the same GameObject is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebButton : MonoBehaviour
{
    public string url;

    Button button;

    void Awake()
    {
        // There is no RequireComponent, so a Button must already be present.
        button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        Application.OpenURL(url);
    }
}
