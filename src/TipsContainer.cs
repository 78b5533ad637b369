/*
 * Holds inspector-set tips and returns one picked at random from any index of the array.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

[System.Serializable]
public class TipsData
{
	public string title;
	public string body;
}

public class TipsContainer : MonoBehaviour
{
	public TipsData[] tips;

	public TipsData GetTip()
	{
		int index = UnityEngine.Random.Range(0, tips.Length);
		return tips[index];
	}

}
