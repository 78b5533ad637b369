// Stand-in for UniRx's subjects: hands on to System.Reactive's Subject and BehaviorSubject.
using System;
using System.Reactive.Subjects;

namespace UniRx
{
    public class Subject<T> : SubjectBase<T>
    {
        protected readonly SubjectBase<T> inner;

        public Subject() : this(new System.Reactive.Subjects.Subject<T>()) { }
        protected Subject(SubjectBase<T> inner) { this.inner = inner; }

        public override bool HasObservers { get { return inner.HasObservers; } }
        public override bool IsDisposed { get { return inner.IsDisposed; } }
        public override void OnNext(T value) { inner.OnNext(value); }
        public override void OnError(Exception error) { inner.OnError(error); }
        public override void OnCompleted() { inner.OnCompleted(); }
        public override IDisposable Subscribe(IObserver<T> observer) { return inner.Subscribe(observer); }
        public override void Dispose() { inner.Dispose(); }
    }

    public class BehaviorSubject<T> : Subject<T>
    {
        public BehaviorSubject(T defaultValue) : base(new System.Reactive.Subjects.BehaviorSubject<T>(defaultValue)) { }

        public T Value { get { return ((System.Reactive.Subjects.BehaviorSubject<T>)inner).Value; } }
    }
}
