/*
 * Small share menu that publishes the current level to the chosen target and closes itself
 * afterwards.
 */
using MonsterLove.Data;
using UnityEngine;

public class ShareToPModel : MonoBehaviour
{
    public enum Targets
    {
        Steam,
        Vote
    }

    public PropertyStore<bool> visible = new PropertyStore<bool>(false);

    private EditController editController;

    private void Awake()
    {
    }

    private void Start()
    {
        // Resolved in Start, so Publish needs Start to have run.
        editController = Main.GetView<EditController>();
    }

    public void SetVisible(bool isVisible)
    {
        visible.Value = isVisible;
    }

    public void ToggleVisible()
    {
        SetVisible(!visible.Value);
    }

    public void Publish(Targets target)
    {
        switch (target)
        {
            case Targets.Steam:
                editController.PublishToSteam();
                break;

            case Targets.Vote:
                // Vote opens a web form in the system browser instead of publishing.
                Application.OpenURL("https://docs.google.com/forms/d/FORM_ID_PLACEHOLDER/viewform?usp=send_form");
                break;
        }

        SetVisible(false);

    }
}
