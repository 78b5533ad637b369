// Stand-in for the socket.io client's messages: an event's name and JSON arguments, as sent and as received from the node.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SocketIOClient.Messages
{
	public interface IMessage
	{
		/// <summary>The whole frame as it came over the wire ("5:::{...}").</summary>
		string RawMessage { get; }
		/// <summary>The frame's data: for an event, {"name":..,"args":[..]} as the node wrote it.</summary>
		string MessageText { get; }
		JsonEncodedEventMessage Json { get; }
	}

	/// <summary>
	/// An event: its name and arguments. A string argument is JSON text already and goes on the wire
	/// as it is; a received argument is a parsed JSON value (ToString gives its JSON).
	/// </summary>
	public class JsonEncodedEventMessage
	{
		public string name { get; set; }
		public object[] args { get; set; }

		public JsonEncodedEventMessage(string name, object payload)
		{
			this.name = name;
			args = new object[] { payload };
		}

		JsonEncodedEventMessage(string name, object[] args)
		{
			this.name = name;
			this.args = args;
		}

		public string ToJsonString()
		{
			return "{\"name\":" + JsonConvert.ToString(name) + ",\"args\":[" + string.Join(",", args.Select(ArgJson)) + "]}";
		}

		public T GetFirstArgAs<T>()
		{
			return JsonConvert.DeserializeObject<T>(ArgJson(args[0]));
		}

		static string ArgJson(object arg)
		{
			if (arg is string) return (string)arg;
			if (arg is JToken) return ((JToken)arg).ToString(Formatting.None);
			return JsonConvert.SerializeObject(arg);
		}

		static readonly JsonSerializerSettings Parsing = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

		internal static JsonEncodedEventMessage Parse(string json)
		{
			var o = JsonConvert.DeserializeObject<JObject>(json, Parsing);
			return new JsonEncodedEventMessage((string)o["name"], FromArray(o["args"] as JArray));
		}

		/// <summary>An ack's arguments, "[...]".</summary>
		internal static JsonEncodedEventMessage ParseArgs(string json)
		{
			return new JsonEncodedEventMessage(null, FromArray(JsonConvert.DeserializeObject<JArray>(json, Parsing)));
		}

		static object[] FromArray(JArray array)
		{
			return array == null ? new object[0] : array.Cast<object>().ToArray();
		}
	}

	public class EventMessage : IMessage
	{
		public string RawMessage { get; private set; }
		public string MessageText { get; private set; }
		public JsonEncodedEventMessage Json { get; private set; }

		/// <summary>An event with one argument (a string is JSON text); the ack callback is the emitter's business.</summary>
		public EventMessage(string eventName, object jsonObject, string endpoint, Action<object> callBack)
		{
			Json = new JsonEncodedEventMessage(eventName, jsonObject);
			MessageText = Json.ToJsonString();
			RawMessage = "5::" + endpoint + ":" + MessageText;
		}

		internal EventMessage(string raw, string text)
		{
			RawMessage = raw;
			MessageText = text;
			Json = JsonEncodedEventMessage.Parse(text);
		}
	}
}
