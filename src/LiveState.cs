/*
 * Keeps a fixed-update frame counter that restarts at each shot, plus a progress state. Together
 * they hold back frame-stamped syncs until the local counter reaches the frame they were sent at,
 * or until movement has stopped.
 */
using System;
using UniRx;

public class LiveState : IDisposable
{
	public BehaviorSubject<StructWrapper<long>> fixedUpdateSinceShotSubject;
	private SerialDisposable resource;
	private BehaviorSubject<StructWrapper<LiveStateProgress>> progress;
	private enum LiveStateProgress
	{
		Initial,
		Shooting,
		Stopped
	}

	public LiveState()
	{
		// Starts at -1, so CurrentFrameSinceShot reads -1 before any shot.
		fixedUpdateSinceShotSubject = new BehaviorSubject<StructWrapper<long>>(new StructWrapper<long>(-1));
		resource = new SerialDisposable();
		progress = new BehaviorSubject<StructWrapper<LiveStateProgress>>(AOTResolver.Wrap(LiveStateProgress.Initial));
	}

	public void StartFrameCounting()
	{
		progress.OnNext(AOTResolver.Wrap(LiveStateProgress.Shooting));
		// Assigning to the SerialDisposable disposes the previous counting subscription, so only
		// one counter runs, and each new subscription counts from zero.
		resource.Disposable = Observable.EveryFixedUpdate().Subscribe(f => fixedUpdateSinceShotSubject.OnNext(new StructWrapper<long>(f)));
	}

	public void StopMovingAt(int frame)
	{
		// The subject replays its current value, so counting stops at once if the counter has
		// already passed the frame; the last count stays as the current value.
		fixedUpdateSinceShotSubject.Where(f => f.value >= frame).Take(1).Subscribe(_ => {
			resource.Disposable = Disposable.Empty;
			progress.OnNext(AOTResolver.Wrap(LiveStateProgress.Stopped));
		});
	}

    public void Reset()
    {
        progress.OnNext(AOTResolver.Wrap(LiveStateProgress.Initial));
    }

	public int CurrentFrameSinceShot
	{
		get
		{
			return (int)fixedUpdateSinceShotSubject.Value.value;
		}
	}

	public IObservable<T> SyncToFixedFrame<T>(IObservable<T> source) where T : LiveSync
	{
		return source.SelectMany((T sync) =>
		{
			// For example, with the current frame at 10 and the sync at frame 15, the sync waits
			// for tick 15. It is released earlier if progress is or becomes Stopped.
			if (sync.fixedFrameSinceShot <= CurrentFrameSinceShot)
			{
				return Observable.Return(sync);
			}
			return Observable.Merge(
				this.fixedUpdateSinceShotSubject.Where(f => f.value >= sync.fixedFrameSinceShot).Select(_ => sync),
				this.progress.Where(p => p.value == LiveStateProgress.Stopped).Select(_ => sync)
			).Take(1);
		});
	}

	public void Dispose()
	{
		resource.Dispose();
	}
}
