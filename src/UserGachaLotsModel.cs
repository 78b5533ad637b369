/*
 * Sends a gacha draw and holds its results: one array of results per draw, plus one reward entry
 * per draw. PostUserGachaLots posts the gacha ID to the own endpoint. The two factories build the
 * same shape, one from tutorial status data and one from dummy values.
 */
using System;
using UnityEngine;

[System.Serializable]
public class UserGachaLotsModel : BaseModel {
	public GachaResultModel[][] gacha_results;
	public UserRewardReceiveModel[] gacha_extras;

	private static readonly string ResourcePath = "/api/user_gacha_lots";

	/// <summary>
	/// ガチャを引く
	/// </summary>
	public static void PostUserGachaLots(int mstGachaId, int count, Action<UserGachaLotsModel> onSuccess, Action<ZaldeTia.HTTP> onError) {
		// 引数セット
		WWWForm arguments = new WWWForm();
		arguments.AddField("mst_gacha_id", mstGachaId);

        // APIリクエスト
        Func<ZaldeTia.HTTP, bool> error = (http) =>
            {
                // Calls onError first when it is set, then returns false for status 409 and true
                // for any other status, regardless of onError.
                if( onError != null )
                {
                    onError( http );
                }
                // HTTPステータスコードが409ならfalseを返す
                if( http.response.StatusCode == 409 )
                {
                    return false;
                }
                return true;
            };

        // Posts to "/api/user_gacha_lots/own"; the fourth argument, null, leaves the conflict slot
        // unset.
        Net.HTTP.PostAndParse<UserGachaLotsModel>( ResourcePath + "/own", arguments, model => {
			if (onSuccess != null) onSuccess(model);
			return true;
		}, null, error);
	}

	public static UserGachaLotsModel CreateModelForTutorialModel(UserTutorialStatusModel tutorialModel) {
		return new UserGachaLotsModel() {
			gacha_results = tutorialModel.gacha_results,
			gacha_extras = tutorialModel.gacha_extras,
		};
	}


	/// <summary>
	/// テスト用にダミーモデルを作成する
	/// </summary>
	public static UserGachaLotsModel CreateInstanceForTest() {
		UserGachaLotsModel model = new UserGachaLotsModel();

		// ガチャインスタンス
		model.gacha_results = new GachaResultModel[3][];
		// The dummy data has 3 draws of 2 results each. All results come from the first character
		// in the user's list, so that list needs at least one entry. Each draw gets 100 zeni and 5
		// free diamonds.
		model.gacha_extras = new UserRewardReceiveModel[3];

		// 3回ガチャロジック
		for(int i = 0; i < 3; i++) {
			// 3回ガチャの各回の結果
			model.gacha_results[i] = new GachaResultModel[2];
			for(int j = 0; j < 2; j++) {
				model.gacha_results[i][j] = GachaResultModel.CreateInstanceForTest(
					SingletonMonoBehaviour<GameController>.Instance.user.characters[0]);
			}
			// 3回ガチャの各回の特典結果
			model.gacha_extras[i] = new UserRewardReceiveModel();
			model.gacha_extras[i].zeni = 100;
			model.gacha_extras[i].free_diamond = 5;
		}

		return model;
	}
}
