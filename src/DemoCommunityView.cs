/*
 * Community panel bound to DemoCommunityPModel.communityVisible: it activates or deactivates
 * itself with the flag, and the exit button or a click on the overlay closes it by clearing the
 * flag. It opens linkSteam in the Steam overlay and linkDiscord through Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoCommunityView : MonoBehaviour
{
    public Button wishlistButton;
    public Button discordButton;
    public Button exitButton;
    public PointerTrigger overlay;
    public string linkSteam;
    public string linkDiscord;
    private DemoCommunityPModel model;
    private RectTransform rectTrans;

    private void Awake()
    {
        model = Main.GetView<DemoCommunityPModel>();
        rectTrans = gameObject.GetComponent<RectTransform>();
        wishlistButton.onClick.AddListener(OnWishlistClicked);
        discordButton.onClick.AddListener(OnDiscordClicked);
        exitButton.onClick.AddListener(OnExitClicked);
        overlay.Triggered += OnExitClicked;
        model.communityVisible.Bind(OnVisibleChanged);
    }

    private void OnVisibleChanged(bool isVisible)
    {
        gameObject.SetActive(isVisible);
    }

    /// <summary>
    /// Closing goes through the model rather than SetActive, so every view bound to
    /// communityVisible stays in step.
    /// </summary>
    private void OnExitClicked()
    {
        model.SetCommunityVisible(false);
    }

    private void OnDiscordClicked()
    {
        Application.OpenURL(linkDiscord);
    }

    private void OnWishlistClicked()
    {
        // Opens the page inside the Steam overlay rather than in an external browser.
        Steamworks.SteamFriends.ActivateGameOverlayToWebPage(linkSteam, Steamworks.EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
    }
}
