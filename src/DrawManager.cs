/*
 * Turns pointer input over the level into selecting, drawing, erasing and moving nodes, tiles and
 * edges. A MonsterLove state machine, ticked from Update through its Driver, moves between Idle,
 * DetectDraw, DetectDrag, DetectDoubleClick and Draw. Each state raycasts the pointer with RayTest
 * and passes DrawEvents to whichever IDrawBehaviour SetMode last picked. Selection, highlight,
 * cursor and the current modes live in observable PropertyStores that other code can watch.
 * Changes of view mode lock or unlock every node, tile and edge and pick the draw mode, and
 * holding Alt in edit mode swaps to a temporary mode that is restored when Alt is released.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using MonsterLove.Data;
using MonsterLove.StateMachine;
using UnityEngine;
using UnityEngine.EventSystems;

public class
	DrawManager : MonoBehaviour
{
	/// <summary>
	/// Reference height for detectThreshold; it is a float, so Screen.height / REF_SCREEN_HEIGHT is
	/// a float ratio rather than an integer division.
	/// </summary>
	private const float REF_SCREEN_HEIGHT = 768;
	public static bool debugTouch = true;
	public LayerMask collisionMask;

	public GameObject              linePrefab;
	public GameObject              nodeRingPrefab;
	public event Action<Node> NodeSelected;

	/// <summary>
	/// Each mode maps in SetMode to one draw behaviour and a default cursor; Map only swaps the
	/// behaviour when running in the editor.
	/// </summary>
	public enum Modes
	{
		Select,
		Create,
		Erase,
		Move,
		Map
	}

	public                     PropertyStore<Modes> mode          = new PropertyStore<Modes>(Modes.Select);
	public                     PropertyStore<Node.Types> nodeMode = new PropertyStore<Node.Types>(Node.Types.Relay);
	public                     PropertyStore<Tile.Types> tileMode = new PropertyStore<Tile.Types>(Tile.Types.Relay);
	public                     PropertyStore<Edge.Types> lineMode = new PropertyStore<Edge.Types>(Edge.Types.Forward);
	public                     PropertyStore<ActorTypes> actorMode = new PropertyStore<ActorTypes>(ActorTypes.Node);
	public                     PropertyStore<CursorIcons> cursor = new PropertyStore<CursorIcons>(CursorIcons.Select);
	/// <summary>
	/// Highlight is held only while HighlightItem is called every frame; Update clears it on the
	/// first frame without a call.
	/// </summary>
	public                     PropertyStore<IActor> activeHighlight = new PropertyStore<IActor>(null);
	/// <summary>
	/// Holds a tile, not a node: SetSelected replaces a selected node with the tile at its cell.
	/// </summary>
	public                     PropertyStore<IActor> activeSelection = new PropertyStore<IActor>(null);

	[TooltipAttribute("Unit: pixels on screen as tall as REF_SCREEN_HEIGHT")]
	public float detectThreshold;

	//In pixels
	public float doubleClickDistThres;

	[TooltipAttribute("Unit: secs")] public float detectTimeThreshold;

	[TooltipAttribute("Unit: secs")] public float detectTimeThresholdTouch;

	[TooltipAttribute("Unit: percentage 01")]
	public float selectionLineEase;

	CursorIcons defaultCursor;
	public           bool            debug;
	public           LockIcon        lockedIconPrefab;
	Selector        selectNodeGraphic;
	TileSelector    selectTileGraphic;
	SelectionLine   selectionLine;
	List<LockIcon> lockIconInstances = new List<LockIcon>();
	IActor actorCurrent;

	/// <summary>
	/// Outcome of one RayTest; actor is null when the ray hits a collider without an ActorLocator,
	/// and all fields are default when nothing is hit.
	/// </summary>
	public struct RayResult
	{
		public IActor    actor;
		public Vector3   worldPos;
		public bool      isInteractable;
		public bool      hasCustomCursor;
		public CursorIcons customCursor;
	}

	/// <summary>
	/// Hit captured when DetectDraw starts, so a release in that state can send OnClicked to the
	/// actor that was pressed.
	/// </summary>
	RayResult currentRayResult;

	Camera         cam;
	Orbit          orbit;
	GraphManager   graphManager;
	NodeManager    nodeManager;
	TileManager    tileManager;
	EdgeManager    edgeManager;
	TrackManager   trackManager;
	IslandManager  islandManager;
	ViewController viewController;
	KindsPModel    kindsPModel;
	string startNodeID;

	IDrawBehaviour               behaviour;
	DrawBehaviourSelect          behaviourSelect;
	DrawBehaviourCreate          behaviourCreate;
	DrawBehaviourCreateLegacy    behaviourCreateLegacy;
	DrawBehaviourErase           behaviourErase;
	DrawBehaviourMove            behaviourMove;
	DrawBehaviourCreateMapLines   behaviourMap;

	Vector3 detectStartPos;
	Vector3 doubleClickFirstPos;
	
	float   detectStartTime;

	RayResult? doubleClickFirstResult = null;

	//Preview
	GameObject previewItem;
	Kind       previewKind;
	int        previewLastFrame;

	int highlightLastFrame;

	StateMachine<States, Driver> fsm;
	StateMachine<StatesOrbit> fsmOrbit;
	StateDispatcher<States, bool> aotStub1;


	/// <summary>
	/// Draws the last raycast point, yellow if it hit an ActorLocator and red otherwise; it does
	/// nothing until Start has set the camera.
	/// </summary>
	void OnDrawGizmos()
	{
		if (cam == null)
		{
			return;
		}

		Gizmos.DrawLine(cam.transform.position, cam.transform.position + projection);
		Gizmos.color = debugColor;
		Gizmos.DrawSphere(debugPos, 0.25f);
	}

	/// <summary>
	/// The state machine binds each state's _Update method to this event, and Update invokes it
	/// once per frame.
	/// </summary>
	class Driver
	{
		public StateEvent Update;
	}

	/// <summary>
	/// Idle waits for a press; a press on an actor leads to DetectDraw and a press elsewhere to
	/// DetectDrag; a short release leads to DetectDoubleClick; a drag past the threshold from an
	/// actor leads to Draw.
	/// </summary>
	public enum States
	{
		Idle,
		DetectDraw,
		DetectDrag,
		DetectDoubleClick,
		Draw
	}

	public enum StatesOrbit
	{
		OrbitIdle,
		Orbit
	}

	TileSelector tileSelector;
	Vector3      projection;

	void Awake()
	{
		// One pooled selection line is shared by both create behaviours.
		selectionLine = PoolManager.SpawnObject(linePrefab).GetComponent<SelectionLine>();
		behaviourSelect = new DrawBehaviourSelect(this);
		behaviourCreate = new DrawBehaviourCreate(this, selectionLine);
		behaviourCreateLegacy = new DrawBehaviourCreateLegacy(this, selectionLine);
		behaviourErase = new DrawBehaviourErase(this);
		behaviourMove = new DrawBehaviourMove(this);
		behaviourMap = new DrawBehaviourCreateMapLines(this);
		behaviour = behaviourSelect;
		modeStack = new List<Modes>(2);
		fsm = new StateMachine<States, Driver>(this);
		// The first change to Idle happens before Changed is subscribed, so the debug log in
		// OnStateChanged does not report it.
		fsm.ChangeState(States.Idle);
		fsm.Changed += OnStateChanged;

		fsmOrbit = StateMachine<StatesOrbit>.Initialize(this, StatesOrbit.OrbitIdle);
	}

	void OnStateChanged(States state)
	{
		if(debug)
			Debug.Log("DrawManager state is " + state);
	}

	void Start()
	{
		cam = Camera.main;
		orbit = cam.GetComponent<Orbit>();
		graphManager = Main.GetManager<GraphManager>();
		nodeManager = Main.GetManager<NodeManager>();
		tileManager = Main.GetManager<TileManager>();
		edgeManager = Main.GetManager<EdgeManager>();
		trackManager = Main.GetManager<TrackManager>();
		islandManager = Main.GetManager<IslandManager>();
		viewController = Main.GetView<ViewController>();
		kindsPModel = Main.GetView<KindsPModel>();
		selectNodeGraphic = GetComponentInChildren<Selector>();
		selectNodeGraphic.gameObject.SetActive(false);
		selectTileGraphic = GetComponentInChildren<TileSelector>();
		selectTileGraphic.gameObject.SetActive(false);
		// From here on, every view mode change relocks items and switches the draw mode through
		// OnViewModeChanged.
		viewController.mode.Bind(OnViewModeChanged);
		kindsPModel.KindOnLevelReady += OnKindsReady;
	}

	void OnLevelPreload()
	{
		SetSelected(null);
		// Between preload and OnLevelLoad, nodes and tiles created by the level are not
		// auto-selected, because the handlers are detached here.
		nodeManager.NodeCreated -= HandleNodeCreated;
		tileManager.TileCreated -= HandleTileCreated;
		fsm.ChangeState(States.Idle);
	}

	void OnLevelLoad()
	{
		// Removing before adding keeps a single subscription even if a level loads more than once.
		nodeManager.NodeCreated -= HandleNodeCreated;
		nodeManager.NodeCreated += HandleNodeCreated;
		tileManager.TileCreated -= HandleTileCreated;
		tileManager.TileCreated += HandleTileCreated;

		if(viewController.mode.Value == ViewController.Modes.Play)
		{
			SetLockedAll(true);
		}
	}

	/// <summary>
	/// Only Edit unlocks the items; every other mapped view locks them. Intro and Overworld use
	/// Select, and the others use Create.
	/// </summary>
	void OnViewModeChanged(ViewController.Modes viewMode)
	{
		switch(viewMode)
		{
			case ViewController.Modes.Intro:
				SetLockedAll(true);
				SetMode(Modes.Select);
				break;

			case ViewController.Modes.Overworld:
				SetLockedAll(true);
				SetMode(Modes.Select);
				break;

			case ViewController.Modes.Play:
				SetLockedAll(true);
				SetMode(Modes.Create);
				ResetLineMode();
				break;

			case ViewController.Modes.Edit:
				SetLockedAll(false);
				SetMode(Modes.Create);
				break;

			case ViewController.Modes.Browse:
				SetLockedAll(true);
				SetMode(Modes.Create);
				break;

			default:
				Debug.LogErrorFormat("DrawManager.OnViewModeChanged - no mapping for mode {0}", viewMode);
				break;
		}
	}

	void OnKindsReady()
	{
		if(viewController.mode.Value == ViewController.Modes.Play)
		{
			ResetLineMode();
		}
	}

	void HandleNodeCreated(Node node)
	{
		SetSelected(node);
	}

	void HandleTileCreated(Tile tile)
	{
		SetSelected(tile);
	}

	private void OnDestroy()
	{
		SetDefaultCursor(CursorIcons.Select);
	}

	void Update()
	{
		// Orbit is updated before the draw state, so the orbit input flags read in Idle and
		// DetectDraw reflect this frame.
		orbit.UpdateFSM();
		fsm.Driver.Update.Invoke();

		// Alt starts a temporary mode: from Create it pushes Erase, and from Erase it pushes
		// Select. Example: in Create, Alt down makes the stack [Create, Erase] and the mode Erase;
		// when Alt is released, the block below restores Create.
		if(fsm.State != States.Draw && viewController.IsInEditMode && InputManager.GetKeyDown(KeyCodeSpecial.Alt))
		{
			switch(mode.Value)
			{
				case Modes.Create:
					PushModeStack(Modes.Erase);
					break;

				case Modes.Erase:
					PushModeStack(Modes.Select);
					break;
			}
		}

		// A stack of two entries means a temporary mode is active; it is not popped during a draw,
		// since SetMode ignores changes then.
		if(modeStack.Count > 1 && !InputManager.GetKey(KeyCodeSpecial.Alt) && fsm.State != States.Draw)
		{
			PopModeStack();
		}


		// Outside edit mode, each line type key works only when that edge kind is enabled for the
		// level.
		if((viewController.IsInEditMode || kindsPModel.GetKindEnabledProp(Edge.Types.Forward).Value) && InputManager.GetKeyDown(KeyCode.Comma))
		{
			SetLineMode(Edge.Types.Forward);
		}

		if((viewController.IsInEditMode || kindsPModel.GetKindEnabledProp(Edge.Types.Default).Value) && InputManager.GetKeyDown(KeyCode.Period))
		{
			SetLineMode(Edge.Types.Default);
		}

		if((viewController.IsInEditMode || kindsPModel.GetKindEnabledProp(Edge.Types.Instant).Value) && InputManager.GetKeyDown(KeyCode.Slash))
		{
			SetLineMode(Edge.Types.Instant);
		}

		// Preview items are kept only while PreviewItem is called each frame; once a frame passes
		// without a call, the item goes back to the pool.
		if(previewItem != null && previewLastFrame < Time.frameCount)
		{
			PoolManager.ReleaseObject(previewItem);
			previewItem = null;
		}

		if(activeHighlight.Value != null && highlightLastFrame < Time.frameCount)
		{
			SetActiveHighlight(null);
		}
	}

	void Idle_Enter()
	{
		doubleClickFirstResult = null;
	}

	void Idle_Update()
	{
		// The guards run in this order: input disabled or blocked, pointer over UI, camera moving
		// or zooming, then multi-touch. Any of them skips both clicks and hover for this frame.
		if(!InputActive || InteractivityBlocked)
		{
			return;
		}

		if(IsPointerOverGameObject())
		{
			return;
		}

		if(orbit.GetInputFlags(Orbit.ActiveFlags.Move | Orbit.ActiveFlags.Zoom))
			return;

		if(Input.touchCount >= 2)
		{
			//Ignoring double touch
			return;
		}

		if(InputManager.GetMouseButtonDown(0) && !nodeManager.Feigned)
		{
			// RayTest can return true with a null actor when the hit collider has no ActorLocator,
			// so both checks are needed. Only a press on an actor stores doubleClickFirstResult,
			// so a second click can later be told apart from the first.
			if(RayTest(out RayResult result, InputManager.mousePosition) && result.actor != null)
			{
				doubleClickFirstResult = result;
				behaviour.ClickNode(new DrawEvent { actorFrom = result.actor, actorTo = result.actor });
				fsm.ChangeState(States.DetectDraw);
			}
			else
			{
				// When nothing is hit, result is default and the position passed on is the zero
				// vector.
				behaviour.ClickEmptyRaw(new DrawEvent { position = result.worldPos });
				fsm.ChangeState(States.DetectDrag);
			}
		}
		else if(RayTest(out RayResult result2, InputManager.mousePosition))
		{
			behaviour.Hover(new DrawEvent { actorFrom = result2.actor, position = result2.worldPos });
			// A custom cursor shows only for interactable hits while the create behaviour is
			// active; any other hit falls back to the mode's default cursor.
			if (result2.hasCustomCursor && result2.isInteractable && behaviour == behaviourCreate)
			{
				SetCursor(result2.customCursor);
			}
			else
			{
				SetCursor(defaultCursor);
			}
		}
		else
		{
			SetCursor(defaultCursor);
		}

		if(InputManager.GetMouseButtonUp(0))
		{
			behaviour.ClickRelease();
		}
	}



	void DetectDraw_Enter()
	{
		detectStartPos = InputManager.mousePosition;

		// The ray is cast again here to store the pressed actor for Draw and for the click on
		// release. The pressed actor also becomes the selection right away.
		if(RayTest(out RayResult result, InputManager.mousePosition) && result.actor != null)
		{
			actorCurrent = result.actor;
			currentRayResult = result;
			SetSelected(currentRayResult.actor);
		}
		else
		{
			currentRayResult = default;
		}
	}

	void DetectDraw_Update()
	{
		if(orbit.GetInputFlags(Orbit.ActiveFlags.Move | Orbit.ActiveFlags.Zoom))
		{
			fsm.ChangeState(States.Idle);
			return;
		}

		Vector3 diff = InputManager.mousePosition - detectStartPos;
		// The drag threshold scales with screen height. Example: detectThreshold 10 on a
		// 1536-pixel-high screen gives 20 pixels, so a drag starts once the squared distance
		// passes 400.
		float threshold = detectThreshold * (Screen.height / REF_SCREEN_HEIGHT);
		if(diff.sqrMagnitude > threshold * threshold)
		{
			fsm.ChangeState(States.Draw);
		}
		else if(InputManager.GetMouseButtonUp(0))
		{
			// A release within the threshold counts as a click: the actor gets OnClicked, then the
			// state waits for a possible second click.
			if (currentRayResult.actor != null)
			{
				currentRayResult.actor.Instance.OnClicked(currentRayResult.isInteractable);
			}

			behaviour.ClickRelease();
			fsm.ChangeState(States.DetectDoubleClick);
		}
	}

	void DetectDrag_Enter()
	{
		detectStartPos = InputManager.mousePosition;
	}

	void DetectDrag_Update()
	{
		Vector3 diff = InputManager.mousePosition - detectStartPos;
		float threshold = detectThreshold * (Screen.height / REF_SCREEN_HEIGHT);
		// A drag that starts on empty space is handed to the camera as an orbit drag instead of
		// drawing a line.
		if(diff.sqrMagnitude > threshold * threshold)
		{
			orbit.InitiateDrag();
			fsm.ChangeState(States.Idle);
		}
		else if(InputManager.GetMouseButtonUp(0))
		{
			fsm.ChangeState(States.DetectDoubleClick);
		}
	}

	void DetectDoubleClick_Enter()
	{
		detectStartTime = Time.time;
		doubleClickFirstPos = Input.mousePosition;
	}

	void DetectDoubleClick_Update()
	{
		bool clicked = false;
		// After detectTimeThreshold seconds with no second press, the state gives up and returns
		// to Idle.
		if(Time.time - detectStartTime > detectTimeThreshold)
		{
			fsm.ChangeState(States.Idle);
		}
		else
		{
			if(!IsPointerOverGameObject() && InputManager.GetMouseButtonDown(0))
			{
				clicked = true;
			}
		}

		if(clicked)
		{
			Vector3 diff = Input.mousePosition - doubleClickFirstPos;
			// doubleClickDistThres is in pixels at 96 DPI. Example: 10 on a 192-DPI screen allows
			// 20 pixels between the two clicks.
			float threshold = CalculatePhysicalSize(doubleClickDistThres);

			RayTest(out RayResult result, InputManager.mousePosition);

			// A second click on a different actor than the first is sent as ClickNode with only
			// actorTo set, and the actor is selected. This branch never runs after DetectDrag,
			// because that path leaves doubleClickFirstResult null.
			if(result.actor != null && doubleClickFirstResult.HasValue && result.actor != doubleClickFirstResult.Value.actor)
			{
				behaviour.ClickNode(new DrawEvent { actorTo = result.actor, position = result.worldPos });
				SetSelected(result.actor);	//Hax to refresh PlayPanel when level completed
			}
			else if(diff.sqrMagnitude > threshold * threshold)
			{
				fsm.ChangeState(States.Idle);
				return;
			}
			else
			{
				behaviour.DoubleClick(new DrawEvent{ actorTo = result.actor, position = result.worldPos });
			}

			fsm.ChangeState(States.Idle);
		}
	}

	void DetectDoubleClick_Exit()
	{
		doubleClickFirstResult = null;
	}

	void Draw_Enter()
	{
		// Without a live actor nothing starts and no handler is attached; Draw_Update then sends
		// the state back to Idle.
		if(actorCurrent == null || actorCurrent.Instance == null)
		{
			return;
		}

		behaviour.DrawStart(new DrawEvent{ actorFrom = actorCurrent, position = actorCurrent.Cell.WorldPosition });
		// While drawing, feigned nodes cancel the line; Draw_Exit detaches this handler.
		nodeManager.FeignedNodes += Draw_NodesFeignted;
	}

	void Draw_NodesFeignted(bool feinted)
	{
		behaviour.DrawCancelled();
		fsm.ChangeState(States.Idle);
	}

	void Draw_Update()
	{
		if(actorCurrent == null || actorCurrent.Instance == null)
		{
			fsm.ChangeState(States.Idle);
			return;
		}

		RayTest(out RayResult result, UnityEngine.Input.mousePosition);

		// Dragging over the start actor itself, when it is an interactable Out tile and the create
		// behaviour is active, rubs it every frame.
		if (actorCurrent.Kind == Tile.Types.Out && actorCurrent == result.actor && result.isInteractable && behaviour == behaviourCreate)
		{
			actorCurrent.Instance.OnRub();
		}

		if (result.hasCustomCursor && result.isInteractable && behaviour == behaviourCreate)
		{
			SetCursor(result.customCursor);
		}
		else
		{
			SetCursor(defaultCursor);
		}

		behaviour.DrawUpdate(new DrawEvent { actorFrom = actorCurrent, actorTo = result.actor, position = result.worldPos });

		// Releasing the button ends the draw; Draw_Exit then sends DrawEnd with the actor under
		// the pointer.
		if(!InputManager.GetMouseButton(0))
		{
			fsm.ChangeState(States.Idle);
		}
	}

	void Draw_Exit()
	{
		if(actorCurrent == null || actorCurrent.Instance == null)
		{
			return;
		}

		nodeManager.FeignedNodes -= Draw_NodesFeignted;
		// After a feign, the draw was already cancelled in Draw_NodesFeignted, so DrawEnd is
		// skipped.
		if(nodeManager.Feigned)
		{
			return;
		}

		RayTest(out RayResult result, InputManager.mousePosition);
		behaviour.DrawEnd(new DrawEvent { actorFrom = actorCurrent, actorTo = result.actor, position = result.worldPos });
	}

	void OrbitIdle_Update()
	{
	}

	void Orbit_Enter()
	{
		orbit.DoOrbit = true;
		// Running the update at once lets a button release in the same frame end the orbit.
		Orbit_Update();
	}

	void Orbit_Update()
	{
		if(InputManager.GetMouseButtonUp(orbit.rotMouseButton))
		{
			fsmOrbit.ChangeState(StatesOrbit.OrbitIdle);
		}
	}

	void Orbit_Exit()
	{
		orbit.DoOrbit = false;
	}

	public void ForceDraw(IActor actor)
	{
	}

	public void PreviewItem(Kind kind, Vector3 position)
	{
		previewLastFrame = Time.frameCount;
		// The graphic is respawned only when the kind changes, and only node kinds get a preview;
		// other kinds leave no item.
		if(previewItem == null || previewKind != kind)
		{
			if(previewItem != null)
			{
				PoolManager.ReleaseObject(previewItem);
				previewItem = null;
			}

			previewKind = kind;
			if(kind == Genus.Node)
			{
				GameObject graphic = nodeManager.GetGraphic((Node.Types)(kind.species));
				previewItem = PoolManager.SpawnObject(graphic);
			}
		}

		if(previewItem != null)
		{
			previewItem.transform.position = position;
		}
	}

	public void HighlightItem(IActor actor)
	{
		highlightLastFrame = Time.frameCount;
		SetActiveHighlight(actor);
	}

	public void SetSelected(IActor newSelection)
	{
		IActor actorOld = activeSelection.Value;
		if(actorOld != null)
		{
			// The previous selection is always a tile, because SetSelected stores tiles, so its
			// TileDestroyed handler can be removed here.
			actorOld.GetActorAs<Tile>().TileDestroyed -= HandleTileDestroyed;
			selectTileGraphic.SetTile(null);
			selectTileGraphic.gameObject.SetActive(false);
		}

		if(newSelection != null)
		{
			Node selectedNode = null;
			if(newSelection.IsNode())
			{
				selectedNode = newSelection.GetActorAs<Node>();
				// Listeners get the node, but the selection stored below is the tile at the node's
				// cell.
				NodeSelected.Dispatch(selectedNode);
				newSelection = tileManager.FindTileByCellPos(selectedNode.Cell.CellPosition);
			}

			Tile selectedTile = newSelection.GetActorAs<Tile>();
			// If the selected tile is destroyed, the selection is cleared through
			// HandleTileDestroyed.
			selectedTile.TileDestroyed += HandleTileDestroyed;
			selectTileGraphic.SetTile(selectedTile);
			selectTileGraphic.gameObject.SetActive(true);
		}

		activeSelection.Value = newSelection;
	}

	void HandleNodeDestroyed(Node node)
	{
		SetSelected(null);
	}

	void HandleTileDestroyed(Tile tile)
	{
		SetSelected(null);
	}

	public Node SelectedNode
	{
		get
		{
			// The selection holds the tile; its node is the one standing on it.
			IActor selected = activeSelection.Value.ResolveNodeFromTile();
			if(selected != null && selected.Kind == Genus.Node)
			{
				return selected.GetActorAs<Node>();
			}

			return null;
		}
	}

	public void SetNodeMode(Node.Types nodeType)
	{
		nodeMode.Value = nodeType;
		actorMode.Value = ActorTypes.Node;
		SetCursor(nodeType);
		if (viewController.IsInEditMode)
		{
			SetMode(Modes.Create);
		}
	}
	public void SetTileMode(Tile.Types tileType)
	{
		tileMode.Value = tileType;
		actorMode.Value = ActorTypes.Tile;
		if(viewController.IsInEditMode)
		{
			SetMode(Modes.Create);
		}
	}

	/// <summary>
	/// Mode changes are ignored while a line is being drawn, so the behaviour never swaps in the
	/// middle of a draw.
	/// </summary>
	public void SetMode(Modes newMode)
	{
		Debug.Log($"Draw mode: old {mode.Value} to {newMode}");
		if(fsm.State != States.Draw)
		{
			switch(newMode)
			{
				case Modes.Select:
					behaviour = behaviourSelect;
					SetDefaultCursor(CursorIcons.Select);
					break;

				case Modes.Create:
					behaviour = behaviourCreate;
					SetDefaultCursor(CursorIcons.Select);
					break;

				case Modes.Erase:
					behaviour = behaviourErase;
					SetDefaultCursor(CursorIcons.Erase);
					break;

				case Modes.Move:
					behaviour = behaviourMove;
					SetDefaultCursor(CursorIcons.Move);
					break;

				case Modes.Map:
				{
					if (Application.isEditor)
						behaviour = behaviourMap;
				}
					break;
			}
			mode.Value = newMode;
		}
	}

	/// <summary>
	/// Applies the same lock flag to every node, tile and edge in their managers.
	/// </summary>
	public void SetLockedAll(bool isLocked)
	{
		for(int i = 0; i < nodeManager.Nodes.Count; i++)
		{
			nodeManager.Nodes[i].Locked = isLocked;
		}
		for(int i = 0; i < tileManager.Tiles.Count; i++)
		{
			tileManager.Tiles[i].Locked = isLocked;
		}
		for(int i = 0; i < edgeManager.Edges.Count; i++)
		{
			edgeManager.Edges[i].Locked = isLocked;
		}
	}

	public void TelegraphLockedEdge(Edge edge)
	{
		// The lock icon is placed at the midpoint of the edge's two hubs, at a fixed height, and
		// kept in lockIconInstances so it can be cleared later.
		LockIcon icon = PoolManager.SpawnObject(lockedIconPrefab.gameObject).GetComponent<LockIcon>();
		icon.transform.SetParent(Main.instance.DynamicRoot.transform);
		Vector3 posA = edge.HubA.WorldPosition;
		Vector3 posB = edge.HubB.WorldPosition;
		Vector3 pos = Vector3.Lerp(posA, posB, 0.5f);
		pos.y = 0.235f;
		icon.transform.position = pos;
		lockIconInstances.Add(icon);
	}

	public void ClearLockedEdgesTelegraphing()
	{
		// Walking backwards lets RemoveAt run without shifting entries that have not been visited
		// yet.
		for(int i = lockIconInstances.Count - 1; i >= 0; i--)
		{
			PoolManager.ReleaseObject(lockIconInstances[i].gameObject);
			lockIconInstances.RemoveAt(i);
		}
	}

	List<Modes> modeStack;
	void PopModeStack()
	{
		if(modeStack.Count > 1)
		{
			// Entry 0 is the mode that was active before the temporary mode was pushed.
			SetMode(modeStack[0]);
			modeStack.Clear();
		}
	}

	void PushModeStack(Modes newMode)
	{
		// The stack always holds exactly two entries after a push: the previous mode and the
		// temporary one.
		modeStack.Clear();
		modeStack.Add(mode.Value);
		modeStack.Add(newMode);
		SetMode(newMode);
	}

	public void SetLineMode(Edge.Types newMode)
	{
		lineMode.Value = newMode;
		// In edit mode, picking an ordinary line type also switches to Create, while Map and
		// MapMeta leave the mode unchanged.
		if(viewController.IsInEditMode && newMode != Edge.Types.Map && newMode != Edge.Types.MapMeta)
		{
			SetMode(Modes.Create);
		}
	}

	public void ResetLineMode()
	{
		// In play mode, the first enabled kind in the order Forward, Instant, Default wins; when
		// none is enabled, or outside play mode, Forward is used.
		if(viewController.IsInPlayMode)
		{
			if(kindsPModel.GetKindEnabledProp(Edge.Types.Forward))
			{
				SetLineMode(Edge.Types.Forward);
				return;
			}
			else if(kindsPModel.GetKindEnabledProp(Edge.Types.Instant))
			{
				SetLineMode(Edge.Types.Instant);
				return;
			}
			else if(kindsPModel.GetKindEnabledProp(Edge.Types.Default))
			{
				SetLineMode(Edge.Types.Default);
				return;
			}
		}
		SetLineMode(Edge.Types.Forward);
	}

	void SetCursor(Node.Types nodeType)
	{
		CursorIcons cursor = CursorIcons.Select;
		SetCursor(cursor);
	}

	void SetCursor(CursorIcons newCursor)
	{
		cursor.Value = newCursor;
	}

	/// <summary>
	/// The default cursor is what hover and draw fall back to when no custom cursor applies.
	/// </summary>
	void SetDefaultCursor(CursorIcons newCursor)
	{
		defaultCursor = newCursor;
		cursor.Value = newCursor;
	}

	public bool InputActive { get; set; }

	/// <summary>
	/// Any registered blocker stops Idle input. Add and Remove work on single entries, so each Add
	/// needs its own Remove.
	/// </summary>
	List<Component> interactivityBlockers = new List<Component>();
	public void AddInteractivityBlocker(Component blocker)
	{
		interactivityBlockers.Add(blocker);
	}
	public void RemoveInteractivityBlocker(Component blocker)
	{
		interactivityBlockers.Remove(blocker);
	}

	public bool IsDrawing(Edge edge)
	{
		if(fsm.State == States.Draw)
		{
			// Compares the edge's hubs with the selection, which holds a tile.
			if(edge.HubA.Actor == activeSelection.Value || edge.HubB.Actor == activeSelection.Value)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsDrawing()
	{
		return fsm.State == States.Draw;
	}

	public Vector3 GetDebugPos()
	{
		return debugPos;
	}

	public static bool IsPointerOverGameObject()
	{
		//check mouse
		if(EventSystem.current.IsPointerOverGameObject())
		{
			return true;
		}

		//Check touch
		if(Input.touchCount > 0 && Input.touches[0].phase == UnityEngine.TouchPhase.Began)
		{
			if(EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId))
			{
				return true;
			}
		}

		return false;
	}

	//Used to release selection when click outside of target UI
	public static bool ClickedOutside(RectTransform panel)
	{
		// True only while button 0 is held and the pointer lies outside the panel's screen
		// rectangle.
		if(Input.GetMouseButton(0) && !RectTransformUtility.RectangleContainsScreenPoint(panel, Input.mousePosition))
		{
			return true;
		}

		return false;
	}

	bool InteractivityBlocked
	{
		get { return interactivityBlockers.Count > 0; }
	}

	public static bool TouchEnabled
	{
		get
		{
			if(Application.isMobilePlatform)
			{
				return true;
			}

			// debugTouch starts as true, so this returns true on every platform unless it is
			// cleared.
			if(debugTouch)
			{
				return true;
			}

			return false;
		}
	}

	void SetActiveHighlight(IActor actorToHighlight)
	{
		// Setting the same actor again is skipped, so watchers of activeHighlight are not notified
		// every frame by HighlightItem.
		if(activeHighlight.Value == actorToHighlight)
		{
			return;
		}

		activeHighlight.Value = actorToHighlight;		
	}

	Vector3 debugPos;
	Color debugColor;

	bool RayTest(out RayResult result, Vector3 inputPos)
	{
		Ray ray = cam.ScreenPointToRay(inputPos);
		RaycastHit hit = new RaycastHit();
		// Casts up to 1000 units against collisionMask only. A hit on a collider without an
		// ActorLocator still returns true, with a null actor, so the caller can use the world
		// point.
		if(Physics.Raycast(ray, out hit, 1000.0f, collisionMask))
		{
			var locator = hit.collider.GetComponent<ActorLocator>();
			if(locator != null)
			{
				result.actor = locator.GetActor();
				result.isInteractable = locator.isHitAreaInteractableElement;
				result.hasCustomCursor = locator.hasCustomCursor;
				result.customCursor = locator.customCursor;
				result.worldPos = hit.point;
				debugPos = result.worldPos;
				debugColor = Color.yellow;
				return true;
			}
			else
			{
				result.actor = null;
				result.worldPos = hit.point;
				result.isInteractable = false;
				result.hasCustomCursor = false;
				result.customCursor = CursorIcons.Select;
				debugColor = Color.red;
				debugPos = result.worldPos;
				return true;
			}
		}

		result = default(RayResult);
		return false;
	}

	static float CalculatePhysicalSize(float pixels)
	{
		float dpi = Screen.dpi;
		// A DPI of 0 (unknown) or 96 leaves the value unscaled; otherwise pixels are scaled by dpi
		// / 96.
		if(dpi == 0 || dpi == 96)
		{
			return pixels;
		}

		return pixels * dpi / 96;
	}
}
