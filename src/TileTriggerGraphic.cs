/*
 * Visual and input side of a trigger tile. It shows the trigger ID as text, moves the cap from the
 * latched percentage, and toggles the shield object. It sends a sync message through GraphManager
 * when the tile is clicked or when the key named by the trigger ID is pressed. OnAttach binds to
 * the behaviour's properties and stores the behaviour; OnRemove unbinds them and clears both
 * references, which stops key polling. An active shield blocks both input paths.
 */
using MonsterLove.StateMachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TileTriggerGraphic : MonoBehaviour, ITileGraphic, IEdgeAnchorProvider
{
    public TextMeshProUGUI text;
    public Transform cap;
    public GameObject shield;

    public AnimationCurve capEase;

    public float capPosYOffset;

    private TrackManager trackManager;
    private GraphManager graphManager;

    private string trigger;

    private KeyCode inputKey;

    private Tile tile;

    private TileTriggerBehaviour behaviour;

    private float capStartY;

    private void Awake()
    {
        // The rest height is captured once, so each latch update places the cap relative to it
        // instead of adding offsets on top of each other.
        capStartY = cap.localPosition.y;
    }

    private void OnEnable()
    {
        trackManager = Main.GetManager<TrackManager>();
        graphManager = Main.GetManager<GraphManager>();
    }

    private void Update()
    {
        if (tile != null)
        {
            if (InputManager.GetKeyDown(inputKey))
            {
                DispatchSyncMessage();
            }
        }
    }

    public void OnAttach(Tile tile)
    {
        this.tile = tile;
        tile.TrackID.Bind(OnTrackChanged);

        TileTriggerBehaviour behaviour = tile.Behaviour as TileTriggerBehaviour;
        if (behaviour != null)
        {
            behaviour.triggerID.Bind(OnTriggerChanged);
            behaviour.playing.Bind(OnPlayingChanged);
            behaviour.latched.valPerc.BindReal(OnLatchedChanged);
            behaviour.countdown.Bind(OnCountdownChanged);
            behaviour.shielded.Bind(OnShieldedChanged);

            this.behaviour = behaviour;
        }
    }

    public ITileBehaviour TileBehaviour { get { return behaviour; } }

    public void OnRemove(Tile tile)
    {
        tile.TrackID.Unbind(OnTrackChanged);

        TileTriggerBehaviour behaviour = tile.Behaviour as TileTriggerBehaviour;
        if (behaviour != null)
        {
            behaviour.triggerID.Unbind(OnTriggerChanged);
            behaviour.playing.Unbind(OnPlayingChanged);
            behaviour.latched.valPerc.UnbindReal(OnLatchedChanged);
            behaviour.countdown.Unbind(OnCountdownChanged);
            behaviour.shielded.Unbind(OnShieldedChanged);
        }

        this.tile = null;
        this.behaviour = null;
    }

    public void OnClicked()
    {
        if (behaviour != null && behaviour.shielded.Value)
        {
            return;
        }

        DispatchSyncMessage();
    }

    public void OnRub()
    {
    }

    //interface IEdgeAnchorProvider
    public Vector3 GetEdgeAnchor(Edge edge)
    {
        return TileManager.DefaultEdgeProvider(this.transform, edge, tile);
    }

    private void OnTrackChanged(int trackID)
    {
        TrackDefinition trackDef = trackManager.GetTrackDefinition(trackID);
    }

    private void OnTriggerChanged(string trigger)
    {
        this.trigger = trigger;

        text.text = trigger;
        // Parsing ignores case, so "a" maps to KeyCode.A. A trigger ID that is not a KeyCode name
        // throws.
        inputKey = (KeyCode)System.Enum.Parse(typeof(KeyCode), trigger, true);
    }

    private void OnPlayingChanged(bool isPlaying)
    {
    }

    private void OnLatchedChanged(float value)
    {
        Vector3 p = cap.transform.localPosition;
        // For example, with capStartY 0, capPosYOffset 0.2 and a curve value of 0.5, the cap sits
        // at y = 0.1.
        p.y = capStartY + (capPosYOffset * capEase.Evaluate(value));
        cap.transform.localPosition = p;
    }

    private void OnCountdownChanged(float countdown)
    {
    }

    private void OnShieldedChanged(bool hasShield)
    {
        shield.SetActive(hasShield);
    }

    private void DispatchSyncMessage()
    {
        if (behaviour == null) return;

        if (behaviour.Shielded.Value)
        {
            //ignore input, because the shield is up
            return;
        }

        // Sends the trigger string stored by the latest OnTriggerChanged.
        graphManager.SendSyncMesssage(trigger);
    }
}
