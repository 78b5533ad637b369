using UnityEngine;

/// <summary>
/// ステップ開始時に付与するバフ. Loaded from "InitialBuff/InitialBuffNNNNNN" for a character's
/// initialBuffID.
/// </summary>
public class BattleInitialBuffSetting : MonoBehaviour
{
	public UnitHealth health;
}
