/*
 * Wraps the invitation API at "/api/user_invitations/own". GetAll reads the current invitation
 * records, and SendInvitation posts a friend code; both take optional callbacks. In both methods
 * the error handler returns false whether or not onError is set.
 */
using System;
using UnityEngine;

public class UserInvitationModel : BaseModel {

	private static String RequestResourcePath = "/api/user_invitations/own";

	public int cluster_id;
	public int from_user_id;
	public int to_user_id;
	public String to_vendor_id;

    /// <summary>
    /// get 招待ステータスを取得します
    /// </summary>
    /// <param name="onSuccess">成功時のコールバック</param>
    /// <param name="onError">失敗時のコールバック</param>
    public static void GetAll( Action<UserInvitationModel[]> onSuccess = null, Action<ZaldeTia.HTTP> onError = null )
    {
        // リクエスト
        Func<UserInvitationModel[], bool> success = userInvitations =>
        {
            if (onSuccess != null) onSuccess( userInvitations );
            return true;
        };
        // The fourth argument is null, so no separate conflict handler is registered.
        Net.HTTP.GetAndParse<UserInvitationModel[]>( UserInvitationModel.RequestResourcePath, null, success, null, error => {
            if( onError != null ) onError( error );
            return false;
        } );
    }

    /// <summary>
    /// post 招待します（フレンドコードを送信します）
    /// </summary>
    /// <param name="code">フレンドコード</param>
    /// <param name="onSuccess">成功時のコールバック</param>
    /// <param name="onError">失敗時のコールバック</param>
    public static void SendInvitation( String code, Action<Boolean> onSuccess = null, Action<ZaldeTia.HTTP> onError = null )
    {
        WWWForm arguments = new WWWForm();
        // The friend code is the only form field sent.
        arguments.AddField( "code", code );

        // リクエスト
        Func<ZaldeTia.HTTP, bool> error = http =>
        {
            if (onError != null) onError(http);
            return false;
        };
        // The response body is parsed as a Boolean and passed straight to onSuccess.
        Net.HTTP.PostAndParse<Boolean>( RequestResourcePath, arguments, success => {
            if( onSuccess != null ) onSuccess( success );
            return true;
        }, null, error );
    }
}
