/*
 * Thin wrappers over Socket.IO event messages. NodeRequest gathers string fields, while
 * NodeResponse and InvokableResponse hold a JsonEncodedEventMessage and deserialize its first
 * argument on demand.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SocketIOClient;
using SocketIOClient.Messages;

public class NodeProtocol
{
	public NodeRequest request;
	public NodeResponse response;

	public void Retry()
	{

	}

	public void Abort()
	{

	}
}

public class NodeRequest
{
	Dictionary<string, string> args = new Dictionary<string, string>();

	public Dictionary<string, string> fields { get { return args; } }

	public void AddField(string fieldName, string value)
	{
		// Dictionary.Add throws ArgumentException if fieldName was already added.
		args.Add(fieldName, value);
	}
}

public class NodeResponse
{
	JsonEncodedEventMessage eventMessage;

	public NodeResponse(object obj, System.Type resType)
	{
		// The as cast leaves eventMessage null for any other object type, and DataAsText and
		// GetData then dereference null.
		this.eventMessage = obj as JsonEncodedEventMessage;
	}
	
	public NodeResponse(JsonEncodedEventMessage jobj, System.Type resType)
	{
		this.eventMessage = jobj;
	}

	public bool IsSuccess {get; private set;}
	public string DataAsText{get{ return eventMessage.ToJsonString();}}
	public T GetData<T>()
	{
		// Only the first argument is read; any further arguments are ignored.
		return eventMessage.GetFirstArgAs<T>( );
	}
}

public class InvokableResponse
{
	public InvokableResponse( Kind kind, JsonEncodedEventMessage eventMessage )
	{
		this.kind = kind;
		this.eventMessage = eventMessage;
	}
	public Kind kind { get;private set; }
	JsonEncodedEventMessage eventMessage;

	public T GetData<T>()
	{
		return eventMessage.GetFirstArgAs<T>( );
	}

	public enum Kind
	{
		JoinRoom,
		LeaveRoom
	}
}
