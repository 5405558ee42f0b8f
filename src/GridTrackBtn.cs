using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One of the grid's track selector buttons, identified by trackId. Awake tints its braces, icon,
/// background and add icon with the palette color for that track. A click raises Triggered, and a
/// click on the add icon raises AddTrackTriggered, both carrying trackId. SetSelected and
/// SetTrackExists are driven from outside, and the hover highlight only appears for an existing
/// track that is not selected.
/// </summary>
public class GridTrackBtn : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public int trackId;
    public Color selectedColor;
    public ColorPalette colorPalette;
    public InfoPanelAddIcon addBtn;
    public Image braceBL;
    public Image braceBR;
    public Image trackIcon;
    public Image bg;
    
    public event Action<int> Triggered;
    public event Action<int> AddTrackTriggered;

    private Button button;
    private Color trackColor;
    private bool selected;
    private bool trackExists;

    private void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
        
        trackColor = colorPalette.GetTrackColor(trackId);
        braceBL.color = trackColor;
        braceBR.color = trackColor;
        trackIcon.color = trackColor;
        bg.color = trackColor;
        addBtn.SetColor(trackColor);
        addBtn.Triggered += OnAddClick;
    }

    private void OnClick()
    {
        Triggered.Dispatch(trackId);
    }

    private void OnAddClick()
    {
        AddTrackTriggered.Dispatch(trackId);
    }

    public void SetSelected(bool isSelected)
    {
        braceBL.gameObject.SetActive(isSelected);
        braceBR.gameObject.SetActive(isSelected);
        bg.gameObject.SetActive(isSelected);
        // A selected track shows selectedColor on its icon, otherwise its own palette color.
        trackIcon.color = isSelected ? selectedColor : trackColor;
        selected = isSelected;
    }

    public void SetTrackExists(bool doesExist)
    {
        // The add icon and the track icon are never shown together: a missing track shows only the
        // add icon.
        addBtn.gameObject.SetActive(!doesExist);
        trackIcon.gameObject.SetActive(doesExist);
        trackExists = doesExist;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover is ignored for the selected button, so its selected look is kept, and for a
        // missing track, which shows only the add icon.
        if (selected) return;
        if (!trackExists) return;
        
        bg.gameObject.SetActive(true);
        Color hoveredColor = selectedColor;
        // The hover color is selectedColor moved 25% toward black.
        hoveredColor = Color.Lerp(hoveredColor, Color.black, 0.25f);
        trackIcon.color = hoveredColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (selected) return;
        if (!trackExists) return;
        
        bg.gameObject.SetActive(false);
        trackIcon.color = (selected ? selectedColor : trackColor);
    }
}
