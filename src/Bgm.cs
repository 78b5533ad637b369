/*
 * Runs one persistent background-music player and one persistent sound-effect player. Each is a
 * singleton built in Awake around the AudioSource on its own object, with volume and mute loaded
 * from and saved to PlayerPrefs. BgmManager changes tracks by fading the current clip out and the
 * new one in, remembers the previous clip for PlayPrevBgm, and lowers its volume through a stack
 * of PushSuppression/PopSuppression calls. SeManager turns a list of delayed requests into a group
 * that a coroutine plays as one-shots on its single source. Each group takes the lowest free of 50
 * slots, and its volume falls geometrically with the slot number, so later overlapping groups play
 * quieter. EffectSeSystem plays a serialized request list through SeManager.instance on Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// BGM管理クラス
/// 
/// BGM用のオーディオソース１つのみで管理します。
/// クロスフェードなどの機能はありませんので、複数同時再生はしないようにしてください。
/// </summary>
public class BgmManager : MonoBehaviour
{
    /// <summary>
    /// Keys shared by LoadVolume and SaveVolume: the volume is stored as a float and mute as an
    /// int, 1 for true.
    /// </summary>
    public const string STORAGE_KEY_BGM_VOLUME = "BGM";
    public const string STORAGE_KEY_BGM_MUTE = "BgmMute";

    //対象のBGMまとめ(inspector上でセットする)
    public AudioClip[] bgms;


    // Bgm抑制によるフェードイン/フェードアウト秒数
    private static float QUICK_FADE_TIME = 0.3f;

    // 抑制前のボリューム
    private float volumeBeforeSuppressed = 0;

    // 抑制パラメータ
    private Stack suppressStack;

    #region properties

    /// <summary>
    /// 現在流れているBGMの名前を取得します
    /// </summary>
    /// <returns>再生中BGMの名前</returns>
    /// <exception cref="UnityEngine.UnityException">オーディオソースが有効に初期化されていない。
    /// ゲームを開始した最初のシーンでBgmManager.instanceにアクセスしてください。</exception>
    public string GetCurrentBgmName()
    {
        // BGMが再生されていないときnullを返す
        if (mAudio.clip == null)
        {
            // The clip is also null after Play was given a null clip, which is how SePlayer
            // silences the music.
            return null;
        }

        // BGMが再生されていた時、その名前を返す
        return mAudio.clip.name;
    }

    /// <summary>
    /// サウンドを設定/取得します
    /// </summary>
    /// <exception cref="UnityEngine.UnityException">オーディオソースが有効に初期化されていない。
    /// ゲームを開始した最初のシーンでBgmManager.instanceにアクセスしてください。</exception>
    /// <value>The sound volume.</value>
    private float mGlobalVolume = 1.0f;
    /// <summary>
    /// Kept apart from the source volume because fades and suppression rewrite mAudio.volume. Fade
    /// multiplies its ramp by this value every frame, so a change made mid-fade carries into the
    /// ramp.
    /// </summary>
    public float soundVolume {
        get {
            return mGlobalVolume;
        }
        set {
            mGlobalVolume = value;

            // Writes straight to the source, so it replaces any faded or suppressed level until
            // the next Fade or ChangeVolumeSmoothly frame writes again.
            mAudio.volume = value;
            // This is where a clip that Play(AudioClip) only assigned at volume 0.1 or below
            // starts. For example, at 0.05, Play(B) assigns B without playing it, and raising the
            // volume to 0.5 then starts B.
            if (value > 0.05f && !mAudio.isPlaying)
            {
                mAudio.Play();
            }
        }
    }

    /// <summary>
    /// ミュート設定
    /// </summary>
    /// <exception cref="UnityEngine.UnityException">オーディオソースが有効に初期化されていない。
    /// ゲームを開始した最初のシーンでBgmManager.instanceにアクセスしてください。</exception>
    /// <value><c>true</c> if is mute; otherwise, <c>false</c>.</value>
    private bool mMute = false;
    public bool isMute
    {
        get { return mMute; }
        set
        {
            mMute = value;
            // The field is what SaveVolume reads. Muting the source silences output without
            // stopping playback or fades.
            mAudio.mute = value;
        }
    }


    /// <summary>
    /// インスタンスを取得
    /// </summary>
    /// <exception cref="UnityEngine.UnityException">オーディオソースが有効に初期化されていない。ゲームを開始した最初のシーンでBgmManager.instanceにアクセスしてください。</exception>
    public static BgmManager instance { get; private set; }

    #region public method

    /// <summary>
    /// BGMを再生
    /// </summary>
    /// <param name="bgm">BGM名</param>
    public void Play(string bgm)
    {
        // The name-only form always fades and loops.
        Play(bgm, true, true);
    } // Play()


    /// <summary>
    /// BGM再生
    /// </summary>
    /// <param name="bgm">BGM名</param>
    /// <param name="fade">フェードするか</param>
    /// <param name="loop">ループするか</param>
    public void Play(string bgm, bool fade, bool loop)
    {
        //名称で検索
        AudioClip searchClip = System.Array.Find(bgms, c => c.name == bgm);

        // Array.Find returns the first clip whose name equals bgm exactly, or null when none does.
        if (searchClip != null)
        {
            Play(searchClip, fade, loop);
            return;
        }
        // An unknown name only logs. The current track keeps playing and mPrevBgm is untouched.
        Debug.LogWarning("none sound clip");

    }

    /// <summary>
    /// BGMを再生
    /// </summary>
    /// <param name="clip">Clip.</param>
    public void Play(AudioClip clip) {
        // Asking for the clip already assigned does nothing, so a repeated request neither
        // restarts nor re-fades the track.
        if (mAudio.clip != clip)
        {
            // Because PlayPrevBgm also comes through here, two calls in a row alternate. With A
            // playing, Play(B) sets prev to A; PlayPrevBgm then sets prev to B and fades back to
            // A.
            mPrevBgm = mAudio.clip;

            // Above 0.1 the change runs through Fade. Otherwise the clip is only assigned without
            // Play and stays silent until the soundVolume setter restarts the source above 0.05.
            if (soundVolume > 0.1f)
            {
                StartCoroutine(Fade(clip));
            }
            else
            {
                mAudio.clip = clip;
            }
        }
    } // PlayBGM()

    /// <summary>
    /// BGM再生
    /// </summary>
    /// <param name="clip">Clip.</param>
    /// <param name="fade">フェードするか</param>
    /// <param name="loop">ループするか</param>
    public void Play(AudioClip clip, bool fade, bool loop)
    {
        // Recorded here for the non-fading path, which bypasses Play(AudioClip). On the fading
        // path, Play(AudioClip) records the same clip again.
        mPrevBgm = mAudio.clip;

        // Fade sets loop to true before starting the new clip, so loop=false only takes effect
        // when fade is false.
        mAudio.loop = loop;
        if (fade) {
            Play(clip);
        }
        else
        {
            // The clip is swapped and played at once, even when it is the current clip, which
            // restarts it. The volume is reset to soundVolume, replacing any suppressed level.
            mAudio.clip = clip;
            mAudio.volume = soundVolume;
            mAudio.Play();
        }
    } // PlayBGM()

    /// <summary>
    /// 直前に鳴っていたBGMを再生
    /// </summary>
    public void PlayPrevBgm()
    {
        // If mPrevBgm is null while a clip is set, this fades the music out to no clip.
        Play(mPrevBgm);
    } // PlayPrevBgm()


    /// <summary>
    /// 保存されている音量設定を読み込みます
    /// </summary>
    public void LoadVolume()
    {
		// Defaults to 0.7 when nothing was saved. The values go through the setters so the source
		// follows, which needs mAudio to be assigned first.
		soundVolume = PlayerPrefs.GetFloat(STORAGE_KEY_BGM_VOLUME, 0.7f);
		isMute      = PlayerPrefs.GetInt(STORAGE_KEY_BGM_MUTE, 0) == 1;
    } // LoadVolume()

    /// <summary>
    /// 音量設定を保存する
    /// </summary>
    public void SaveVolume()
    {
		// Written through PlayerPrefs under the keys LoadVolume reads.
		PlayerPrefs.SetFloat(STORAGE_KEY_BGM_VOLUME, soundVolume);
		PlayerPrefs.SetInt(STORAGE_KEY_BGM_MUTE, isMute ? 1 : 0);
    } // SaveVolume()


    #endregion // ! public

    #region private method

    private void Awake()
    {
        // The first instance becomes the singleton and survives scene loads. Any later copy
        // destroys its whole GameObject and never assigns mAudio or the stack.
        if (BgmManager.instance == null)
        {
            BgmManager.instance = this;

            DontDestroyOnLoad(this.gameObject);

            // Must come before LoadVolume, whose setters write to this source. It is taken from
            // the same GameObject.
            mAudio = GetComponent<AudioSource>();
            LoadVolume();

            suppressStack = new Stack();
        }
        else
        {
            GameObject.Destroy(this.gameObject);
        }
    } // Awake()

    // 音楽の変更のフェードイン・アウトする
    private IEnumerator Fade(AudioClip clip)
    {
        // t is the fade level, going 1 to 0 and back to 1. Each frame subtracts the real seconds
        // since the previous frame divided by fadeTime, so with fadeTime 1 the fade-out takes
        // about 0.95 s whatever Time.timeScale is.
        float t = 1;
        float time = Time.realtimeSinceStartup;

        // フェードアウト
        while (t > 0.05f)
        {
            t -= (Time.realtimeSinceStartup - time) / fadeTime;
            time = Time.realtimeSinceStartup;
            // Scaling by soundVolume means the ramp follows the current setting and ignores any
            // suppression in effect.
            mAudio.volume = t * soundVolume;
            yield return 0;
        }

        // The swap happens at the bottom of the fade-out. A null clip leaves the source with
        // nothing to play.
        mAudio.clip = clip;
        mAudio.loop = true;
        mAudio.Play();

        // time is not reset, so the first fade-in step counts only the time since the last
        // fade-out frame.
        t = 0;

        // フェードイン
        while (t < 1)
        {
            // Clamped so the last step lands exactly on soundVolume and ends the loop. At 60 fps
            // with fadeTime 1, each step adds about 0.017.
            t = Mathf.Min(1, t + (Time.realtimeSinceStartup - time) / fadeTime);
            time = Time.realtimeSinceStartup;
            mAudio.volume = t * soundVolume;
            yield return 0;
        }
    } // Fade()

    // フェードイン/フェードアウトの時間
    private float fadeTime = 1.0f;
    // BGM管理用のオーディオソース
    private AudioSource mAudio;

    // 1つ前に再生されていたBGM
    private AudioClip mPrevBgm;

    // アプリのポーズで一時停止したか
    private bool pausedByApp = false;

    // 抑制解除中のコルーチン
    private Coroutine revertCoroutine;


    /// <summary>
    /// サウンドを抑制する (ダッキング対応)
    /// </summary>
    /// <param name="scale">抑制率(0～1を設定)</param>
    public void PushSuppression(float scale)
    {
        // 最初の要素の時は抑制率を適用させる
        if (revertCoroutine != null)
        {
            // A push during the fade back stops it and ducks again from the pre-suppression volume.
            StopCoroutine(revertCoroutine);
            revertCoroutine = null;
            // Removes the entry the stopped restore would have popped, so the Push below leaves
            // exactly one entry.
            suppressStack.Pop();
            // Lowers from the saved original, not from the half-restored level. With original 0.8
            // and scale 0.5 the target is 0.4, even if the restore had reached 0.6.
            StartCoroutine(ChangeVolumeSmoothly(volumeBeforeSuppressed * scale));
        }
        else if (suppressStack.Count == 0)
        {
            // Only a push onto an empty stack changes the volume. Later pushes store a scale that
            // is never read, so nested suppression stays at the first scale; from 0.8, Push(0.5)
            // fades to 0.4. StartCoroutine runs ApplySuppression to its first yield at once, so
            // the original volume is saved during this call.
            StartCoroutine(ApplySuppression(mAudio.volume * scale));
        }

        suppressStack.Push(scale);
    }

    /// <summary>
    /// Push(0.5), Push(0.2), Pop leaves one entry and keeps the volume lowered. A second Pop fades
    /// back to the saved volume over 0.3 s and only then empties the stack.
    /// </summary>
    public void PopSuppression()
    {
        // 要素がない場合は実行しない
        if (suppressStack.Count == 0)
        {
            return;
        }

        // 要素が1つの時は抑制解除する
        if (suppressStack.Count == 1)
        {
            // The last pop leaves the entry on the stack until the restore finishes, so a push
            // during the fade back stops the restore and ducks again.
            revertCoroutine = StartCoroutine(RevertSuppression(volumeBeforeSuppressed));
        }
        else//上記以外は要素を削除する
        {
            suppressStack.Pop();
        }
    }

    private IEnumerator ApplySuppression(float targetVolume)
    {
        // Read from the live source, which may be partway through a Fade. The last PopSuppression
        // restores this value.
        volumeBeforeSuppressed = mAudio.volume;

        // ボリュームの変更処理（抑制適用）
        yield return StartCoroutine(ChangeVolumeSmoothly(targetVolume));
    }

    private IEnumerator RevertSuppression(float targetVolume)
    {
        // ボリュームの変更処理（抑制解除）
        yield return StartCoroutine(ChangeVolumeSmoothly(targetVolume));

        suppressStack.Pop();
        revertCoroutine = null;
    }

    /// <summary>
    /// ボリュームを滑らかに変更する
    /// </summary>
    /// <param name="targetVolume"></param>
    /// <returns></returns>
    private IEnumerator ChangeVolumeSmoothly(float targetVolume)
    {
        // Linear ramp over QUICK_FADE_TIME real seconds: volume = target − diff × (1 − progress).
        // From 0.8 to 0.4, diff is −0.4, and at 0.15 s progress 0.5 gives 0.6.
        float volumeDiff = targetVolume - mAudio.volume;
        float startTime = Time.realtimeSinceStartup;

        // Computed before the loop so the first frame writes the starting volume.
        var progress = (Time.realtimeSinceStartup - startTime) / QUICK_FADE_TIME;
        while (progress < 0.95f)
        {
            mAudio.volume = targetVolume - volumeDiff * (1 - progress);
            yield return 0;

            progress = (Time.realtimeSinceStartup - startTime) / QUICK_FADE_TIME;
        }

        // The loop stops at 95% and this snaps to the exact target, since frame times rarely land
        // on 0.3 s.
        mAudio.volume = targetVolume;
    }

    /// <summary>
    /// ポーズ状態に変わったらポーズ処理を動作させる
    /// </summary>
    /// <param name="pause"></param>
    private void OnApplicationPause(bool pause)
    {
        // A duplicate that destroyed itself in Awake never assigned mAudio, so it stops here.
        if (mAudio == null)
        {
            return;
        }

        // 再生していないときは処理しない
        if (pause && !mAudio.isPlaying)
        {
            return;
        }

        // Only a source that is currently playing gets paused, and only a source paused here is
        // resumed.
        if (pause)
        {
            mAudio.Pause();
            // Only this flag lets the resume branch call Play, so the app resuming never starts
            // music it did not pause.
            pausedByApp = true;
        }
        else if (pausedByApp)
        {
            pausedByApp = false;
            mAudio.Play();
        }
    }

    #endregion // private

    #endregion // ! properties
} // class BgmManager

/// <summary>
/// SE管理クラス
/// 
/// 
/// AudioSourceをこのスクリプトのゲームオブジェクトにアタッチしてください
/// 
/// SEは登録した順に再生番号が0から番号が割り振られています
/// seManager.Play(1)とすることで2番目に登録したseが再生されます
/// シーンごとに使うSEは変えるのが普通ですから、シーンごとに再生番号を整理する...なんてこともあるでしょう
/// 再生番号が決定したらenumなりconstで命名すると分かりやすいでしょう
/// </summary>
public class EffectSeSystem : MonoBehaviour {
    [SerializeField]
    private SeManager.SeRequest[] requests;
    private string playId = string.Empty;

    /// <summary>
    /// With no requests nothing plays and playId stays empty, which StopSound ignores because no
    /// group is stored under an empty key.
    /// </summary>
    private void Start() {
        if (requests != null && requests.Length > 0) {
            playId = SeManager.instance.PlaySound(requests);
        }
    }

    public void Stop(bool soundStop = true) {
        // With soundStop true this also stops the shared SE source, cutting every sound on it, not
        // only this group's.
        SeManager.instance.StopSound(playId, soundStop);
    }
}

/// <summary>
/// SEマネージャ
/// </summary>
public class SeManager : MonoBehaviour {
    /// <summary>
    /// Each value is used directly as an index into ses, so the inspector array must hold clips in
    /// this numeric order. none and any value at or past ses.Length are treated as no sound.
    /// </summary>
    public enum SeType
    {
        none = -1,

        // System用が0-29
        #region system se(0-29)
        se_ui_yes = 0,
        se_ui_no = 1,
        se_ui_error = 2,
        se_ui_gauge_down = 3,
        se_field_foot = 4,
        se_field_arrow = 5,
        se_field_shoot = 6,
        se_field_wall = 7,
        se_attack_combo_skill = 8,
        se_attack_body = 9,
        se_attack_gate_hit = 10,
        se_attack_smash_skill = 11,
        se_item_coin = 12,
        se_item_treasure = 13,
        se_battle_step = 14,
        se_battle_defeat = 15,
        se_battle_restoration = 16,
        se_attack_gate_break = 17,
        se_battle_turn = 18,
        se_battle_leader_skill = 19,
        se_battle_treasure = 20,
        se_skill_start_ok = 21,
        se_skill_start_go = 22,
        se_skill_start_cancel = 23,
        se_kyouka_gousei = 24,
        se_kyouka_gousei_complete = 25,
        se_kyouka_gousei_success = 26,
        se_shinka_gousei = 27,
        _dummy_0028 = 28,
        se_tamashii_kyoumei = 29,
        #endregion
        
        // 未使用 30-31 
        _dummy_0030 = 30,
        _dummy_0031 = 31,

        se_gacha_haishutsu = 32,

        // ギミック 33-45
        #region gimmick(33-45)
        se_combo_skill_explosion = 33,
        se_combo_skill_rock = 34,
        se_combo_skill_water = 35,
        se_combo_skill_lazer = 36,
        se_combo_skill_fire_ball = 37,
        se_combo_skill_fire_arrow = 38,
        se_combo_skill_energy_gun = 39,
        se_combo_skill_missile = 40,
        se_combo_skill_magic_gun = 41,
		se_bafu = 42,
		se_debafu = 43,
        se_hissatsuwaza_cutin = 44,
        se_gimmick_break_ori = 45,
        #endregion
        
        // DB-SE 46-49
        #region db se(46-49)
        se_gimmick_break_landmine = 46,
        se_gimmick_touch_fire = 47,
        se_gimmick_break_wood_box = 48,
        se_gimmick_break_grass = 49,
        #endregion


        // ギミック 50-58
        #region gimmick(50-58)
        se_gimmick_touch_amarsh = 50,
        se_gimmick_touch_ice = 51,
        se_gimmick_touch_wind = 52,
        se_gimmick_touch_pillar = 53,
        se_gimmick_touch_pillar_141226 = 54,
        se_gimmick_touch_jin_secchi = 55,
        se_gimmick_touch_jin_shoushitsu = 56,
        se_flame = 57,
        se_water = 58,
        #endregion
        _dummy_0059 = 59,
        
        // コンボスキル 60-73
        #region combo skill(60-73)
        se_plant = 60,
        se_thunder = 61,
        se_blast_wind = 62,
        se_quake = 63,
        se_light = 64,
        se_dark = 65,
        _dummy_0066 = 66,
        se_arrow = 67,
        _dummy_0068 = 68,
        _dummy_0069 = 69,
        se_twirl = 70,
        _dummy_0071 = 71,
        se_moji = 72,
        se_matsuri = 73,
        #endregion


        _dummy_0074 = 74,

        se_restration = 75,
        se_swipe = 76,

        // 77-157 from DB-SE
        #region DBSE
        MonsDeath = 77,
        Break = 78,
        Charge = 79,
        Cure = 80,
        Drag = 81,
        FillGauge1 = 82,
        GameOver = 83,
        GetDown = 84,
        Hit = 85,
        Hit2 = 86,
        Shot = 87,
        SkillCutIn = 88,
        StageClear = 89,
        Steps_5_La = 90,
        se_ui_gauge_up = 91,
        Jingle1_stage_clear = 92,
        Jingle2_shinka_kanryou = 93,
        Jingle3_tamashino_kyoumei_kanryou = 94,
        Jingle4_level_up = 95,
        Jingle5_skill_level_UP = 96,
        Jingle6_stage_clear_failure = 97,

        SK_Arrow = 98,
        SK_BonusMap = 99,
        SK_Bowling = 100,
        SK_Break = 101,
        SK_BurstCircleEffect1 = 102,
        SK_BurstCircleEffect2 = 103,
        SK_Cancel = 104,
        SK_Charge = 105,
        SK_Coin = 106,
        SK_Combo = 107,
        SK_Countup = 108,
        SK_Cure = 109,
        SK_Destroy1 = 110,
        SK_Destroy2 = 111,
        SK_Destroy3 = 112,
        SK_Drag = 113,
        SK_Explode = 114,
        SK_FillGauge1 = 115,
        SK_FillGauge2 = 116,
        SK_Gacha1 = 117,
        SK_Gacha2 = 118,
        SK_GetDown = 119,
        SK_Growl = 120,
        SK_Gun = 121,
        SK_Hit = 122,
        SK_Hit2 = 123,
        SK_Hit3 = 124,
        SK_HitBurst1 = 125,
        SK_HitBurst2 = 126,
        SK_HolyLight = 127,
        SK_Icon = 128,
        SK_Impact = 129,
        SK_Invincible = 130,
        SK_MonsDeath = 131,
        SK_Mushroom = 132,
        SK_ShootBurst1 = 133,
        SK_ShootBurst2 = 134,
        SK_Shot = 135,
        SK_ShotB = 136,
        SK_ShotC = 137,
        SK_SkillA = 138,
        SK_SkillCutIn = 139,
        SK_Stamp = 140,
        SK_Star = 141,
        SK_Steps_0_Do = 142,
        SK_Steps_1_Re = 143,
        SK_Steps_2_Mi = 144,
        SK_Steps_3_Fa = 145,
        SK_Steps_4_Sol = 146,
        SK_Steps_5_La = 147,
        SK_Steps_6_Ti = 148,
        SK_StrikeReward = 149,
        SK_Tambourine = 150,
        SK_Tap = 151,
        SK_Tap2 = 152,
        SK_Tornado = 153,
        SK_TreasureBox = 154,
        SK_Tree = 155,
        SK_Wall = 156,
        SK_Water = 157,
        #endregion

        se_ice_a = 158,
        se_ice_b = 159,
        se_katana_a = 160,
        se_katana_b = 161,
        se_katana_c = 162,
        se_gun_a = 163,
        se_gun_b = 164,
        se_dish_a = 165,
        se_dish_b = 166,
        se_hime_a = 167,
        se_hime_b = 168,
        se_tsume_a = 169,
        se_tsume_b = 170,
        se_poison_all = 171,
        se_thunder_storm_all = 172,
        se_impact_all = 173,
        se_sword_hit_continuous = 174,
        se_bow = 175,
        se_spider = 176,
        se_impact = 177,
        se_dispel = 178,
        se_curse = 179,
        se_seal = 180,
        se_penetrate = 181,
        se_cure = 182,
        se_comeback = 183,
        se_gim_appearance_Jin = 184,
        se_gim_appearance_fire_smoke = 185,
        se_gim_appearance_Nobi_loop = 186,
        se_warp = 187,
        se_thunder_combo_laserbeam = 188,
        se_bow_combo_laserbeam = 189,
        se_princess_koto = 190,
        se_princess_fan_open = 191,
        se_festival_combo_laserbeam = 192,
        se_plant_combo_bullet = 193,
		se_ui_gauge_down_new = 194,
        se_gacha_mawasu_01 = 195,
        se_gacha_mawasu_02 = 196,
        se_gacha_mawasu_03 = 197,
        se_gacha_mawasu_fusuma = 198,
        Jingle7_StepClearDialog = 199,
        se_ui_cry_of_triumph_hanabi = 200,
        se_ui_cry_of_triumph_light = 201,
        se_ui_cry_of_triumph = 202,
        se_tamashii_kyoumei_d = 203,
    }

    #region SE node
    /// <summary>
    /// One PlaySound call in flight. order is its volume slot, reserveCount counts requests not yet
    /// played, and remainPlaySeconds counts down the longest played clip. Update removes the group
    /// when both reach zero.
    /// </summary>
    private class SeGroup {
        public int order;
        public List<SeRequest> reqList;
        public int reserveCount;
        public float masterVolume;
        public float remainPlaySeconds;
        public Coroutine coroutine;

        public SeGroup(int order, List<SeRequest> reqList, float masterVolume) {
            this.order = order;
            this.reqList = reqList;
            reserveCount = this.reqList.Count;
            this.masterVolume = masterVolume;
        }
    }
    #endregion

    #region public
    /// <summary>
    /// Keys shared by LoadVolume and SaveVolume; mute is stored as 1 or 0.
    /// </summary>
    public const string STORAGE_KEY_SE_VOLUME = "SE";
    public const string STORAGE_KEY_SE_MUTE = "SeMute";

    public static SeManager instance { get; private set; }

    public AudioClip[] ses;
    #endregion
    #region private
    // グローバルボリューム値
    private float mGlobalVolume = 1.0f;

    // ミュートフラグ
    private bool mMute = false;

    // サウンドとなるオーディオソース
    private AudioSource mAudio;

    // ループSE再生前の元の音量
    private float suspendVolume = 1.0f;

    // 再生中のSE群
    private Dictionary<string, SeGroup> playGroups = new Dictionary<string, SeGroup>();

    // 再生リクエストの最大数
    private const int maxPlayCount = 50;

    // 初期音量値
    private const float initVolume = 1.0f;

    // 同時再生SE数から音量を求める際に使う減衰率
    private float attenuate;

    // 同時再生SE数 d
    private const float d = 7.0f;
    #endregion


    /// <summary>
    /// SE再生要求情報
    /// </summary>
    [System.Serializable]
    public class SeRequest
    {
        public SeType seType;
        public float delay;
        public float volume;
        /// <summary>
        /// True uses volume as given. False multiplies it by the group's master volume.
        /// </summary>
        public bool fixedVolume;

        public SeRequest(SeType seType, float delay, float volume, bool fixedVolume) {
            this.seType = seType;
            this.delay = delay;
            this.volume = volume;
            this.fixedVolume = fixedVolume;
        }
    }


    /// <summary>
    /// サウンド音量を設定／取得する
    /// </summary>
    public float soundVolume {
        get {
            return mGlobalVolume;
        }
        set {
            mGlobalVolume = value;

            // Every one-shot is scaled by the source volume, so this acts as the global SE level.
            // PlayLoop changes it while a loop plays.
            mAudio.volume = value;
            if (value > 0.05f && !mAudio.isPlaying) {
                mAudio.Play();
            }
        }
    }

    /// <summary>
    /// ミュート設定
    /// </summary>
    /// <value><c>true</c> if is mute; otherwise, <c>false</c>.</value>
    public bool isMute {
        get { return mMute; }
        set {
            mMute = value;
            mAudio.mute = value;
        }
    }

    /// <summary>
    /// 引数のクリップをSEとして再生する
    /// </summary>
    /// <param name="type">SEのタイプ</param>
    /// <param name="delay">再生までの時間</param>
    /// <param name="volume">再生時ボリューム</param>
    /// <param name="fixedVolume">falseの場合はマスターの再生数から判断した音量を掛け合わせる</param>
    public string PlaySound(SeType type, float delay = 0.0f, float volume = 1.0f, bool fixedVolume = false) {
        // The single-request form also goes through the group path, so it takes an id and a volume
        // slot.
        return PlaySound(new SeRequest[] { new SeRequest(type, delay, volume, fixedVolume) });
    }

    /// <summary>
    /// SEのリクエストを再生する
    /// </summary>
    public string PlaySound(SeRequest[] requests) {
        // A copy, so removing and sorting leave the caller's array, such as EffectSeSystem's
        // serialized one, as it was.
        var reqList = new List<SeRequest>(requests);
        // If nothing is left after the filter, the call returns an empty id and plays nothing.
        reqList.RemoveAll(r => ((int)r.seType >= ses.Length || r.seType == SeType.none));
        if (reqList.Count <= 0) {
            return string.Empty;
        }

        // delayでソートしておく
        reqList.Sort((l, r) => {
            // Ascending by delay, so PlaySoundRoutine only waits the gap between neighbours.
            float di = l.delay - r.delay;
            if (di > 0) {
                return 1;
            } else if (di < 0) {
                return -1;
            }
            return 0;
        });

        // playIdを作る
        string playId = GeneratePlayId(reqList);
        // An identical request list already playing gives the same id, which then loses its first
        // character until unused. A second identical call gets the first id without its leading
        // character, and a third without two.
        while (playGroups.ContainsKey(playId)) {
            if (playId.Length > 0) {
                playId = playId.Substring(1);
            } else {
                break;
            }
        }
        // Reached when trimming runs down to the empty string.
        if (string.IsNullOrEmpty(playId)) {
            return string.Empty;
        }

        // 最大数まで使っているなら再生しない
        int order = FindUnusedOrder();
        // All 50 slots are held by live groups, so the request is dropped.
        if (order < 0) {
            return string.Empty;
        }

        // 順序からグループ内のマスター音量を決定
        float masterVolume = AdjustMasterVolume(order);

        // group新規作成
        var group = new SeGroup(order, reqList, masterVolume);
        // StartCoroutine runs the routine to its first yield at once, so delay-0 requests play
        // before the group is added below. The coroutine is kept so StopSound can cancel pending
        // requests.
        group.coroutine = StartCoroutine(PlaySoundRoutine(group));
        playGroups.Add(playId, group);

        return playId;
    }

    /// <summary>
    /// 再生要求リストに従ってSEを再生する
    /// </summary>
    private IEnumerator PlaySoundRoutine(SeGroup group) {
        for (int reqIndex = 0; reqIndex < group.reqList.Count; reqIndex++) {
            var request = group.reqList[reqIndex];
            // Delays count from the group's start, not from the previous sound. Delays 0, 0.2 and
            // 0.5 wait 0, 0.2 and 0.3 s.
            float preWait = reqIndex > 0 ? group.reqList[reqIndex - 1].delay : 0.0f;
            float waitSeconds = request.delay - preWait;

            float elapsedTime = 0.0f;
            // Counts scaled Time.deltaTime, so delays stretch with Time.timeScale and never end
            // while it is 0, unlike the music fades.
            while (elapsedTime < waitSeconds) {
                yield return null;
                elapsedTime += Time.deltaTime;
            }

            AudioClip clip = ses[(int)request.seType];
            // Volume 1 in slot order 2 plays at attenuate², about 0.73 if attenuate is near 0.857.
            float volume = request.fixedVolume ? request.volume : request.volume * group.masterVolume;
            Play(clip, volume);
            // Counted even when nothing sounded, so the group can still finish.
            group.reserveCount--;
            if (clip != null) {
                // Takes the larger of the time left and the new clip's length, so the group lives
                // until its longest sound could end.
                group.remainPlaySeconds = Mathf.Max(group.remainPlaySeconds, clip.length);
            }
        }

        yield break;
    }

    private AudioSource Play(AudioClip clip, float volume) {
        if (clip == null) {
            return null;
        }

        // マスターボリュームはオーディオソースの音量で適用される
        if (volume * soundVolume > 0.01f) {
            mAudio.PlayOneShot(clip, volume);
            return mAudio;
        }

        return null;
    }

    private string GeneratePlayId(List<SeRequest> reqList) {
        string str = string.Empty;
        foreach (var req in reqList) {
            // Built from each sorted request's delay, enum name and volume. fixedVolume is left
            // out, so lists differing only there share an id and fall to the trimming in
            // PlaySound.
            str += "playId:" + req.delay + req.seType + req.volume;
        }

        // The id is whatever Util.ToSha256 returns for this text.
        return Util.ToSha256(str);
    }

    /// <summary>
    /// ループするSEを再生する
    /// </summary>
    /// <param name="type">SEのタイプ</param>
    /// <param name="volume">再生時ボリューム</param>
    public void PlaySoundLoop(SeType type, float volume = 1.0f) {
        if (ses.Length <= (int)type || type == SeType.none) {
            return;
        }

        AudioClip clip = ses[(int)type];
        PlayLoop(clip, volume);
    }

    private AudioSource PlayLoop(AudioClip se, float volume) {
        if (se == null) {
            return null;
        }

        // A second loop request while one plays throws, since the loop holds the shared source's
        // clip.
        if (mAudio.isPlaying && mAudio.loop) {
            throw new UnityException("SeManager: Though it playing loop se, sent a loop request.");
        }

        // suspendVolume keeps the global level for Stop to restore. While the loop plays, the
        // source volume is volume × soundVolume, which also scales every one-shot: soundVolume 1
        // with loop volume 0.5 halves all effects until Stop.
        if (volume > 0.01f) {
            suspendVolume = soundVolume;

            mAudio.volume = volume * soundVolume;
            mAudio.loop = true;
            mAudio.clip = se;
            // The loop is not registered in playGroups, so only StopSound with soundStop true, or
            // the parameterless overload, ends it.
            mAudio.Play();

            return mAudio;
        }

        return null;
    }

    /// <summary>
    /// SEを再生停止する
    /// </summary>
    /// <param name="playId">停止したいgroup</param>
    /// <param name="soundStop">audiosourceの再生状態を直す(Loop化に対応しつつ、既に停止されている再生を止めないようにするため)</param>
    public void StopSound(string playId, bool soundStop = true) {
        // Unknown ids return quietly. Update removes finished groups, so an id can expire before
        // it is stopped.
        if (!playGroups.ContainsKey(playId)) {
            return;
        }

        var group = playGroups[playId];
        if (group.coroutine != null) {
            // Cancels requests still waiting on their delay.
            StopCoroutine(group.coroutine);
        }
        playGroups.Remove(playId);

        // The source is shared, so Stop cuts every sound on it, including other groups' one-shots
        // and any loop. Passing false leaves them playing.
        if (soundStop) {
            Stop();
        }
    }

    /// <summary>
    /// SE再生停止
    /// </summary>
    public void StopSound() {
        foreach (var pair in playGroups) {
            if (pair.Value.coroutine != null) {
                StopCoroutine(pair.Value.coroutine);
            }
        }
        // Frees every slot, so the next PlaySound starts at order 0 with full master volume.
        playGroups.Clear();

        Stop();
    }

    private void Stop() {
        bool isLoop = false;
        // Read before mAudio.Stop, after which isPlaying is false.
        if (mAudio.isPlaying && mAudio.loop) {
            isLoop = true;
        }

        mAudio.Stop();

        if (isLoop) {
            // Restores the level saved by PlayLoop. A source used only for one-shots keeps its
            // volume.
            mAudio.volume = suspendVolume;
        }

        mAudio.loop = false;
        mAudio.clip = null;
    }

    /// <summary>
    /// 保存されている音量設定を読み込みます
    /// </summary>
    public void LoadVolume() {
		// Defaults to initVolume when nothing was saved. The setters need mAudio, so Awake calls
		// this after GetComponent.
		soundVolume = PlayerPrefs.GetFloat(STORAGE_KEY_SE_VOLUME, initVolume);
		isMute      = PlayerPrefs.GetInt(STORAGE_KEY_SE_MUTE, 0) == 1;
    }

    /// <summary>
    /// 音量設定を保存する
    /// </summary>
    public void SaveVolume() {
		PlayerPrefs.SetFloat(STORAGE_KEY_SE_VOLUME, soundVolume);
		PlayerPrefs.SetInt(STORAGE_KEY_SE_MUTE, isMute ? 1 : 0);
    }

    #region MonoBehaviour
    private void Awake() {
        if (SeManager.instance == null) {
            SeManager.instance = this;

            DontDestroyOnLoad(this.gameObject);

            mAudio = GetComponent<AudioSource>();
            LoadVolume();
            // attenuate must be set before the first PlaySound, since AdjustMasterVolume raises it
            // to the slot number.
            InitializeAttenuate();
        } else {
            Destroy(this.gameObject);
        }
    } // Awake()

    private void Update() {
        // Keys are collected first because removing from a Dictionary while enumerating it throws.
        // Each removal frees a slot for FindUnusedOrder.
        var removeKeys = new List<string>();
        foreach (var pair in playGroups) {
            var group = pair.Value;
            // Scaled time, matching PlaySoundRoutine's delays.
            group.remainPlaySeconds -= Time.deltaTime;
            if (group.remainPlaySeconds <= 0 && group.reserveCount <= 0) {
                removeKeys.Add(pair.Key);
            }
        }

        foreach (var key in removeKeys) {
            playGroups.Remove(key);
        }
    }
    #endregion

    #region 減衰率
    private void InitializeAttenuate() {
        attenuate = CalculateAttenuateRate();
    }

    /// <summary>
    /// 減衰率を計算する
    /// </summary>
    /// <returns></returns>
    private float CalculateAttenuateRate() {
        // Finds p such that the 50 slot volumes 1, p, …, p⁴⁹ sum to d = 7, via the geometric sum
        // (1 − pⁿ)/(1 − p); the second lambda is the first one's derivative. The root is near
        // 0.857, where p⁵⁰ is almost 0 and 1/(1 − p) = 7.
        float n = maxPlayCount;
        return Util.NewtonMethod((float p) => {
            return (1.0f - Mathf.Pow(p, n)) / (1.0f - p) - d;
        }, (float p) => {
            var deno = (1.0f - p);
            var num = (1.0f - Mathf.Pow(p, n));
            return -(n * Mathf.Pow(p, n - 1f) / deno) + (num / deno / deno);
        }, 0.9f, 100);
    }

    private int FindUnusedOrder() {
        int order = -1;
        // Returns the lowest slot from 0 to 49 held by no live group, so freed low slots are
        // reused first, or −1 when all are taken.
        for (int i = 0; i < maxPlayCount; i++) {
            bool isUsing = false;
            foreach (var group in playGroups.Values) {
                if (group.order == i) {
                    isUsing = true;
                    break;
                }
            }
            if (!isUsing) {
                order = i;
                break;
            }
        }

        return order;
    }

    private float AdjustMasterVolume(int order) {
        // Each slot adds one factor of attenuate: order 0 gives 1.0, order 1 about 0.86, and order
        // 2 about 0.73.
        float masterVolume = initVolume * Mathf.Pow(attenuate, order);
        return Mathf.Min(masterVolume, 1.0f);
    }
    #endregion

} // class SeManager
