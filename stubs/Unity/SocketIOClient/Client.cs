// Stand-in for the socket.io client (0.9-style frames "type:id:endpoint:data"): events by name with JSON arguments and acks, over .NET's ClientWebSocket to the node.
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SocketIOClient.Messages;
using UnityEngine;
using WebSocketState = WebSocketSharp.WebSocketState;

namespace SocketIOClient
{
	public class ErrorEventArgs : EventArgs
	{
		public string Message { get; private set; }
		public Exception Exception { get; private set; }

		public ErrorEventArgs(string message, Exception exception = null)
		{
			Message = message;
			Exception = exception;
		}
	}

	public class MessageEventArgs : EventArgs
	{
		public IMessage Message { get; private set; }

		public MessageEventArgs(IMessage message) { Message = message; }
	}

	/// <summary>
	/// Connects to "{url}/socket.io/1/websocket/{query}". The node answers "1::" once it takes the
	/// connection (ReadyState is Open from then on), "2::" to each heartbeat, "5:::{event}" for its
	/// pushes and "6:::{id}+[args]" to an emit that asked for an ack. Handlers and ack callbacks run
	/// on the socket's thread; the game hands them on to the frame loop itself. (websocket-sharp, whose
	/// WebSocketState the game reads, cannot carry the transport on .NET: it dispatches a message that
	/// comes with the handshake through Delegate.BeginInvoke, which .NET does not support.)
	/// </summary>
	public class Client
	{
		/// <summary>Time between heartbeats; one left unanswered by the next is a "heartbeat_timeout" error.</summary>
		public static int HeartBeatMilliseconds = 15000;

		readonly Uri uri;
		readonly object gate = new object();
		readonly Dictionary<string, Action<IMessage>> handlers = new Dictionary<string, Action<IMessage>>();
		readonly Dictionary<int, Action<object>> acks = new Dictionary<int, Action<object>>();
		ClientWebSocket socket;
		readonly object sending = new object();
		bool connected, connecting, heartBeatAnswered = true;
		int lastAckId;
		Timer heartBeat;

		public event EventHandler<MessageEventArgs> Message;
		public event EventHandler<ErrorEventArgs> Error;
		public event EventHandler SocketConnectionClosed;
		public event EventHandler HeartBeatTimerEvent;

		public Client(string url, string query)
		{
			var http = new UriBuilder(url.TrimEnd('/') + "/socket.io/1/websocket/" + query);
			http.Scheme = http.Scheme == "https" ? "wss" : "ws";
			uri = http.Uri;
		}

		public WebSocketState ReadyState
		{
			get
			{
				if (socket == null) return WebSocketState.Closed;
				switch (socket.State) {
				case System.Net.WebSockets.WebSocketState.Open: return connected ? WebSocketState.Open : WebSocketState.Connecting;
				case System.Net.WebSockets.WebSocketState.None:
				case System.Net.WebSockets.WebSocketState.Connecting: return WebSocketState.Connecting;
				case System.Net.WebSockets.WebSocketState.CloseSent:
				case System.Net.WebSockets.WebSocketState.CloseReceived: return WebSocketState.Closing;
				default: return WebSocketState.Closed;
				}
			}
		}

		/// <summary>Starts connecting and returns; the frame loop counts the connection as work until the node answers.</summary>
		public void Connect()
		{
			lock (gate) {
				if (socket != null) return;
				socket = new ClientWebSocket();
				connecting = true;
			}
			EngineHost.BeginWork();
			var s = socket;
			Task.Run(async () => {
				try {
					await s.ConnectAsync(uri, CancellationToken.None);
					var buffer = new byte[8192];
					var text = new System.IO.MemoryStream();
					while (s.State == System.Net.WebSockets.WebSocketState.Open) {
						var r = await s.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
						if (r.MessageType == WebSocketMessageType.Close) break;
						text.Write(buffer, 0, r.Count);
						if (!r.EndOfMessage) continue;
						Receive(Encoding.UTF8.GetString(text.ToArray()));
						text.SetLength(0);
					}
				} catch (Exception e) {
					if (s.State != System.Net.WebSockets.WebSocketState.Aborted) RaiseError(e.Message, e);
				}
				Closed();
			});
		}

		public void On(string eventName, Action<IMessage> action)
		{
			lock (gate) handlers[eventName] = action;
		}

		/// <summary>Sends the event; with a callback the node's ack is handed to it as a JsonEncodedEventMessage.</summary>
		public void Emit(string eventName, object payload, string endPoint, Action<object> callBack)
		{
			int n = 0;
			if (callBack != null) {
				lock (gate) acks[n = ++lastAckId] = callBack;
				EngineHost.BeginWork();
			}
			if (!Send("5:" + (n > 0 ? n + "+" : "") + ":" + endPoint + ":" + new JsonEncodedEventMessage(eventName, payload).ToJsonString()) && n > 0) {
				lock (gate) acks.Remove(n);
				EngineHost.EndWork();
			}
		}

		public void StartHeartBeat(bool sendNow)
		{
			StopHeartBeat();
			heartBeatAnswered = true;
			heartBeat = new Timer(_ => HeartBeat(), null, sendNow ? 0 : HeartBeatMilliseconds, HeartBeatMilliseconds);
		}

		public void StopHeartBeat()
		{
			var timer = Interlocked.Exchange(ref heartBeat, null);
			if (timer != null) timer.Dispose();
		}

		public void Close()
		{
			StopHeartBeat();
			var s = socket;
			if (s == null) return;
			if (s.State == System.Net.WebSockets.WebSocketState.Open) {
				Send("0::");
				s.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ContinueWith(t => s.Abort());
			}
			Closed();
		}

		void HeartBeat()
		{
			if (!heartBeatAnswered) RaiseError("heartbeat_timeout");
			heartBeatAnswered = false;
			Send("2::");
			if (HeartBeatTimerEvent != null) HeartBeatTimerEvent(this, EventArgs.Empty);
		}

		bool Send(string frame)
		{
			var s = socket;
			try {
				lock (sending) s.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(frame)), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
				return true;
			} catch (Exception e) {
				RaiseError("The socket is not connected.", e is NullReferenceException ? null : e);
				return false;
			}
		}

		void Receive(string frame)
		{
			string[] parts = frame.Split(new[] { ':' }, 4);
			try {
				switch (parts[0]) {
				case "1":
					connected = true;
					StartHeartBeat(false);
					EndConnecting();
					break;
				case "2":
					heartBeatAnswered = true;
					break;
				case "5":
					var message = new EventMessage(frame, parts[3]);
					if (Message != null) Message(this, new MessageEventArgs(message));
					Action<IMessage> handler;
					lock (gate) handlers.TryGetValue(message.Json.name ?? "", out handler);
					if (handler != null) handler(message);
					break;
				case "6":
					int plus = parts[3].IndexOf('+');
					int id = int.Parse(plus < 0 ? parts[3] : parts[3].Substring(0, plus));
					Action<object> callBack;
					lock (gate) {
						if (acks.TryGetValue(id, out callBack)) acks.Remove(id);
					}
					if (callBack == null) break;
					try {
						callBack(JsonEncodedEventMessage.ParseArgs(plus < 0 ? "[]" : parts[3].Substring(plus + 1)));
					} finally {
						EngineHost.EndWork();
					}
					break;
				case "7":
					RaiseError(parts.Length > 3 ? parts[3] : frame);
					break;
				case "0":
					socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
					break;
				}
			} catch (Exception e) {
				RaiseError("An exception has occurred while receiving a message", e);
			}
		}

		void RaiseError(string message, Exception exception = null)
		{
			if (Error != null) Error(this, new ErrorEventArgs(message, exception));
		}

		/// <summary>The connection is over: the work it counted ends, acks still awaited are dropped.</summary>
		void Closed()
		{
			bool wasConnected;
			int pending;
			lock (gate) {
				wasConnected = connected || connecting;
				connected = false;
				pending = acks.Count;
				acks.Clear();
			}
			StopHeartBeat();
			EndConnecting();
			for (int i = 0; i < pending; i++) EngineHost.EndWork();
			if (wasConnected && SocketConnectionClosed != null) SocketConnectionClosed(this, EventArgs.Empty);
		}

		void EndConnecting()
		{
			lock (gate) {
				if (!connecting) return;
				connecting = false;
			}
			EngineHost.EndWork();
		}
	}
}
