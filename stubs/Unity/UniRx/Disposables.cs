// Stand-in for UniRx's Unit and disposables: hands on to System.Reactive's disposables.
using System;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();

        public override string ToString() { return "()"; }
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = System.Reactive.Disposables.Disposable.Empty;
    }

    public class CompositeDisposable : IDisposable
    {
        readonly System.Reactive.Disposables.CompositeDisposable inner = new System.Reactive.Disposables.CompositeDisposable();

        public void Add(IDisposable item) { inner.Add(item); }
        public void Dispose() { inner.Dispose(); }
    }

    public class SerialDisposable : IDisposable
    {
        readonly System.Reactive.Disposables.SerialDisposable inner = new System.Reactive.Disposables.SerialDisposable();

        public IDisposable Disposable { get { return inner.Disposable; } set { inner.Disposable = value; } }
        public void Dispose() { inner.Dispose(); }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            // A null container throws NullReferenceException here, where UniRx checks both
            // arguments and throws ArgumentNullException.
            container.Add(disposable);
            return disposable;
        }
    }
}
