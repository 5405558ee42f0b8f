/*
 * Shows the current level name and an icon that tells campaign levels from file-browser levels,
 * both driven by the top toolbar view model, and opens level selection when clicked.
 */
using MonsterLove.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Views;

public class LevelLabelView : MonoBehaviour
{
	private ToolbarTopPModel toolbarTopPModel;
	private LevelSelectPModel levelSelectPModel;
	public TextMeshProUGUI label;
	public FallbackLabel textField;
	public Image campaingIcon;
	public Image fileBrowserIcon;
	Button button;

	void Awake()
	{
		button = GetComponent<Button>();
		// Awake expects a Button on the same object.
		button.onClick.AddListener(OnTriggered);
		
		toolbarTopPModel = Main.GetView<ToolbarTopPModel>();
		levelSelectPModel = Main.GetView<LevelSelectPModel>();
		
		toolbarTopPModel.levelName.Bind(OnLevelNameChanged);
		toolbarTopPModel.levelIsCampaign.Bind(OnleveIsCampaign);
	}

	void OnleveIsCampaign(bool isCampaign)
	{
		// Exactly one of the two icons is active at any time.
		campaingIcon.gameObject.SetActive(isCampaign);
		fileBrowserIcon.gameObject.SetActive(!isCampaign);
	}

	void OnLevelNameChanged(string levelName)
	{
		textField.Text = levelName;
	}

	void OnTriggered()
	{
		levelSelectPModel.SetVisible(true);
	}
}
