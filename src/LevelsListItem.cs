/*
 * Numbers each level row by prefixing the base label with a one-based index, so index 2 shows "3.
 * ".
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class LevelsListItem : CadenceListItem<LevelHeader>
{
    public override void Load(LevelHeader dataItem, int index)
    {
        base.Load(dataItem, index);
        label.Text = (index+1) + ". " + label.Text;
    }
}
