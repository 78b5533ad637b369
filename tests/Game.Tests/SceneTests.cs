/*
 * Checks that the scene loader runs its registered before-change hooks ahead of each level load,
 * and that a skill area's trigger reports a collider once per entry. Each test starts from a reset
 * engine, and EngineHost.RunUntil advances it until a condition holds, so the asserts only run
 * after the awaited loads or movements.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Scene changes with the game's before-change hooks, and a skill area's trigger.
[Collection("Engine")]
public class SceneTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so each one starts from a reset engine, and the
	/// Engine collection keeps these tests from running in parallel.
	/// </summary>
	public SceneTests() { EngineHost.Reset(); }

	[Fact]
	public void BeforeChangeHooksRunBeforeTheLoadOnceOrAlways()
	{
		var built = new List<string>();
		var seen = new List<string>();
		EngineHost.SceneLoader = name => built.Add(name);
		try {
			SceneLoader.AddBeforeChage("once", next => seen.Add("once " + next + " from " + Application.loadedLevelName));
			SceneLoader.AddBeforeChage("always", next => seen.Add("always " + next), true);
			SceneLoader.LoadLevel("Title");
			EngineHost.RunUntil(() => built.Count == 1, 5);
			SceneLoader.LoadLevel("Menu");
			EngineHost.RunUntil(() => built.Count == 2, 5);
		} finally {
			EngineHost.SceneLoader = null;
			// Only the always hook is removed here, because the once hook stopped running after
			// the first load and the always hook would otherwise carry into later tests.
			SceneLoader.RemoveBeforeChange("always");
		}
		Assert.Equal(new[] { "Title", "Menu" }, built);
		Assert.Equal("Menu", Application.loadedLevelName);
		// The once hook ran only for Title and saw the level name from before that load, while the
		// always hook ran for both loads.
		Assert.Equal(new[] { "once Title from ", "always Title", "always Menu" }, seen);
	}

	[Fact]
	public void SkillHitReportsAColliderOnceWhileInsideAndAgainAfterItLeft()
	{
		var area = new GameObject("area");
		area.AddComponent<BoxCollider2D>().isTrigger = true;
		var hits = new List<Collider2D>();
		area.AddComponent<SkillHit>().onTriggerEnter = (hit, other) => hits.Add(other);

		var unit = new GameObject("unit");
		unit.transform.position = new Vector3(-3, 0, 0);
		var body = unit.AddComponent<Rigidbody2D>();
		var collider = unit.AddComponent<CircleCollider2D>();
		body.velocity = new Vector2(3, 0);

		// Through the area (about twenty steps inside) and out the other side.
		Assert.True(EngineHost.RunUntil(() => unit.transform.position.x > 3, 100));
		// The area reports the collider only once, though the unit stays inside for many steps.
		Assert.Equal(new[] { collider }, hits);
		body.velocity = new Vector2(-3, 0);
		// Moving back into the area counts as a new entry, so the same collider is reported a
		// second time.
		Assert.True(EngineHost.RunUntil(() => unit.transform.position.x < 0, 100));
		Assert.Equal(new[] { collider, collider }, hits);
	}
}
