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
					go.AddComponent(entry.Value);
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
