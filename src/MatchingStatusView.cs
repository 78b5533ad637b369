/*
 * Shows a three-step matching status with a waiting, a searching and a result panel, one visible
 * at a time. NoButtonTapped moves to searching and schedules SearchResult 6.8 seconds later.
 * SearchResult shows the result panel with a randomly chosen found or not-found message. The OK
 * and Close handlers both remove the view.
 */
using UnityEngine;
using System;

//対戦サーバからフレンド募集をしない（ルームがない場合）に表示するUI。
public class MatchingStatusView : NavigationView
{
    //対戦サーバからのレスポンスにより、表示を変更。
    public enum MatchingStatus
    {
        ConfilmWait,
        SearchPanel,
        SearchResultPanel
    }

    public MatchingStatus matchingStatus;
    public MenuSceneGUIController guiController;
    [SerializeField]
    private UIPanel[] statusPanel;
    [SerializeField]
    private UILabel[] textLabel;

    void Start()
    {
        matchingStatus = MatchingStatus.ConfilmWait;
        ChangePanel();
    }

    private void ChangePanel()
    {
        // Panels and labels are indexed by the enum's int value, so statusPanel needs entries 0 to
        // 2 in enum order, and textLabel needs index 2.
        switch (matchingStatus)
        {
            case MatchingStatus.ConfilmWait:
                statusPanel[(int)MatchingStatus.ConfilmWait].gameObject.SetActive(true);
                statusPanel[(int)MatchingStatus.SearchPanel].gameObject.SetActive(false);
                statusPanel[(int)MatchingStatus.SearchResultPanel].gameObject.SetActive(false);
                break;
            case MatchingStatus.SearchPanel:
                statusPanel[(int)MatchingStatus.ConfilmWait].gameObject.SetActive(false);
                statusPanel[(int)MatchingStatus.SearchPanel].gameObject.SetActive(true);
                statusPanel[(int)MatchingStatus.SearchResultPanel].gameObject.SetActive(false);
                break;
            case MatchingStatus.SearchResultPanel:
                statusPanel[(int)MatchingStatus.ConfilmWait].gameObject.SetActive(false);
                statusPanel[(int)MatchingStatus.SearchPanel].gameObject.SetActive(false);
                statusPanel[(int)MatchingStatus.SearchResultPanel].gameObject.SetActive(true);
                break;
        }
    }

    //OK
    public void OkButtonTapped()
    {
        Remove();
    }

    //Yesボタン
    public void NoButtonTapped()
    {
        matchingStatus = MatchingStatus.SearchPanel;
        ChangePanel();

        //対戦サーバ
        Invoke("SearchResult", 6.8f);
    }

    //Closeボタン
    public void CancelButtonTapped()
    {
        Remove();
    }

    public void SearchResult()
    {
        matchingStatus = MatchingStatus.SearchResultPanel;
        ChangePanel();

        //Random.Rangeで0か1をランダムで取得。
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            textLabel[(int)MatchingStatus.SearchResultPanel].text = "対戦相手が見つかりました。";
        }
        else
        {
            textLabel[(int)MatchingStatus.SearchResultPanel].text = "対戦相手が見つかりませんでした。";
        }
    }
}
