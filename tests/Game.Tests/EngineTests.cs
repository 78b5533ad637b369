using System.Collections;
using UnityEngine;
using Xunit;

// The first commit's engine-level classes, run on the Unity stand-in's frame loop.
[Collection("Engine")]
public class EngineTests
{
	public EngineTests() { EngineHost.Reset(); }

	[Fact]
	public void SingletonKeepsTheFirstInstanceAndDestroysCopies()
	{
		var first = new GameObject("first").AddComponent<RandomForDamage>();
		var copy = new GameObject("copy").AddComponent<RandomForDamage>();
		EngineHost.Frame();
		Assert.Same(first, RandomForDamage.Instance);
		Assert.True(copy == null);
		Assert.False(first == null);
	}

	class Waiter : MonoBehaviour
	{
		public bool ready, done;
		public IEnumerator Wait(float timeout)
		{
			yield return new TimeoutWait(this, () => ready, timeout).coroutine;
			done = true;
		}
	}

	[Fact]
	public void TimeoutWaitEndsOnItsConditionOrItsTimeout()
	{
		var waiter = new GameObject("waiter").AddComponent<Waiter>();
		waiter.StartCoroutine(waiter.Wait(60));
		for (int i = 0; i < 10; i++) EngineHost.Frame();
		Assert.False(waiter.done);
		waiter.ready = true;
		EngineHost.RunUntil(() => waiter.done, 5);
		Assert.True(waiter.done);

		var late = new GameObject("late").AddComponent<Waiter>();
		late.StartCoroutine(late.Wait(2));
		EngineHost.RunUntil(() => late.done, 200);
		Assert.True(late.done);
		Assert.False(late.ready);
	}
}
