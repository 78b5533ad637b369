/*
 * Fires the faint animation by setting one animator trigger when the view starts.
 */
using UnityEngine;
using UniRx;

/// <summary>
/// 戦闘不能のView.
/// </summary>
public class FaintView : ViewController
{
    #region Constant
    #endregion
    #region Enum
    #endregion

    #region Editor
    [SerializeField]
    private Animator animator;
    #endregion

    #region Property
    #endregion
    #region Public
    #endregion
    #region Protected
    #endregion
    #region Private
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// Start runs once per instance, so the trigger fires a single time; animator must be assigned
    /// in the Inspector.
    /// </summary>
    void Start()
    {
        // 戦闘不能の表示
        animator.SetTrigger("Character");
    }

    #endregion

    #region Properties
    #endregion

    #region Public Methods
    #endregion

    #region Private Methods
    #endregion
}
