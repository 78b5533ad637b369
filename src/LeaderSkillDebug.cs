/*
 * Exposes two serialized integer id lists on a component that requires a LeaderSkillManager.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (LeaderSkillManager))]
public class LeaderSkillDebug : MonoBehaviour
{
	[SerializeField] private List<int> formerIds;
	[SerializeField] private List<int> latterIds;
}
