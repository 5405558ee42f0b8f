/*
 * Tracks whether the upsell panel is shown and whether a purchase request is pending. On mobile
 * the panel opens when the overworld signals a paywall. Purchase marks the request as pending and
 * calls RevenueCat. Either completion or an error closes the panel, and completion also plays a
 * sound.
 */
using MonsterLove.Data;
using UnityEngine;

namespace Views.IAP
{
    /// <summary>
	/// State manager for pre-paywall experience on mobile
	/// </summary>
	public class AppStoreUpsellPModel : MonoBehaviour
	{
		public PropertyStore<bool> visible = new PropertyStore<bool>(false);
		public PropertyStore<bool> awaitingResponse = new PropertyStore<bool>(false);

		private OverworldController overworldController;

		private void Awake()
		{
			// On other platforms the paywall event is never subscribed, so a paywall does not open
			// the panel there.
			if (!Main.isMobile)
			{
				return;
			}

			overworldController = Main.GetView<OverworldController>();
			overworldController.TelegraphedPaywall += OnPaywallEncountered;
		}

		private void Start()
		{
			RevenueCat.instance.OnComplete += OnComplete;
			RevenueCat.instance.OnErorr += OnError;
		}

		private void Update()
		{
			if (Main.instance.devMode)
			{
				if (Input.GetKeyDown(KeyCode.N))
				{
					// In dev mode the N key toggles the panel.
					SetVisible(!visible);
				}
			}
		}

		public void SetVisible(bool isVisible)
		{
			// Showing the panel clears any pending flag left over from an earlier purchase.
			if (isVisible)
			{
				awaitingResponse.Value = false;
			}
			visible.Value = isVisible;
		}

		private void OnPaywallEncountered()
		{
			visible.Value = true;
		}

		public void Purchase()
		{
			awaitingResponse.Value = true;
			RevenueCat.instance.GetTheThing();
		}

		private void OnError()
		{
			SetVisible(false);
		}

		private void OnComplete()
		{
			Main.GetManager<AudioManager>().PlaySFX(AudioManager.SfxKeys.OverworldSpecialTrigger);
			SetVisible(false);
		}
	}
}
