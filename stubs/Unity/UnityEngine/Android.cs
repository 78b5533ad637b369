// Stand-in for Unity's Android Java bridge: there is no device, so calls do nothing and answer the default value, except calls to a Java class that a plug-in stand-in answers (Classes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>The Java classes a plug-in stand-in answers for, by class name: (method, arguments) -> answer.</summary>
		public static readonly Dictionary<string, Func<string, object[], object>> Classes = new Dictionary<string, Func<string, object[], object>>
		{
			[OmotenashiUnity.ClassName] = OmotenashiUnity.Call,
		};

		readonly Func<string, object[], object> calls;

		public AndroidJavaObject() { }
		public AndroidJavaObject(Func<string, object[], object> calls) { this.calls = calls; }

		public void Call(string methodName, params object[] args) { Answer(methodName, args); }
		public void CallStatic(string methodName, params object[] args) { Answer(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { var answer = Answer(methodName, args); return answer is T ? (T)answer : default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }

		object Answer(string methodName, object[] args) { return calls != null ? calls(methodName, args) : null; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(Classes.TryGetValue(className, out var calls) ? calls : null) { }
	}
}
