/*
 * Creates, tracks, destroys and saves the level's nodes. Each node is a plain Node object paired
 * with a NodeInstance built from prefabNode. AddNode registers both, and Inject gives the instance
 * an index, a behaviour for its type and a pooled graphic. The node's own events are routed back
 * here so that NodeCreated, NodeChanged, NodeTypeChanged and NodeDeleted reach listeners. Managers
 * from Main are fetched in Start, so AddNode and deserialization need Start to have run first.
 * Serialize writes one dictionary per instance, and Deserialize rebuilds nodes in two passes so
 * that behaviour targets are resolved only after every node exists.
 */
using System;
using System.Collections.Generic;
using MonsterLove.Data;
using UnityEngine;
using Cadence;

	public class NodeManager : MonoBehaviour, ISerializable
	{
		public NodeDefinitionCollection nodeDefs;
		public GameObject prefabNode;
		public GameObject prefabStandingWaves;

		public ColorBrewerScale colorScale;

		TrackManager trackManager;
		IslandManager islandManager;
		TileManager tileManager;
		ToneManager toneManager;

		/// <summary>
		/// nodes and nodeLookup are kept in step: entries are added in AddNode and removed in
		/// OnNodeDestroyed.
		/// </summary>
		List<Node> nodes;
		List<Node> excludedNodes;
		Dictionary<string, Node> nodeLookup;
		/// <summary>
		/// Running counter for instance indices; it only grows until OnLevelPreload resets it or
		/// RepackNodeIndices restarts it at the node count.
		/// </summary>
		int nodeCount;

		/// <summary>
		/// Instances registered through Inject, in registration order; Serialize and ClearAll walk
		/// this list rather than nodes.
		/// </summary>
		List<NodeInstance> instances;

		/// <summary>
		/// Set while TransformNodes rewrites notes so that each note edit does not raise
		/// NodeChanged.
		/// </summary>
		bool muteNodeChange;
		public PropertyStore<bool> showInfo = new PropertyStore<bool> (false);


		public event Action<bool> FeignedNodes;

		public event Action<Node> NodeCreated;
		public event Action<Node> NodeChanged;
		public event Action<Node> NodeTypeChanged;
		public event Action NodeDeleted;

		public void Awake ()
		{
			instances = new List<NodeInstance> (10);
			nodes = new List<Node> ();
			excludedNodes = new List<Node> ();
			nodeLookup = new Dictionary<string, Node> ();
		}

		void Start ()
		{
			islandManager = Main.GetManager<IslandManager> ();
			trackManager = Main.GetManager<TrackManager> ();
			toneManager = Main.GetManager<ToneManager> ();
			tileManager = Main.GetManager<TileManager>();
		}

		void OnLevelPreload ()
		{
			nodeCount = 0;
			ClearAll ();
		}

		/// <summary>
		/// Entry point for placing a node: the node gets the selected track, a random note for that
		/// track and the tile at the cell under worldPos. NodeCreated fires only after the node is
		/// fully registered.
		/// </summary>
		public NodeInstance AddNode (Node.Types type, Vector3 worldPos)
		{
			var cellPosition = CellEntity.TransformWorldToCell(worldPos);

			Node node = new Node ();
			node.NodeType = type;

			Track track = trackManager.GetSelectedTrack ();
			node.Track = track;
			node.SetNote(toneManager.GetRandomNote(node.Track));

			node.Tile = tileManager.GetNodeTile(node, cellPosition);

			NodeInstance instance = AddNode (node);

			NodeCreated?.Invoke (node);

			return instance;
		}
	

		/// <summary>
		/// Shared by placement and deserialization. A missing tile is only logged and registration
		/// continues. nodeLookup.Add throws ArgumentException if another registered node has the
		/// same UID.
		/// </summary>
		NodeInstance AddNode (Node node)
		{
			GameObject nodeGameObject = GameObject.Instantiate<GameObject> (prefabNode);
			if (node.Tile == null)
			{
				Debug.LogError("Deserialized node does not have a valid tile reference" + node.uid);
			}

			NodeInstance nodeInstance = nodeGameObject.GetComponent <NodeInstance> ();
			nodeInstance.Init(node);

			Inject (nodeInstance);
			// Colour cycles through eight steps, chosen by how many nodes existed before this one;
			// for example, with 9 existing nodes the new one gets steps8[1].
			nodeInstance.Color = colorScale.steps8 [nodes.Count % 8];
			nodes.Add (node);
			nodeLookup.Add(node.Identity.UID, node);

			node.NodeDestroyed += OnNodeDestroyed;
			node.NoteChanged += OnNodeNoteChanged;
			node.TypeChanged += OnNodeTypeChanged;
			node.TrackIDChanged += OnNodeTrackIdChanged;

			// Indices keep growing as nodes come and go, so once one reaches 255 all live nodes
			// are renumbered from zero; for example, 3 live nodes become 0, 1 and 2, and the next
			// index handed out is 3.
			if (nodeInstance.Index >= 255) {
				RepackNodeIndices ();
			}

			return nodeInstance;
		}

		public void DeleteNode (Node node)
		{
			node.Destroy ();
		}

		public void ClearAll ()
		{
			excludedNodes.Clear();
			NotifyFeign (false);
			// Walks from the end, which keeps the loop valid if destroying a node removes its
			// instance from the list. Each Destroy reaches OnNodeDestroyed, which unhooks the node
			// and raises NodeDeleted.
			for (int i = instances.Count - 1; i > -1; i--) {
				instances [i].node.Destroy ();
			}

			nodes.Clear ();
		}

		/// <summary>
		/// Assigns the next index and a display name such as "Node 4 - Relay" (index 3 plus one),
		/// then picks the behaviour for the node type. Direction, Generator, Wormhole and Sync all
		/// reuse the relay behaviour. A type with no case throws before any definition or graphic
		/// is assigned.
		/// </summary>
		public void Inject (NodeInstance instance)
		{
			if (!instances.Contains (instance)) {
				instances.Add (instance);
			}

			instance.Index = nodeCount++;
			instance.gameObject.name = string.Format ("Node {0} - {1}",instance.Index + 1, instance.node.NodeType.ToString ());

			switch (instance.node.NodeType) {
			case Node.Types.Reverse:
				instance.node.Behaviour = new NodeReverseBehaviour (instance.node);
				break;

			case Node.Types.RPlus:
				instance.node.Behaviour = new NodeRPlusBehaviour (instance.node);
				break;
			
			case Node.Types.Relay:
				instance.node.Behaviour = new NodeRelayBehaviour (instance.node);
				break;
			
			case Node.Types.Switch:
				instance.node.Behaviour = new NodeSwitchBehvaiour (instance.node);
				break;

			case Node.Types.Program:
				instance.node.Behaviour = new NodeProgramBehvaiour (instance.node);
				break;

			case Node.Types.And:
				instance.node.Behaviour = new NodeAndBehaviour (instance.node);
				break;

			case Node.Types.State:
				instance.node.Behaviour = new NodeStateBehaviour (instance.node);
				break;

			case Node.Types.Direction:
				instance.node.Behaviour = new NodeRelayBehaviour(instance.node);
				break;

			case Node.Types.Generator:
				instance.node.Behaviour = new NodeRelayBehaviour(instance.node);
				break;

			case Node.Types.Wormhole:
				instance.node.Behaviour = new NodeRelayBehaviour(instance.node);
				break;

			case Node.Types.Sync:
				instance.node.Behaviour = new NodeRelayBehaviour(instance.node);
				break;

			case Node.Types.XOR:
				instance.node.Behaviour = new NodeXORBehaviour(instance.node);
				break;

			case Node.Types.NAND:
				instance.node.Behaviour = new NodeNANDBehaviour(instance.node);
				break;



			default:
				throw new ArgumentException ("No nodes matching node type: " + instance.node.NodeType.ToString ());
			}

			NodeDefinition def = nodeDefs.GetDefinition (instance.node.NodeType);
			instance.Definition = def;

			// The visible graphic comes from PoolManager, spawned at the instance's position and
			// rotation from the prefab in the type's definition.
			instance.Graphic = PoolManager.SpawnObject (def.prefab, 
				instance.transform.position,
				instance.transform.rotation);
		}

		public GameObject GetGraphic(Node.Types nodeType)
		{
			var def = nodeDefs.GetDefinition(nodeType);
			return def.prefab;
		}

		void OnNodeNoteChanged (Node node)
		{
			if (muteNodeChange) {
				return;
			}

			NodeChanged?.Invoke (node);
		}

		void OnNodeTypeChanged (Node node)
		{
			NodeTypeChanged?.Invoke (node);
		}

		void OnNodeTrackIdChanged (Node node, int trackID)
		{
			Track track = trackManager.FindTrackByID (trackID);
			node.Track = track;
		}

		/// <summary>
		/// Reverses everything AddNode hooked up, so a destroyed node can no longer be found by UID
		/// and no longer forwards events.
		/// </summary>
		void OnNodeDestroyed (Node node)
		{
			nodes.Remove (node);
			nodeLookup.Remove(node.Identity.UID);
			node.NodeDestroyed -= OnNodeDestroyed;
			node.NoteChanged -= OnNodeNoteChanged;
			node.TypeChanged -= OnNodeTypeChanged;
			node.TrackIDChanged -= OnNodeTrackIdChanged;
			NodeDeleted?.Invoke ();
		}

		public void TearDown (NodeInstance nodeInstance)
		{
			instances.Remove (nodeInstance);
			nodes.Remove (nodeInstance.node);
		}

		public void NotifyFeign (bool dead)
		{
			Feigned = dead;
			FeignedNodes?.Invoke(dead);
		}

		public bool Feigned {
			get;
			private set;
		}

		public List<Node> Nodes {
			get {
				return nodes;
			}
		}

		/// <summary>
		/// Rewrites the midi value of every note on non-percussion nodes through the transformer;
		/// NodeChanged stays silent while this runs.
		/// </summary>
		public void TransformNodes (INodeTransform transformer)
		{
			muteNodeChange = true;
			for (int i = 0; i < Nodes.Count; i++) {
				Node node = Nodes [i];

				if (node.Track.IsPercussion) {
					continue;
				}

				for (int j = 0; j < node.notes.Count; j++) {
					Note note = node.notes [j];
					note.midi = transformer.Transform (note);
				}
			}

			muteNodeChange = false;
		}

		public void ResetLoopMembers ()
		{
			for (int i = 0; i < nodes.Count; i++) {
				excludedNodes.Remove(nodes[i]);
				nodes [i].isLoopMember = false;
			}
		}

		/// <summary>
		/// Collects nodes on the given graph whose isLoopMember flag is false. The returned list is
		/// the shared excludedNodes field, so the next call, ResetLoopMembers or ClearAll changes
		/// what a caller holds.
		/// </summary>
		public List<Node> FindExcludedLoopMembers (Graph graph)
		{
			excludedNodes.Clear ();
			for (int i = 0; i < nodes.Count; i++) {
				if (nodes [i].GraphID.Value == graph.GraphID && !nodes[i].isLoopMember) {
					excludedNodes.Add(nodes[i]);
				}
			}

			return excludedNodes;
		}

		/// <summary>
		/// Goes through the global Identity lookup instead of nodeLookup.
		/// </summary>
		public Node FindNodeByUID (string targetUID)
		{
			return Identity.FindItemByID<Node>(targetUID);
		}

		public Node FindNodeByCellPos(Vector3 cellPos)
		{
			var actor = tileManager.FindActorByCellPos(cellPos);
			return actor.GetActorAs<Node>();
		}

		public Track FindTrackByUID (string trackID)
		{
			return trackManager.FindTrackByUID (trackID);
		}

		public Track FindValidTrack ()
		{
			return trackManager.GetSelectedTrack ();
		}

		#region UI

		public void SetShowInfo (bool isShown)
		{
			showInfo.Value = isShown;
		}


		#endregion

		#region Utility

		/// <summary>
		/// Renumbers by position in nodes, then restarts the counter at the node count so that the
		/// next Inject continues the sequence.
		/// </summary>
		void RepackNodeIndices ()
		{
			for (int i = 0; i < nodes.Count; i++) {
				nodes[i].instance.Index = i;
				nodes[i].instance.gameObject.name = string.Format ("Node {0} - {1}",nodes[i].instance.Index + 1, nodes[i].instance.node.NodeType.ToString ());
			}
			nodeCount = nodes.Count;
		}
		#endregion

		#region ISerializable implementation
		/// <summary>
		/// One entry per registered instance, in instances order.
		/// </summary>
		public object Serialize ()
		{
			List<object> nodeData = new List<object> (instances.Count);
			for (int i = 0; i < instances.Count; i++) {
				nodeData.Add (SerializeNode(instances [i].node));
			}

			return nodeData;
		}

		object SerializeNode(Node node)
		{
			// The keys written here are the ones DeserializeNode reads back. "track" is present
			// only when the node has a track, and "behaviourData" only when its behaviour has a
			// target.
			Dictionary<string, object> dict = new Dictionary<string, object> ();
			dict.Add ("nodeType", node.NodeType.ToString ());
			dict.Add ("cellPosition", node.Cell.Serialize());
			dict.Add ("baseValue", node.baseValue);
			dict.Add ("triplet", node.triplet);
			dict.Add ("dotted", node.dotted);
			dict.Add ("uid", node.Identity.Serialize());
			dict.Add("tile", node.Tile.Identity.UID);
			dict.Add("islandID", node.IslandID.Value);
			dict.Add ("trackID", node.TrackID.Value);

			dict.Add ("noteList", SerializeNoteList(node.notes.Value));

			if (node.Track != null) {
				dict.Add ("track", node.Track.uid);
			}

			if (node.HasBehaviourWithTarget && node.behaviourWithTarget.TargetActor != null) {
				Dictionary<string, object> behaviourData = new Dictionary<string, object> ();
				behaviourData.Add("targetNode", node.behaviourWithTarget.TargetActor.Identity.UID);

				dict.Add("behaviourData", behaviourData);
			}

			return dict;
		}

		object SerializeNoteList(PropertyList<Note> notes)
		{
			var dictList = new List<Dictionary<string, object>>(notes.Count);
			for(var i = 0; i < notes.Count; i++)
			{
				var dict = new Dictionary<string,object>();
				dict.Add("midi", notes[i].midi);
				dict.Add("start", notes[i].start);
				dict.Add("length", notes[i].length);
				dictList.Add(dict);
			}

			return dictList;
		}

		/// <summary>
		/// Replaces all nodes with the saved ones. The local list shadows the nodes field, which is
		/// why this.nodes is used below.
		/// </summary>
		public void Deserialize (object data)
		{
			ClearAll ();

			List<object> nodes = (List<object>)data;
			for (int i = 0; i < nodes.Count; i++) {
				Dictionary<string, object> dict = (Dictionary<string, object>)nodes [i];
				Node node = DeserializeNode (dict);
			}

			//This double iteration is primarily to make sure references to the defined nodes exist before doing any post-processing
			for (int i = 0; i < nodes.Count; i++) {
				Dictionary<string, object> dict = (Dictionary<string, object>)nodes [i];
				if (dict.ContainsKey ("behaviourData")) {
					// Relies on this.nodes matching the saved order: ClearAll emptied it, and each
					// DeserializeNode call appended exactly one node through AddNode.
					DeserializePostProcess (this.nodes [i], dict);
				}
			}
		}

		/// <summary>
		/// Missing keys keep the Node defaults. "nodeType" must name a Node.Types member or
		/// Enum.Parse throws, and the numeric fields must be boxed int for the casts to succeed.
		/// </summary>
		Node DeserializeNode (Dictionary<string, object> dict)
		{
			Node node = new Node ();
			node.NodeType = (Node.Types)Enum.Parse(typeof(Node.Types), (string)dict ["nodeType"]);
			node.Cell.Deserialize(dict ["cellPosition"]);

			if (dict.ContainsKey ("track")) {
				string trackID = (string)dict ["track"];
				Track track = FindTrackByUID (trackID);
				node.Track = track;
				// An unknown track UID falls back to the currently selected track.
				if (node.Track == null) {
					Debug.LogWarning ("The serialized track no longer exists. Be warned that saved data might be screwy");
					node.Track = FindValidTrack ();
				}
			}

			//legacy
			if (dict.ContainsKey ("note")) {
				// A single int under "note" wins; "noteList" is read only when "note" is absent.
				node.SetNote ((int)dict ["note"]);
			} else //newer
			if (dict.ContainsKey("noteList"))
			{
				// The list may be a List<object> or the List<Dictionary<string, object>> that
				// SerializeNoteList builds. Each shape is tried with as, and the one that does not
				// match yields null and is skipped.
				List<object> list = dict["noteList"] as List<object>;
				if (list != null)
				{
					for (var i = 0; i < list.Count; i++)
					{
						var noteDict = (Dictionary<string, object>)list[i];
						DeserializeNote(node, noteDict);
					}
				}

				List<Dictionary<string,object>> typedList = dict["noteList"] as List<Dictionary<string,object>>;
				if (typedList != null)
				{
					for (var i = 0; i < typedList.Count; i++)
					{
						var noteDict = typedList[i];
						DeserializeNote(node, noteDict);
					}
				}
			}

			if (dict.ContainsKey ("uid")) {
				node.Identity.Deserialize(dict ["uid"]);
			}

			if (dict.ContainsKey ("baseValue")) {
				node.baseValue = (int)dict ["baseValue"];
			}

			if (dict.ContainsKey ("triplet")) {
				node.triplet = (bool)dict ["triplet"];
			}

			if (dict.ContainsKey ("dotted")) {
				node.dotted = (bool)dict ["dotted"];
			}

			if (dict.ContainsKey("tile")){
				node.Tile = tileManager.FindTileByID((string)dict["tile"]);
			}

			if (dict.ContainsKey("islandID")){
				node.IslandID.Value = (int)dict["islandID"];
			}

			if (dict.ContainsKey("trackID")){
				node.TrackID.Value = (int)dict["trackID"];
			}

			// Registered only after every field is set, so AddNode sees the restored UID and tile.
			AddNode (node);
			return node;
		}

		void DeserializeNote(Node node, Dictionary<string, object> noteDict)
		{
			var note = new Note();
			note.midi = (int)noteDict["midi"];
			note.start = (int)noteDict["start"];
			note.length = (int)noteDict["length"];
			node.AddNote(note);
		}

		/// <summary>
		/// If the target UID no longer resolves, the behaviour's target is left unchanged.
		/// </summary>
		void DeserializePostProcess (Node node, Dictionary<string, object> dict)
		{
			Dictionary<string, object> behaviourDict = (Dictionary<string, object>)dict ["behaviourData"];
			string refID = (string)behaviourDict ["targetNode"];
			IActor actor = Identity.FindItemByID<IActor>(refID);
			if (actor != null) {
				node.behaviourWithTarget.TargetActor = actor;
			}
		}

		#endregion

	}
