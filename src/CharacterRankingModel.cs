/*
 * Fetches character ranking entries from the server and parses them into an array of this model.
 * Show requests the list for one character master id, and ShowPage adds a page number to the same
 * query. Both pass the parsed array to onSuccess, and on failure they call onError without passing
 * on the HTTP details.
 */
using System;
using ZaldeTia;
using UnityEngine;

public class CharacterRankingModel : BaseModel
{
    public int rank;
    public int score;
    public int user_id;
    public string name;
    /// <summary>
    /// Stored as a string here, unlike the int prefecture ids in other models.
    /// </summary>
    public string mst_prefecture_id;
    public int mst_character_id;
    public UserCharacterModel user_character;
    public int max_rank;
    public string code;

    public CharacterRankingModel() { }

    /// <summary>
    /// The id is appended straight after the equals sign, so the path becomes a query string: id 7
    /// with page 2 gives "/api/ranking_characters?mst_character_id=7&amp;page=2".
    /// </summary>
    protected static readonly string ResourcePath = "/api/ranking_characters?mst_character_id=";

    public static void Show(int charactermasterid, Action<CharacterRankingModel[]> onSuccess, Action onError)
    {
        Func<CharacterRankingModel[], bool> successCallback = delegate (CharacterRankingModel[] model) {
            if (onSuccess != null)
            {
                onSuccess(model);
            }
            return true;
        };
        Net.HTTP.GetAndParse<CharacterRankingModel[]>(
            path: ResourcePath + charactermasterid,
            param: null,
            onSuccess: successCallback,
            onError: delegate (HTTP http) {
                if (onError != null)
                {
                    onError();
                }
                return true;
            }
            );
    }

    public static void ShowPage(int charactermasterid, int rankingpage, Action<CharacterRankingModel[]> onSuccess, Action onError)
    {
        Func<CharacterRankingModel[], bool> successCallback = delegate (CharacterRankingModel[] model)
        {
            if (onSuccess != null)
            {
                onSuccess(model);
            }
            return true;
        };
        Net.HTTP.GetAndParse<CharacterRankingModel[]>(
            path: ResourcePath + charactermasterid + "&page=" + rankingpage,
            param: null,
            onSuccess: successCallback,
            onError: delegate (HTTP http)
            {
                if (onError != null)
                {
                    onError();
                }
                return true;
            }
            );
    }
}
