/*
 * Represents a friend entry and wraps the friend-list API. ShowAll fetches the user's own friend
 * list, RemoveRequest deletes a friend by user ID, and FindByID searches the friend list cached on
 * GameController. ParseMyPageFriendModel builds entries from positional arrays, so the column
 * order must match the source rows. Timestamp strings are parsed only when read, and LastLoginAt
 * turns the gap since the last login into a localized relative phrase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UserFriendModel : BaseModel {
        private const string ResourcePath = "/api/user_friends/own";
        private const string UserFriendDetailResourcePath = "/api/user_friends/{0}";
        private const string RemovetResourcePath = "/api/user_friends/own/remove";
        public int user_id;
        public int mst_prefecture_id;
        public int level;
        public string name;
        public int ring_rank;
        public int bond_level;
        public UserCharacterModel leader_character;
        /// <summary>
        /// Kept as a raw string; loginedAt parses it on every read, so an empty or malformed value
        /// makes DateTime.Parse throw there and in LastLoginAt.
        /// </summary>
        public string logined_at;
        public string code;
        public string created_at;

        // 最終ログイン日時
        public DateTime loginedAt {
                get {
                        return DateTime.Parse( logined_at );
                }
        }
        // 友達登録日時
        public DateTime createdAt {
                get {
                        if( !string.IsNullOrEmpty( created_at ) ) {
                                return DateTime.Parse( created_at );
                        } else {
                                // A null or empty created_at reports the current local time
                                // instead of throwing.
                                return DateTime.Now;
                        }
                }
        }
        public MstPrefecture mstPrefecture {
                get {
                        return MstPrefecture.FindByID( mst_prefecture_id );
                }
        }
        // ログイン表記
        public string LastLoginAt {
                get {
                        return RelativeTimeCalculate();
                }
        }

        /// <summary>
        /// getユーザ友達リスト
        /// </summary>
        /// <param name="onSuccess">On success.</param>
        /// <param name="onError">On error.</param>
        public static void ShowAll( Action<UserFriendModel[]> onSuccess, Action<ZaldeTia.HTTP> onError )
        {
                // リクエスト
                Func<UserFriendModel[], bool> success = friends => {
                        if( onSuccess != null ) onSuccess( friends );
                        return true;
                };
                // The fourth argument is null. Any error response is forwarded to onError, and the
                // handler returns true whether or not onError is set.
                Net.HTTP.GetAndParse<UserFriendModel[]>( UserFriendModel.ResourcePath, null, success, null, response => {
                        if( onError != null ) onError( response );
                        return true;
                });
        }

        /// <summary>
        /// マイページでの友人リストで使用する
        /// </summary>
        public static List<UserFriendModel> ParseMyPageFriendModel( object[][] data )
        {
                // Each row is positional: 0 user ID, 1 code, 2 prefecture ID, 3 level, 4 name, 5
                // ring rank, 6 leader character data, 7 last login, 8 created, 9 bond level. A
                // shorter row throws IndexOutOfRangeException, and a null cell throws at ToString.
                List<UserFriendModel> parseData = new List<UserFriendModel>();
                foreach( object[] obj in data )
                {
                        UserFriendModel item = new UserFriendModel();
                        // int.Parse reads the cell's text, so a non-integer value throws
                        // FormatException and aborts the whole list.
                        item.user_id = int.Parse( obj[0].ToString() );
                        item.code = obj[1].ToString();
                        item.mst_prefecture_id = int.Parse( obj[2].ToString() );
                        item.level = int.Parse( obj[3].ToString() );
                        item.name = obj[4].ToString();
                        item.ring_rank = int.Parse( obj[5].ToString() );
                        item.leader_character = UserCharacterModel.ParseMyPageFriendLeaderModel( obj[6] );
                        item.logined_at = obj[7].ToString();
                        item.created_at = obj[8].ToString();
                        item.bond_level = int.Parse( obj[9].ToString() );
                        parseData.Add( item );
                }
                return parseData;
        }

        /// <summary>
        /// Sends user_id as a form field on a DELETE. The error handler returns onError's own
        /// result when one is given and true otherwise, so the caller decides that value.
        /// </summary>
        public static void RemoveRequest( int userId, Action onSuccess, Func<ZaldeTia.HTTP, bool> onError )
        {
                WWWForm arguments = new WWWForm();
                arguments.AddField("user_id", userId);

                Func<ZaldeTia.HTTP, bool> error = response => {
                        if (onError != null)
                                return onError(response);
                        return true;
                };

                Net.HTTP.Delete(UserFriendModel.RemovetResourcePath, arguments, response => {
                        if (onSuccess != null) onSuccess();
                        return true;
                }, null, error);
        }

        /// <summary>
        /// ユーザフレンドリストからIDで取得する
        /// </summary>
        /// <param name="userId">User identifier.</param>
        public static UserFriendModel FindByID( int userId )
        {
                // Matches on user_id, the friend's user, not on the record's own id.
                return SingletonMonoBehaviour<GameController>.Instance.userFriends
                        .Find( friend => friend.user_id == userId );
        }

        private string RelativeTimeCalculate()
        {
                // The tick difference gives the time elapsed since the last login; delta takes its
                // absolute value so the thresholds below compare magnitude only.
                TimeSpan ts = new TimeSpan( DateTime.Now.Ticks - loginedAt.Ticks );
                double delta = Math.Abs( ts.TotalSeconds );

                // The thresholds step from seconds up to years. For example, 30 s gives SecondsAgo
                // with 30, 90 s gives OneMinuteAgo, and 3000 s passes 45*60 = 2700 and gives
                // OneHourAgo.
                if( delta < 60 )
                {
                        if( ts.Seconds == 1 )
                        {
                                return Localization.Format( LocalizationKey.LastLoginOneSecondAgo );
                        }
                        else
                        {
                                return Localization.Format( LocalizationKey.LastLoginSecondsAgo, ts.Seconds );
                        }
                }
                if( delta < 120 )
                {
                        return Localization.Format( LocalizationKey.LastLoginOneMinuteAgo );
                }
                // ts.Minutes is only the minutes component, but below 45 minutes it equals the
                // whole count; 600 s gives 10.
                if( delta < 45 * 60 )
                {
                        return Localization.Format( LocalizationKey.LastLoginMinutesAgo, ts.Minutes );
                }
                if( delta < 90 * 60 )
                {
                        return Localization.Format( LocalizationKey.LastLoginOneHourAgo );
                }
                // Exactly 90 minutes (5400 s) fails the check above and lands here with ts.Hours =
                // 1, so it reads as HoursAgo with 1.
                if( delta < 24 * 60 * 60 )
                {
                        return Localization.Format( LocalizationKey.LastLoginHoursAgo, ts.Hours );
                }
                if( delta < 48 * 60 * 60 )
                {
                        return Localization.Format( LocalizationKey.LastLoginYesterday );
                }
                // From 48 hours up to 30 days the Days component is shown; 3.5 days gives 3.
                if( delta < 30 * 24 * 60 * 60 )
                {
                        return Localization.Format( LocalizationKey.LastLoginDaysAgo, ts.Days );
                }
                // 12*30 days = 360 days marks the switch to years.
                if( delta < 12 * 30 * 24 * 60 * 60 )
                {
                        // Months are counted in 30-day blocks, so 45 days floors to 1 and shows
                        // LastMonth, while 95 days gives 3.
                        int months = Convert.ToInt32( Math.Floor( (double)ts.Days / 30 ) );
                        if( months <= 1 )
                        {
                                return Localization.Format( LocalizationKey.LastLoginLastMonth );
                        }
                        else
                        {
                                return Localization.Format( LocalizationKey.LastLoginMonthsAgo, months );
                        }
                }
                else
                {
                        // Years are counted in 365-day blocks, so anything from 360 to 729 days
                        // floors to 0 or 1 and shows OneYearAgo; 800 days gives 2.
                        int years = Convert.ToInt32( Math.Floor( (double)ts.Days / 365 ) );
                        if( years <= 1 )
                        {
                                return Localization.Format( LocalizationKey.LastLoginOneYearAgo );
                        }
                        else
                        {
                                return Localization.Format( LocalizationKey.LastLoginYearsAgo, years );
                        }
                }
        }
}
