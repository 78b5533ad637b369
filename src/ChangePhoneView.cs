using System.Collections.Generic;
using UnityEngine;


public class ChangePhoneView : NavigationView
{
    public MenuSceneGUIController guiController;

    // 説明用ラベル
    [SerializeField]
    private UILabel textLabel;

    // 説明用文章

    public string text;

    // Use this for initialization
    void Start()
    {
        //文字表示
        textLabel.text = text;
    }

    /// <summary>
    /// 機種変更ボタンTapped
    /// </summary>
    public void IssueButtonTapped()
    {
        // Only writes to the log.
        Debug.Log("IssueButtonTapped");
    }

    /// <summary>
    /// 引き継ぎボタンTapped
    /// </summary>
    public void InheritanceButtonTapped()
    {
        Debug.Log("InheritanceButtonTapped");
    }

    /// <summary>
    /// Close button trapped.
    /// </summary>
    public void CloseButtonTapped()
    {
        // Closes this view.
        this.Remove();
    }
}
