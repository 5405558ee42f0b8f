using UnityEngine;
using MonsterLove.Data;

/// <summary>
/// Animates an AND tile's two hoods from its behaviour. OnAttach binds the percentage values of
/// hasFirstInput and hasSecondInput to the rotations of hood1 and hood2. OnRemove unbinds them
/// using the tile's current behaviour. Tiles whose behaviour is not a TileAndBehaviour get no
/// bindings.
/// </summary>
public class TileAndGraphic : MonoBehaviour, ITileGraphic
{
    public Transform hood1;
    public Transform hood2;
    public AnimationCurve openEase;

    TileAndBehaviour behaviour;

    void Awake()
    {
    }

    public void OnAttach(Tile tile)
    {
        behaviour = (tile.Behaviour as TileAndBehaviour);
        if (behaviour != null)
        {
            behaviour.hasFirstInput.valPerc.BindReal(OnFirstInputChanged);
            behaviour.hasSecondInput.valPerc.BindReal(OnSecondInputChanged);
        }
    }

    public ITileBehaviour TileBehaviour => behaviour;

    public void OnRemove(Tile tile)
    {
        var b = (tile.Behaviour as TileAndBehaviour);
        if (b != null)
        {
            b.hasFirstInput.valPerc.UnbindReal(OnFirstInputChanged);
            b.hasSecondInput.valPerc.UnbindReal(OnSecondInputChanged);
        }
    }

    public void OnClicked()
    {
    }

    public void OnRub()
    {
    }

    void OnFirstInputChanged(float t)
    {
        // Evaluates the curve at 1 minus t. For example, at t 1 the angle is 100 times the curve's
        // value at 0.
        float angle = openEase.Evaluate(1 - t) * 100;
        hood1.rotation = Quaternion.Euler(0, 45, angle);
    }

    void OnSecondInputChanged(float t)
    {
        float angle = openEase.Evaluate(1 - t) * 100;
        // The negated angle mirrors hood1, so the two hoods turn in opposite directions about z.
        hood2.rotation = Quaternion.Euler(0, 45, -angle);
    }

}
