/*
 * Keeps a tilted background strip lined up with a container each frame. It takes the container's
 * top-right corner and a point on its left edge, moves this rect to their midpoint raised by
 * bgOffset, and rotates it to the slope between them. ApplyColor picks the strip color from the
 * palette, and the gizmos mark the three points in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Views.Gospel
{
    public class GospelBg : MonoBehaviour
    {
        public Image colorStrip;
        public ColorPalette palette;
        public RectTransform container;
        public GospelConfig config;
        RectTransform trans;
        RectTransform parent;
        
        Vector3 topRight;
        Vector3 bottomLeft;
        Vector3 centre;
        
        private void Awake()
        {
            trans = GetComponent<RectTransform>();
            parent = trans.parent.GetComponent<RectTransform>();
        }

        private void Update()
        {
            var bounds = container.rect;
            topRight = container.TransformPoint(bounds.max);
            // This is not the true bottom-left corner but a point on the left edge raised by
            // bgLeftAnchor01 of the height: 0 is the bottom corner and 1 the top-left corner,
            // which gives no tilt.
            bottomLeft = container.TransformPoint(bounds.min + Vector2.up * (bounds.size.y * config.bgLeftAnchor01));

            centre = topRight - bottomLeft;
            centre = bottomLeft + centre * 0.5f;

            var d = topRight - centre;
            var hypo = d;
            hypo.y = 0.0f;

            // The angle between the half-diagonal and its horizontal projection. Vector3.Angle is
            // unsigned, so the rotation is never negative.
            var angle = Vector3.Angle(d, hypo);

            // The world-space midpoint is converted into the parent's local space before the
            // upward bump is added.
            trans.anchoredPosition = parent.InverseTransformPoint(centre) + Vector3.up * config.bgOffset;
            trans.localRotation = Quaternion.Euler(0,0, angle);
        }

        public void OnDrawGizmosSelected()
        {
            Gizmos.color = new Color(0.25f, 0.5f, 1.0f);
            Gizmos.DrawSphere(topRight, config.gizmoRadius);
            Gizmos.DrawSphere(bottomLeft, config.gizmoRadius);

            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(centre, config.gizmoRadius);
        }

        public void ApplyColor(int index)
        {
            // Indices 1 to 5 select palette colors, and any other value falls back to tileBlue.
            colorStrip.color = index switch
            {
                1 => palette.tileBlue,
                2 => palette.tileOrange,
                3 => palette.tileRed,
                4 => palette.tileGreen,
                5 => palette.pressed,
                _ => palette.tileBlue
            };
        }
    }
}
