/*
 * Shows a cut-in for the user's prefecture rank. Initialize fills the title and name labels, picks
 * a ribbon background and rank display from lastRank, and starts a 4-second timer. Taps on the
 * view remove it only after that timer has finished.
 */
using System.Collections;
using UnityEngine;

public class PrefectureRankCutInView : NavigationView
{
    private const float ANIMATION_WAITING_TIME = 4.0f;
    // 1位〜3位と4位以上で表示する、リボンの帯が変更になる仕様
    [SerializeField]
    private UILabel prefectureRankTitleLabel;
    [SerializeField]
    private UILabel prefectureNameLabel;
    [SerializeField]
    private UITexture rankBackgroundUITexture; // 背景画像
    [SerializeField]
    private Texture[] rankBackgroundTextures;
    [SerializeField]
    private GameObject rank1Texture;
    [SerializeField]
    private GameObject rank2Texture;
    [SerializeField]
    private GameObject rank3Texture;
    [SerializeField]
    private UILabel rank4Label;
    [SerializeField]
    private GameObject topRankEffect;

    private bool canTapNextView = false; //アニメーション再生が落ち着いたらview切り替えできるようにフラグ管理

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(int lastRank)
    {
        //都道府県順位タイトル設定
        string rankTitle = Localization.Format(LocalizationKey.PrefectureRankCutInTitle,
                                            SingletonMonoBehaviour<GameController>.Instance.user.mstPrefecture.name,
                                            lastRank
                                          );
        prefectureRankTitleLabel.text = rankTitle.ToString();

        //都道府県名設定
        prefectureNameLabel.text = SingletonMonoBehaviour<GameController>.Instance.user.mstPrefecture.name;

        //リボンのデザイン
        switch (lastRank)
        {
            // Ranks 1 to 3 use background textures 0 to 2 and show the top-rank effect. Any other
            // value, including 0 or negatives, uses texture 3 without the effect, so the array
            // needs four entries.
            case 1:
                rankBackgroundUITexture.mainTexture = rankBackgroundTextures[0];
                topRankEffect.SetActive(true);
                break;
            case 2:
                rankBackgroundUITexture.mainTexture = rankBackgroundTextures[1];
                topRankEffect.SetActive(true);
                break;
            case 3:
                rankBackgroundUITexture.mainTexture = rankBackgroundTextures[2];
                topRankEffect.SetActive(true);
                break;
            default:
                rankBackgroundUITexture.mainTexture = rankBackgroundTextures[3];
                topRankEffect.SetActive(false);
                break;
        }

        // 順位の画面表示
        rank1Texture.SetActive(lastRank == 1);
        rank2Texture.SetActive(lastRank == 2);
        rank3Texture.SetActive(lastRank == 3);
        // Ranks 4 to 47 use the numeric label. A value outside 1 to 47 shows no rank at all, and
        // the label text is set only when the label is active.
        rank4Label.gameObject.SetActive(4 <= lastRank && lastRank <= 47);
        if (rank4Label.gameObject.activeSelf)
        {
            rank4Label.text = Localization.Format(LocalizationKey.PrefectureRank, lastRank);
        }

        StartCoroutine(WaitAnimationEnd());
    }

    /// <summary>
    /// ViewControllerなのでUIのタップ判定
    /// </summary>
    public void OnTapView()
    {
        // Taps before WaitAnimationEnd sets the flag are ignored.
        if (canTapNextView)
        {
            Remove();
        }
    }

    /// <summary>
    /// UIアニメーションの再生完了待ってから、タップでView切り替えできるようにフラグ変更
    /// </summary>
    IEnumerator WaitAnimationEnd()
    {
        yield return new WaitForSeconds(ANIMATION_WAITING_TIME);
        canTapNextView = true;
    }
}
