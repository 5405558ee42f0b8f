using System;
using System.Collections.Generic;
using Cadence.Tiles;
using TMPro;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The graphic component each tile type's prefab carries (Menu and Map are the screens' and overworld's to configure).</summary>
		static readonly Dictionary<Tile.Types, Type> tileGraphics = new Dictionary<Tile.Types, Type>
		{
			{ Tile.Types.Blank, typeof(TileBlankGraphic) },
			{ Tile.Types.Sync, typeof(TileSyncGraphic) },
			{ Tile.Types.Send, typeof(TileSendGraphic) },
			{ Tile.Types.Trigger, typeof(TileTriggerGraphic) },
			{ Tile.Types.Count, typeof(TileCountGraphic) },
			{ Tile.Types.Cooldown, typeof(TileCooldownGraphic) },
			{ Tile.Types.Timer, typeof(TileTimerGraphic) },
			{ Tile.Types.Generator, typeof(TileGeneratorGraphic) },
			{ Tile.Types.NodeAnd, typeof(TileAndGraphic) },
			{ Tile.Types.Relay, typeof(TileRelayGraphic) },
			{ Tile.Types.Kill, typeof(TileKillGraphic) },
			{ Tile.Types.KillSequence, typeof(TileKillSequenceGraphic) },
			{ Tile.Types.Out, typeof(TileOutGraphic) },
			{ Tile.Types.Menu, typeof(TileMenuGraphic) },
			{ Tile.Types.Map, typeof(TileMapGraphic) },
		};

		/// <summary>The extra graphic component of a node type's prefab (every node graphic has a NodeGraphic, a highlight and a core).</summary>
		static readonly Dictionary<Node.Types, Type> nodeGraphics = new Dictionary<Node.Types, Type>
		{
			{ Node.Types.Switch, typeof(NodeSwitchGraphic) },
			{ Node.Types.State, typeof(NodeStateGraphic) },
			{ Node.Types.And, typeof(NodeAndGraphic) },
			{ Node.Types.XOR, typeof(NodeXorGraphic) },
		};

		/// <summary>Command-line option that adds the game's in-engine test runner (SharpUnit) to the game scene.</summary>
		public const string TestsOption = "--unit-tests";

		static partial void BuildBoard(Parts p)
		{
			Add<Metronome>(p.managers, "Metronome");
			Add<GraphManager>(p.managers, "GraphManager");
			Add<IslandManager>(p.managers, "IslandManager");
			var nodeManager = Add<NodeManager>(p.managers, "NodeManager");
			nodeManager.gameObject.AddComponent<NodeSplosionFx>();
			var edgeManager = Add<EdgeManager>(p.managers, "EdgeManager");
			var tileManager = Add<TileManager>(p.managers, "TileManager");
			var pulseManger = Add<PulseManger>(p.managers, "PulseManger");

			// Tiles: an instance with rings, an info label and a hit area, and one definition per tile type.
			tileManager.tileRadius = 0.5f;
			tileManager.prefabTile = Prefab(p, "Tile", go =>
			{
				var instance = go.AddComponent<TileInstance>();
				go.AddComponent<RingInstance>();
				instance.infoText = Child(go, "Info").AddComponent<TextMeshPro>();
				HitArea(go, "HitArea", true).AddComponent<BoxCollider>().size = new Vector3(1f, 0.2f, 1f);
			});
			tileManager.tileDefs = ScriptableObject.CreateInstance<TileDefinitionCollection>();
			tileManager.tileDefs.definitions = new List<TileDefinition>();
			// The Kill-sequence tile stacks one segment per key: two letter labels, four panels and two exploding panels.
			var sequenceProps = ScriptableObject.CreateInstance<TileKillSequenceProps>();
			sequenceProps.rachetDown = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			sequenceProps.resetUp = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			sequenceProps.ratchetEndT = 1f;
			sequenceProps.segmentYIncrement = 0.1f;
			sequenceProps.ringImages = RingSprites();
			sequenceProps.colors = new TileKillSequenceColors();
			var segmentPrefab = Prefab(p, "KillSequenceSegment", go =>
			{
				var segment = go.AddComponent<TileKillSequenceSegment>();
				segment.props = sequenceProps;
				segment.labelA = Child(go, "LabelA").AddComponent<TextMeshPro>();
				segment.labelB = Child(go, "LabelB").AddComponent<TextMeshPro>();
				segment.panel1 = Child(go, "Panel1").AddComponent<Animator>();
				segment.panel2 = Child(go, "Panel2").AddComponent<Animator>();
				segment.panel3 = Child(go, "Panel3").AddComponent<Animator>();
				segment.panel4 = Child(go, "Panel4").AddComponent<Animator>();
				segment.panelExploded1 = Child(go, "PanelExploded1");
				segment.panelExploded2 = Child(go, "PanelExploded2");
				segment.explodeAnchor1 = Child(go, "ExplodeAnchor1").transform;
				segment.explodeAnchor2 = Child(go, "ExplodeAnchor2").transform;
				segment.panelExpLabel = Child(segment.panelExploded1, "Label").AddComponent<TextMeshPro>();
			}).GetComponent<TileKillSequenceSegment>();
			foreach(var entry in tileGraphics)
			{
				var def = ScriptableObject.CreateInstance<TileDefinition>();
				def.name = "Tile" + entry.Key;
				def.type = entry.Key;
				def.tooltipHint = "TileHints/" + entry.Key;
				def.prefab = Prefab(p, def.name, go =>
				{
					go.AddComponent<MeshRenderer>();
					go.AddComponent<ActorMaterialSwitcher>();
					var graphic = go.AddComponent(entry.Value);
					// A Sync or Trigger tile's button and the awake cat of an Out tile are the pieces a player presses: their graphics carry
					// an interactable hit area, above the tile's own, that asks for the hand cursor on hover (the cat turns it on when it wakes).
					if(graphic is TileSyncGraphic || graphic is TileTriggerGraphic || graphic is TileOutGraphic)
					{
						var button = HitArea(go, "ButtonHitArea", true);
						button.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.4f, 0.8f);
						var locator = button.GetComponent<ActorLocator>();
						locator.customCursor = CursorIcons.Move;
						locator.hasCustomCursor = !(graphic is TileOutGraphic);
						if(graphic is TileOutGraphic) ((TileOutGraphic)graphic).actorLocator = locator;
					}
					if(graphic is TileCountGraphic count) CountGraphic(go, count);
					if(graphic is TileCooldownGraphic cooldown)
					{
						cooldown.props = ScriptableObject.CreateInstance<TileCooldownProps>();
						cooldown.props.images = RingSprites();
						cooldown.props.offsets = new float[RingSteps + 1];
					}
					if(graphic is TileKillSequenceGraphic sequence)
					{
						sequence.props = sequenceProps;
						sequence.segmentPrefab = segmentPrefab;
					}
					if(graphic is TileTimerGraphic timer)
					{
						timer.props = ScriptableObject.CreateInstance<TileTimerGraphicProps>();
						timer.props.images = RingSprites();
						timer.props.offsets = new float[RingSteps + 1];
					}
					if(graphic is TileOutGraphic outGraphic) OutGraphic(go, outGraphic);
				});
				tileManager.tileDefs.definitions.Add(def);
			}

			// Nodes: an instance with its verlet point, label and hit area, and one definition per node type.
			nodeManager.prefabNode = Prefab(p, "Node", go =>
			{
				var instance = go.AddComponent<NodeInstance>();
				go.AddComponent<VerletPoint>();
				instance.infoLabel = Child(go, "Info").AddComponent<TextMeshPro>();
				instance.restHeight = 0.5f;
				instance.startHeight = 0.25f;
				instance.endHeight = 1f;
				HitArea(go, "HitArea", false).AddComponent<SphereCollider>().radius = 0.4f;
			});
			nodeManager.colorScale = ScriptableObject.CreateInstance<ColorBrewerScale>();
			nodeManager.colorScale.steps8 = new List<Color>();
			for(int i = 0; i < 8; i++) nodeManager.colorScale.steps8.Add(Color.Lerp(Color.red, Color.blue, i / 7f));
			var coreParams = ScriptableObject.CreateInstance<NodeCoreParams>();
			coreParams.restHeight = 0.5f;
			coreParams.startHeight = 0.25f;
			coreParams.endHeight = 1f;
			coreParams.ease = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			coreParams.easeToNextNote = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			coreParams.particlePrefab = Prefab(p, "NodeParticles", go => go.AddComponent<ParticleSheetAnimator>());
			nodeManager.nodeDefs = ScriptableObject.CreateInstance<NodeDefinitionCollection>();
			nodeManager.nodeDefs.definitions = new List<NodeDefinition>();
			foreach(Node.Types type in Enum.GetValues(typeof(Node.Types)))
			{
				var def = ScriptableObject.CreateInstance<NodeDefinition>();
				def.name = "Node" + type;
				def.kind = type;
				def.tooltipHint = "NodeHints/" + type;
				def.prefab = Prefab(p, def.name, go =>
				{
					var graphic = go.AddComponent<NodeGraphic>();
					go.AddComponent<MeshRenderer>();
					graphic.highlight = go.AddComponent<Highlight>();
					graphic.core = Child(go, "Core").transform;
					graphic.core.gameObject.AddComponent<NodeCore>().config = coreParams;
					Type extra;
					if(nodeGraphics.TryGetValue(type, out extra)) go.AddComponent(extra);
					if(go.GetComponent<NodeXorGraphic>() is NodeXorGraphic xor)
					{
						// One clip per count of simultaneous inputs (the graphic picks clips[edgeCount]).
						xor.animation = go.AddComponent<Animation>();
						xor.animParams = ScriptableObject.CreateInstance<NodeXorParams>();
						xor.animParams.clips = new AnimationClip[5];
						for(int i = 0; i < xor.animParams.clips.Length; i++) xor.animParams.clips[i] = new AnimationClip { name = "Xor" + i };
					}
					if(go.GetComponent<NodeSwitchGraphic>() is NodeSwitchGraphic sw)
					{
						sw.arrow = Child(go, "Arrow").transform;
						sw.signNorth = Signpost(go, "SignNorth");
						sw.signEast = Signpost(go, "SignEast");
						sw.signSouth = Signpost(go, "SignSouth");
						sw.signWest = Signpost(go, "SignWest");
					}
				});
				nodeManager.nodeDefs.definitions.Add(def);
			}

			// Edges and pulses.
			edgeManager.prefabEdge = Prefab(p, "Edge", go =>
			{
				go.AddComponent<EdgeInstance>();
				go.AddComponent<VerletEdge>();
			});
			edgeManager.bannedEdges = new List<BannedEdges>();
			pulseManger.pulsePrefab = Prefab(p, "Pulse", go => { });

			if(Array.IndexOf(Environment.GetCommandLineArgs(), TestsOption) >= 0)
			{
				Add<Unity3D_TestRunner>(p.modules, "TestRunner");
			}
		}

		/// <summary>The Count tile's stack: four links in an assembly, the ring images, and props with one ring sprite per start count.</summary>
		static void CountGraphic(GameObject go, TileCountGraphic count)
		{
			count.assembly = Child(go, "Assembly").transform;
			count.link1 = Child(count.assembly.gameObject, "Link1").transform;
			count.link2 = Child(count.assembly.gameObject, "Link2").transform;
			count.link3 = Child(count.assembly.gameObject, "Link3").transform;
			count.link4 = Child(count.assembly.gameObject, "Link4").transform;
			count.ring = AddUi<UnityEngine.UI.Image>(go, "Ring");
			count.ringBg = AddUi<UnityEngine.UI.Image>(go, "RingBg");
			count.props = ScriptableObject.CreateInstance<TileCountGraphicProps>();
			count.props.startY = 0.5f;
			count.props.plateH = 0.17f;
			count.props.easePlateDown = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			count.props.easePlatesUp = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			count.props.images = RingSprites();
		}

		/// <summary>
		/// The Out tile's cat: its head-look rig with two sources (0: the cursor target, 1: the seek target, as the behaviour's
		/// SetLookWeight indexes them), and Ren's speech bubble, a world-space canvas lying on the cell above the cat whose
		/// image a player clicks (hidden until Ren wants to talk).
		/// </summary>
		static void OutGraphic(GameObject go, TileOutGraphic cat)
		{
			cat.headlook = Child(go, "Headlook").AddComponent<UnityEngine.Animations.Rigging.MultiAimConstraint>();
			cat.headlookTargetMouse = Child(go, "HeadlookTargetMouse").transform;
			cat.headlookTargetSeek = Child(go, "HeadlookTargetSeek").transform;
			var sources = new UnityEngine.Animations.Rigging.WeightedTransformArray(2);
			sources[0] = new UnityEngine.Animations.Rigging.WeightedTransform(cat.headlookTargetMouse, 1f);
			sources[1] = new UnityEngine.Animations.Rigging.WeightedTransform(cat.headlookTargetSeek, 0f);
			cat.headlook.data.sourceObjects = sources;

			// 100 canvas units make one cell; the bubble covers the upper half of the cell, the cat's head end.
			var canvas = AddUi<Canvas>(go, "SpeechBubble");
			canvas.renderMode = RenderMode.WorldSpace;
			var rect = (RectTransform)canvas.transform;
			rect.sizeDelta = new Vector2(80f, 40f);
			rect.localScale = Vector3.one * 0.01f;
			rect.localRotation = Quaternion.Euler(90f, 0f, 0f);
			rect.localPosition = new Vector3(0f, 0.2f, 0.25f);
			cat.speechBubble = canvas.gameObject.AddComponent<Cadence.Tiles.TileGraphicOut.CatSpeechBubble>();
			var bubble = AddUi<UnityEngine.UI.Image>(canvas.gameObject, "Bubble");
			((RectTransform)bubble.transform).sizeDelta = new Vector2(80f, 40f);
			bubble.gameObject.SetActive(false);
			cat.speechBubble.visual = bubble.gameObject;
		}

		/// <summary>A Switch node's signpost toward one side: an image and the output's number.</summary>
		static NodeSwitchSignpost Signpost(GameObject parent, string name)
		{
			var sign = Child(parent, name).AddComponent<NodeSwitchSignpost>();
			sign.image = AddUi<UnityEngine.UI.Image>(sign.gameObject, "Image");
			sign.text = AddUi<TextMeshProUGUI>(sign.gameObject, "Text");
			return sign;
		}

		/// <summary>The highest start count the Count, Cooldown and Timer tiles show a ring sprite for.</summary>
		const int RingSteps = 8;

		/// <summary>One ring sprite per start count (the graphics index them by startCount - 1).</summary>
		static Sprite[] RingSprites()
		{
			var sprites = new Sprite[RingSteps];
			for(int i = 0; i < sprites.Length; i++)
			{
				sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
				sprites[i].name = "Ring" + (i + 1);
			}
			return sprites;
		}

		/// <summary>A prefab under p.prefabs, built by fill, its other serialized references given blank placeholders.</summary>
		static GameObject Prefab(Parts p, string name, Action<GameObject> fill)
		{
			return Engine.CreateAsset(() =>
			{
				var go = Child(p.prefabs, name);
				fill(go);
				SerializedFields.FillPlaceholders(go);
				return go;
			});
		}

		/// <summary>A hit area for the editor's ray tests: an ActorLocator pointing at the instance.</summary>
		static GameObject HitArea(GameObject instance, string name, bool interactable)
		{
			var go = Child(instance, name);
			var locator = go.AddComponent<ActorLocator>();
			locator.tileInstanceOrGraphic = instance;
			locator.isHitAreaInteractableElement = interactable;
			return go;
		}
	}
}
