/*
 * Holds the coin child object that DropCoins reads, moves and animates.
 */
using UnityEngine;

public class DropCoin : MonoBehaviour
{
	[SerializeField]
	private GameObject coinCopper;

	public DropCoin()
	{
	}

	public GameObject GetChild()
	{
		return this.coinCopper;
	}
}
