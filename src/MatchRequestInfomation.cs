/*
 * Shows an opponent's name and level from public fields set before Start. It removes itself when
 * OK is tapped or 8.8 seconds after Start.
 */
using UnityEngine;
using System.Collections;
public class MatchRequestInfomation : NavigationView
{
    [SerializeField]
    private UILabel opponentNameLabel;
    [SerializeField]
    private UILabel opponentLevelLabel;
    [SerializeField]
    private UISprite opponentSprite;
    public string opponentName;
    public int opponentLevel;

    void Start()
    {
        SetOpponentInformation();
        StartCoroutine(WaitTime());
    }

    private void SetOpponentInformation()
    {
        opponentNameLabel.text = opponentName;
        // The level follows "Lv."; for example, 12 gives "Lv.12".
        opponentLevelLabel.text = "Lv." + opponentLevel;
    }

    //OKボタン
    public void OkButtonTapped()
    {
        Remove();
    }

    //時間経過。表示を解除
    private IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(8.8f);
        Remove();
        Debug.Log("TimeOut");
        yield return 0;
    }
}
