// Stand-in for UniRx's Observable: the factories and operators the game calls, handed on to System.Reactive; EveryUpdate, EveryFixedUpdate, ObserveOnMainThread and StartAsCoroutine run on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        // Factories

        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) { return Rx.Create(subscribe); }
        public static IObservable<T> Return<T>(T value) { return Rx.Return(value); }
        public static IObservable<T> Empty<T>() { return Rx.Empty<T>(); }

        public static IObservable<Unit> FromEvent(Action<Action> addHandler, Action<Action> removeHandler)
        {
            return Rx.FromEvent(addHandler, removeHandler).Select(_ => Unit.Default);
        }

        public static IObservable<T> FromEvent<T>(Action<Action<T>> addHandler, Action<Action<T>> removeHandler)
        {
            return Rx.FromEvent(addHandler, removeHandler);
        }

        public static IObservable<TEventArgs> FromEvent<TDelegate, TEventArgs>(Func<Action<TEventArgs>, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
        {
            return Rx.FromEvent(conversion, addHandler, removeHandler);
        }

        /// <summary>Waits for every source to complete, then emits their last values in the order given.</summary>
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources)
        {
            if (sources.Length == 0) return Rx.Return(new T[0]);
            // A source that completes without a value makes the result fail with
            // InvalidOperationException from LastAsync, unlike UniRx, which leaves the default
            // value in that source's slot.
            return Rx.Zip(sources.Select(s => Rx.LastAsync(s))).Select(values => values.ToArray());
        }

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) { return Rx.Merge(sources); }

        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            return Rx.Merge(new[] { first }.Concat(seconds));
        }

        /// <summary>Counts the frames since subscription (0, 1, 2...), one per Update.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return Rx.Defer(() => Rx.Select(MainThreadDispatcher.Instance.update, (_, i) => (long)i));
        }

        /// <summary>Counts the fixed steps since subscription (0, 1, 2...), one per FixedUpdate.</summary>
        public static IObservable<long> EveryFixedUpdate()
        {
            return Rx.Defer(() => Rx.Select(MainThreadDispatcher.Instance.fixedUpdate, (_, i) => (long)i));
        }

        // Operators

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) { return Rx.Select(source, selector); }
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.Where(source, predicate); }
        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector) { return Rx.SelectMany(source, selector); }
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) { return Rx.Take(source, count); }
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) { return Rx.Do(source, onNext); }
        public static IObservable<TAccumulate> Scan<T, TAccumulate>(this IObservable<T> source, TAccumulate seed, Func<TAccumulate, T, TAccumulate> accumulator) { return Rx.Scan(source, seed, accumulator); }
        public static IConnectableObservable<T> Replay<T>(this IObservable<T> source) { return Rx.Replay(source); }

        public static IObservable<TResult> OfType<T, TResult>(this IObservable<T> source)
        {
            return Rx.OfType<TResult>(Rx.Select(source, x => (object)x));
        }

        /// <summary>Gathers the values between two boundary signals; a boundary with nothing gathered emits nothing.</summary>
        public static IObservable<IList<T>> Buffer<T, TWindowBoundary>(this IObservable<T> source, IObservable<TWindowBoundary> windowBoundaries)
        {
            return Rx.Where(Rx.Buffer(source, windowBoundaries), list => list.Count > 0);
        }

        /// <summary>Delivers each notification on the frame loop, in a later frame.</summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            return Rx.Create<T>(observer =>
            {
                var cancel = new System.Reactive.Disposables.BooleanDisposable();
                Action<Action> post = a => EngineHost.Post(() => { if (!cancel.IsDisposed) a(); });
                var subscription = source.Subscribe(
                    x => post(() => observer.OnNext(x)),
                    e => post(() => observer.OnError(e)),
                    () => post(observer.OnCompleted));
                return new System.Reactive.Disposables.CompositeDisposable(subscription, cancel);
            });
        }

        /// <summary>A coroutine that ends when the source completes; an error is rethrown there.</summary>
        public static Coroutine StartAsCoroutine<T>(this IObservable<T> source)
        {
            return MainThreadDispatcher.Instance.StartCoroutine(WaitForCompletion(source));
        }

        static IEnumerator WaitForCompletion<T>(IObservable<T> source)
        {
            bool done = false;
            Exception error = null;
            using (source.Subscribe(_ => { }, e => { error = e; done = true; }, () => done = true))
            {
                while (!done) yield return null;
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }
    }

    /// <summary>The hidden object whose Update and FixedUpdate drive EveryUpdate and EveryFixedUpdate.</summary>
    internal class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;

        internal readonly System.Reactive.Subjects.Subject<Unit> update = new System.Reactive.Subjects.Subject<Unit>();
        internal readonly System.Reactive.Subjects.Subject<Unit> fixedUpdate = new System.Reactive.Subjects.Subject<Unit>();

        internal static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("UniRx.MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }

        void Update() { update.OnNext(Unit.Default); }
        void FixedUpdate() { fixedUpdate.OnNext(Unit.Default); }
    }
}
