/*
 * Waits inside a coroutine until condition returns true, giving up once more than timeout seconds
 * of Time.time pass after construction. The object is its own iterator, started on the runner at
 * once. On timeout it logs the runner's object name and the stack captured at creation.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class TimeoutWait : YieldInstruction, IEnumerator
{
	// 待つMonoBehaviour
	private MonoBehaviour runnner;

	// 条件
	private Func<bool> condition;

	// タイムアウト判定時間
	private float timeout;

	// 開始時間
	private float startTime;

	// Stack
	private string trace;
	
	// Coroutine
	public Coroutine coroutine;

	public TimeoutWait(MonoBehaviour runnner, Func<bool> condition, float timeout = 60)
	{
		this.runnner = runnner;
		this.condition = condition;
		this.timeout = timeout;
		startTime = Time.time;
		trace = Environment.StackTrace;
		// Fields are set first because StartCoroutine calls MoveNext immediately.
		coroutine = runnner.StartCoroutine(this);
	}

	// Coroutine
	object IEnumerator.Current {
		get { return null; }
	}

	// Coroutine
	void IEnumerator.Reset() {
		startTime = Time.time;
	}

	// Coroutine
	bool IEnumerator.MoveNext()
	{
		if (timeout < (Time.time - startTime)) {
			Debug.LogError("TimeoutWait : " + runnner.gameObject.name + "\n" + trace);
			return false;
		}
		return !condition();
	}
}
