/*
 * On Awake, multiplies the localPosition of every transform under this object, itself included, by
 * Main.scaleFactor unless that factor is 1; AddChild only reparents and does not scale.
 */
using UnityEngine;

public class ResolutionScaler : MonoBehaviour {
    void Awake() {
        if(Main.scaleFactor.Value != 1f) {
            ScalePositions();
        }
    }

    void ScalePositions() {
        Transform[] childT = GetComponentsInChildren<Transform>();
        foreach(Transform child in childT) {
            child.localPosition *= Main.scaleFactor.Value;
        }
    }

    public void AddChild(GameObject child) {
        AddChild(child.transform);
    }

    public void AddChild(Transform child) {
        child.parent = this.transform;
    }

}
