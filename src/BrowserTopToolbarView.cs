/*
 * Connects the browse screen's top toolbar to the BrowsePModel fetched from Main. Awake subscribes
 * view handlers to the model's properties (visibility, vote selection and count, title, user
 * name), and sends each button or trigger to a matching model command, so the view holds no state
 * of its own. Vote button selection is not changed here on click. It shows whatever the model
 * pushes through voteUpBtnSelected and voteDownBtnSelected after VoteUp or VoteDown.
 */
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BrowserTopToolbarView : MonoBehaviour
{
	public Button menuBtn;
	public Button resetBtn;
	public Button nextBtn;
	public Button prevBtn;
	public Button importBtn;
	public Button openInSteamBtn;
    public Button browserBtn;
    public Views.FallbackLabel title;
    public Views.FallbackLabel userName;
    public SelectableButton voteUpBtn;
    public TextMeshProUGUI voteLabel;
    public SelectableButton voteDownBtn;
    public ButtonTrigger flagButton;
    private BrowsePModel viewModel;
    private void Awake()
    {
        viewModel = Main.GetView<BrowsePModel>();
        // Visibility switches the whole toolbar object on or off. The subscriptions are held by
        // the model rather than by this object's active state, so a later true from visible can
        // show it again.
        viewModel.visible.Bind(OnVisibleChagned);
        viewModel.voteUpBtnSelected.Bind(OnVoteUpSelectionChanged);
        viewModel.voteDownBtnSelected.Bind(OnVoteDownSelectionChanged);
        viewModel.voteLabel.Bind(OnVoteLabelChanged);
        viewModel.title.Bind(OnTitleChanged);
        viewModel.usernameTitle.Bind(OnUsernameTitleChanged);

        menuBtn.onClick.AddListener(OnMenuTriggered);
        browserBtn.onClick.AddListener(OnBrowserTriggered);
		resetBtn.onClick.AddListener(OnResetTriggered);
		nextBtn.onClick.AddListener(OnNextBtnTriggered);
        prevBtn.onClick.AddListener(OnPrevBtnTriggered);
        openInSteamBtn.onClick.AddListener(OnOpenInSteamTriggered);
        importBtn.onClick.AddListener(OnImportTriggered);
        // SelectableButton and ButtonTrigger expose C# events instead of onClick, and the vote
        // handlers ignore the button argument they receive.
        voteUpBtn.Triggered += OnVoteUpTriggered;
        voteDownBtn.Triggered += OnVoteDownTriggered;
        flagButton.Triggered += OnFlagTriggered;
    }

    private void OnVisibleChagned(bool isVisible)
    {
        gameObject.SetActive(isVisible);
    }

    void OnTitleChanged(string songTitle)
    {
        title.Text = songTitle;
    }

    private void OnUsernameTitleChanged(string username)
    {
        userName.Text = username;
    }

    private void OnVoteUpSelectionChanged(bool isSelected)
    {
        voteUpBtn.Selected = isSelected;
    }

    private void OnVoteDownSelectionChanged(bool isSelected)
    {
        voteDownBtn.Selected = isSelected;
    }

    void OnMenuTriggered()
	{
        viewModel.ToggleMenu();
    }

    void OnBrowserTriggered()
    {
        viewModel.ShowBrowser();
    }

    void OnResetTriggered()
	{
        viewModel.RestartLevel();
    }

	void OnNextBtnTriggered() {
        viewModel.NextLevel();
    }

    void OnPrevBtnTriggered()
    {
        viewModel.PrevLevel();
    }

    void OnOpenInSteamTriggered()
	{
        viewModel.OpenInSteam();
    }

    void OnVoteUpTriggered(SelectableButton btn)
    {
        viewModel.VoteUp();
    }

    void OnVoteLabelChanged(string text)
    {
        voteLabel.text = text;
    }

    void OnVoteDownTriggered(SelectableButton btn)
    {
        viewModel.VoteDown();
    }

    void OnImportTriggered()
	{
        viewModel.Import();
    }

    void OnFlagTriggered()
    {
        viewModel.Report();
    }

}
