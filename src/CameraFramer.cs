/*
 * Static helpers that fit an orthographic camera to level content. CalculateBounds gathers the
 * floor positions of node and tile cells into one padded box. CalculateOrthographicSize turns a
 * view-space box into a half-height size with room for a top UI margin, which
 * CanvasUnitsToViewSpace converts into world units. CalculateFrameSize reverses the sizing.
 */
using UnityEngine;


public class CameraFramer : MonoBehaviour
{
    public readonly struct OrthoOffset
    {
        public readonly float orthoSize;
        public readonly float topMarginOrtho;
        public readonly float topMarginViewUnits;

        public OrthoOffset(float orthoSize, float topMarginOrtho, float topMarginViewUnits)
        {
            this.orthoSize = orthoSize;
            this.topMarginOrtho = topMarginOrtho;
            this.topMarginViewUnits = topMarginViewUnits;
        }
    }

    public static Bounds CalculateBounds(NodeManager nodeManager, TileManager tileManager, float padding)
    {
        // Starts as a zero-size box at the origin, so the result always contains the origin.
        Bounds objBounds = new Bounds();

        for (int i = 0; i < nodeManager.Nodes.Count; i++)
        {
            Node node = nodeManager.Nodes[i];
            objBounds.Encapsulate(node.Cell.WorldPositionFloor);
        }

        for (int i = 0; i < tileManager.Tiles.Count; i++)
        {
            Tile tile = tileManager.Tiles[i];
            objBounds.Encapsulate(tile.Cell.WorldPositionFloor);
        }

        objBounds.Expand(padding);

        return objBounds;
    }

    public static CameraFramer.OrthoOffset CalculateOrthographicSize(Bounds bounds, float camAspect, float frameProportion, float uiTopMarginPixels)
    {
        // A near-zero box, such as a single point, is widened to at least 2.5 by 0.25 by 2.5
        // around the origin.
        if (bounds.extents.sqrMagnitude < 0.00001f) //set an arbitrary minimum bound size
        {
            bounds.Encapsulate(new Bounds(
                new Vector3(0.0f, 0.0f, 0.0f),
               new Vector3(2.5f, 0.25f, 2.5f)
            ));
        }
        // Height the box needs once width is divided by aspect: 16 by 6 at aspect 16/9 gives
        // max(9, 6) = 9.
        float rectSize = Mathf.Max(bounds.size.x / camAspect, bounds.size.y);
        float topMarginViewUnits = CanvasUnitsToViewSpace(uiTopMarginPixels, Main.scaleFactor, rectSize / 2f);

        rectSize += topMarginViewUnits;
        float topMarginOrtho = topMarginViewUnits / 2;
        // Continuing, a 1-unit margin and frameProportion 0.9 give (9 + 1) / 0.9 / 2 ≈ 5.56.
        return new CameraFramer.OrthoOffset(rectSize / frameProportion / 2, topMarginOrtho, topMarginViewUnits);
    }

    public static float CalculateFrameSize(Bounds bounds, float camAspect, float orthoSize)
    {
        float rectSize = Mathf.Max(bounds.size.x / camAspect, bounds.size.y);
        // Fraction of view height the box fills: 9 at ortho size 5 gives 0.9.
        return rectSize / (orthoSize * 2);
    }

    private static Vector3 ClosestPointOnPlane(Plane plane, Vector3 point)
    {
        float distance = Vector3.Dot(plane.normal, point) + plane.distance;
        return point - (plane.normal * distance);
    }

    /// <param name="orthoSize">Half the size of the camera viewport</param>
    /// <returns>The height of canvas item in view units</returns>
    public static float CanvasUnitsToViewSpace(float canvasUnits, float canvasScale, float orthoSize)
    {
        float viewToScreenRatio = canvasUnits * canvasScale;
        float cameraHeightViewUnits = orthoSize * 2f;
        float screenToCamRatio = viewToScreenRatio / Screen.height;
        // 100 canvas units at scale 2 on a 1000-pixel screen is 0.2 of its height; with orthoSize
        // 5 that is 2 units.
        return screenToCamRatio * cameraHeightViewUnits;
    }
}
