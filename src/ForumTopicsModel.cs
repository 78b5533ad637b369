/*
 * Requests the user's forum topics from the server as an array. Each entry holds a character
 * ranking topic and a list of active-rate topics. The parsed array or the HTTP response is passed
 * to whichever callback is non-null.
 */
using System;
using ZaldeTia;

public class ForumTopicsModel : BaseModel {
    private const string ResourcePath = "/api/users/own/forum_topics/";

    public TopCharacterModel character_ranking_topic;
    public CharacterActiveTopicModel[] character_active_rate_topic;

    public ForumTopicsModel() {}

    public static void GetTopics( Action<ForumTopicsModel[]> onSuccess, Action<HTTP> onError ) {
        Func<ForumTopicsModel[], bool> successCallback = delegate ( ForumTopicsModel[] model ) {
            if ( onSuccess != null ) {
                onSuccess( model );
            }
            return true;
        };

        Net.HTTP.GetAndParse<ForumTopicsModel[]>(
            path: ResourcePath + "/",
            param: null,
            onSuccess: successCallback,
            onError: delegate( HTTP response ) {
                if ( onError != null ) {
                    onError( response );
                }
                return true;
            }
            );
    }
}
