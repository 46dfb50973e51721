/*
 * Runs the stage-warp window, where the player picks a dungeon to jump to, either from its start
 * or halfway in, and the warp plays with a fade. On the special stages WarpMode asks whether to
 * leave; otherwise it builds the start and middle buttons from PlayerData and StageDataStatus.
 * OnClickStageButton records the choice in selectStage and isHalf. OnClickWarp then runs Warp at
 * once for players who removed ads, or after a rewarded video for the rest. Flag-based ad
 * callbacks only set fields, and Update acts on them next frame. Leaving a special stage plays a
 * video, restores the normal stage and loads the title scene.
 */
using com.norriria.gameworks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WarpWindowController : MonoBehaviour
{
    public Text WarpButtonText;
    public Text WarpCancelButtonText;
    public Text WarpMainText;
    public Text WarpTitleText;
    public Text WarpTitleText2;
    public Text AddStoneText;

    /// <summary>
    /// Start-from-beginning buttons; for stages 7 to 10 the same text also shows the dungeon name.
    /// </summary>
    public Text Stage01;
    public Text Stage02;
    public Text Stage03;
    public Text Stage04;
    public Text Stage05;
    public Text Stage06;
    public Text Stage07;
    public Text Stage08;
    public Text Stage09;
    public Text Stage10;
    public Text Stage01half;
    public Text Stage02half;
    public Text Stage03half;
    public Text Stage04half;
    public Text Stage05half;
    public Text Stage06half;
    public Text Stage07half;
    public Text Stage08half;


    public GameObject WarpMessageWindow;
    public GameObject WarpButton;
    public GameObject WarpCancelButton;
    public GameObject WarpWindow;

    [SerializeField]
    private AdManager adManager = null;

    [SerializeField]
    private NormalEvent normalEvent = null;

    [SerializeField]
    private Button buttonClass = null;

    [SerializeField]
    private StageDataStatus stageDataStatus = null;

    [SerializeField]
    private GameObject lockScreenForPurchase = null;

    [SerializeField]
    private Text textLockScreen = null;

    [SerializeField]
    private Text textLockScreenMessage = null;

    [SerializeField]
    private Image imageLockScreen = null;

    [SerializeField]
    private Color colorNormal = Color.white;

    [SerializeField]
    private Color colorDisable = Color.gray;

    [SerializeField]
    private Color colorSelect = Color.yellow;

    [SerializeField]
    private Color colorNormalWarpButton = Color.white;

    [SerializeField]
    private float rotateImageAngle = 2f;

    [SerializeField]
    private GameObject canvasUI = null;

    private PlayerData playerData;
    private SoundManager soundManager;
    /// <summary>
    /// Every text registered by SetStageButton, used by SelectText for highlighting; WarpMode
    /// clears it before rebuilding so repeated openings do not pile up entries.
    /// </summary>
    private List<Text> listText = new List<Text>();
    /// <summary>
    /// 0 means nothing chosen; OnClickWarp and Warp do nothing until a stage button sets it to 1 or
    /// more.
    /// </summary>
    private int selectStage;
    /// <summary>
    /// Warp cost in crystals; at 0 the CristalCount checks pass for any count of zero or more, and
    /// MinusCrystal is called with 0.
    /// </summary>
    private const int UseCrystal = 0;
    private bool isHalf;
    /// <summary>
    /// Set by ad callbacks and consumed in Update, which clears the flag before acting so each
    /// result is handled once.
    /// </summary>
    private bool isRewardCallback;
    private bool isRewardCallbackResult;

    private bool isInterstitialCallback;
    private bool isInterstitialCallbackResult;

    [SerializeField]
    private float intervalMessage = 3.0f;

    public void WarpMode()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        if (playerData.IsJapanStage() || playerData.IsBlackKnightStage())
        {
            // 特殊ステージの場合
            EscapeFromJapanStage();
            return;
        }

        // Resetting the selection and the text list means the Warp button stays disabled and
        // highlighting starts clean each time the window opens.
        selectStage = 0;
        listText.Clear();
        ShowMessageWindow(false);
        WarpWindow.SetActive(true);
        WarpButton.SetActive(true);
        WarpCancelButton.SetActive(true);
        WarpTitleText.text = StringData.Get(Str.WWC_DESC_WARP);
        WarpTitleText2.text = StringData.Get(Str.WWC_DESC_CARD_RESET);
        NormalEvent.GetInstance().SetMessageWithEffect(StringData.Get(Str.WWC_DIALOG_WARP), WarpMainText);
        WarpButtonText.text = StringData.Get(Str.WWC_BUTTON_YES);
        WarpCancelButtonText.text = StringData.Get(Str.WWC_BUTTON_NO);
        AddStoneText.text = StringData.Get(Str.SAC_BUTTON_ADD_STONE);

        SetStageButton(1, Stage01);
        SetStageButton(2, Stage02);
        SetStageButton(3, Stage03);
        SetStageButton(4, Stage04);
        SetStageButton(5, Stage05);
        SetStageButton(6, Stage06);
        SetStageButton(7, Stage07);
        SetStageButton(8, Stage08);
        SetStageButton(9, Stage09);
        SetStageButton(10, Stage10);

        // Middle-start buttons are built only for stages 1 to 6.
        SetStageButton(1, Stage01half, true);
        SetStageButton(2, Stage02half, true);
        SetStageButton(3, Stage03half, true);
        SetStageButton(4, Stage04half, true);
        SetStageButton(5, Stage05half, true);
        SetStageButton(6, Stage06half, true);

        EnableButton(false, WarpButton, WarpButtonText);
    }

    /// <summary>
    /// Registers the text, writes the button's dungeon name, and enables the button only for stages
    /// the player has opened. It then stores stage number, half flag and text on the button's
    /// WarpSelect so OnClickStageButton can read them back.
    /// </summary>
    private void SetStageButton(int stageNumber, Text text, bool isHalf = false)
    {
        listText.Add(text);
        StageData stageData = stageDataStatus.GetData(stageNumber);
        bool isEnable = playerData.IsStageOpened(stageNumber);
        if (!isHalf)
        {
            Text nameText;
            if (stageNumber >= 7)
            {
                nameText = text;
            }
            else
            {
                // For stages 1 to 6 the name sits in an object found under the button's
                // grandparent and named with a two-digit number: stage 3 looks up "Stage_03name".
                nameText = text.gameObject.transform.parent.parent.Find(string.Format("Stage_{0:00}name", stageNumber)).GetComponent<Text>();
            }
            nameText.text = (isEnable ? stageData.Name : StringData.Get(Str.WWC_UNKNOWN_DUNGEON));
        }

        GameObject buttonObject = text.transform.parent.gameObject;

        // A middle-start button also needs the player's farthest walk on that stage to reach half
        // its length; with Length 101 the half is 50 by integer division, so a farthest walk of 49
        // keeps it disabled.
        if (isEnable && isHalf &&
                (playerData.GetMaxStageWalkLength(stageNumber) < (stageData.Length / 2)))
        {
            // 途中からは、最大ステージまで進む必要がある
            isEnable = false;
        }

        EnableButton(isEnable, buttonObject, text);

        WarpSelect warpSelect = buttonObject.GetComponent<WarpSelect>();
        warpSelect.StageNumber = stageNumber;
        warpSelect.IsHalf = isHalf;
        warpSelect.Text = text;
    }

    /// <summary>
    /// The Warp button's text uses colorNormalWarpButton when enabled, overriding the shared normal
    /// color; disabled texts all use colorDisable.
    /// </summary>
    private void EnableButton(bool isEnable, GameObject buttonObject, Text text)
    {
        text.color = isEnable ? colorNormal : colorDisable;
        if (text == WarpButtonText) text.color = isEnable ? colorNormalWarpButton : colorDisable;
        buttonObject.GetComponent<UnityEngine.UI.Button>().interactable = isEnable;
    }

    /// <summary>
    /// Singletons are fetched in Awake so they are set before Start or any button handler runs.
    /// </summary>
    private void Awake()
    {
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();
    }

    // Use this for initialization
    private void Start()
    {
        // Labels are set once; Stage07 to Stage10 get none here because SetStageButton writes the
        // dungeon name into them.
        Stage01.text = StringData.Get(Str.WWC_LABEL_FROM_START);
        Stage01half.text = StringData.Get(Str.WWC_LABEL_FROM_MIDDLE);
        Stage02.text = StringData.Get(Str.WWC_LABEL_FROM_START);
        Stage02half.text = StringData.Get(Str.WWC_LABEL_FROM_MIDDLE);
        Stage03.text = StringData.Get(Str.WWC_LABEL_FROM_START);
        Stage03half.text = StringData.Get(Str.WWC_LABEL_FROM_MIDDLE);
        Stage04.text = StringData.Get(Str.WWC_LABEL_FROM_START);
        Stage04half.text = StringData.Get(Str.WWC_LABEL_FROM_MIDDLE);
        Stage05.text = StringData.Get(Str.WWC_LABEL_FROM_START);
        Stage05half.text = StringData.Get(Str.WWC_LABEL_FROM_MIDDLE);
        Stage06.text = StringData.Get(Str.WWC_LABEL_FROM_START);
        Stage06half.text = StringData.Get(Str.WWC_LABEL_FROM_MIDDLE);
    }

    /// <summary>
    /// While the lock screen is shown its image spins each frame; pending ad results are handled
    /// here rather than inside the ad callbacks.
    /// </summary>
    private void Update()
    {
        if (lockScreenForPurchase.activeSelf)
        {
            RotateImageForPurchasing();
        }
        if (isRewardCallback)
        {
            isRewardCallback = false;
            CheckCallbackResult(isRewardCallbackResult);
        }

        if (isInterstitialCallback)
        {
            isInterstitialCallback = false;
            CheckCallbackResultInterstitial(isInterstitialCallbackResult);
        }
    }

    public void OnClickStageButton(WarpSelect warpSelect)
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        Debug.LogFormat("stage:{0} half:{1}", warpSelect.StageNumber, warpSelect.IsHalf);
        selectStage = warpSelect.StageNumber;
        isHalf = warpSelect.IsHalf;
        // With UseCrystal at 0, this enables the Warp button whenever the count is zero or more.
        bool isWarpEnable = (playerData.CristalCount >= UseCrystal);
        EnableButton(isWarpEnable, WarpButton, WarpButtonText);
        SelectText(warpSelect.Text);
    }

    private void SelectText(Text textSelect)
    {
        // Only interactable buttons are recolored, so locked stages keep colorDisable while the
        // picked one turns colorSelect and the rest colorNormal.
        foreach (Text t in listText)
        {
            if (t.transform.parent.GetComponent<UnityEngine.UI.Button>().interactable)
            {
                t.color = (t == textSelect) ? colorSelect : colorNormal;
            }
        }
    }

    public void OnClickWarp()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        if (playerData.CristalCount < UseCrystal)
        {
            NormalEvent.GetInstance().SetMessageWithEffect(StringData.Get(Str.WWC_ERROR_STONE), WarpMainText);
            return;
        }

        // Players with ads removed warp at once; the rest warp only from the video's success
        // callback, and a failed video only logs, leaving the window as it is.
        if (selectStage > 0)
        {
            if (playerData.IsDeletedAd)
            {
                Warp();
                return;
            }
            else
            {
                GameAdManager.Instance.ShowVideo(() =>
                    {
                        Debug.Log("视频成功");
                        Warp();
                    }, () =>
                    {
                        Debug.Log("视频失败");
                    });
            }
        }
    }

    /// <summary>
    /// Also reached from the ad paths, so selectStage is checked again. A middle start enters at
    /// half the stage length by integer division, 50 for a Length of 100, and a normal start at 0.
    /// RegisterCurrentStage is called before WarpStage.
    /// </summary>
    public void Warp()
    {
        if (selectStage > 0)
        {
            StageData stageData = stageDataStatus.GetData(selectStage);
            int length = (isHalf ? stageData.Length / 2 : 0);
            playerData.RegisterCurrentStage();
            playerData.WarpStage(selectStage, length);
            // クリスタル消去
            playerData.MinusCrystal(UseCrystal);

            Debug.Log("ResetCardAll before");
            // カードを全て消去
            CardManager.GetInstance().ResetCardAll();
            buttonClass.CloseButtonClick();
            Debug.Log("ResetFirstNormalEventFlag before");
            normalEvent.ResetFirstNormalEventFlag();

            // The same interval is used to fade out and back in; the mode switch and arrival
            // message run inside the FadeOut callback, before FadeIn starts.
            float intervalFade = normalEvent.intervalWarpFade;

            soundManager.PlaySE(SoundManager.SE.FootStep);
            SceneFadeManager.GetInstance().FadeOut(intervalFade, () =>
            {
                Debug.Log("GetNormalMode before");
                normalEvent.StopWarpAnimation();
                normalEvent.GetNormalMode((true));
                normalEvent.SetMessage(string.Format (StringData.Get(Str.NE_FMT_WARP_TO_DUNGEON), 
                    stageDataStatus.GetData(playerData.StageNumber).Name));
                SceneFadeManager.GetInstance().FadeIn(intervalFade, () =>
                {
                });
            });
        }
    }

    /// <summary>
    /// Stops the music before the video and warps only from the success callback.
    /// </summary>
    private void ShowAdMovie()
    {
        Debug.Log("OnClickWarp: Show Ad");
        soundManager.StopBGM();
        GameAdManager.Instance.ShowVideo(() =>
            {
                Debug.Log("视频成功");
                Warp();
            }, () =>
            {
                Debug.Log("视频失败");
            });
    }

    /// <summary>
    /// Only records the result; Update calls CheckCallbackResult on the next frame.
    /// </summary>
    public void OnCallbackRewardAd(bool isSuccess)
    {
        Debug.Log("OnCallbackRewardAd:" + isSuccess);
        isRewardCallbackResult = isSuccess;
        isRewardCallback = true;
    }

    /// <summary>
    /// Music restarts either way; on failure the lock window shows the failure text for
    /// intervalMessage seconds before it closes.
    /// </summary>
    private void CheckCallbackResult(bool isSuccess)
    {
        soundManager.RestartBGM();
        if (isSuccess)
        {
            EnableLockWindow(false);
            Warp();
        }
        else
        {
            soundManager.PlaySE(SoundManager.SE.AttackMiss);
            EnableLockWindow(false, StringData.Get(Str.GOWC_SHOW_AD_FAILURE));
        }
    }

    /// <summary>
    /// Waits rotateImageAngle seconds, 2 by default, with the lock screen up, then warps as if a
    /// video had finished.
    /// </summary>
    IEnumerator StartDummyAdMovie()
    {
        EnableLockWindow(true);
        yield return new WaitForSeconds(rotateImageAngle);
        EnableLockWindow(false);
        Warp();
    }

    /// <summary>
    /// Turns around Y by rotateImageAngle degrees per frame, so speed follows frame rate: at 60
    /// frames per second and 2 degrees, 120 degrees a second.
    /// </summary>
    private void RotateImageForPurchasing()
    {
        imageLockScreen.transform.Rotate(0f, rotateImageAngle, 0f);
    }

    /// <summary>
    /// With no message the lock screen is toggled at once. With a message, the screen keeps its
    /// current state and shows the text for intervalMessage seconds, 3 by default, then clears the
    /// text and applies isEnable.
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

    private void SetMessage(string msg)
    {
        StartCoroutine(StartShowMessage(msg));
    }

    /// <summary>
    /// Shows msg in the message window for intervalMessage seconds, then hides the window; it runs
    /// as a coroutine, as SetMessage starts it.
    /// </summary>
    IEnumerator StartShowMessage(string msg)
    {
        ShowMessageWindow(true);
        WarpMainText.text = msg;
        yield return new WaitForSeconds(intervalMessage);
        ShowMessageWindow(false);
    }

    private void ShowMessageWindow(bool isShow)
    {
        WarpMessageWindow.SetActive(isShow);
    }

    private void EscapeFromJapanStage()
    {
        // Only Button1 leads on, resetting the special-stage data and playing a video; any other
        // result does nothing here.
        UIDialog.Show(0, canvasUI, 
            StringData.Get(Str.WWC_DIALOG_CHALLENGE_EXIT), 
            StringData.Get(Str.B_BUTTON_YES), StringData.Get(Str.B_BUTTON_NO),
            (int dialogId, UIDialog.Result result) =>
            {
                if (result == UIDialog.Result.Button1)
                {
                    PlayerData.ResetJapanStageDataAll();
                    ShowAdMovieInterstitial();
                }
            });
    }

    private void ShowAdMovieInterstitial()
    {
        Debug.Log("ShowAdMovieInterstitial: Show Ad interstitial");
        // Clearing both flags first drops any earlier result so only this video's outcome is acted
        // on.
        isInterstitialCallback = false;
        isInterstitialCallbackResult = false;

        soundManager.StopBGM();
        EnableLockWindow(true);
        // Both outcomes go through OnCallbackInterstitialAd, so the player leaves the stage
        // whether or not the video plays.
        GameAdManager.Instance.ShowVideo(() => OnCallbackInterstitialAd(true), () => OnCallbackInterstitialAd(false));
    }

    public void OnCallbackInterstitialAd(bool isSuccess)
    {
        Debug.Log("OnCallbackInterstitialAd:" + isSuccess);
        isInterstitialCallbackResult = isSuccess;
        isInterstitialCallback = true;
    }

    /// <summary>
    /// Normal stage data is restored before the special-stage data is reset, then the title scene
    /// is loaded.
    /// </summary>
    private void CheckCallbackResultInterstitial(bool isSuccess)
    {
        // 広告有無に関わらず、元のステージに戻る
        PlayerData.RestoreNormalStage();
        PlayerData.ResetJapanStageData();
        SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }
}
