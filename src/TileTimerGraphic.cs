/*
 * Draws a timer tile: a number showing the start count, a ring whose sprite, fill and colour
 * follow the timer, and an assembly moved between preset heights. OnAttach binds to the tile's
 * track, the behaviour's startCount and its Updated event, and OnRemove unbinds the same handlers.
 * Each Updated tick calls Redraw, which reads the current timer values and picks one of several
 * animation cases.
 */
using MonsterLove.StateMachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TileTimerGraphic : MonoBehaviour, ITileGraphic, IEdgeAnchorProvider
{
    public Image trackImage;
    public Image ring;

    public TextMeshProUGUI text;

    public Transform assembly;

    public TileTimerGraphicProps props;

    private TrackManager trackManager;
    private GraphManager graphManager;

    /// <summary>
    /// Set by OnAttach and cleared by OnRemove. Redraw and GetEdgeAnchor read it, so they need an
    /// attached tile.
    /// </summary>
    private Tile tile;

    private void OnEnable()
    {
        trackManager = Main.GetManager<TrackManager>();
        graphManager = Main.GetManager<GraphManager>();
    }

    public void OnAttach(Tile tile)
    {
        this.tile = tile;
        tile.TrackID.Bind(OnTrackChanged);

        TileTimerBehaviour behaviour = tile.Behaviour as TileTimerBehaviour;
        if (behaviour != null)
        {
            behaviour.startCount.Bind(OnStartCountChanged);
            behaviour.Updated += OnBehaviourUpdated;
        }
    }


    public ITileBehaviour TileBehaviour { get { return null; } }

    public void OnRemove(Tile tile)
    {
        tile.TrackID.Unbind(OnTrackChanged);

        TileTimerBehaviour behaviour = tile.Behaviour as TileTimerBehaviour;
        if (behaviour != null)
        {
            behaviour.startCount.Unbind(OnStartCountChanged);
            behaviour.Updated -= OnBehaviourUpdated;
        }

        this.tile = null;
    }

    public void OnClicked()
    {
    }

    public void OnRub()
    {
    }

    private void OnTrackChanged(int trackID)
    {
        TrackDefinition trackDef = trackManager.GetTrackDefinition(trackID);
    }

    private void OnStartCountChanged(int startCount)
    {
        text.text = startCount.ToString();
        // Sprites are indexed from start count minus one: a start count of 1 uses images[0], and a
        // start count of 0 would index -1 and throw.
        ring.sprite = props.images[startCount - 1];
    }

    private void OnBehaviourUpdated(Tick tick)
    {
        Redraw(tick);
    }

    private void Redraw(Tick tick)
    {
        float perc = 0f;

        int count = 0;
        int startCount = 0;
        bool tickOn = false;

        bool isCoolingDown = false;
        float cooldownPerc = 0f;

        TileTimerBehaviour behaviour = tile.Behaviour as TileTimerBehaviour;
        if (behaviour != null)
        {
            perc = behaviour.perc.ValueReal;
            count = behaviour.count.ValueReal;
            tickOn = behaviour.bitOn.ValueReal;
            startCount = behaviour.startCount.Value;

            isCoolingDown = behaviour.cooldown.valBool.ValueReal;
            cooldownPerc = behaviour.cooldown.valPerc.ValueReal;
        }

        Color ringColor = tickOn ? props.ringColor : props.ringIdleColor;
        float ringFill = 1f;

        // t is the position within a 960-tick cycle. For example, RealTick 1200 gives 240 / 960 =
        // 0.25.
        float t = GetSegmentT(tick.RealTick);

        Vector3 fromPos = Vector3.zero;
        Vector3 toPos = Vector3.zero;

        AnimationCurve ease = null;

        if (tickOn)
        {
            // When count equals startCount, the assembly rises from rest height to the height for
            // that count, and the ring alpha follows the inflate curve.
            if (count == startCount)
            {
                //retrigger / inflate
                fromPos = GetHeightPosition(0, props.offsets);
                toPos = GetHeightPosition(count, props.offsets);

                ease = isCoolingDown ? props.easeRetrigger : props.easeInflate;

                ringColor.a = props.easeInflate.Evaluate(t);

                ringFill = perc;
            }
            else
            {
                //rachet down
                fromPos = GetHeightPosition(count + 1, props.offsets);
                toPos = GetHeightPosition(count, props.offsets);

                ease = props.easeRachetDown;
                ringFill = perc;
            }
        }
        else
        {
            if (isCoolingDown)
            {
                if (Metronome.Playing)
                {
                    // rachet down to zero, depending on if playing
                    fromPos = GetHeightPosition(1, props.offsets);
                    toPos = GetHeightPosition(0, props.offsets);
                    ease = props.easeRachetDownToZero;
                    // The cooldown replaces the tick phase here: a cooldownPerc of 0.25 gives t =
                    // 0.75.
                    t = 1f - cooldownPerc;

                    ringColor.a = ease.Evaluate(t);
                } else
                {
                    // Starts from wherever the assembly currently is, so it eases down from any
                    // height it reached before stopping.
                    fromPos = assembly.localPosition;
                    toPos = GetHeightPosition(0, props.offsets);
                    ease = ease = props.easeStopped;
                    t = 1f - cooldownPerc;
                }
            }
            else
            {
                //idle
                fromPos = GetHeightPosition(0, props.offsets);
                toPos = fromPos;
                ease = null;
            }
        }

        if (ease != null)
        {
            // LerpUnclamped lets curve values outside 0 to 1 overshoot the two heights.
            assembly.localPosition = Vector3.LerpUnclamped(fromPos, toPos, ease.Evaluate(t));
        }
        else
        {
            // With no curve (the idle case), the assembly snaps straight to the target height.
            assembly.localPosition = toPos;
        }

        ring.fillAmount = ringFill;
        ring.color = ringColor;
    }

    private void OnCountChanged(int count)
    {

    }

    //interface IEdgeAnchorProvider
    public Vector3 GetEdgeAnchor(Edge edge)
    {
        return TileManager.DefaultEdgeProvider(this.transform, edge, tile);
    }

    private static Vector3 GetHeightPosition(int count, float[] offsets)
    {
        // offsets[0] is the rest height and offsets[n] is the height for count n. Any count beyond
        // the array throws.
        float y = offsets[count];

        return new Vector3(0, y, 0);
    }

    //returns normalized t for first 1/4 of metronome
    private static float GetSegmentT(int realTick)
    {
        // A negative tick gives a negative remainder, which Clamp01 turns into 0. For example,
        // -100 % 960 = -100, which becomes 0.
        return Mathf.Clamp01(((realTick % 960) / 960f));
    }
}
