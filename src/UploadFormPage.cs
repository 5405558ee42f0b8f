/*
 * Holds a single upload form state in a public, serialised field.
 */
using UnityEngine;

public class UploadFormPage : MonoBehaviour
{
    public UploadFormPModel.States targetState;

    private void Awake()
    {
        
    }

}
