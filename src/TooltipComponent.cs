/*
 * Sends tooltipText to UITooltip for this object when OnTooltip(true) arrives, and null when it
 * receives false.
 */
using UnityEngine;

public class TooltipComponent : CachedComponentBase
{
    public string tooltipText;

    protected void OnTooltip(bool show)
    {
        if (show)
        {
            UITooltip.ShowText(CachedGameObject, tooltipText);
        }
        else
        {
            UITooltip.ShowText(CachedGameObject, null);
        }
    }
}
