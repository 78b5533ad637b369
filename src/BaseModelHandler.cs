/*
 * Shared base for the request handlers: each subclass stores its callbacks, and its response
 * wrappers call Verified before invoking one, so once Suspend sets the protected flag no later
 * success or error callback runs.
 */
using System;
using ZaldeTia;

public class BaseModelHandler
{
	// 正常に通信が完了したあと起こったInstance破棄などの理由でCallbackメソッドが呼ばれない様にするためのフラグ
	protected bool suspended;

	public BaseModelHandler() 
	{
	}

	public void Suspend()
	{
		suspended = true;
	}

	// callback正しいか
	protected bool Verified<T>(Action<T> callback)
	{
		// True only when the handler is not suspended and the callback is non-null; the other
		// overloads repeat this for two to four parameters.
		return !suspended && callback != null;
	}
	
	// callback正しいか
	protected bool Verified<T1,T2>(Action<T1,T2> callback)
	{
		return !suspended && callback != null;
	}
	
	// callback正しいか
	protected bool Verified<T1,T2,T3>(Action<T1,T2,T3> callback)
	{
		return !suspended && callback != null;
	}
	
	// callback正しいか
	protected bool Verified<T1,T2,T3,T4>(Action<T1,T2,T3,T4> callback)
	{
		return !suspended && callback != null;
	}
}
