/*
 * Runs the end-of-run screen for Japan stages, for both a clear and a game over, plus a separate
 * result flow after black-knight stages. ShowWindow resets the per-run flags, saves battle and
 * player data, and starts a coroutine that reveals the clear, no-item and coin bonuses one by one,
 * sends the total to the ranking and labels the two option buttons. The title button shares to
 * Twitter after a clear or a black-knight fight and otherwise plays an ad; the retry button plays
 * an ad. The ad callback only stores its result, Update acts on it, and SwitchScene then resets
 * all Japan stage data and loads the game scene for a retry or the title otherwise.
 */
using com.norriria.gameworks;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

public class ClearWindowJpController : MonoBehaviour {

    // クリア画面
    [SerializeField]
    private GameObject clearWindowJp;

    // クリアウィンドウのイメージ
    [SerializeField]
    private Image clearWindowImage;

    // 結果のテキスト
    [SerializeField]
    private Text textResult;

    // 解説テキスト
    [SerializeField]
    private Text textDescription;

    // ボーナステキスト
    [SerializeField]
    private Text textBonus;

    // 合計見出し
    [SerializeField]
    private Text textTotal;

    // OK/Cancelのボタン
    [SerializeField]
    private GameObject optionButtonScreen;

    // OKボタンテキスト
    [SerializeField]
    private Text textButtonYesJp;

    // Cancelボタンテキスト
    [SerializeField]
    private Text textButtonNoJp;


    /// <summary>
    /// The fields below drive the loading screen shown while an ad video plays.
    /// </summary>
    [Header("広告関連")]
    // ローディング画面
    [SerializeField]
    private GameObject lockScreenForPurchase;

    // ローディング画面の見出し
    [SerializeField]
    private Text textLockScreen;

    // ローディング画面のメッセージ
    [SerializeField]
    private Text textLockScreenMessage;

    // ローディング画面のイメージ
    [SerializeField]
    private Image imageLockScreen;

    // 再生完了時の動画マネージャーのコールバック先
    [SerializeField]
    private AdManager adManager;
    /// <summary>
    /// Set by OnCallbackInterstitialAd and read in Update, which clears isAdCallback before calling
    /// CheckCallbackResult so that each callback is handled once.
    /// </summary>
    private bool isAdCallback = false;
    private bool isAdCallbackResult = false;

    // メッセージ表示用のNormalEvent
    [SerializeField]
    private NormalEvent _NormalEvent;

    // ステージデータステータス
    [SerializeField]
    private StageDataStatus _StageDataStatus;

    // アイテムボタン
    [SerializeField]
    private UnityEngine.UI.Button buttonItem;

    // ステータスボタン
    [SerializeField]
    private UnityEngine.UI.Button buttonStatus;

    
    // 結果表示の色(成功)
    [Header("結果表示の色(成功)")]
    [SerializeField]
    private Color colorResult = Color.yellow;

    // 結果表示の色(失敗)
    [Header("結果表示の色(失敗)")]
    [SerializeField]
    private Color colorResultFailed = Color.gray;

    // ボーナスの色
    [Header("ボーナスの色")]
    [SerializeField]
    private Color colorBonus = Color.green;

    // 背景色(クリア時)
    [Header("クリア時の背景色")]
    [SerializeField]
    private Color colorClearBG = Color.blue;

    // 背景色(ゲームオーバー時)
    [Header("ゲームオーバー時の背景色")]
    [SerializeField]
    private Color colorGameOverBG = Color.red;

    // ボーナスを表示していくウェイト
    [Header("ボーナスを表示していくウェイト")]
    [SerializeField]
    private float intervalBonusPrint = 0.75f;

    // 死亡から、ゲームオーバー画面を表示するまでの間
    [Header("死亡から、ゲームオーバー画面を表示するまでの間")]
    [SerializeField]
    private float intervalShowGameOver = 2.5f;

    // フェードインさせる背景の透明度
    [SerializeField]
    private float fadeColorAlpha = 0.7f;

    // エラーを表示する場合のウェイト
    [SerializeField]
    private float intervalErrorMsg = 1.5f;

    // 読み込み中のイメージを回転させる単位
    [SerializeField]
    private float rotateImageAngle = 2.0f;

    // メッセージを表示する場合のウェイト
    [SerializeField]
    private float intervalMessage = 3.0f;

    // メッセージを表示する場合のウェイト（暗黒騎士）
    [SerializeField]
    private float intervalBlackKnightMessage = 2.5f;

    // プレイヤーデータ
    private PlayerData playerData;
    /// <summary>
    /// Singletons are cached once in Awake and used by the display and button code.
    /// </summary>
    private SoundManager soundManager;
    private FadeWindowController fadeWindowController;
    private BattleEvent battleEvent;

    // ボタンが押下済みかどうか
    private bool isButtonSelected;

    // ゲームをクリアしているかどうか
    private bool isClear;

    // 再開フラグ
    private bool isRetry;

    void Awake() {
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();
        fadeWindowController = FadeWindowController.GetInstance();
        battleEvent = BattleEvent.GetInstance();
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update ()
    {
        // While the lock screen is up, the loading image turns by rotateImageAngle degrees about
        // the Y axis each frame, so its speed follows the frame rate.
        if (lockScreenForPurchase.activeSelf)
        {
            RotateImageForPurchasing();
        }

        // The ad result is acted on here rather than inside the callback, so the UI and scene
        // changes run from Update.
        if (isAdCallback) {
            isAdCallback = false;
            CheckCallbackResult(isAdCallbackResult);
        }
    }

    // クリア時の表示
    public void ShowClear() {
        ShowWindow();
    }

    // ゲームオーバー時の表示
    public void ShowGameOver() {
        // Passing false also plays the game-over sound and selects the game-over background and
        // texts.
        ShowWindow(false);
    }

    // 日本ステージ用終了画面の表示
    // @param isClear   ゲームをクリアしているかどうか
    private void ShowWindow(bool isClear = true) {
        // フラグ設定.
		this.isClear = isClear;
        // These flags are reset on every show so that a previous result or button press does not
        // carry over.
        this.isRetry = false;
        this.isButtonSelected = false;

        // BGM再生中の場合は停止.
        soundManager.StopBGM();

        if (!isClear) {
            // ゲームオーバー
            soundManager.PlaySE(SoundManager.SE.Gameover);
        }

        // Black-knight stages skip the bonus screen; ShowWindowForBlackKnight does its own saving
        // and rewires the battle buttons instead.
        if (playerData.IsBlackKnightStage()) {
            // 暗黒戦士.
            StartCoroutine(this.ShowWindowForBlackKnight());
            return;
        }

        // ウィンドウ背景色
        this.clearWindowImage.color = isClear ? this.colorClearBG : this.colorGameOverBG;

        // バトルイベントの情報を記録
        BattleEvent.GetInstance().Save(true);

        // プレイヤーデータの情報を記録
        playerData.Save(true, true);

        // オプションボタン類を表示
        optionButtonScreen.SetActive(true);

        // ボタンのテキスト
        this.textButtonYesJp.text = string.Empty;
        // Button labels, the total and the bonus text are blanked so nothing stale shows while the
        // coroutine reveals the results; they are filled in at its end.
        this.textButtonNoJp.text = string.Empty;

        // 見出し
        this.textTotal.text = string.Empty;

        // ボーナステキスト
        this.textBonus.text = string.Empty;

        // ウィンドウを表示した際の演出開始
        StartCoroutine(this.ShowResultWindow());
    }

    // 結果の見出しの整形
    private string GetResultText(string result, bool isSuccess) {
        // Wraps the text in bold and a color tag, using colorResult on success and
        // colorResultFailed otherwise.
        return Lib.GetStringWithColorTag(
                "<b>" + result + "</b>",
                isSuccess ? this.colorResult : this.colorResultFailed);
    }

    // 獲得ボーナス文章の整形
    private string GetBonusPointText(int bonus) {
        // For a bonus of 1000 this gives a bold "Bonus 1000pt" in colorBonus.
        return Lib.GetStringWithColorTag(
                "<b>Bonus " + bonus + "pt</b>",
                this.colorBonus);
    }

    // 背景の透明度を設定
    private void SetColorFade(float alpha) {
        // Sets the touch-cancel panel's image to black with the given alpha.
        _NormalEvent.ToutchCancelPanel.GetComponent<Image>().color = new Color(0f, 0f, 0f, alpha);
    }

    // クリア画面の演出（一定間隔ごとにボーナスを足していく）
    private IEnumerator ShowResultWindow() {
        // 画面ロック＋フェードアウト.
        _NormalEvent.DisableInput();
        // FadeOut is given intervalShowGameOver, the same time the coroutine then waits before the
        // result texts appear.
        fadeWindowController.FadeOut(this.fadeColorAlpha, this.intervalShowGameOver);

        // 死亡してからの間.
        yield return new WaitForSeconds(this.intervalShowGameOver);


        // テキストの整形
        textResult.text = this.isClear ? StringData.Get(Str.CWC_CONGRATURATIONS) : StringData.Get(Str.CWJC_GAME_OVER);
        // The description names the stage after a clear and the player after a game over.
        textDescription.text = this.isClear
                ? string.Format(StringData.Get(Str.CWJC_FMT_CLEAR), this._StageDataStatus.GetStageName(this.playerData.StageNumber))
                : string.Format(StringData.Get(Str.CWJC_FMT_DEAD), playerData.PlayerName);

        // クリア用の画面を表示
        clearWindowJp.SetActive(true);


        // 獲得ボーナス
        int point = 0;

        // ボーナス文字列
        string bonusMessage = string.Empty;

        // 現在のターン数
        int turn = playerData.PlayerTurn;

        // クリアボーナス(1000を基準に1ターンあたり20ポイント)
        int clearBonus = isClear ? (turn < 1000 ? (1000 - turn) * 20 : 0) : 0;


        // クリアボーナス
        bonusMessage += string.Format(StringData.Get(Str.CWJC_FMT_CLEAR_TURN),
                GetResultText(isClear ? turn.ToString() : "-", isClear),
                GetBonusPointText(clearBonus));

        // 獲得ポイントに加算
        point += clearBonus;

        // テキストに反映
        this.textBonus.text = bonusMessage;

        // 効果音（太鼓を使用）
        this.soundManager.PlaySE(SoundManager.SE.DrumJapanese);

        // ウェイト
        yield return new WaitForSeconds(this.intervalBonusPrint);


        // ノーアイテムボーナス
        bool isNoUseItem = isClear && !playerData.IsUseItem;
        // The clear bonus is (1000 - turn) * 20 when cleared under 1000 turns, so 300 turns gives
        // 14000; it is 0 at 1000 turns or more and on a game over. A clear without item use adds
        // 1000, and each coin adds 1. So 300 turns, no items and 50 coins total 15050.
        int noUseItemBonus = isNoUseItem ? 1000 : 0;

        // 文言作成
        bonusMessage += string.Format(StringData.Get(Str.CWJC_FMT_NO_USE_ITEM),
                GetResultText(isNoUseItem ? StringData.Get(Str.CWJC_NO_USE_ITEM_SUCCESS) : StringData.Get(Str.CWJC_NO_USE_ITEM_FAILURE), isNoUseItem),
                GetBonusPointText(noUseItemBonus));

        // ポイントを足す
        point += noUseItemBonus;

        // テキスト更新
        this.textBonus.text = bonusMessage;

        // 効果音（太鼓を使用）
        soundManager.PlaySE(SoundManager.SE.DrumJapanese);

        // ウェイト
        yield return new WaitForSeconds(this.intervalBonusPrint);


        // コイン取得ボーナス
        int koban = playerData.GoldCount;

        // 文言作成
        bonusMessage += string.Format(StringData.Get(Str.CWJC_FMT_GET_COIN),
                GetResultText(string.Format(StringData.Get(Str.CWJC_FMT_COIN_NUM), koban), true),
                GetBonusPointText(koban));

        // ポイント加算
        point += koban;

        // テキスト表示更新
        this.textBonus.text = bonusMessage;

        // 効果音（太鼓を使用）
        soundManager.PlaySE(SoundManager.SE.DrumJapanese);

        // ウェイト
        yield return new WaitForSeconds(this.intervalBonusPrint);


        // 合計スコア表示
        textTotal.text = string.Format(StringData.Get(Str.CWJC_FMT_SCORE), point);

        // ランキングへスコア送信
        RankingManager rankingManager = RankingManager.GetInstance();
        // The total is sent to the Stage8Score board; without a RankingManager instance it is only
        // logged.
        if (rankingManager) {
            rankingManager.SendScore(RankingManager.Type.Stage8Score, point);
        } else {
            Debug.Log("RankingManager is not found.");
        }

        // A clear asks whether to tweet; a game over shows the distance result instead.
        if (isClear) {
            // クリア時.
            _NormalEvent.SetMessage(StringData.Get(Str.CWC_DIALOG_TWEET));

        } else {
            // ゲームオーバー時.
            SetRecordText();
        }

        // ボタンテキスト
        this.textButtonYesJp.text = isClear ? StringData.Get(Str.CWC_BUTTON_TWEET_YES) : StringData.Get(Str.CWJC_BUTTON_TITLE);
        // After a clear the buttons read tweet yes and no; after a game over they read title and
        // retry.
        this.textButtonNoJp.text = isClear ? StringData.Get(Str.CWC_BUTTON_TWEET_NO) : StringData.Get(Str.CWJC_BUTTON_RETRY);

        // 効果音
        soundManager.PlaySE(SoundManager.SE.CardMatch);


        // 画面ロック解除.
        _NormalEvent.EnableInput(false);
    }

    // テキスト設定.
    private void SetRecordText() {
        // A new record needs a strictly greater distance: a stored 120 against a MeterCount of 150
        // saves 150 and adds the new-record text, but 150 against 150 does not.
        bool isNewRecord = playerData.GetMaxStageWalkLength(playerData.StageNumber) < playerData.MeterCount;

        if (isNewRecord) {
            // 記録登録.
            playerData.SetMaxStageWalkLength(playerData.StageNumber, playerData.MeterCount);
        }

        // テキスト設定.
        string msg = string.Format(StringData.Get(Str.CWJC_FMT_RESULT_METER), this._StageDataStatus.GetStageName(playerData.StageNumber), playerData.MeterCount, isNewRecord ? StringData.Get(Str.CWJC_NEW_RECORD) : string.Empty);
        _NormalEvent.SetMessage(msg);
    }

    // エラーメッセージ設定.
    private IEnumerator ShowErrorMsg(string msg) {
        // Shows msg for intervalErrorMsg seconds with input blocked, then replaces it with the
        // distance result.
        _NormalEvent.DisableInput();
        _NormalEvent.SetMessage(msg);

        yield return new WaitForSeconds(this.intervalErrorMsg);

        SetRecordText();
        
        _NormalEvent.EnableInput(false);
    }

    // 動画再生
    private void ShowAdMovie() {
        Debug.Log("OnClickWarp: Show Ad");
        // Both flags are cleared before the ad starts, so Update does not act on a result from an
        // earlier video.
        this.isAdCallback = false;
        this.isAdCallbackResult = false;

        // BGM再生中の場合は停止.
        this.soundManager.StopBGM();

        this.EnableLockWindow(true);
        // Either outcome ends in OnCallbackInterstitialAd: the first callback passes true and the
        // second passes false.
        GameAdManager.Instance.ShowVideo(() => OnCallbackInterstitialAd(true), () => OnCallbackInterstitialAd(false));
    }

    // 動画再生終了のコールバック（GameAdManagerから呼ばれる）
    public void OnCallbackInterstitialAd(bool isSuccess) {
        Debug.Log("OnCallbackRewardAd:" + isSuccess);
        this.isAdCallbackResult = isSuccess;
        this.isAdCallback = true;
    }

    // 動画再生終了後の遷移処理
    private void CheckCallbackResult(bool isSuccess) {
        // Both outcomes end in SwitchScene; a failure also plays a miss sound and shows the
        // failure text on the lock screen.
        if (isSuccess) {
            // 報酬有り
            this.EnableLockWindow(false);

        } else {
            // 報酬なし.
            this.soundManager.PlaySE(SoundManager.SE.AttackMiss);
            this.EnableLockWindow(false, StringData.Get(Str.CWJC_SHOW_AD_FAILURE));
        }

        // 終了.
        this.SwitchScene();
    }

    // 画面ローディングのイメージをくるくると回転させる
    private void RotateImageForPurchasing()
    {
        this.imageLockScreen.transform.Rotate(0, this.rotateImageAngle, 0);
    }

    // ローディング用ウィンドウの表示
    private void EnableLockWindow(bool isEnable, string msg = "")
    {
        // The heading always shows the ad-loading text; only the message line varies.
        this.textLockScreen.text = StringData.Get(Str.CWJC_LOADING_AD);

        // メッセージをセット
        this.textLockScreenMessage.text = msg;

        // With no message the lock screen changes at once. With a message, the change waits
        // intervalMessage seconds so it can be read, and the null check skips the change if the
        // text object has been destroyed by then.
        if (msg.Length == 0) {
            // メッセージ無し
            lockScreenForPurchase.SetActive(isEnable);

        } else {
            // メッセージ有りのみ、ウェイトを設ける.
            soundManager.WaitCallback(this.intervalMessage, () => {
                if (this.textLockScreenMessage != null) {
                    this.textLockScreenMessage.text = string.Empty;
                    lockScreenForPurchase.SetActive(isEnable);
                }
            });
        }
    }

    // Twitter
    private void ShareTwitter ()
    {
        string message = string.Format(StringData.Get(Str.CWC_FMT_CLEAR_TURN), this._StageDataStatus.GetStageName(playerData.StageNumber), playerData.PlayerTurn);

        // After a black-knight fight the tweet reports the damage dealt, Monstermaxhp minus
        // Monsterhp, instead of the turn count.
        if (playerData.IsBlackKnightStage()) {
            // 暗黒戦士.
            MonsterData monster = BattleEvent.GetInstance()._MonsterData;
            message = string.Format(StringData.Get(Str.CWJC_FMT_RESULT_DAMAGE), this._StageDataStatus.GetStageName(playerData.StageNumber), monster.Monstermaxhp - monster.Monsterhp);
        }

        string url = string.Format("https://twitter.com/intent/tweet?text={0}&hashtags={1}", WWW.EscapeURL(message), "DarkBlood");
        Debug.Log("shareURL:" + url);
        Application.OpenURL(url);
    }


    /*----
    *  I/F
    *----*/

    // 「タイトルへ」ボタン押下
    public void OnClickTitleForJapanStage() {
        // isButtonSelected stops a second press from starting another share or ad.
        if (isButtonSelected) {
            Debug.LogError("OnClickTitleForJapanStage: already selected!");
            return;
        }
        this.isButtonSelected = true;

        if (isClear || playerData.IsBlackKnightStage()) {
            // クリア時 or 暗黒戦士のツイート.
            ShareTwitter();
            // Sharing does not leave the screen, so the guard is released here; the ad path keeps
            // it set until the scene changes.
            this.isButtonSelected = false;

        } else {
            // ゲームオーバー時
            // 広告動画再生
            ShowAdMovie();
        }
    }

    // 「再開」ボタン押下
    public void OnClickRetryForJapanStage() {
        if (isButtonSelected) {
            Debug.LogError("OnClickRetryForJapanStage: already selected!");
            return;
        }
        this.isButtonSelected = true;
        
        // Retry restarts the game only after a game over on a normal Japan stage; after a clear or
        // a black-knight fight isRetry stays false and the ad ends at the title.
        if (!isClear && !playerData.IsBlackKnightStage()) {
            isRetry = true;
        }

        // 広告動画再生
        ShowAdMovie();
    }

    // シーン遷移
    private void SwitchScene() {
        if (isRetry) {
            // 再開
            ResetAndMoveScene(TitleManager.SCENE_GAME);

        } else {
            // 通常のステージに復帰させて、タイトルから始める
            PlayerData.RestoreNormalStage();
            // RestoreNormalStage runs only on the title path, before the Japan stage data is
            // reset.
            ResetAndMoveScene(NormalEvent.SceneTitle);
        }
    }

    // ゲームクリアもしくはゲームオーバー
    private void ResetAndMoveScene(string sceneName)
    {
        // Every exit plays the button sound, wipes all Japan stage data and then starts the fade
        // to sceneName.
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        PlayerData.ResetJapanStageDataAll();
        SceneFadeManager.GetInstance().MoveScene(sceneName);
    }

    // 暗黒戦士戦終了時のウィンドウ表示
    private IEnumerator ShowWindowForBlackKnight() {
        // BattleEvent.Initialize()にて暗黒戦士戦に移行しているためここで情報保存.
        BattleEvent.GetInstance().Save(true);
        playerData.Save(true, true);

        // メッセージフィールド未設定のため画面タップを無効化.
        this._NormalEvent.DisableInput();

        // オプションボタン類を表示.
        this.optionButtonScreen.SetActive(true);

        // 効果音再生.
        this.soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // 「Result」表示.
        this._NormalEvent.SetMessage(StringData.Get(Str.CWJC_BN_RESULT_START));

        // 少し時間を置く.
        yield return new WaitForSeconds(this.intervalBlackKnightMessage);

        // 効果音再生.
        soundManager.PlaySE(SoundManager.SE.CardMatch);


        // メッセージ作成.
        MonsterData monster = BattleEvent.GetInstance()._MonsterData;
        // Damage is max HP minus remaining HP; for example, 60000 gets RANK1, 12000 gets RANK2,
        // 5000 gets RANK3 and 800 gets RANK4.
        int damageVolume = monster.Monstermaxhp - monster.Monsterhp;
        string rankDescription = string.Empty;
        if (damageVolume >= 50000) {
            rankDescription = StringData.Get(Str.CWJC_BN_RESULT_RANK1);

        } else if (damageVolume >= 10000) {
            rankDescription = StringData.Get(Str.CWJC_BN_RESULT_RANK2);

        } else if (damageVolume >= 1000) {
            rankDescription = StringData.Get(Str.CWJC_BN_RESULT_RANK3);

        } else {
            rankDescription = StringData.Get(Str.CWJC_BN_RESULT_RANK4);
        }

        this._NormalEvent.SetMessage(string.Format(StringData.Get(Str.CWJC_BN_RESULT_FMT), damageVolume, rankDescription));


        // ランキングへスコア送信
        RankingManager rankingManager = RankingManager.GetInstance();
        // The damage value, not a point total, is sent to the Stage11Score board.
        if (rankingManager) {
            rankingManager.SendScore(RankingManager.Type.Stage11Score, damageVolume);
        } else {
            Debug.Log("RankingManager is not found.");
        }

        // ボタンのテキストを変更.
        this.battleEvent.BattleButton_LText.text = StringData.Get(Str.CWJC_BUTTON_SHARE);

        // ボタンのアクションを変更.
        this.ReplaceButtonOnClick(this.battleEvent.BattleButton_L, this.OnClickTitleForJapanStage);   // ツイート.

        // 右ボタンのテキストとアクションを変更.
        this.battleEvent.BattleButton_RText.text = StringData.Get(Str.CWJC_BUTTON_EXIT);
        // The left battle button now shares through OnClickTitleForJapanStage. The right one runs
        // OnClickRetryForJapanStage, which plays an ad and then goes to the title, because isRetry
        // stays false on this stage.
        this.ReplaceButtonOnClick(this.battleEvent.BattleButton_R, this.OnClickRetryForJapanStage); // 広告再生後に終了.

        // アイテムボタンとステータスボタンを無効化.
        this.buttonItem.interactable = false;
        // Item and status buttons are locked so that only the two rewired buttons act on the
        // result.
        this.buttonStatus.interactable = false;

        // 処理終了したのでタップ処理を活性化.
        this._NormalEvent.EnableInput(false);
    }

    // ボタンのアクション差し替え.
    private void ReplaceButtonOnClick(GameObject buttonObject, UnityEngine.Events.UnityAction onClick) {
        // ボタンのアクションを削除
        UnityEngine.UI.Button button = buttonObject.GetComponent<UnityEngine.UI.Button>();
        // Index 0 is the first listener set in the Inspector; turning it off stops that call,
        // while AddListener attaches the new handler at runtime.
        button.onClick.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);

        // アクションを追加
        button.onClick.AddListener(onClick);
    }
}
