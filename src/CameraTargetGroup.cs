using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The set of transforms the camera must keep in view, each with a weight and a radius. The
/// bounds cover a sphere of that radius around each member with a weight above zero.
/// </summary>
public class CameraTargetGroup : MonoBehaviour
{
    [System.Serializable]
    public class Member
    {
        public Transform target;
        public float weight;
        public float radius;
    }

    public List<Member> members = new List<Member>();

    /// <summary>
    /// A transform already in the group keeps its place and takes the new weight and radius.
    /// </summary>
    public void AddMember(Transform target, float weight, float radius)
    {
        if (target == null) return;
        int index = FindMember(target);
        if (index >= 0)
        {
            members[index].weight = weight;
            members[index].radius = radius;
            return;
        }
        members.Add(new Member { target = target, weight = weight, radius = radius });
    }

    public void RemoveMember(Transform target)
    {
        int index = FindMember(target);
        if (index >= 0) members.RemoveAt(index);
    }

    public void Clear()
    {
        members.Clear();
    }

    int FindMember(Transform target)
    {
        for (int i = 0; i < members.Count; i++)
        {
            if (members[i].target == target) return i;
        }
        return -1;
    }

    /// <summary>
    /// World-space box around the members. An empty group gives a zero-size box at the group's
    /// position.
    /// </summary>
    public Bounds BoundingBox
    {
        get { return CalculateBounds(Matrix4x4.identity); }
    }

    /// <summary>
    /// The members' box in the space of the given observer: view is the observer's
    /// local-to-world matrix (unit scale), and each position is taken through its inverse.
    /// </summary>
    public Bounds GetViewSpaceBoundingBox(Matrix4x4 view)
    {
        return CalculateBounds(view.inverse);
    }

    Bounds CalculateBounds(Matrix4x4 worldToSpace)
    {
        bool any = false;
        Bounds bounds = new Bounds(worldToSpace.MultiplyPoint3x4(transform.position), Vector3.zero);
        for (int i = 0; i < members.Count; i++)
        {
            Member m = members[i];
            // Destroyed members and weightless ones don't count.
            if (m.target == null || m.weight <= 0f) continue;

            Vector3 p = worldToSpace.MultiplyPoint3x4(m.target.position);
            float size = Mathf.Max(0f, m.radius) * 2f;
            Bounds b = new Bounds(p, new Vector3(size, size, size));
            if (!any)
            {
                bounds = b;
                any = true;
            }
            else
            {
                bounds.Encapsulate(b);
            }
        }
        return bounds;
    }
}
