using UnityEngine;

/// <summary>
/// 3D vector helpers.
/// </summary>
public static class Math3d
{
    /// <summary>
    /// Rotates the object so that its own customForward axis points along alignWithVector and its
    /// customUp axis lies towards alignWithNormal.
    /// </summary>
    public static void LookRotationExtended(ref GameObject gameObjectInOut, Vector3 alignWithVector, Vector3 alignWithNormal, Vector3 customForward, Vector3 customUp)
    {
        Quaternion target = Quaternion.LookRotation(alignWithVector, alignWithNormal);
        Quaternion custom = Quaternion.LookRotation(customForward, customUp);

        gameObjectInOut.transform.rotation = target * Quaternion.Inverse(custom);
    }

    /// <summary>
    /// The part of vector that lies in the plane with the given normal.
    /// </summary>
    public static Vector3 ProjectVectorOnPlane(Vector3 planeNormal, Vector3 vector)
    {
        Vector3 normal = planeNormal.normalized;
        return vector - Vector3.Dot(vector, normal) * normal;
    }
}
