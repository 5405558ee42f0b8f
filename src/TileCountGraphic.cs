/*
 * Draws a counter tile as a stack of up to four link plates and a ring, driven by the behaviour's
 * countPerc value. OnStartCountChanged shows the last startCount links and shifts the assembly so
 * the stack stays in place. OnCountChanged passes the real-time count value to DoAnimation, which
 * positions each active link and sets the ring fill. With dbg set, Update drives the same
 * animation from dbgPerc.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MonsterLove.StateMachine;

using RSG;
using Sequence = DG.Tweening.Sequence;
using DG.Tweening;
using DG.Tweening.Core;
using Cadence;

public class TileCountGraphic : MonoBehaviour, ITileGraphic, IEdgeAnchorProvider
{
    public Image ring;
    public Image ringBg;
    public Transform link1;
    public Transform link2;
    public Transform link3;
    public Transform link4;
    public Transform assembly;

    public TileCountGraphicProps props;

    private TrackManager trackManager;
    private GraphManager graphManager;

    private Tile tile;
    private TileCountBehaviour behaviour;

    private List<Transform> links;
    private List<Transform> activeLinks;

    private const int MAX_ITEMS = 4;
    private const float START_Y = .5f;
    private const float PLATE_H = .17f;

    private void Awake()
    {
        links = new List<Transform> { link1, link2, link3, link4 };

        activeLinks = new List<Transform>(MAX_ITEMS);
    }

    private void OnEnable()
    {
        trackManager = Main.GetManager<TrackManager>();
        graphManager = Main.GetManager<GraphManager>();

        // Lays out the full four-link stack until the behaviour's start count arrives through
        // OnAttach.
        OnStartCountChanged(MAX_ITEMS);
    }

    [Range(0, 4)]
    public float dbgPerc = 4f;

    public bool dbg;

    public void Update()
    {
        if (dbg)
        {
            DoAnimation(dbgPerc);
        }
    }

    public void OnAttach(Tile tile)
    {
        this.tile = tile;
        tile.TrackID.Bind(OnTrackChanged);

        // The behaviour is read from the tile only when none is cached; OnRemove clears it so the
        // next attach reads it again.
        if (behaviour == null)
        {
            behaviour = tile.Behaviour as TileCountBehaviour;
        }

        behaviour.countPerc.valPerc.BindReal(OnCountChanged);
        behaviour.StartCount.Bind(OnStartCountChanged);
    }

    public ITileBehaviour TileBehaviour
    {
        get { return behaviour; }
    }

    public void OnRemove(Tile tile)
    {
        tile.TrackID.Unbind(OnTrackChanged);
        behaviour.countPerc.valPerc.UnbindReal(OnCountChanged);
        behaviour.StartCount.Unbind(OnStartCountChanged);
        behaviour = null;
        this.tile = null;
    }

    public void OnClicked()
    {
    }

    public void OnRub()
    {
    }

    private void OnStartCountChanged(int startCount)
    {
        if (startCount > MAX_ITEMS)
        {
            Debug.LogErrorFormat("Start count of {0} exceeds max items of {1}", startCount.ToString(),
                MAX_ITEMS.ToString());
        }

        activeLinks.Clear();

        for (var i = 0; i < MAX_ITEMS; i++)
        {
            links[i].gameObject.SetActive(false);
        }

        // Shows links from index MAX_ITEMS - startCount to the end: startCount 2 enables link3 and
        // link4 and moves the assembly down by 4 × plateH.
        int from = MAX_ITEMS - startCount;
        for (var i = from; i < MAX_ITEMS; i++)
        {
            var link = links[i];
            activeLinks.Add(link);
            link.gameObject.SetActive(true);

            var l = link.transform.localPosition;
            l.y = 0.2f;
            link.transform.localPosition = l;
        }
        assembly.localPosition = new Vector3(0, -props.plateH * 2 * (MAX_ITEMS - startCount), 0);

        ring.sprite = props.images[startCount - 1];
        ringBg.sprite = ring.sprite;
    }

    private void OnTrackChanged(int trackID)
    {
        var trackDefinition = trackManager.GetTrackDefinition(trackID);
    }

    private void OnCountChanged(float count)
    {
        var t = count;
        DoAnimation(t);
    }

    public Vector3 GetEdgeAnchor(Edge edge)
    {
        return TileManager.DefaultEdgeProvider(transform, edge, tile);
    }

    private void DoAnimation(float perc)
    {
        for (var i = 0; i < activeLinks.Count; i++)
        {
            var activeLink = activeLinks[i];
            AnimateLinkDown(activeLink, i, perc);
        }

        ring.color = props.ringColor;
    }


    private void AnimateLinkDown(Transform link, int index, float perc)
    {
        // Below 0.5 the stack returns toward its raised state instead of stepping down.
        if (perc < .5)
        {
            // Maps perc 0.5…0 to 0…1, so 0.25 gives 0.5.
            var up = Mathf.InverseLerp(.5f, 0, perc);
            AnimateLinkUp(link, index, up);
            return;
        }

        // index is the link's position in activeLinks. Links at or below perc ease within one
        // plate height; links above it drop one plate per whole unit of distance plus an eased
        // fraction. With perc 1.5, index 1 gives t 0.5 and y = easePlateDown(0.5) × plateH, while
        // index 3 gives delta 1.5 and y = -2 × plateH + easePlateDown(0.5) × plateH.
        var t = perc - index;
        t = 1f - Mathf.Clamp01(t);

        var delta = index - Mathf.Clamp(perc, 0, index);
        var y = 0f;
        if (delta <= 0)
        {
            y = props.easePlateDown.Evaluate(t) * props.plateH;
        }
        else
        {
            var tt = delta % 1;
            var ease = props.easePlateDown.Evaluate(tt);
            y = (-props.plateH) + ease * props.plateH + (Mathf.FloorToInt(delta) * -props.plateH);
        }


        var p = link.localPosition;
        p.y = y + props.startY;
        link.localPosition = p;

        // Fill drops one step per whole count: startCount 4 and perc 1.5 give (4 - 1) / 4 = 0.75.
        ring.fillAmount = (behaviour.startCount.Value - Mathf.Floor(perc)) / behaviour.startCount.Value;
    }

    private void AnimateLinkUp(Transform link, int index, float t)
    {
        var ease = props.easePlatesUp.Evaluate(t);
        if (ease > .1f)
        {
            ring.fillAmount = 0;
        }

        // Moves from the link's current height, so repeated calls close in on startY.
        var y = Mathf.Lerp(link.localPosition.y, props.startY, ease);
        var l = link.localPosition;
        l.y = y;
        link.localPosition = l;
    }

    private float GetLinkHeight(int index)
    {
        return props.startY + (props.plateH * 2 * (index));
    }
}
