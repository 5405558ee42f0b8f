using Cadence.Tiles.TileMapGraphic;
using MonsterLove;
using Shapes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Views.IAP;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The overworld map and the camera: CameraManager with its default target group, the main camera's CameraCapture,
		/// the overworld controller (with its own target group), model and view (Canvas/OverworldView: Menu, Prev, Next),
		/// the Map tile prefab, the RevenueCat billing stand-in with the upsell (Canvas/AppStoreUpsellView), and the exhibit
		/// restart button (Canvas/Expo, live only in exhibit builds).
		/// </summary>
		static partial void BuildOverworld(Parts p)
		{
			var cameraManager = Add<CameraManager>(p.managers, "CameraManager");
			cameraManager.defaultCamTargetGroup = Add<CameraTargetGroup>(p.scene, "CameraTargetGroup");
			p.camera.gameObject.AddComponent<CameraCapture>();

			var overworld = Add<OverworldController>(p.managers, "OverworldController");
			overworld.duration = 1f;
			overworld.cameraTargetGroup = Add<CameraTargetGroup>(p.scene, "OverworldTargetGroup");
			var overworldPModel = Add<OverworldPModel>(p.managers, "OverworldPModel");
			Add<RevenueCat>(p.managers, "RevenueCat");
			var upsellPModel = Add<AppStoreUpsellPModel>(p.managers, "AppStoreUpsellPModel");

			// Every tile is a camera target: the default group frames a level's pieces, the overworld frames a section's map tiles.
			var tileManager = p.managers.GetComponentInChildren<TileManager>(true);
			if(tileManager != null && tileManager.prefabTile != null && tileManager.prefabTile.GetComponent<CameraTargetGroupMember>() == null)
			{
				tileManager.prefabTile.AddComponent<CameraTargetGroupMember>().radius = 1f;
			}
			if(tileManager != null && tileManager.tileDefs != null)
			{
				foreach(var def in tileManager.tileDefs.definitions)
				{
					if(def.type == Tile.Types.Map) def.prefab = MapTilePrefab(p);
				}
			}

			var view = UiChild(p.canvas.gameObject, "OverworldView");
			var overworldView = view.AddComponent<OverworldView>();
			overworldView.menuButton = OverworldButton<SelectableButton>(view, "Menu");
			overworldView.prevButton = OverworldButton<CadenceButton>(view, "Prev");
			overworldView.forwardButton = OverworldButton<CadenceButton>(view, "Next");

			var upsell = UiChild(p.canvas.gameObject, "AppStoreUpsellView");
			var upsellView = upsell.AddComponent<AppStoreUpsellView>();
			upsellView.appStoreUpsellPModel = upsellPModel;
			upsellView.purchaseButton = AddUi<Button>(upsell, "Purchase");
			upsellView.exitButton = AddUi<Button>(upsell, "Exit");
			upsellView.overlay = AddUi<PointerTrigger>(upsell, "Overlay");
			upsellView.lockIcon = AddUi<Image>(upsell, "LockIcon");
			upsellView.distractor = UiChild(upsell, "Distractor");

			// The exhibit restart: after timeout seconds without input it asks to start over for the next visitor.
			var expo = UiChild(p.canvas.gameObject, "Expo");
			expo.AddComponent<CanvasGroup>();
			expo.AddComponent<ExpoAsset>();
			var expoBtn = expo.AddComponent<ExpoBtnPModel>();
			expoBtn.timeout = 60f;
			expoBtn.restartUserExperience = new DialogConfirmRequest
			{
				titleID = "TopLevel/Restart",
				textID = "Warning/WarnExpoMode",
				confirmLabelID = "TopLevel/Restart",
				cancelLabelID = "DialogCancel"
			};
		}

		static T OverworldButton<T>(GameObject parent, string name) where T : Component
		{
			var go = UiChild(parent, name);
			go.AddComponent<Button>();
			return go.AddComponent<T>();
		}

		/// <summary>
		/// The Map tile's graphic: state objects (Locked, Available, Solved, Paywalled, Special), id texts, a label, map lines
		/// (Shapes lines) and the special end-game piece.
		/// </summary>
		static GameObject MapTilePrefab(Parts p)
		{
			var lines = new GameObject[3];
			string[] lineNames = { "MapLine", "MapLineLocked", "MapLineMeta" };
			for(int i = 0; i < lines.Length; i++)
			{
				lines[i] = Prefab(p, lineNames[i], go => go.AddComponent<Line>());
			}
			return Prefab(p, "TileMap", go =>
			{
				var graphic = go.AddComponent<TileMapGraphic>();
				graphic.locked = Child(go, "Locked");
				graphic.available = Child(go, "Available");
				graphic.textUnsolved = Child(graphic.available, "Id").AddComponent<TextMeshProUGUI>();
				graphic.solved = Child(go, "Solved");
				graphic.solvedBgImage = Child(graphic.solved, "Bg").AddComponent<Image>();
				graphic.textSolved = Child(graphic.solved, "Id").AddComponent<TextMeshProUGUI>();
				graphic.paywalled = Child(go, "Paywalled");
				var pulse = Child(graphic.paywalled, "Pulse");
				pulse.AddComponent<Image>();
				pulse.AddComponent<Cadence.Tiles.TileMapGrahpicPaywallAnim>();
				graphic.invalidImage = Child(go, "Invalid").AddComponent<Image>();
				graphic.star = Child(go, "Star");
				graphic.special = Child(go, "Special");
				graphic.specialRing = Child(graphic.special, "Ring");
				var special = Child(graphic.special, "Item").AddComponent<TileMapGraphicSpecial>();
				special.closedVisual = Child(special.gameObject, "Closed");
				special.openedVisual = Child(special.gameObject, "Opened");
				special.lockedVisual = Child(special.gameObject, "Locked");
				special.tweenReveal = new TweenInstance { duration = 1f };
				graphic.specialItem = special;
				var label = Child(go, "Label");
				graphic.textLabel = label.AddComponent<TextMeshPro>();
				label.AddComponent<I2.Loc.Localize>();
				graphic.linePrefab = lines[0];
				graphic.linePrefabLocked = lines[1];
				graphic.linePrefabMeta = lines[2];
				graphic.sfxOnClick = AudioManager.SfxKeys.Acknowledgement2;
				graphic.tweenAvail = new TweenInstance { duration = 0.5f };
				graphic.tweenPaywall = new TweenInstance { duration = 0.5f };
				graphic.tweenSolved = new TweenInstance { duration = 0.5f };
				graphic.tweenDrawLines = new TweenInstance { duration = 0.5f };
				graphic.tweenSpecial = new TweenInstance { duration = 0.5f };
			});
		}
	}
}
