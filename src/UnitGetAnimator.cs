/*
 * ShowCommentView only logs a warning to the Unity console and drives no animation.
 */
using UnityEngine;

/// <summary>
/// ユニット獲得のアニメーションをハンドル。
/// </summary>
public class UnitGetAnimator : UnityEngine.MonoBehaviour
{
	public void ShowCommentView()
	{
		Debug.LogWarning ("TODO:Animator.SetCommentViewTrriger");
	}
}
