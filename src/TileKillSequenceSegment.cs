/*
 * View of one sequence step. It has two animated panels that close over or reopen around the
 * step's label, and a pair of physics pieces that replace the panels when the step explodes.
 * isOpen tracks the last requested panel state, so repeated open or close calls are ignored.
 * Update hides or shows the labels part-way through the matching animation. AnimExplode hides the
 * panels and labels and throws the two pieces with explosion forces. AnimExplodeReset puts the
 * pieces back in their stored pose and restores the panels.
 */
using UnityEngine;
using MonsterLove.Data;
using TMPro;
using Cadence.Tiles;

public class TileKillSequenceSegment : MonoBehaviour
{
    /// <summary>
    /// These are full-path hashes compared with fullPathHash in GetNormalisedTime, so the states
    /// must sit on the base layer under these names.
    /// </summary>
    public static readonly int OpenStateHash =  Animator.StringToHash("Base Layer.Open");
    public static readonly int CloseStateHash = Animator.StringToHash("Base Layer.Close");

    public TextMeshPro labelA;
    public TextMeshPro labelB;
    public TileKillSequenceProps props;

    public Animator panel1;
    public Animator panel2;
    public Animator panel3;
    public Animator panel4;

    public GameObject panelExploded1;
    public GameObject panelExploded2;

    public Transform explodeAnchor1;
    public Transform explodeAnchor2;
    public TMPro.TextMeshPro panelExpLabel;

    /// <summary>
    /// Rest pose of each exploded piece, captured in Awake and restored before every explode and on
    /// reset.
    /// </summary>
    Vector3 panelExp1StartPos;
    Vector3 panelExp2StartPos;

    Quaternion panelExp1StartRot;
    Quaternion panelExp2StartRot;

    bool isOpen;
    bool isExploded;
    float explodedStartTime;

    void Awake() {
        // Segments start open, so a first AnimOpen is ignored and a first AnimClosed plays.
        isOpen = true;

        panelExp1StartPos = panelExploded1.transform.localPosition;
        panelExp1StartRot = panelExploded1.transform.localRotation;
        panelExploded1.SetActive( false );

        panelExp2StartPos = panelExploded2.transform.localPosition;
        panelExp2StartRot = panelExploded2.transform.localRotation;
        panelExploded2.SetActive( false );
    }

    public void SetTrigger(string s) {
        // All three labels carry the same text, so the step reads the same whether open, closed or
        // exploded.
        labelA.text = s;
        labelB.text = s;
        panelExpLabel.text = s;
    }

    public void AnimClosed( float duration ) {
        if( !isOpen ) {
            return;
        }
        // A zero or negative duration jumps straight to the state; otherwise the panels crossfade
        // over that many seconds.
        if( duration <= 0 ) {
            panel1.Play( CloseStateHash );
            panel2.Play( CloseStateHash );
        }
        else {
            panel1.CrossFadeInFixedTime( CloseStateHash, duration);
            panel2.CrossFadeInFixedTime( CloseStateHash, duration);
        }
        isOpen = false;
    }

    public void AnimOpen( float duration ) {
        if( isOpen ) {
            return;
        }
        if( duration <= 0 ) {
            // Normalized time 0 starts the open animation from its first frame.
            panel1.Play( OpenStateHash, 0, 0 );
            panel2.Play( OpenStateHash, 0, 0 );
        }
        else {
            panel1.CrossFadeInFixedTime( OpenStateHash, duration );
            panel2.CrossFadeInFixedTime(OpenStateHash, duration );
        }
        isOpen = true;
    }

    public void AnimExplode() {
        panel1.gameObject.SetActive( false );
        panel2.gameObject.SetActive(false );
        labelA.gameObject.SetActive( false );
        labelB.gameObject.SetActive(false );

        // With isOpen false, Update's open branch cannot show the labels again while the segment
        // is exploded.
        isOpen = false;
        isExploded = true;

        // Start time for Update's half-second delay before the second piece may be hidden.
        explodedStartTime = Time.time;

        // part 1
        panelExploded1.transform.SetLocalPositionAndRotation( panelExp1StartPos, panelExp1StartRot );
        panelExploded1.SetActive( true );

        // Get Rigidbody and apply force
        var rb1 = panelExploded1.GetComponent<Rigidbody>();
        // Force comes from an anchor position, using the props' radius and upward modifier. The
        // second piece uses its own force and upward values.
        rb1.AddExplosionForce(
                              props.explodeForce, explodeAnchor1.position, props.explodeRadius, props.explodeUpMod
                             );

        // part 2
        panelExploded2.transform.SetLocalPositionAndRotation(panelExp2StartPos, panelExp2StartRot);
        panelExploded2.SetActive(true);

        // Get Rigidbody and apply force
        var rb2 = panelExploded2.GetComponent<Rigidbody>();
        rb2.AddExplosionForce(
                              props.explodeForce2, explodeAnchor2.position, props.explodeRadius, props.explodeUpMod2
                             );
    }

    public void AnimExplodeReset() {
        // Velocities are zeroed before deactivating, so a later explode starts from rest at the
        // stored pose.
        // Only the exploded segment's panels come back in their default open pose.
        isOpen |= isExploded;
        isExploded = false;

        var rb = panelExploded1.GetComponent<Rigidbody>();
        rb.linearVelocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        panelExploded1.SetActive( false );
        panelExploded1.transform.SetLocalPositionAndRotation( panelExp1StartPos, panelExp1StartRot );

        var rb2 = panelExploded2.GetComponent<Rigidbody>();
        rb2.linearVelocity  = Vector3.zero;
        rb2.angularVelocity = Vector3.zero;
        panelExploded2.SetActive( false );
        panelExploded2.transform.SetLocalPositionAndRotation( panelExp2StartPos, panelExp2StartRot );


        // Panels and labels come back on every segment, exploded or not.
        panel1.gameObject.SetActive( true );
        panel2.gameObject.SetActive( true );
        labelA.gameObject.SetActive( true );
        labelB.gameObject.SetActive( true );
    }


    void Update()
    {
        // One threshold serves both directions. With animHideLetterThres 0.2, labels show after
        // 0.8 of Open and hide after 0.2 of Close. Only panel1's timing is sampled.
        if( isOpen ) {
            float t = GetNormalisedTime( OpenStateHash, panel1 );
            if( t > 1 - props.animHideLetterThres ) {
                labelA.gameObject.SetActive( true );
                labelB.gameObject.SetActive( true );
            }
        }
        else {
            float t = GetNormalisedTime( CloseStateHash, panel1 );
            if( t > props.animHideLetterThres ) {
                labelA.gameObject.SetActive( false );
                labelB.gameObject.SetActive( false );
            }
        }

        // Only the second piece is hidden, and only after 0.5 s once its speed has settled below
        // 0.1 units per second (squared magnitude under 0.01).
        if( isExploded 
            && Time.time - explodedStartTime > 0.5f 
            && panelExploded2.GetComponent<Rigidbody>().linearVelocity.sqrMagnitude < 0.01f )
        {
            panelExploded2.SetActive( false );
        }
    }

    float GetNormalisedTime( int state, Animator animator ) {
        // can be either current or next state info
        var nextInfo = animator.GetNextAnimatorStateInfo(0);
        if( nextInfo.fullPathHash == state ) {
            return nextInfo.normalizedTime;
        }

        var currentInfo = animator.GetCurrentAnimatorStateInfo(0);
        if( currentInfo.fullPathHash == state ) {
            return currentInfo.normalizedTime;
        }

        return 0;
    }
}
