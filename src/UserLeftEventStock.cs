/*
 * FIFO queue of user-left events, handed out one at a time as observables.
 */
using System;
using System.Collections.Generic;

using UniRx;

public class UserLeftEventStock
{
    LinkedList<UserLeftSync> events = new LinkedList<UserLeftSync>();

    public UserLeftEventStock()
    {
    }

    public void Enqueue(UserLeftSync sync)
    {
        events.AddLast(sync);
    }

    public IObservable<UserLeftSync> Dequeue()
    {
        if (events.Count == 0)
            return Observable.Empty<UserLeftSync>();

        // The event is taken out now, not on subscription; an empty queue yields an observable
        // that completes without a value.
        var node = Observable.Return(events.First.Value);
        events.RemoveFirst();

        return node;
    }
}
