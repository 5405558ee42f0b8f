/*
 * Refresh collects the direct children again and lays them out. CalculateDimensions sizes the
 * grid, then Layout moves this transform so the block sits against the chosen screen edge. It then
 * places each child at column times cellWidth and row times minus cellHeight relative to that
 * point, filling each row from left to right. Awake runs Refresh once, so later changes to the
 * children need another Refresh call.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Lays out every direct child in a grid of itemsPerLine columns, anchored against the screen edges.
/// </summary>
public class GridLayout : MonoBehaviour {

    public enum Anchor {
        Left,
        Top,
        Right,
        Bottom,
        Center
    }

    public Anchor anchor;
    public float cellWidth, cellHeight; 

    public int itemsPerLine;
    public float margin;

    private List<Transform> children;
    private int cols, rows;

    private float width, height;


    void Awake() {
        Refresh();
    }

    public void Refresh() {
        CollectChildren();
        Layout();
    }

    void CollectChildren() {
        // Only direct children become cells; nested descendants move with their parent.
        children = new List<Transform>();
        foreach (Transform child in transform) {
            children.Add(child);
        }
    }

    void Layout() {
        CalculateDimensions();

        var pos = Vector3.zero;

        // pos is the center of the first cell, measured from the screen center in local units;
        // Center, like any value not listed, leaves it at zero.
        switch (anchor) {
            case Anchor.Left:
                pos.x = Screen.width * -.5f + margin + cellWidth * .5f;
                // Reduces to height/2 minus cellHeight/2, which centers the grid vertically: with
                // 3 rows of 100, y = 150 - 50 = 100, so the rows sit at 100, 0 and -100.
                pos.y = Screen.height * .5f - (Screen.height * .5f - (height * .5f) + (cellHeight * .5f));
                break;
            case Anchor.Right:
                pos.x = Screen.width * .5f - margin - cellWidth * .5f;
                pos.y = Screen.height * .5f - (Screen.height * .5f - (height * .5f) + (cellHeight * .5f));
                break;
            case Anchor.Top:
                pos.x = width * -.5f + cellWidth * .5f;
                pos.y = Screen.height * .5f - cellHeight * .5f - margin;
                break;
            case Anchor.Bottom:
                pos.x = width * -.5f + cellWidth * .5f;
                // Puts the top row's center so the bottom row ends margin above the screen's
                // bottom edge: on a 1000-high screen with 2 rows of 100, y = -350 + margin, the
                // last row's center is -450 + margin, and its lower edge is -500 + margin.
                pos.y = Screen.height * -.5f - (cellHeight * .5f) + margin + height;
                break;
        }

        transform.localPosition = pos;

        var count = 0;

        for (int i = 0; i < rows; i++) {
            for (int j = 0; j < cols + 1; j++) {
                // The index runs row-major, so with itemsPerLine 3, child 4 sits at row 1, column
                // 1.
                count = i * cols + j;

                if (count >= children.Count) {
                    break;
                }

                children[count].transform.localPosition = new Vector3(j * cellWidth, i * -cellHeight);
            }
        }
    }

    void CalculateDimensions() {
        // cols is capped by the child count so a short single row is only as wide as its items.
        // For example, 7 children with itemsPerLine 3 give cols 3 and rows = ceil(7/3) = 3.
        // itemsPerLine is expected to be above zero.
        cols = Mathf.Min(itemsPerLine, children.Count);
        rows = Mathf.CeilToInt((float)(children.Count) / itemsPerLine);

        width = cols * cellWidth;
        height = rows * cellHeight;
    }
}
