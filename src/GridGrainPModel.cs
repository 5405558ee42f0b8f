/*
 * Grain picker that mirrors the parent grid's grain into its value and label. Picks are sent to
 * the parent rather than written locally.
 */
using UnityEngine;
using MonsterLove.Data;

public class GridGrainPModel : GridTimePModel
{
    public PropertyStore<float> minGrain = new PropertyStore<float>(4);

    void Awake()
    {
        parent.grain.Bind(OnGrainChanged);
    }

    public override void SetValue(float value)
    {
        parent.SetGrain(value);
    }

    public void OnGrainChanged(float grain)
    {
        this.value.Value = grain;
        label.Value = grain.ToString();
    }
}
