/*
 * Connects the upsell panel's widgets to its presentation model. The model's visible flag shows or
 * hides the whole object, and its waiting flag swaps the lock icon for a distractor. The exit
 * button and the overlay both close the panel, and the purchase button starts a purchase.
 */
using Views.IAP;
using UnityEngine;
using UnityEngine.UI;

public class AppStoreUpsellView : MonoBehaviour
{
	public Button purchaseButton;
	public Button exitButton;
	public PointerTrigger overlay;
	public Image lockIcon;
	public GameObject distractor;

	public AppStoreUpsellPModel appStoreUpsellPModel;

	private void Awake()
	{
		appStoreUpsellPModel.visible.Bind(OnVisibleChanged);
		appStoreUpsellPModel.awaitingResponse.Bind(OnWaitingChanged);
		exitButton.onClick.AddListener(OnExitClicked);
		// A press on the overlay closes the panel the same way as the exit button.
		overlay.Triggered += OnExitClicked;
		purchaseButton.onClick.AddListener(OnPurchaseClicked);
	}

	private void OnWaitingChanged(bool isWaiting)
	{
		lockIcon.enabled = !isWaiting;
		distractor.SetActive(isWaiting);
	}

	private void OnVisibleChanged(bool isVisible)
	{
		gameObject.SetActive(isVisible);
	}

	private void OnExitClicked()
	{
		appStoreUpsellPModel.SetVisible(false);
	}

	private void OnPurchaseClicked()
	{
		appStoreUpsellPModel.Purchase();
	}
}
