/*
 * Bobs the object around its starting height at speed radians per second. The amplitude is half of
 * maxHeight minus minHeight, which is 1 unit with the defaults, and the centre stays at startY.
 */
using UnityEngine;

public class SinWaveMotor : MonoBehaviour
{
    public float maxHeight = 2f;
    public float minHeight;
    public float speed = 1f;

    float startY;

    void Start() {
        startY = transform.position.y;
    }

    void Update() {
        var halfDiff = (maxHeight - minHeight) / 2f;
        var newY = startY + (halfDiff * Mathf.Sin(Time.time * speed));
        transform.position = new Vector3(transform.position.x, newY, transform.position.z);
    }
}
