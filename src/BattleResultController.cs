/*
 * Scene initializer for the result screen: InitializeRoutine synchronously takes the BattleResult
 * stored on GameController and hands it to the inspector-assigned GUI controller, finishing on its
 * first step and reporting no load items.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleResultController : SingletonMonoBehaviour<BattleResultController>
    , IInitializeable
{
    private BattleResult battleResult;

    [SerializeField]
    private ResultSceneGUIController guiController;
    
    
    
    public int loadItemNum { get { return 0; } }

    public System.Collections.IEnumerator InitializeRoutine()
    {
        this._Initialize();
        yield break;
    }

    private void _Initialize()
    {
        this.battleResult = GameController.Instance.battleResult;

        this.guiController.Initialize(this.battleResult);
    }
}
