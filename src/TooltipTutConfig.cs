using System;

/// <summary>
/// The tooltip of a tutorial drawing step: the term id of its text.
/// </summary>
[Serializable]
public class TooltipTutConfig
{
    [Localized] public string textID;
    public TooltipView.Orientations orientation = TooltipView.Orientations.Right;
}
