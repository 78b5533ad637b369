/*
 * Exposes a serialized UnitHealth reference; only readable from outside.
 */
using UnityEngine;


public class LeaderSkillHealth : MonoBehaviour
{
	
	[SerializeField]
	UnitHealth _health;
	public UnitHealth health
	{
		get { return this._health; }
		private set { this._health = value; }
	}
	

}
