/*
 * A turn cut-in that sets the former or latter side label from the unit's side before drawing the
 * base image and name; any side other than former gets the latter sprite.
 */
using UnityEngine;

public class TurnCutinView : CutinView
{
	[SerializeField]
	UI2DSprite sideLabel;
	[SerializeField]
	Sprite formerLabelSprite;
	[SerializeField]
	Sprite latterLabelSprite;

	protected override void UpdateView()
	{
        if (unit.status.side == Battle.Side.Former)
		{
			sideLabel.sprite2D = formerLabelSprite;
		}
		else
		{
			sideLabel.sprite2D = latterLabelSprite;
		}

		base.UpdateView ();
	}
}
