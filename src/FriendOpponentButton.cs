//
//  FriendOpponentButton.cs
//
using UnityEngine;

/// <summary>
/// フレンド一覧のうちタップしたらフレンドを選んだ状態でモードセレクトに遷移させる用のボタン
/// </summary>
public class FriendOpponentButton : MonoBehaviour {

    /// <summary>
    /// Set from outside; nothing in this class reads it.
    /// </summary>
    public int friendID;

}
