/*
 * Runs the game-over window when the player dies outside a challenge stage and turns the chosen
 * option into a restart. ShowWindow saves state, prints a death message and starts a coroutine
 * that fades the screen, then opens the window and writes the walk-distance result. Every restart
 * button reaches GameOverEnd. It stores three flags and runs GameOverEndAdAfter: recover the
 * player, optionally halve gold, count the play, optionally reset the stage, save, then go to the
 * title or resume the stage start, the event or the interrupted battle. A reward-ad result arrives
 * through flags that Update consumes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.norriria.gameworks;
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

public class GameOverWindowController : MonoBehaviour
{
    [SerializeField]
    private NormalEvent _NormalEvent;

    [SerializeField]
    private StageDataStatus _StageDataStatus;

    [SerializeField]
    private GameObject              gameOverWindow;

    [SerializeField]
    private GameObject BuyStone;

    [SerializeField]
    private Text textMessage;

    /// <summary>
    /// Used both as the fade duration and as the wait before the window opens.
    /// </summary>
    [SerializeField]
    float intervalShowGameOver = 2.5f;       //死亡表示ウィンドウが開くまでの時間

    [SerializeField]
    private int countRestartCrystal = 10;   //やり直し料金（その場復活：バトル内）

    [SerializeField]
    private int countRestartCrystalFromStartPoint = 3;   //やり直し料金（スタート地点復活：クリア結果表示内）

    /// <summary>
    /// Alpha the fade stops at, so the screen stays partly visible behind the window.
    /// </summary>
    [SerializeField]
    float fadeColorAlpha = 0.7f; //フイード背景の透明度

    [SerializeField]
    GameObject lockScreenForPurchase;

    [SerializeField]
    Text textLockScreen;

    [SerializeField]
    Text textLockScreenMessage;

    [SerializeField]
    Image imageLockScreen;

    [SerializeField]
    float intervalErrorMsg = 1.5f;

    [SerializeField]
    float rotateImageAngle = 2.0f;

    [SerializeField]
    Button buttonRestart;

    [SerializeField]
    float intervalMessage = 3.0f;

    [SerializeField]
    private Text textTitleRetryDesc;       //広告何か見て死に戻りする際の文言

    [SerializeField]
    private Text textRetryLabel;            //広告何か見て死に戻りする際の文言

    [SerializeField]
    private Text textRetryDesc;             //広告何か見て死に戻りする際の文言

    [SerializeField]
    private Text textRetryResetStageLabel;  //広告何か見てスタート地点から

    [SerializeField]
    private Text textRetryResetStageDesc;   //広告何か見てスタート地点から

    [SerializeField]
    private Text textRetryResetStage2Label;   //クレジットカードで１０個ガチャ

    [SerializeField]
    private Text textButtonAddStone;        //追加ボタン文言

    [SerializeField]
    private AdManager               adManager;

    PlayerData playerData;
    SoundManager soundManager;
    FadeWindowController fadeWindowController;

    [SerializeField]
    private ClearWindowJpController clearWindowJpController = null;

    /// <summary>
    /// Set when rebirth or restart is accepted and cleared in ShowWindow. It blocks a second press
    /// of those buttons.
    /// </summary>
    bool isButtonSelected;
    /// <summary>
    /// These hold the last GameOverEnd arguments so CheckCallbackResult can repeat the same ending
    /// after an ad result.
    /// </summary>
    bool isHalfGoldLost;
    bool isStageReset;
    bool isReturnTitle;

    /// <summary>
    /// OnCallbackRewardAd sets these, and the next Update handles the result once.
    /// </summary>
    private bool isAdCallback   = false;
    private bool isAdCallbackResult = false;

    void Awake()
    {
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();
        fadeWindowController = FadeWindowController.GetInstance();

        textTitleRetryDesc.text = StringData.Get(Str.GOWC_RETRY_DESC);
        textRetryLabel.text = StringData.Get(Str.GOWC_LABEL_RETRY);
        textRetryDesc.text = StringData.Get(Str.GOWC_DESC_RETRY);
        textRetryResetStageLabel.text = StringData.Get(Str.GOWC_LABEL_RETRY_RESET_STAGE);
        textRetryResetStageDesc.text = StringData.Get(Str.GOWC_DESC_RETRY_RESET_STAGE);
        textRetryResetStage2Label.text = StringData.Get(Str.GOWC_LABEL_RETRY_RESET_STAGE2);
        textButtonAddStone.text = StringData.Get(Str.GOWC_BUTTON_ADD_STONE);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The spinner turns rotateImageAngle degrees about Y each frame, so speed follows frame
        // rate. For example, 2 degrees at 60 fps is 120 degrees per second.
        if (lockScreenForPurchase.activeSelf)
        {
            RotateImageForPurchasing();
        }
        if (isAdCallback)
        {
            // The flag is cleared before handling, so a result is processed only once.
            isAdCallback = false;
            CheckCallbackResult(isAdCallbackResult);
        }
    }

    public void ShowWindow()
    {
        ///ゲームオーバー死亡画面を呼び出す
        if (playerData.IsInChallengeStage())
        {
            //チャレンジクリア離脱：今までの論理ここにある
            clearWindowJpController.ShowGameOver();
        }
        else
        {

            // Clearing the flag here allows one new choice for each death.
            isButtonSelected = false;
            soundManager.StopBGM();
            soundManager.PlaySE(SoundManager.SE.Gameover);
            // Battle and player data are saved before the window appears, so the death state is
            // stored even if no option is chosen.
            BattleEvent.GetInstance().Save();
            playerData.Save();
            _NormalEvent.SetMessage(string.Format(StringData.Get(Str.GOWC_FMT_DEAD), playerData.PlayerName));

            StartCoroutine(ShowGameOverWindow());
        }
    }

    void SetColorFade(float alpha)
    {
        _NormalEvent.ToutchCancelPanel.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, alpha);
    }

    /// <summary>
    /// Input is blocked while the fade runs toward fadeColorAlpha over intervalShowGameOver. The
    /// window opens after the same wait and input is restored.
    /// </summary>
    IEnumerator ShowGameOverWindow()
    {
        _NormalEvent.DisableInput();

        ///フェードをかける
        fadeWindowController.FadeOut(fadeColorAlpha, intervalShowGameOver);
        ///数秒待つ
        yield return new WaitForSeconds(intervalShowGameOver);

        ///消すと残像が残る
        gameOverWindow.SetActive(true);
        BuyStone.SetActive(true);

        //アニメが終わってから入力を受け取る
        _NormalEvent.EnableInput();
        textMessage.text = string.Format(StringData.Get(Str.GOWC_FMT_DEAD_B), playerData.PlayerName);

        SetRecordText();
    }

    void SetRecordText()
    {
        // Strictly greater only. If the best was 120 m, a run of 130 m is saved and tagged as a
        // new record; a run of exactly 120 m is not.
        bool isNewRecord = (playerData.GetMaxStageWalkLength(playerData.StageNumber) < playerData.MeterCount);

        if (isNewRecord)
        {
            playerData.SetMaxStageWalkLength(playerData.StageNumber, playerData.MeterCount);
        }

        string msg = string.Format(StringData.Get(Str.CWJC_FMT_RESULT_METER),
            _StageDataStatus.GetStageName(playerData.StageNumber),
            playerData.MeterCount,
            isNewRecord ? StringData.Get(Str.CWJC_NEW_RECORD) : string.Empty);
        _NormalEvent.SetMessage(msg);
    }


    /// <summary>
    /// Blocks input for intervalErrorMsg seconds while the error shows, then restores the result
    /// line and input. The window stays open.
    /// </summary>
    private IEnumerator ShowErrorMsg(string msg)
    {
        _NormalEvent.DisableInput();
        _NormalEvent.SetMessage(msg);

        yield return new WaitForSeconds(intervalErrorMsg);

        SetRecordText();
        _NormalEvent.EnableInput();

    }

    /// <summary>
    /// Spends countRestartCrystal crystals (10 by default) and restarts in place: no gold lost, no
    /// stage reset. With too few crystals the flag stays clear, so another option can still be
    /// chosen.
    /// </summary>
    public void OnClickRebirth()
    {
        if (isButtonSelected)
        {
            Debug.LogError("OnClickRebirth: already selected!");
            return;
        }
        _NormalEvent.DisableInput();
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        if (playerData.CristalCount < countRestartCrystal)
        {
            StartCoroutine( ShowErrorMsg(StringData.Get(Str.GOWC_NO_STONE) ));
            return;
        }
        isButtonSelected = true;

        playerData.MinusCrystal(countRestartCrystal);
        _NormalEvent._PlayerStatus.ShowStatus();
        GameOverEnd(false, false, false);
    }

    /// <summary>
    /// Restarts from the stage start with no gold loss. Without the ads-removed flag, this needs a
    /// completed reward video; a failed video shows an error and leaves the window open.
    /// </summary>
    public void OnClickRestartNoMinusGold()
    {
        _NormalEvent.DisableInput();
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        if (playerData.IsDeletedAd)
        {
            GameOverEnd(false, true, false);
        }
        else
        {
            GameAdManager.Instance.ShowVideo(() =>
            {
                Debug.Log("视频成功");
                GameOverEnd(false, true, false);
            }, () =>
            {
                Debug.Log("视频失败");
                StartCoroutine(ShowErrorMsg("奖励视频播放失败\n请稍后再试。"));
            });
  
        }
    }


    /// <summary>
    /// Restarts from the stage start and halves the player's gold.
    /// </summary>
    public void OnClickRestart()
    {
        if (isButtonSelected)
        {
            Debug.LogError("OnClickRestartNoMinusGold: already selected!");
            return;
        }
        isButtonSelected = true;

        _NormalEvent.DisableInput();
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        GameOverEnd(true, true, false);
    }

    /// <summary>
    /// Applies the same gold halving and stage reset as OnClickRestart, saves, then loads the
    /// title.
    /// </summary>
    public void OnClickBackTitle()
    {
        GameOverEnd(true, true, true);
    }


    void CloseWindow()
    {
        gameOverWindow.SetActive(false);
        BuyStone.SetActive(false);
    }

    public void GameOverEnd(bool isHalfGoldLost, bool isStageReset, bool isReturnTitle)
    {
        this.isHalfGoldLost = isHalfGoldLost;
        this.isStageReset = isStageReset;
        this.isReturnTitle = isReturnTitle;
        GameOverEndAdAfter(isHalfGoldLost, isStageReset, isReturnTitle);
    }

    public void GameOverEndAdAfter(bool isHalfGoldLost, bool isStageReset, bool isReturnTitle )
    {
        // Clears the tint on the touch-cancel panel before resuming.
        SetColorFade(0.0f);
        _NormalEvent.DisableInput();

        //情報戻す
        playerData.RecoveryComplete();
        if (isHalfGoldLost)
        {
            playerData.LostHalfGold();
        }

        //プレイ回数加算
        playerData.AddPlayCount();

        // The meter, game-over state, battle flag and cards are reset before the save below, so
        // the saved data already reflects the reset.
        if (isStageReset)
        {
            playerData.ResetMeter();
            playerData.ResetGameOver();
            //RetryEventは次に読み込むことにする
            BattleEvent.GetInstance().IsInBattle = false;
            CardManager.GetInstance().ResetCardAll();
        }

        BattleEvent.GetInstance().Save();
        playerData.Save();

        if (isReturnTitle)
        {
            //タイトルに戻る。恐らく広告見てないはずだが・・・。
            StartMoveTitle();
        }
        else
        {
            //バトルはリスタートさせない
            soundManager.RestartBGM();
            _NormalEvent.EnableInput();
            fadeWindowController.Hide();
            gameOverWindow.SetActive(false);
            BuyStone.SetActive(false);

            ///イベント実行開始座標に戻る
            if (isStageReset)
            {
                ///最初から
                _NormalEvent.ResetFirstNormalEventFlag();
                _NormalEvent.GetNormalMode();
            }
            else
            {
                ///中断したバトルから
                if (BattleEvent.GetInstance().IsInBattle)
                {
                    ///マップに戻らないで
                    BattleEvent.GetInstance().RestoreBattleStatus();
                }
                else
                {
                    ///中断したイベントから
                    _NormalEvent.GetNormalMode();
                }
            }
        }
    }

    /// <summary>
    /// Loads the title scene through SceneFadeManager.
    /// </summary>
    public void StartMoveTitle(float wait = 0.0f)
    {
        SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }


    /// <summary>
    /// Clears any previous ad result and stops the music before an ad plays.
    /// </summary>
    private void ShowAdMovie()
    {
        Debug.Log("OnClickWarp: Show Ad");
        isAdCallback = false;
        isAdCallbackResult = false;
        soundManager.StopBGM();
    }

    /// <summary>
    /// The result is only recorded here; Update acts on it on a later frame.
    /// </summary>
    public void OnCallbackRewardAd(bool isSuccess)
    {
        Debug.Log("OnCallbackRewardAd:" + isSuccess);
        isAdCallbackResult = isSuccess;
        isAdCallback = true;
    }

    /// <summary>
    /// Music resumes and a failure only adds the miss sound. The stored ending runs either way.
    /// </summary>
    private void CheckCallbackResult(bool isSuccess)
    {
        soundManager.RestartBGM();
        if (!isSuccess)
        {
            //SE擬似ミスで鳴らす
            soundManager.PlaySE(SoundManager.SE.AttackMiss);
        }
        GameOverEndAdAfter(isHalfGoldLost, isStageReset, isReturnTitle);
    }

    private void RotateImageForPurchasing()
    {
        imageLockScreen.transform.Rotate(0, rotateImageAngle, 0);
    }

    /// <summary>
    /// An empty message switches the lock screen at once. A non-empty message is shown for
    /// intervalMessage seconds, then cleared, and the lock screen is switched afterward.
    /// </summary>
    private void EnableLockWindow(bool isEnable, string msg = "")
    {
        textLockScreen.text = StringData.Get(Str.CWJC_LOADING_AD);
        textLockScreenMessage.text = msg;

        if (msg.Length == 0)
        {
            lockScreenForPurchase.SetActive(isEnable);
        }
        else
        {
            soundManager.WaitCallback(intervalMessage, () =>
            {
                textLockScreenMessage.text = string.Empty;
                lockScreenForPurchase.SetActive(isEnable);
            });
        }
    }





}
