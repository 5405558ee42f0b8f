/*
 * Shows one node as a small button in the node indicator strip: the button takes the node's color
 * and grid icon. Selection and focus are shown by changing the icon color, the sprite and the
 * button's normal color, and a click raises Triggered with the node.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GridNodeIndicatorBtn : MonoBehaviour
{
    public Color defaultColor;
    public Color selectedColor;
    public Sprite defaultSprite;
    public Sprite selectedSprite;
    public Image icon;
    public float defaultAlpha;
   
    Image image;
    Button button;
    Node node;
    public event Action<Node> Triggered;

    void Awake()
    {
        button = GetComponent<Button>();
        image = GetComponent<Image>();
        button.onClick.AddListener(OnTriggered);
    }

    void OnTriggered()
    {
        Triggered.Dispatch(node);
    }

    public Node Node
    {
        set
        {
            node = value;
            // Needs a node with an instance; the image color and the icon are set only here, when
            // a node is assigned.
            image.color = value.instance.Color;
            icon.sprite = node.instance.Definition.iconGrid;
        }
        get { return node; }
    }

    public bool Selected
    {
        set
        {
            // A white icon marks the selected node; every other node shows a black icon.
            icon.color = value ? Color.white : Color.black;
		}
    } 

    public bool Focused
    {
        set
        {
            image.sprite = value ? selectedSprite : defaultSprite;
            // The button's colors are a ColorBlock struct, so the code edits a copy and assigns it
            // back for the change to take effect.
            var colors = button.colors;
            colors.normalColor = value ? selectedColor : defaultColor;
            button.colors = colors;
        }
    } 

    public Color Color
    {
        // Only changes the stored default, which reaches the button the next time Focused is set
        // to false.
        get { return defaultColor; }
    	set { defaultColor = value; }
   	}
}
