/*
 * Shows the light by bringing in a UIPanel and hides it by dismissing that panel, acting only on
 * an actual visibility change.
 */
using UnityEngine;

public class LightPanelObject : LightObject
{
    public UIPanel lightPanel;

    public override void showLight()
    {
        if (!this.lightShown)
        {
            this.lightPanel.BringIn();
        }

        base.showLight();
    }

    public override void hideLight()
    {
        if (this.lightShown)
        {
            this.lightPanel.Dismiss();
        }

        base.hideLight();
    }
}
