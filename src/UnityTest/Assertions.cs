/*
 * Evaluates assertion components. The overloads collect every assertion in the scene, a single
 * one, or those on a GameObject, and all of them pass an array to the last overload.
 */
using UnityEngine;


namespace UnityTest
{

public static class Assertions
{

	public static void CheckAssertions()
	{
		var assertions = UnityEngine.Object.FindObjectsOfType(typeof(AssertionComponent)) as AssertionComponent[];
		CheckAssertions(assertions);
	}

	public static void CheckAssertions(AssertionComponent assertion)
	{
		CheckAssertions(new []{assertion});
	}

	public static void CheckAssertions(GameObject gameObject)
	{
		CheckAssertions(gameObject.GetComponents<AssertionComponent>());
	}

	public static void CheckAssertions(AssertionComponent[] assertions)
	{
		// Outside debug builds no check runs, and no counter or failure flag changes.
		if(!Debug.isDebugBuild) return;
		foreach(var assertion in assertions)
		{
			// The counter goes up for every check, whether it passes or fails. A failure sets
			// hasFailed and hands the component to its action's Fail.
			assertion.checksPerformed++;
			bool compare = assertion.Action.Compare();
			if(!compare)
			{
				assertion.hasFailed = true;
				assertion.Action.Fail(assertion);
			}
		}
	}
}

}
