/*
 * Extends the friend entry with the friend-request API: sending a request, listing requests sent
 * and received, and accepting, rejecting or cancelling one by request ID. Each call wraps the
 * caller's optional delegates into the handlers Net.HTTP takes, and only sending and accepting
 * take a conflict delegate. Error handlers return false when the caller supplied onError and true
 * otherwise. ParseMyPageFriendRequestModel builds requests from positional rows, and
 * FindRequestingFriendByID looks a user up in the outgoing list cached on GameController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UserFriendRequestModel : UserFriendModel {
        private const string ResourcePath = "/api/user_friend_requests/own";
        private const string RequestingListResourcePath = "/api/user_friend_requests/own/request";
        private const string RequestReceivingListResourcePath = "/api/user_friend_requests/own/receive";
        /// <summary>
        /// The {0} in these three paths is filled with the request ID through string.Format, so
        /// request 12 accepts at "/api/user_friend_requests/own/12/accept".
        /// </summary>
        private const string RequestAcceptResourcePath = "/api/user_friend_requests/own/{0}/accept";
        private const string RequestRejectResourcePath = "/api/user_friend_requests/own/{0}/reject";
        private const string RequestCancelResourcePath = "/api/user_friend_requests/own/{0}/cancel";

        /// <summary>
        /// postユーザ友達申請
        /// </summary>
        /// <param name="onSuccess">成功時のコールバック</param>
        /// <param name="onConflict">409エラー時のコールバック</param>
        /// <param name="onError">その他エラー時のコールバック</param>
        public static void Request(int userId, Action<UserFriendRequestModel> onSuccess, Action<string> onConflict, Action<ZaldeTia.HTTP> onError)
        {
                // 引数セット
                WWWForm arguments = new WWWForm();
                // A new request targets a user ID, whereas accept, reject and cancel take a
                // request ID.
                arguments.AddField("user_id", userId);
                // リクエスト
                Net.HTTP.PostAndParse<UserFriendRequestModel>(UserFriendRequestModel.ResourcePath, arguments, (requestFriend) => {
                        if (onSuccess != null) onSuccess(requestFriend);
                        // 成功
                        return true;
                }, (text) => {
                        // Receives the response text for the conflict case in the doc comment;
                        // unlike the other handlers, this one returns nothing.
                        if (onConflict != null) onConflict(text);
                        return;
                }, (response) => {
                        // Returns false once onError has taken the response, and true when no
                        // handler was given.
                        if (onError != null) {
                                onError(response);
                                return false;
                        }
                        return true;
                });
        }

        /// <summary>
        /// Requests sent by the current user. It matches ShowReceivingRequestList except for the
        /// path.
        /// </summary>
        public static void ShowRequestingList(Action<UserFriendRequestModel[]> onSuccess, Action<ZaldeTia.HTTP> onError)
        {
                // リクエスト
                Func<UserFriendRequestModel[], bool> success = requestingList => {
                        if (onSuccess != null) onSuccess(requestingList);
                        return true;
                };
                Net.HTTP.GetAndParse<UserFriendRequestModel[]>(UserFriendRequestModel.RequestingListResourcePath, null, success, null, response => {
                        if (onError != null) {
                                onError(response);
                                return false;
                        }
                        return true;
                });
        }
        /// <summary>
        /// Requests received from other users.
        /// </summary>
        public static void ShowReceivingRequestList(Action<UserFriendRequestModel[]> onSuccess, Action<ZaldeTia.HTTP> onError)
        {
                // リクエスト
                Func<UserFriendRequestModel[], bool> success = receivingRequestList => {
                        if (onSuccess != null) onSuccess(receivingRequestList);
                        return true;
                };
                Net.HTTP.GetAndParse<UserFriendRequestModel[]>(UserFriendRequestModel.RequestReceivingListResourcePath, null, success, null, response => {
                        if (onError != null) {
                                onError(response);
                                return false;
                        }
                        return true;
                });
        }
        public static void AcceptRequest( int requestId, Action<UserFriendRequestModel> onSuccess, Action<string> onConflict, Action<ZaldeTia.HTTP> onError ) {

                // フレンドリクエストの承認
                string resourcePath = string.Format( UserFriendRequestModel.RequestAcceptResourcePath, requestId );
                Func<UserFriendRequestModel, bool> success = acceptedFriend => {
                        if( onSuccess != null ) onSuccess( acceptedFriend );
                        // 成功
                        return true;
                };
                // Accepting is a PUT with no form body; the request ID travels only in the path.
                // Conflict text goes to onConflict, as in Request.
                Net.HTTP.PutAndParse<UserFriendRequestModel>( resourcePath, null, success, conflict => {
                        if( onConflict != null ) onConflict( conflict );
                        return;
                }, response => {
                        if( onError != null ) {
                                onError( response );
                                return false;
                        }
                        return true;
                } );
        }

        /// <summary>
        /// Unlike AcceptRequest, this takes no conflict delegate and passes null in its place.
        /// </summary>
        public static void RejectRequest( int requestId, Action<UserFriendRequestModel> onSuccess, Action<ZaldeTia.HTTP> onError ) {

                // フレンドリクエストの拒否
                string resourcePath = string.Format( UserFriendRequestModel.RequestRejectResourcePath, requestId );
                Func<UserFriendRequestModel, bool> success = rejectedRequest => {
                        if( onSuccess != null ) onSuccess( rejectedRequest );
                        return true;
                };
                Net.HTTP.PutAndParse<UserFriendRequestModel>( resourcePath, null, success, null, response => {
                        if( onError != null ) {
                                onError( response );
                                return false;
                        }
                        return true;
                } );
        }

        /// <summary>
        /// Same shape as RejectRequest, differing only in the cancel path.
        /// </summary>
        public static void CancelRequest( int requestId, Action<UserFriendRequestModel> onSuccess, Action<ZaldeTia.HTTP> onError ) {

                // フレンドリクエストのキャンセル
                string resourcePath = string.Format( UserFriendRequestModel.RequestCancelResourcePath, requestId );
                Func<UserFriendRequestModel, bool> success = canceledRequest => {
                        if( onSuccess != null ) onSuccess( canceledRequest );
                        return true;
                };
                Net.HTTP.PutAndParse<UserFriendRequestModel>( resourcePath, null, success, null, response => {
                        if( onError != null ) {
                                onError( response );
                                return false;
                        }
                        return true;
                } );
        }

        /// <summary>
        /// マイページでの友人リクエストリストの更新で使用する
        /// </summary>
        public static List<UserFriendRequestModel> ParseMyPageFriendRequestModel( object[][] data )
        {
                // These rows differ from friend rows: index 0 is the request's own id and each
                // later column shifts by one (1 user ID through 9 created). There is no bond level
                // column, so bond_level stays 0.
                List<UserFriendRequestModel> parseData = new List<UserFriendRequestModel>();
                foreach( object[] obj in data )
                {
                        UserFriendRequestModel item = new UserFriendRequestModel();
                        // The id field is declared neither here nor in UserFriendModel, so it is
                        // the one inherited from BaseModel.
                        item.id = int.Parse( obj[0].ToString() );
                        item.user_id = int.Parse( obj[1].ToString() );
                        item.code = obj[2].ToString();
                        item.mst_prefecture_id = int.Parse( obj[3].ToString() );
                        item.level = int.Parse( obj[4].ToString() );
                        item.name = obj[5].ToString();
                        item.ring_rank = int.Parse( obj[6].ToString() );
                        item.leader_character = UserCharacterModel.ParseMyPageFriendLeaderModel( obj[7] );
                        item.logined_at = obj[8].ToString();
                        item.created_at = obj[9].ToString();
                        parseData.Add( item );
                }
                return parseData;
        }

        /// <summary>
        /// フレンドリクエスト中のリストからIDで取得する
        /// </summary>
        /// <param name="userId">User identifier.</param>
        public static UserFriendRequestModel FindRequestingFriendByID( int userId )
        {
                // Matches by user_id in the requesting list, so callers pass a user ID, not a
                // request ID.
                return SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting
                        .Find( friend => friend.user_id == userId );
        }
}
