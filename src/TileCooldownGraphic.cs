/*
 * Draws a cooldown tile from the state of its TileCooldownBehaviour: a ring whose fill and color
 * show the countdown, a number for the start count, and a slug that steps between the y offsets in
 * props. OnAttach binds to the behaviour's properties and Updated event, and OnRemove unbinds them
 * before clearing tile. Each Updated tick calls Redraw, which reads the real-time values and
 * animates within the current 960-tick segment.
 */
using UnityEngine;
using UnityEngine.UI;

using RSG;
using TMPro;

public class TileCooldownGraphic : MonoBehaviour, ITileGraphic, IEdgeAnchorProvider
{
    public Image trackImage;
    public Image ring;
    public TextMeshProUGUI text;
    public Transform slug;

    public TileCooldownProps props;

    private TrackManager trackManager;
    private GraphManager graphManager;

    private Tile tile;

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
        var behaviour = tile.Behaviour as TileCooldownBehaviour;
        if (behaviour != null)
        {
            behaviour.perc.BindReal(OnPercChanged);
            behaviour.count.BindReal(OnCountChanged);
            behaviour.startCount.Bind(OnStartCountChanged);
            behaviour.Updated += OnBehaviorUpdated;
        }

        // Draws once at tick zero so the graphic shows the behaviour's state before its first
        // update.
        Redraw(new Tick(0, 0, 0));
    }

    public ITileBehaviour TileBehaviour
    {
        get { return null; }
    }

    public void OnRemove(Tile tile)
    {
        tile.TrackID.Unbind(OnTrackChanged);
        var behaviour = tile.Behaviour as TileCooldownBehaviour;
        if (behaviour != null)
        {
            behaviour.perc.UnbindReal(OnPercChanged);
            behaviour.count.UnbindReal(OnCountChanged);
            behaviour.startCount.Unbind(OnStartCountChanged);
            behaviour.Updated -= OnBehaviorUpdated;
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
        trackImage.color = trackDefinition.tileColor;
    }

    private void OnStartCountChanged(int startCount)
    {
        text.text = startCount.ToString();
        // images is indexed by startCount - 1, so startCount must lie between 1 and images.Length.
        ring.sprite = props.images[startCount - 1];
    }

    private void OnPercChanged(float perc)
    {
    }

    private void OnCountChanged(int count)
    {
    }

    private Vector3 GetSlugPos(int index, float[] offsets)
    {
        var value = offsets[index];
        return new Vector3(0, value, 0);
    }

    private void OnBehaviorUpdated(Tick tick)
    {
        Redraw(tick);
    }

    private void Redraw(Tick tick)
    {
        // Defaults used when the tile has no TileCooldownBehaviour: they lead to the idle ring
        // color and the slug snapped to offset 0.
        var perc = 0f;
        int count = 0;
        int startCount = 0;
        var bitOn = false;
        var idle = false;
        var cooldownPerc = 0f;

        var behaviour = tile.Behaviour as TileCooldownBehaviour;
        if (behaviour != null)
        {
            perc = behaviour.perc.ValueReal;
            count = behaviour.count.ValueReal;
            bitOn = behaviour.bitOn.ValueReal;
            startCount = behaviour.startCount.Value;
            idle = behaviour.cooldown.valBool.ValueReal;
            cooldownPerc = behaviour.cooldown.valPerc.ValueReal;
        }

        var ringColor = bitOn ? props.ringColor : props.ringIdleColor;

        var ringFill = 1f;
        var slugT = GetSegmentT(tick.RealTick);
        var t = slugT;
        var pos = Vector3.zero;
        var pos2 = Vector3.zero;

        if (bitOn)
        {
            // First span after arming: the slug punches up from offsets[0] to offsets[count], then
            // eases down to offsets[count - 1], the two motions cross-faded by xFadePunchUpToEase;
            // offsets needs at least startCount + 1 entries.
            if (count == startCount)
            {
                pos = GetSlugPos(0, props.offsets);
                var newPos = GetSlugPos(count, props.offsets);
                var prevPos = GetSlugPos(count - 1, props.offsets);
                ringFill = perc;


                var up = Vector3.Lerp(pos, newPos, props.easePunchUp.Evaluate(slugT));
                var right = Vector3.Lerp(newPos, prevPos, props.ease.Evaluate(slugT));

                slug.localPosition = Vector3.Lerp(up, right, props.xFadePunchUpToEase.Evaluate(slugT));
            }
            else
            {
                // Later spans ease from offsets[count] to offsets[count - 1]; the unclamped lerp
                // lets the curve overshoot.
                pos = GetSlugPos(count, props.offsets);
                pos2 = GetSlugPos(count - 1, props.offsets);
                ringFill = perc;
                t = props.ease.Evaluate(slugT);
                slug.localPosition = Vector3.LerpUnclamped(pos, pos2, t);
            }
        }
        else if (idle)
        {
            // During cooldown the slug eases from wherever it is toward offsets[0], and the ring's
            // alpha follows the same eased value.
            pos = slug.localPosition;
            pos2 = GetSlugPos(0, props.offsets);
            t = props.easeStopped.Evaluate(slugT);
            slugT = 1f - cooldownPerc;
            ringColor.a = t;
            slug.localPosition = Vector3.LerpUnclamped(pos, pos2, t);
        }
        else
        {
            // Neither armed nor cooling down: pos is zero and t is 1, so the slug snaps to
            // offsets[0].
            pos2 = GetSlugPos(0, props.offsets);
            t = 1;
            slug.localPosition = Vector3.LerpUnclamped(pos, pos2, t);
        }
        ring.fillAmount = ringFill;
        ring.color = ringColor;
    }

    private static float GetSegmentT(int realTick)
    {
        // Position within the current 960-tick segment: realTick 2400 gives 480 / 960 = 0.5; a
        // negative remainder clamps to 0.
        return Mathf.Clamp01((realTick % 960) / 960f);
    }
}
