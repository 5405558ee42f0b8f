using UnityEngine;

/// <summary>
/// The ghost-trail manager of the scene. Its only caller (TutorialController) fetches it and
/// uses none of its members.
/// </summary>
public class GhostManager : MonoBehaviour
{
}
