// Stand-in for Unity's Android Java bridge: there is no device, so calls do nothing and answer the default value.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public void Call(string methodName, params object[] args) { }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
