/// <summary>
/// ユーザ切断メッセージデータ
/// </summary>
public class UserDisconnectMessageData
{
	public enum Kind
	{
		DisconnectHost,		// 挑戦者切断
		DisconnectGuest,	// 救援者切断
		GiveupHost,			// 挑戦者放棄
	}
	/// <summary>
	/// The kind decides which ids are meaningful; only DisconnectGuest sets both leaveUserID and
	/// takeoverUserID.
	/// </summary>
	public Kind kind;
	public int leaveUserID;		// 切断したユーザ
	public int takeoverUserID;	// 引き継いだユーザ

	// 挑戦者が切断
	public static UserDisconnectMessageData CreateDataofDisconnectHost(int hostUserID)
	{
		// takeoverUserID stays 0 here; the view reads it only for DisconnectGuest.
		UserDisconnectMessageData data = new UserDisconnectMessageData ();
		data.kind = UserDisconnectMessageData.Kind.DisconnectHost;
		data.leaveUserID = hostUserID;
		return data;
	}

	// 挑戦者が放棄
	public static UserDisconnectMessageData CreateDataofGiveupHost(int hostUserID)
	{
		// As with a host disconnect, only the leaving user's id is set.
		UserDisconnectMessageData data = new UserDisconnectMessageData ();
		data.kind = UserDisconnectMessageData.Kind.GiveupHost;
		data.leaveUserID = hostUserID;
		return data;
	}

	// 救援者が切断し引き継ぎがあった
	public static UserDisconnectMessageData CreateDataofDisconnectGuest(int leaveUserID, int takeoverUserID)
	{
		// Both ids are set, because the message names the user who left and the user who took
		// over.
		UserDisconnectMessageData data = new UserDisconnectMessageData ();
		data.kind = UserDisconnectMessageData.Kind.DisconnectGuest;
		data.leaveUserID = leaveUserID;
		data.takeoverUserID = takeoverUserID;
		return data;
	}
}
