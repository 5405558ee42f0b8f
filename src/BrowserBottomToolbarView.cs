/*
 * Bottom toolbar view that mirrors BrowsePModel's visibility, username and date into its
 * GameObject and text fields, and forwards Report button clicks back to the model.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BrowserBottomToolbarView : MonoBehaviour
{
	BrowsePModel viewModel;
	public TextMeshProUGUI usernameField;
    public TextMeshProUGUI dateField;
    public Button reportButton;
    public Texture2D defaultAvatar;

    void Awake()
	{
		viewModel = Main.GetView<BrowsePModel>();
		// Visibility toggles this whole GameObject, which is why the bindings are made in Awake
		// rather than in an enable callback.
		viewModel.visible.Bind(OnVisibleChagned);
		viewModel.usernameTitle.Bind(OnUsernameChanged);
        viewModel.dateTitle.Bind(OnDateChagned);
        reportButton.onClick.AddListener(OnReportTriggered);
    }

	void OnVisibleChagned(bool isVisible)
    {
        gameObject.SetActive(isVisible);
    }
    void OnUsernameChanged(string text)
    {
        usernameField.text = text;
    }
    void OnDateChagned(string text)
    {
        dateField.text = text;
    }

    void OnReportTriggered()
    {
        viewModel.Report();
    }
}
