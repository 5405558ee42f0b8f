/*
 * Animates a generator tile's knob and shaft with a state machine of Idle, Running and Disabled.
 * The behaviour's perc, disabled, bitOn and Updated callbacks are forwarded to Driver events,
 * which the StateMachine routes to the current state's matching methods, such as
 * Running_OnPercChanged. Running raises and turns the knob along curves over each period, Disabled
 * bobs knob and shaft every 960 ticks, and Idle parks both at maxShaftY.
 */
using UnityEngine;

using RSG;
using Sequence = DG.Tweening.Sequence;
using DG.Tweening;
using DG.Tweening.Core;
using Cadence.Tiles;
using MonsterLove.StateMachine;
using TMPro;
using Unity.Behavior;
using UnityEngine.SceneManagement;

public class TileGeneratorGraphic : MonoBehaviour, ITileGraphic, IEdgeAnchorProvider
{
    public Transform knob;
    public Transform shaft;

    public TileGeneratorProps props;

    private TrackManager trackManager;
    private GraphManager graphManager;

    private Tile tile;

    private int rotationOffset;
    private float prevPerc;
    private float disabledLastBeat;

    private void Awake()
    {
        // The machine must exist before OnAttach, which changes its state.
        fsm = new StateMachine<States, Driver>(this);
        fsm.ChangeState(States.Idle);
    }

    private void OnEnable()
    {
        trackManager = Main.GetManager<TrackManager>();
        graphManager = Main.GetManager<GraphManager>();
    }

    private void Update()
    {
    }

    public void OnAttach(Tile tile)
    {
        this.tile = tile;
        tile.TrackID.Bind(OnTrackChanged);

        rotationOffset = 0;
        knob.localRotation = Quaternion.identity;
        fsm.ChangeState(States.Idle);

        behaviour = tile.Behaviour as TileGeneratorBehaviour;
        if (behaviour != null)
        {
            behaviour.perc.BindReal(OnPercChanged);
            behaviour.disabled.BindReal(OnDisabledChanged);
            behaviour.bitOn.BindReal(OnBitOnChanged);
            behaviour.Updated += OnUpdated;
        }
    }

    private void OnBitOnChanged(bool isBitOn)
    {
        fsm.Driver.OnBitOnChanged.Invoke(isBitOn);
    }

    private void OnUpdated(int realTick)
    {
        fsm.Driver.OnUpdated.Invoke(realTick);
    }

    public ITileBehaviour TileBehaviour
    {
        get { return behaviour; }
    }

    public void OnRemove(Tile tile)
    {
        tile.TrackID.Unbind(OnTrackChanged);

        // Reads the behaviour from the tile again before unbinding instead of using the cached
        // field.
        behaviour = tile.Behaviour as TileGeneratorBehaviour;
        if (behaviour != null)
        {
            behaviour.perc.UnbindReal(OnPercChanged);
            behaviour.disabled.UnbindReal(OnDisabledChanged);
            behaviour.bitOn.UnbindReal(OnBitOnChanged);
            behaviour.Updated -= OnUpdated;
        }

        this.tile = null;
    }

    public void OnClicked()
    {
    }

    public void OnRub()
    {
    }

    public Vector3 GetEdgeAnchor(Edge edge)
    {
        return TileManager.DefaultEdgeProvider(transform, edge, tile);
    }

    private void OnTrackChanged(int trackID)
    {
        var trackDefinition = trackManager.GetTrackDefinition(trackID);
    }

    private TileGeneratorBehaviour behaviour;

    private StateMachine<States, Driver> fsm;


    private enum States
    {
        Idle,
        Running,
        Disabled,
    }

    private class Driver
    {
        public StateEvent<bool> OnDisabledChanged;
        public StateEvent<bool> OnBitOnChanged;
        public StateEvent<float> OnPercChanged;
        public StateEvent<int> OnUpdated;
    }

    private void Idle_Enter()
    {
        // Snaps the accumulated rotation to the nearest quarter turn within 0–360: 135 rounds to
        // 180.
        var offset = Mathf.RoundToInt(rotationOffset / 90f);
        rotationOffset = (offset * 90) % 360;

        shaft.localPosition = Vector3.up * props.maxShaftY;
        knob.localPosition = Vector3.up * props.maxShaftY;
        knob.localRotation = Quaternion.Euler(0, rotationOffset, 0);
        prevPerc = 0f;
    }

    private void Idle_OnBitOnChanged(bool isBitOn)
    {
        if (isBitOn)
        {
            fsm.ChangeState(States.Running);
        }
    }

    private void Idle_OnDisabledChanged(bool isDisabled)
    {
        if (isDisabled)
        {
            fsm.ChangeState(States.Disabled);
        }
    }

    private void Running_Enter()
    {
        Running_OnPercChanged(behaviour.perc.ValueReal);
    }

    private void Running_OnPercChanged(float perc)
    {
        // A drop in perc means a new period began, so the base rotation advances a quarter turn;
        // the knob then turns up to 90 degrees further along animRot.
        if (perc < prevPerc)
        {
            rotationOffset += 90;
            rotationOffset %= 360;
        }

        var height = props.animHeight.Evaluate(perc) * props.maxY;
        // Example: rotationOffset 90 and animRot 0.5 give a rotation of 135 degrees.
        var rot = props.animRot.Evaluate(perc) * 90;

        knob.localPosition = new Vector3(0, height, 0);
        knob.localRotation = Quaternion.Euler(0, rotationOffset + rot, 0);
        shaft.localPosition = Vector3.up * props.maxShaftY;

        prevPerc = perc;
    }

    private void Running_OnDisabledChanged(bool disabled)
    {
        if (disabled)
        {
            fsm.ChangeState(States.Disabled);
        }
    }

    private void Running_OnBitOnChanged(bool isBitOn)
    {
        if (!isBitOn)
        {
            fsm.ChangeState(States.Idle);
            return;
        }
    }

    private void Disabled_Enter()
    {
        prevPerc = 0f;
        knob.localPosition = new Vector3(0, 0, 0);
        shaft.localPosition = Vector3.zero;
    }

    private void Disabled_OnUpdated(int realTick)
    {
        // beat counts whole 960-tick spans. While the metronome plays, the last beat is recorded;
        // once it stops, the first later beat sends the machine back to Idle.
        var beat = Mathf.Floor(realTick / 960f);
        if (!Metronome.Playing && beat > disabledLastBeat)
        {
            fsm.ChangeState(States.Idle);
            return;
        }

        // realTick 2500 gives perc 580 / 960 ≈ 0.6, and the disabledHeight curve moves knob and
        // shaft between maxShaftY and 0.
        var perc = (realTick % 960) / 960f;
        var height = Mathf.Lerp(props.maxShaftY, 0, props.disabledHeight.Evaluate(perc));
        var position = Vector3.up * height;
        knob.localPosition = position;
        shaft.localPosition = position;

        if (Metronome.Playing)
        {
            disabledLastBeat = beat;
        }
    }

    /// <summary>
    /// Disabled has no handler for disabled turning false; it leaves only on a new bit or through
    /// the metronome check above.
    /// </summary>
    private void Disabled_OnBitOnChanged(bool isBitOn)
    {
        if (isBitOn)
        {
            fsm.ChangeState(States.Running);
        }
    }

    private void OnPercChanged(float perc)
    {
        fsm.Driver.OnPercChanged.Invoke(perc);
    }

    private void OnDisabledChanged(bool disabled)
    {
        fsm.Driver.OnDisabledChanged.Invoke(disabled);
    }
}
