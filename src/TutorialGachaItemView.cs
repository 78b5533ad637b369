/*
 * Tutorial gacha panel. Initialize shows the banner named by the first tutorial master row. The
 * draw button runs a coroutine that saves checkpoint 3, stores the returned gacha lots on
 * GameController, reloads the user's characters and then completes one tutorial step.
 */
using UnityEngine;
using System.Collections;

public class TutorialGachaItemView : ViewController
{
    [SerializeField] private UITexture bannerTexture;


    public void Initialize()
    {
        int bannerImageName = Mst.Instance.mstTutorials[0].gacha_banner_id;
        StartCoroutine(BannerUtil.LoadBannerTexture(BannerType.Gacha, bannerImageName, (tex) => 
        {
            this.bannerTexture.mainTexture = tex;
        }));
    }
    
    public void OnClickDrawButton()
    {
        StartCoroutine(DrawTutorialGacha(() =>
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.CompleteOneTutorialStep();
        }));
    }

    private IEnumerator DrawTutorialGacha(System.Action onComplete)
    {
        bool isComplete = false;
        bool isError = false;

        // Blocks other input during the two server calls; each error path releases the lock before
        // stopping.
        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);

        // check point 3 APIを呼ぶ
        UserTutorialStatusModel.Update(TutorialManager.TutorialState.CHECK_POINT_3, null, null, null,
        (model) =>
        {
            var gachaLots = UserGachaLotsModel.CreateModelForTutorialModel(model);
            SingletonMonoBehaviour<GameController>.Instance.userGachaLots = gachaLots;

            isComplete = true;
        },
        (error) =>
        {
            isError = true;
            return false;
        });
        // Polls each frame until either callback fires. On error the coroutine stops without
        // calling onComplete, so the tutorial step is not completed.
        while (!isComplete && !isError) { yield return null; }
        if (isError)
        {
            SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
            yield break;
        }

        // キャラ一覧再読み込み
        isComplete = false;
        SingletonMonoBehaviour<GameController>.Instance.user.ReloadUserCharacters((models) => 
        {
            isComplete = true;
        }, (_) => 
        {
            isError = true;

            return true;
        });
        // Same wait-and-stop pattern as the first call; onComplete runs only when both calls
        // succeed.
        while (!isComplete && !isError) { yield return null; }
        if (isError)
        {
            SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
            yield break;
        }
        
        onComplete();
    }
}
