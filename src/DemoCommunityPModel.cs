/*
 * Holds two visibility flags, both starting false, for the community and thanks panels. The
 * setters write the stores, and views bound to them show or hide themselves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MonsterLove.Data;
using TMPro;

public class DemoCommunityPModel : MonoBehaviour
{
    public PropertyStore<bool> communityVisible = new PropertyStore<bool>(false);
    public PropertyStore<bool> thanksVisible = new PropertyStore<bool>(false);


    public void SetCommunityVisible(bool isVisible)
    {
        this.communityVisible.Value = isVisible;
    }

    public void SetThanksVisible(bool isVisible)
    {
        this.thanksVisible.Value = isVisible;
    }
}
