/*
 * Manages one Socket.IO client connection to a node server. It authenticates over HTTP, connects
 * with the resulting query string, joins and leaves rooms and rings, and broadcasts sync payloads.
 * Calls run in the order Initialize, Authenticate, Connect, then the room, ring and broadcast
 * methods, because Connect uses the auth query and those methods emit on client. Incoming "room"
 * and "ring" events and every local broadcast echo pass through OnUpdateFromNode, which picks a
 * NodeSync subtype, checks checksums on remote played messages and hands the result to
 * onUpdateRoomOrRingState. committingRoomId, set by JoinRoom, is shared by leave requests and
 * every dispatched message.
 */
using System;
using System.Collections.Generic;
using SocketIOClient;
using SocketIOClient.Messages;
using SocketIOClient.Eio;
using UnityEngine;
using Frankfort.Threading;
using WebSocketSharp;
using UniRx;
using static Battle;
using System.Text.RegularExpressions;
#pragma warning disable 618

public partial class SocketIoManager : SingletonMonoBehaviour<SocketIoManager>
{
    #region Internal class
    class InternalEditorLogger
    {
        public static void ColoredLog(string message)
        {
        }

        public static void Log(string message)
        {
        }

        public static void LogWarning(string message)
        {
        }

        public static void LogError(string message)
        {
        }
    }

    [Serializable]
    public class AuthorizeRes
    {
        public int statusCode;
    }

    /// <summary>
    /// Reply to the join, leave and ring-join put requests, read from the first acknowledgement
    /// argument; only JoinRoom checks statusCode, treating 200 as success, and OnLeaveRoom
    /// overwrites roomId with committingRoomId.
    /// </summary>
    public class NodeRoomRes
    {
        public Body body;
        public int statusCode;
        public int roomId;

        public class Body
        {
            public string channel;
            public PlayersInRingModel players;

            public override string ToString()
            {
                return string.Format("[Body] channel={0}", channel != null ? channel : "null");
            }
        }

        public override string ToString()
        {
            string body = this.body != null ? this.body.ToString() : "null";
            return string.Format("[RoomEntryState] body={0}, statusCode={1} roomId={2}", body, statusCode, roomId);
        }
    }

    [Serializable]
    public class PlayersInRingModel
    {
        public int[] online;
        public int[] left;
        public int[] origin;
    }

    [Serializable]
    public class StartRingRes
    {
        public int status;
        public string channel;
        public PlayersInRingModel players;
    }

    [Serializable]
    public class BroadcastContainerRemote
    {
        public string url;
        public object data;
    }

    [Serializable]
    public class BroadcastContainerLocal
    {
        public string model;
        public string verb;
        public object data;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Created by Connect and set to null by Close; JoinRoom, LeaveRoom, JointRing and the remote
    /// broadcasts call Emit on it directly, so they need a prior Connect.
    /// </summary>
    public Client client { get; private set; }

    public bool IsEstablished
    {
        get
        {
            return client != null && client.ReadyState == WebSocketState.Open;
        }
    }

    public string url
    {
        get
        {
            return this._url;
        }
        set
        {
            this._url = value;
        }
    }
    #endregion

    #region Fields

    [SerializeField]
    int testRoomId = 1;

    /// <summary>
    /// Room ID from the latest JoinRoom, assigned before the server replies; LeaveRoom builds its
    /// path from it and every dispatched NodeSync and leave reply receives it as roomId.
    /// </summary>
    [SerializeField]
    int committingRoomId;

    [SerializeField]
    string _url;

    [SerializeField]
    string node_id;

    /// <summary>
    /// Called with the message text and a checksum string when an incoming message cannot be parsed
    /// (checksum empty) or a remote played message fails the checksum check.
    /// </summary>
    Action<string, string> onVerifyFailed;
    /// <summary>
    /// Receives every NodeSync after dispatch; Initialize resets it to the single handler passed
    /// in, dropping earlier subscribers.
    /// </summary>
    Action<NodeSync> onUpdateRoomOrRingState;

    /// <summary>
    /// Query string "?id=...&amp;token=...&amp;node_id=..." built by Authenticate; Connect passes
    /// it to the Client constructor, so Authenticate must complete first.
    /// </summary>
    [SerializeField]
    string authParameter;
    #endregion


    #region Events

    /// <summary>
    /// Each subscription adds a handler to onUpdateRoomOrRingState and removes it on dispose;
    /// subscriptions made before Initialize are lost because Initialize resets the delegate.
    /// </summary>
    public IObservable<NodeSync> OnUpdateRoomOrRingStateAsObservable()
    {
        return Observable.FromEvent<NodeSync>(
            handler => this.onUpdateRoomOrRingState += handler,
            handler => this.onUpdateRoomOrRingState -= handler);
    }

    /// <summary>
    /// Attaches to the Error event of the client present at subscription time, so subscribe after
    /// Connect; a later Connect creates a new Client that this subscription does not follow.
    /// </summary>
    public IObservable<SocketIOClient.ErrorEventArgs> ClientErrorAsObservable()
    {
        return Observable.FromEvent<EventHandler<SocketIOClient.ErrorEventArgs>, SocketIOClient.ErrorEventArgs>(
            handler => (_, args) => handler(args),
            handler => client.Error += handler,
            handler =>
            {
                if (client != null)
                    client.Error -= handler;
            }
        );
    }

    /// <summary>
    /// Same lifetime rules as ClientErrorAsObservable; each close event is forwarded as
    /// UniRx.Unit.Default.
    /// </summary>
    public IObservable<UniRx.Unit> SocketConnectitonClosedAsObservable()
    {
        return Observable.FromEvent<EventHandler, UniRx.Unit>(
            handler => (_, args) => handler(UniRx.Unit.Default),
            handler => client.SocketConnectionClosed += handler,
            handler =>
            {
                if (client != null)
                    client.SocketConnectionClosed -= handler;
            }
        );
    }
    #endregion


    #region Initialize

    /// <summary>
    /// Stores ServerConfig.NodeBaseUrl and the node ID used later by Authenticate and Connect, and
    /// replaces the room/ring update handler.
    /// </summary>
    public void Initialize(int userId, string node_id, Action<NodeSync> onUpdateRoomOrRingState = null)
    {
        // Sets up the Frankfort.Threading watchdog and dispatcher before any socket callback is
        // marshalled through Loom.DispatchToMainThread.
        Frankfort.Threading.Internal.MainThreadWatchdog.Init();
        Frankfort.Threading.Internal.MainThreadDispatcher.Init();

        this.url = ServerConfig.NodeBaseUrl;
        this.node_id = node_id;

        // Cleared first so a repeated Initialize replaces rather than stacks handlers; a null
        // argument leaves no handler.
        this.onUpdateRoomOrRingState = null;
        if (onUpdateRoomOrRingState != null)
        {
            this.onUpdateRoomOrRingState += onUpdateRoomOrRingState;
        }
    }

    /// <summary>
    /// Builds a new Client from url and authParameter, attaches logging handlers, connects, then
    /// registers the "ring" and "room" event handlers.
    /// </summary>
    public void Connect(Action onSuccess = null)
    {
        client = new Client(url, authParameter);

        client.HeartBeatTimerEvent += (sender, e) =>
        {
            Loom.DispatchToMainThread(() =>
            {
                InternalEditorLogger.Log("Socket : HeartBeat=" + DateTime.Now.ToString());
            });
        };

        client.Message += (sender, e) =>
        {
            InternalEditorLogger.Log("Socket message : " + e.Message);
        };

        client.SocketConnectionClosed += (sender, e) =>
        {
            Loom.DispatchToMainThread(() =>
            {
                InternalEditorLogger.Log("Socket closed ");
            });
        };

        client.Error += (sender, e) =>
        {
            Loom.DispatchToMainThread(() =>
            {
                InternalEditorLogger.Log("Socket error : " + e.Message);
                if (e.Exception != null)
                {
                    InternalEditorLogger.Log(e.Exception.StackTrace);
                }
            });
        };

        InternalEditorLogger.Log("Try connect : " + url);
        client.Connect();

        // Server events are moved to the main thread and parsed as remote messages, so subscribers
        // and the checksum check run there.
        client.On("ring", m =>
        {
            Loom.DispatchToMainThread(() =>
            {
                OnUpdateFromNode(m, true);
            });
        });
        client.On("room", m =>
        {
            Loom.DispatchToMainThread(() =>
            {
                InternalEditorLogger.Log("on room : " + m.RawMessage);
                OnUpdateFromNode(m, true);
            });
        });

        // onSuccess runs as soon as client.Connect returns and the handlers are attached;
        // IsEstablished is not checked.
        if (onSuccess != null)
        {
            onSuccess();
        }
    }

    void LogColored(string message)
    {
        InternalEditorLogger.ColoredLog(message);
    }

    /// <summary>
    /// Turns one incoming or locally echoed message into a NodeSync subtype and hands it to
    /// onUpdateRoomOrRingState; fromRemote is false for local echoes, and only true enables the
    /// checksum check.
    /// </summary>
    void OnUpdateFromNode(IMessage message, bool fromRemote)
    {
        // The payload is the first event argument, a JSON object with model, verb and data.
        string rawJson = ((object[])message.Json.args)[0].ToString();
        // Reverses SyncPayload.EncodeNumbers, which the broadcast methods apply to most outgoing
        // payloads, before any parsing.
        rawJson = SyncPayload.DecodeNumbers(rawJson);

        DeserializerPayload eventArgsStage1 = null;
        Dictionary<string, object> eventArgsStage2 = null;
        NodeSync body = null;
        try
        {
            // Parsed three ways: the envelope for its data, data as a key dictionary used to
            // choose the subtype, and the base NodeSync for model and verb.
            eventArgsStage1 = Newtonsoft.Json.JsonConvert.DeserializeObject<DeserializerPayload>(rawJson);
            eventArgsStage2 = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(eventArgsStage1.data.ToString());
            body = Newtonsoft.Json.JsonConvert.DeserializeObject<NodeSync>(rawJson);
        }
        catch (Exception e)
        {
            // A parse failure reports the raw JSON with an empty checksum to onVerifyFailed, then
            // rethrows, so nothing is dispatched.
            LogColored("================================================= broken message");
            if (onVerifyFailed != null)
            {
                onVerifyFailed(message.Json.ToJsonString(), string.Empty);
            }
            throw e;
        }
        body.Initialize(fromRemote);

        // Selection tests model, then verb, then data keys in a fixed order; the first key found
        // wins and rawJson is re-read as that type.
        if (IsModel_Room(body))
        {
            if (IsVerb_Updated(body))
            {
                // Example: room/updated data containing ring_id yields RingBeginSync even if
                // players is also present; with neither key, the base NodeSync is dispatched.
                if (eventArgsStage2.ContainsKey("ring_id"))
                {
                    var rbs = Newtonsoft.Json.JsonConvert.DeserializeObject<RingBeginSync>(rawJson);
                    body = rbs;
                    LogColored("casted : " + rbs.ToString());
                }
                else if (eventArgsStage2.ContainsKey("players"))
                {
                    var mcs = Newtonsoft.Json.JsonConvert.DeserializeObject<MemberChangeSync>(rawJson);
                    body = mcs;
                    LogColored("casted : " + mcs.ToString());
                }
                else
                {
                    InternalEditorLogger.LogWarning("SocketManager : Undefined cast.");
                }

            }
            else if (IsVerb_Destroyed(body))
            {
                var rds = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomDestroySync>(rawJson);
                body = rds;
                LogColored("casted : " + rds.ToString());
            }
            else if (IsVerb_Played(body))
            {
                if (eventArgsStage2.ContainsKey("isPrepared"))
                {
                    var rpsps = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomSwitchPrepareSync>(rawJson);
                    body = rpsps;
                    LogColored("casted : " + rpsps.ToString());
                }
                else if (eventArgsStage2.ContainsKey("preparedUser1"))
                {
                    var rpus = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomPreparedUserSync>(rawJson);
                    body = rpus;
                    LogColored("casted : " + rpus.ToString());
                }
                else if (eventArgsStage2.ContainsKey("serializedParty"))
                {
                    var rups = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomUpdatedPartySync>(rawJson);
                    body = rups;
                    LogColored("casted : " + rups.ToString());
                }
                else if (eventArgsStage2.ContainsKey("isBeginMatching"))
                {
                    var rbms = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomBeginMatchingSync>(rawJson);
                    body = rbms;
                    LogColored("casted : " + rbms.ToString());
                }
                else if (eventArgsStage2.ContainsKey("isWaitingTimeoutMatchingCanceled"))
                {
                    var rwmcs = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomWaitingMatchingCanceledSync>(rawJson);
                    body = rwmcs;
                    LogColored("casted : " + rwmcs.ToString());
                }
                else if (eventArgsStage2.ContainsKey("isVsCpuStart"))
                {
                    var rbvs = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomBeginVsCpuSync>(rawJson);
                    body = rbvs;
                    LogColored("casted " + rbvs.ToString());
                }
                else if (eventArgsStage2.ContainsKey("isVsCpuFail"))
                {
                    var rbvcf = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomBeginVsCpuFailSync>(rawJson);
                    body = rbvcf;
                    LogColored("casted " + rbvcf.ToString());
                }
                else
                {
                    // Any other room/played data becomes a generic BattleSync, which also gets the
                    // data JSON text through SetupReceivedPayload.
                    var nbs = Newtonsoft.Json.JsonConvert.DeserializeObject<BattleSync>(rawJson);
                    nbs.SetupReceivedPayload(eventArgsStage1.data.ToString());
                    body = nbs;
                    LogColored("casted " + nbs.ToString());
                }
            }
            else
            {
                InternalEditorLogger.LogError("SocketManager : Undefined verb received.");
            }
        }
        else if (IsModel_Ring(body))
        {
            if (IsVerb_Played(body))
            {
                // Ring played messages use similar key tests but map serializedParty to
                // RingUpdatedPartySync; with none of these keys, the base NodeSync is dispatched.
                if (eventArgsStage2.ContainsKey("stepTurnContinue"))
                {
                    var nbs = Newtonsoft.Json.JsonConvert.DeserializeObject<BattleSync>(rawJson);
                    nbs.SetupReceivedPayload(eventArgsStage1.data.ToString());
                    body = nbs;
                    LogColored("casted " + nbs.ToString());
                }
                else if (eventArgsStage2.ContainsKey("isPrepared"))
                {
                    var rpsps = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomSwitchPrepareSync>(rawJson);
                    body = rpsps;
                    LogColored("casted : " + rpsps.ToString());
                }
                else if (eventArgsStage2.ContainsKey("serializedParty"))
                {
                    var rups = Newtonsoft.Json.JsonConvert.DeserializeObject<RingUpdatedPartySync>(rawJson);
                    body = rups;
                    LogColored("casted : " + rups.ToString());
                }
                else if (eventArgsStage2.ContainsKey("roomFriendBattle"))
                {
                    var ups = Newtonsoft.Json.JsonConvert.DeserializeObject<RingFriendBattleStartSync>(rawJson);
                    body = ups;
                    LogColored("casted : " + ups.ToString());
                }
            }
            else if (IsVerb_Updated(body))
            {
                if (eventArgsStage2.ContainsKey("players"))
                {
                    var mcs = Newtonsoft.Json.JsonConvert.DeserializeObject<MemberChangeSync>(rawJson);
                    body = mcs;
                    LogColored("casted : " + mcs.ToString());
                }
            }
            else if (IsVerb_Destroyed(body))
            {
                var rds = Newtonsoft.Json.JsonConvert.DeserializeObject<RingDestroySync>(rawJson);
                body = rds;
                LogColored("casted : " + rds.ToString());
            }
            else
            {
                InternalEditorLogger.LogError("SocketManager : Undefined verb received.");
            }
        }
        else
        {
            InternalEditorLogger.LogError("SocketManager : Undefined model received.");
        }

        // Only remote played messages are checked, and only while a verify callback is set.
        if (fromRemote && onVerifyFailed != null && IsVerb_Played(body))
        {
            string messageChecksum = null;
            string checksum;
            string messageText = message.MessageText;
            // Captures a lowercase alphanumeric checksum string from the raw text; a null or
            // non-string checksum leaves messageChecksum null and is reported.
            var regex = new Regex(@"""checksum"":""(?<code>[a-z0-9]*?)""");
            var match = regex.Match(messageText);
            if (match.Success)
            {
                messageChecksum = match.Groups["code"].ToString();
                // The quoted value is swapped for null to rebuild the text the sender hashed,
                // since GetChecksum clears payload.checksum first; e.g. "checksum":"ab12" becomes
                // "checksum":null.
                string replacedText = messageText.Replace("\"" + messageChecksum + "\"", "null");

                checksum = SyncPayload.GetChecksum(replacedText);
            }
            else
            {
                checksum = "Regex failed.";
            }

            // A missing or differing checksum reports the message text and the recomputed value;
            // dispatch still continues below.
            if (messageChecksum == null || messageChecksum != checksum)
            {
                LogColored("checksum : " + messageChecksum + " :::: " + checksum);
                LogColored("================================================= falsification");
                onVerifyFailed(messageText, checksum);
            }
        }

        // roomId is overwritten with committingRoomId on every dispatched message, remote or
        // local.
        body.roomId = committingRoomId;
        if (onUpdateRoomOrRingState != null)
        {
            onUpdateRoomOrRingState(body);
        }
    }

    public void OnApplicationQuit()
    {
        InternalEditorLogger.Log("SocketIoManager : OnApplicationQuit");
        this.Close();
    }
    
    /// <summary>
    /// Closes and drops the client, then clears the verify callback; Emit-based calls need a new
    /// Connect afterwards.
    /// </summary>
    public void Close()
    {
        InternalEditorLogger.Log("SocketIoManager: Try close");

        if (client != null)
        {
            client.Close();
            client = null;
        }

        // A later Connect runs without checksum reports until SetVerifyFailedCallback is called
        // again.
        ClearVerifyFailedCallback();
    }

    #endregion


    #region Verify Callback

    public void SetVerifyFailedCallback(Action<string, string> onFailed)
    {
        this.onVerifyFailed = onFailed;
    }

    public void ClearVerifyFailedCallback()
    {
        if (onVerifyFailed == null)
            return;

        onVerifyFailed = null;
    }

    #endregion



    #region Authentication

    /// <summary>
    /// Gets a challenge through Authenticate2, derives the socket token and stores the query for
    /// Connect; onCompleted runs only on the 401/409 path because no onError is passed.
    /// </summary>
    public void Authenticate(Action onCompleted = null)
    {
        InternalEditorLogger.Log("Try Authenticate : " + url);

        var userId = GameController.Instance.user.id;

        // Client ID is the SHA-256 of the user ID text followed by ServerConfig.sharedSecret; e.g.
        // user 42 hashes "42" plus the secret.
        string client_id = Util.ToSha256(userId + ServerConfig.sharedSecret);
        InternalEditorLogger.Log("socket : clientID cerated=" + client_id);



        Authenticate2(
            url,
            client_id,
            userId,
            node_id,
            (string challenge) =>
            {
                InternalEditorLogger.Log(string.Format("sha256source : {0} + {1} + {2}", client_id, challenge, ServerConfig.sharedSecret));
                // The token hashes the client ID, the challenge from the response body and the
                // shared secret, concatenated in that order.
                string token = Util.ToSha256(client_id + challenge + ServerConfig.sharedSecret);

                string query = string.Format("?id={0}&token={1}&node_id={2}", client_id, token, node_id);
                authParameter = query;

                if (onCompleted != null)
                {
                    onCompleted();
                }
            }
        );
    }

    /// <summary>
    /// Statuses 401 and 409 are the success path and carry the challenge in the body; the callback
    /// result of false or true is handed to ZaldeTia.HTTP.
    /// </summary>
    static void Authenticate2(
        string host,
        string clientId,
        int userId,
        string nodeId,
        Action<string> onSuccess,
        Action<ZaldeTia.HTTP> onError = null)
    {
        // Example: host H, client ID C, user 42 and node N give PUT "H/li/C/42?node_id=N" with no
        // body.
        string url = string.Format("{0}/li/{1}/{2}?node_id={3}", host, clientId, userId, nodeId);
        ZaldeTia.HTTP.Request(
            new Uri(url),
            BestHTTP.HTTPMethods.Put,
            null,
            null,
            (ZaldeTia.HTTP http) =>
            {
                // A null response falls through to the error branch like any status other than 401
                // or 409.
                if (http.response != null && (http.response.StatusCode == 401 || http.response.StatusCode == 409))
                {
                    if (onSuccess != null)
                        onSuccess(http.response.DataAsText);

                    return false;
                }
                else
                {
                    if (onError != null)
                        onError(http);

                    return true;
                }
            });
    }
    #endregion



    #region JoinRoom

    void OnJoinRoom(NodeRoomRes res)
    {
        if (onJoinRoom != null)
        {
            onJoinRoom(res);
        }
    }

    void OnLeaveRoom(NodeRoomRes res)
    {
        res.roomId = committingRoomId;
        if (onLeaveRoom != null)
        {
            onLeaveRoom(res);
        }
    }

    public Action<NodeRoomRes> onJoinRoom;
    /// <summary>
    /// Emits put to "/pars/j/{roomId}" (room 7 gives "/pars/j/7"); on the main thread, 200 goes to
    /// onSuccess through OnJoinRoom and any other status to onError.
    /// </summary>
    public void JoinRoom(int roomId, Action<NodeRoomRes> onSuccess = null, Action<int> onError = null)
    {
        // Held in a shared field, so a second JoinRoom before the first reply replaces the first
        // success handler.
        this.onJoinRoom = onSuccess;
        // Set before the reply, so it holds the requested room even if the join fails.
        this.committingRoomId = roomId;
        Dictionary<string, string> entryData = new Dictionary<string, string>();
        entryData.Add("url", "/pars/j/" + roomId);
        entryData.Add("method", "put");
        client.Emit("put", entryData, string.Empty, (object obj) =>
        {
            Loom.DispatchToMainThread(() =>
            {
                var rawMessage = obj as JsonEncodedEventMessage;
                InternalEditorLogger.Log("socket.JoinRoomRes" + rawMessage.ToJsonString());
                var nodeJoinRoomRes = rawMessage.GetFirstArgAs<NodeRoomRes>();
                if (nodeJoinRoomRes.statusCode == 200)
                {
                    OnJoinRoom(nodeJoinRoomRes);
                }
                else if (onError != null)
                {
                    onError(nodeJoinRoomRes.statusCode);
                }
            });
        });
    }

    public Action<NodeRoomRes> onLeaveRoom;
    /// <summary>
    /// Leaves the room recorded by the latest JoinRoom; the reply reaches onSuccess through
    /// OnLeaveRoom with no status check.
    /// </summary>
    public void LeaveRoom(Action<NodeRoomRes> onSuccess = null)
    {
        this.onLeaveRoom = onSuccess;
        Dictionary<string, string> entryData = new Dictionary<string, string>();
        entryData.Add("url", "/pars/l/" + committingRoomId);
        entryData.Add("method", "put");
        client.Emit("put", entryData, string.Empty, (object obj) =>
        {
            Loom.DispatchToMainThread(() =>
            {
                var rawMessage = obj as JsonEncodedEventMessage;
                InternalEditorLogger.Log("socket.LeaveRoomRes : " + rawMessage.ToJsonString());
                var nodeJoinRoomRes = rawMessage.GetFirstArgAs<NodeRoomRes>();
                OnLeaveRoom(nodeJoinRoomRes);
            });
        });
    }

    /// <summary>
    /// Emits put to "/ring/j/{ring_id}" and passes any reply to onSuccess, with no status check and
    /// no change to committingRoomId.
    /// </summary>
    public void JointRing(string ring_id, Action<NodeRoomRes> onSuccess = null)
    {
        Dictionary<string, string> entryData = new Dictionary<string, string>();
        entryData.Add("url", "/ring/j/" + ring_id.ToString());
        entryData.Add("method", "put");
        client.Emit("put", entryData, string.Empty, (object obj) =>
        {
            Loom.DispatchToMainThread(() =>
            {
                var traffic = obj as JsonEncodedEventMessage;
                InternalEditorLogger.Log("socket.JointRingRes : " + traffic.ToJsonString());
                var joinRingRes = traffic.GetFirstArgAs<NodeRoomRes>();
                if (onSuccess != null)
                {
                    onSuccess(joinRingRes);
                }
            });
        });
    }
    #endregion



    #region Broadcast

    /// <summary>
    /// Computes the checksum that receivers recompute in OnUpdateFromNode; it clears
    /// payload.checksum, so callers assign the result back afterwards.
    /// </summary>
    string GetChecksum(string model, string verb, SyncPayload payload)
    {
        payload.checksum = null;
        var container = new BroadcastContainerLocal() { model = model, verb = verb, data = payload };
        string stringPayload = Newtonsoft.Json.JsonConvert.SerializeObject(container);

        // Encoded payloads are hashed inside a {"name":model,"args":[...]} wrapper after number
        // encoding; unencoded ones are hashed as the bare container JSON.
        if (this.EncodeRequired(payload))
        {
            stringPayload = SyncPayload.EncodeNumbers(@"{""name"":""" + model + @""",""args"":[" + stringPayload + @"]}");
        }

        return SyncPayload.GetChecksum(stringPayload);
    }

    /// <summary>
    /// Sets the checksum, posts the payload to the server, then echoes it locally through
    /// OnUpdateFromNode, so this client's subscribers get it without a round trip.
    /// </summary>
    public void BroadcastInRoom(string channel, SyncPayload payload)
    {
        // Must precede both sends so the remote post and the local echo carry the same checksum.
        payload.checksum = GetChecksum("room", "played", payload);

        this.BroadcastInRemoteRoom(channel, payload);
        this.BroadcastInLocalRoom(channel, payload);
    }

    /// <summary>
    /// Wraps the payload with url "/pars/b/{channel}", number-encodes it when EncodeRequired is
    /// true, and posts it; the acknowledgement is only logged.
    /// </summary>
    void BroadcastInRemoteRoom(string channel, object payload)
    {
        var container = new BroadcastContainerRemote();
        container.url = "/pars/b/" + channel;
        container.data = payload;
        string stringPayload = Newtonsoft.Json.JsonConvert.SerializeObject(container);

        if (this.EncodeRequired(payload))
        {
            stringPayload = SyncPayload.EncodeNumbers(stringPayload);
        }

        client.Emit("post", stringPayload, string.Empty, (object obj) =>
        {
            Loom.DispatchToMainThread(() =>
            {
                var rawMessage = obj as JsonEncodedEventMessage;
                InternalEditorLogger.Log("socket.BroadcastCustomDataRes : " + rawMessage.ToJsonString());
            });
        });
    }

    /// <summary>
    /// Builds a room/played container and feeds it to OnUpdateFromNode as a non-remote message, so
    /// the checksum check is skipped.
    /// </summary>
    void BroadcastInLocalRoom(string channel, object payload)
    {
        var container = new BroadcastContainerLocal();
        container.model = "room";
        container.verb = "played";
        container.data = payload;
        string stringPayload = Newtonsoft.Json.JsonConvert.SerializeObject(container);

        if (this.EncodeRequired(payload))
        {
            stringPayload = SyncPayload.EncodeNumbers(stringPayload);
        }

        var message = new EventMessage("post", stringPayload, null, null);
        this.OnUpdateFromNode(message, false);
    }

    /// <summary>
    /// Ring counterpart of BroadcastInRoom: checksum over a ring/played container, post to
    /// "/ring/b/{channel}", then a local echo.
    /// </summary>
    public void BroadcastInRing(string channel, SyncPayload payload)
    {
        payload.checksum = GetChecksum("ring", "played", payload);

        this.BroadcastInRemoteRing(channel, payload);
        this.BroadcastInLocalRing(channel, payload);
    }

    void BroadcastInRemoteRing(string channel, object payload)
    {
        var container = new BroadcastContainerRemote();
        container.url = "/ring/b/" + channel;
        container.data = payload;
        string stringPayload = Newtonsoft.Json.JsonConvert.SerializeObject(container);

        if (this.EncodeRequired(payload))
        {
            stringPayload = SyncPayload.EncodeNumbers(stringPayload);
        }

        client.Emit("post", stringPayload, string.Empty, (object obj) =>
        {
            Loom.DispatchToMainThread(() =>
            {
                var rawMessage = obj as JsonEncodedEventMessage;
                InternalEditorLogger.Log("socket.BroadcastCustomDataRes : " + rawMessage.ToJsonString());
            });
        });
    }

    void BroadcastInLocalRing(string channel, object payload)
    {
        var container = new BroadcastContainerLocal();
        container.model = "ring";
        container.verb = "played";
        container.data = payload;
        string stringPayload = Newtonsoft.Json.JsonConvert.SerializeObject(container);

        if (this.EncodeRequired(payload))
        {
            stringPayload = SyncPayload.EncodeNumbers(stringPayload);
        }

        var message = new EventMessage("post", stringPayload, null, null);
        this.OnUpdateFromNode(message, false);
    }

    /// <summary>
    /// Returns false only for the two party Data types and the matching-canceled Data type, which
    /// are sent without EncodeNumbers; anything else, null included, is encoded.
    /// </summary>
    bool EncodeRequired(object payloadData)
    {
        return !(
            payloadData is RoomUpdatedPartySync.Data ||
            payloadData is RingUpdatedPartySync.Data ||
            payloadData is RoomWaitingMatchingCanceledSync.Data
        );
    }
    #endregion



    #region Utility

    /// <summary>
    /// string.Compare returns nonzero for a null model or verb, so each of these tests returns
    /// false in that case.
    /// </summary>
    public static bool IsModel_Room(NodeSync nodeSync)
    {
        return string.Compare(nodeSync.model, "room") == 0;
    }

    public static bool IsModel_Ring(NodeSync nodeSync)
    {
        return string.Compare(nodeSync.model, "ring") == 0;
    }

    public static bool IsVerb_Started(NodeSync nodeSync)
    {
        return string.Compare(nodeSync.verb, "started") == 0;
    }

    public static bool IsVerb_Updated(NodeSync nodeSync)
    {
        return string.Compare(nodeSync.verb, "updated") == 0;
    }

    public static bool IsVerb_Played(NodeSync nodeSync)
    {
        return string.Compare(nodeSync.verb, "played") == 0;
    }

    public static bool IsVerb_Destroyed(NodeSync nodeSync)
    {
        return string.Compare(nodeSync.verb, "destroyed") == 0;
    }

    /// <summary>
    /// Prefixes the room ID with "nrm"; e.g. 12 gives "nrm12".
    /// </summary>
    public static string RoomIdToNodeId(int roomId)
    {
        return "nrm" + roomId;
    }

    #endregion





    /// <summary>
    /// Disabling the component closes the connection and clears the verify callback through Close.
    /// </summary>
    void OnDisable()
    {
        InternalEditorLogger.Log("SocketIoManager: Disable");
        Close();
    }
}
