/*
 * Subscribes to an observable and logs every value, error and completion under a prefix; dispose
 * the result to stop.
 */
using System;
using UniRx;

public static class DumpObservable {

	public static IDisposable Dump<T>(this IObservable<T> source, string prefix) {

		return source.Subscribe(
			t => UnityEngine.Debug.Log(prefix + ": onNext: " + t),
			e => UnityEngine.Debug.Log(prefix + ": onError: " + e),
			() => UnityEngine.Debug.Log(prefix + ": onComplete")
		);
	}
}
