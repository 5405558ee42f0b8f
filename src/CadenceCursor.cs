/*
 * Moves this object to follow the mouse in world space and switches the system cursor image
 * whenever the draw manager's cursor value changes. Awake builds the icon-to-binding lookup and
 * caches the camera and draw manager before Start binds OnDrawCursorChanged, so the lookup exists
 * by the time the first change arrives. Update re-projects the mouse every frame.
 */
using MonsterLove.StateMachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CadenceCursor : MonoBehaviour
{
    public Texture2D cursorTex;
    public Texture2D cursorTexDrag;

    public List<CadenceCusorBinding> cursors;

    private CadenceCursorRing ring;

    private Camera cam;

    private DrawManager drawManager;

    private Collider overTarget;

    private Dictionary<CursorIcons, CadenceCusorBinding> cursorLookup;

    void Awake()
    {
        cursorLookup = new Dictionary<CursorIcons, CadenceCusorBinding>(cursors.Count);

        for (int i = 0; i < cursors.Count; i++)
        {
            // Dictionary.Add throws if two bindings in the list use the same icon, so each icon
            // may appear only once.
            cursorLookup.Add(cursors[i].cursor, cursors[i]);
        }

        cam = Camera.main;
        drawManager = Main.GetManager<DrawManager>();
    }

    void Start()
    {
        drawManager.cursor.Bind(OnDrawCursorChanged);
    }

    IEnumerator SetCursorInEditor()
    {
        yield return new WaitForSeconds(0.5f);

        OnDrawCursorChanged(drawManager.cursor.Value);
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 mousePos = Input.mousePosition;

        // The depth is the camera's Orbit distance, so the projected point lies that far in front
        // of the camera.
        mousePos.z = cam.GetComponent<Orbit>().distance;

        Vector3 point = cam.ScreenToWorldPoint(mousePos);

        transform.InverseTransformDirection(point);

        this.transform.position = point;
    }

    private void OnDrawCursorChanged(CursorIcons newCursor)
    {
        if (cursorLookup.ContainsKey(newCursor))
        {
            CadenceCusorBinding binding = cursorLookup[newCursor];
            Cursor.SetCursor(binding.texture, binding.placement, CursorMode.Auto);
        }
        else
        {
            // An icon with no binding restores the default system cursor.
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }
}

[System.Serializable]
public class CadenceCusorBinding
{
    public Texture2D texture;
    public Vector2 placement;
    public CursorIcons cursor;
}
