/*
 * Inspector checkboxes trigger one-off multiplayer test broadcasts. When a box is ticked, the next
 * Update sends a ShootSync or ForceTurnSync through the battle event gateway and clears the box.
 * Init and InitByInspector share a flag, so after an inspector-triggered gateway init the
 * following Init call returns once without reinitialising.
 */
using Constant;
using rallaren;
using UnityEngine;

public class MultiPlayFeatureDevelopment : MonoBehaviour
{
	[Header ("ShootSync")]
	public bool notifyShootSync;
	public float aimMagnitude = 1f;
	public float aimDirectionDegree;

	[Header ("ForceTurnSync")]
	public bool notifyForceTurnSync;

	#region Properties

	/// <summary>
	/// Looked up on every access from the MultiPlayController singleton's GameObject; it returns
	/// null when this component is not attached there.
	/// </summary>
	public static MultiPlayFeatureDevelopment instance {
		get {
			return SingletonMonoBehaviour<MultiPlayController>.Instance.GetComponent<MultiPlayFeatureDevelopment> ();
		}
	}

	#endregion

	#region Public Methods

	bool initByInspector;

	public void Init ()
	{
		if (initByInspector) {
			initByInspector = false;
			return;
		}
		SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Init (false);
	}

	public void InitByInspector ()
	{
		initByInspector = true;
		SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Init (true);
	}

	#endregion

	#region Private Methods

	void Update ()
	{
		if (notifyShootSync) {
			NotifyShootSync ();
		}
		if (notifyForceTurnSync) {
			NotifyForceTurnSync ();
		}
	}

	void NotifyShootSync ()
	{
		// Cleared before broadcasting, so a broadcast that throws is not repeated every frame.
		notifyShootSync = false;
		SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Gateway.Broadcast (ShootSync.Create (SingletonMonoBehaviour<BattleController>.Instance.battle.currentPlayer.model, Vector2.up.Rotate (aimDirectionDegree) * aimMagnitude, 1f, 0));
	}

	void NotifyForceTurnSync ()
	{
		notifyForceTurnSync = false;
		SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Gateway.Broadcast (ForceTurnSync.Create (SingletonMonoBehaviour<GameController>.Instance.user, SingletonMonoBehaviour<BattleController>.Instance.battle.remainTurn, SingletonMonoBehaviour<BattleDataStore>.Instance.GetReadable (), ForceTurnSync.Timing.TurnChangeEnd));
	}

	#endregion
}
