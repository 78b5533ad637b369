/*
 * Forwards taps on the view to the optional onTapView callback.
 */
using System;

public class BattleEndView : NavigationView
{
    public Action onTapView;

    public void OnTapView()
    {
        if (onTapView != null) {
            onTapView();
        }
    }
}
