/*
 * Runs the gem purchase window: StoneAddMode fills its labels from StringData, clears the
 * selection and disables the option button, a choice button picks a Purchaser.Type, and the buy
 * button hands that type to Purchaser. While the purchase runs a lock screen covers the window and
 * its image spins each frame, and the result callback shows the outcome text and removes the lock.
 * Closing re-enables the option button and calls the callback given to StoneAddMode. Watching an
 * ad video adds 10 gems.
 */
using com.norriria.gameworks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// 宝石大量獲得画面を制御する
/// </summary>
public class StoneAddController : MonoBehaviour
{
    public Text StoneAddText;
    public Text StoneAddButtonText;
    public Text StoneCancelButtonText;
    public Text StoneBuyText;
    public Text StoneBuyChoice01;
    public Text StoneBuyChoice02;
    public Text StoneBuyChoice03;
    public Text StoneBuyChoice04;
    public Text StoneBuyChoiceAd;

    public GameObject StoneAddWindow;
    public GameObject StoneAddMessageWindow;
    public UnityEngine.UI.Button StoneAddButton;
    public GameObject StoneCancelButton;

    [SerializeField]
    private Color colorNormal = Color.green;

    [SerializeField]
    private Color colorSelect = Color.yellow;

    [SerializeField]
    private Purchaser purchaser;

    [SerializeField]
    private Button button;

    [SerializeField]
    private GameObject lockScreenForPurchase;
    [SerializeField]
    private Text textLockScreen;
    [SerializeField]
    private Text textLockScreenMessage;

    [SerializeField]
    private Image imageLockScreen;

    [SerializeField]
    private float rotateImageAngle = 2f;


    [SerializeField]
    private UnityEngine.UI.Button buttonOption;

    [SerializeField]
    private Text textButtonOption;

    private PlayerData playerData;
    private SoundManager soundManager;

    private Purchaser.Type typeSelect;

    public delegate void CallbackOnClose();

    /// <summary>
    /// Replaced on each StoneAddMode call, so OnClickClose notifies only the latest caller; the
    /// parameterless overload stores null.
    /// </summary>
    private CallbackOnClose callbackOnClose = null;


    /// <summary>
    /// StoneAdd発動
    /// </summary>
    public void StoneAddMode()
    {
        StoneAddMode(null);
    }
    /// <summary>
    /// StoneAdd発動
    /// </summary>
    public void StoneAddMode(CallbackOnClose callback = null)
    {
        this.callbackOnClose = callback;

        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        SetEnableOptionButton(false);
        StoneAddMessageWindow.SetActive(true);
        StoneAddWindow.SetActive(true);

        SetMessage(StringData.Get(Str.SAC_WARNING));

        StoneBuyText.text = StringData.Get(Str.SAC_BUTTON_ADD_STONE);

        StoneBuyChoice01.text = StringData.Get(Str.SAC_STONE_30);
        StoneBuyChoice02.text = StringData.Get(Str.SAC_STONE_100);
        StoneBuyChoice03.text = StringData.Get(Str.SAC_STONE_200);
        StoneBuyChoice04.text = StringData.Get(Str.SAC_STONE_500);

        StoneBuyChoiceAd.text = StringData.Get(Str.SAC_STONE_GET_10);

        StoneAddButtonText.text = StringData.Get(Str.TE_BUTTON_BUY_STONE);

        StoneCancelButtonText.text = StringData.Get(Str.EWC_BUTTON_CANCEL);

        // ボタンの選択を初期化する
        typeSelect = Purchaser.Type.None;
        // With the selection at None, the buy button starts non-interactable and all four choices
        // show the normal color.
        UpdateButtonStatus();
    }

    void Awake()
    {
        // StoneAddMode and every click handler play sounds through soundManager, so they rely on a
        // SoundManager being found when this Awake runs.
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // 課金中はロード画面を回転させる
        if (lockScreenForPurchase.activeSelf)
        {
            RotateImageForPurchasing();
        }
    }



    public void OnClickWatchAdMovie()
    {
        // The success delegate adds the gems; the failure delegate only writes a log line.
        GameAdManager.Instance.ShowVideo(AddCrystalByWatchMovie, () => Debug.Log("视频失败"));
    }

    public void AddCrystalByWatchMovie()
    {
        // 宝石を10追加する
        playerData.AddCrystal(10);
    }





    /// <summary>
    /// ボタンの背景色をセットする
    /// </summary>
    private void UpdateButtonColor(Text text, bool isSelect)
    {
        text.color = (isSelect) ? colorSelect : colorNormal;
    }

    /// <summary>
    /// ボタン関連の状態を更新する
    /// </summary>
    private void UpdateButtonStatus()
    {
        UpdateButtonColor(StoneBuyChoice01, typeSelect == Purchaser.Type.Stone30);
        UpdateButtonColor(StoneBuyChoice02, typeSelect == Purchaser.Type.Stone100);
        UpdateButtonColor(StoneBuyChoice03, typeSelect == Purchaser.Type.Stone200);
        UpdateButtonColor(StoneBuyChoice04, typeSelect == Purchaser.Type.Stone500);

        // Buying is possible only after a choice, and the label color follows the same flag using
        // the colors from the shared button settings.
        bool isInteractable = (typeSelect != Purchaser.Type.None);
        StoneAddButton.interactable = isInteractable;
        StoneAddButtonText.color = (isInteractable) ? button.colorButtonTextEnable : button.colorButtonTextDisable;
    }

    /// <summary>
    /// アイテムの種類ボタンをクリック
    /// </summary>
    public void OnClickBuyItem(int type)
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // The integer from the UI event is cast straight to Purchaser.Type, so each choice button
        // must pass its type's numeric value; a value other than None that matches none of the
        // four stone types highlights no choice but still enables buying.
        typeSelect = (Purchaser.Type)type;

        UpdateButtonStatus();
    }

    /// <summary>
    /// 購入ボタンをクリック
    /// </summary>
    public void OnClickBuy()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Guards a click that arrives with no selection; the button sound still plays first.
        if (typeSelect == Purchaser.Type.None)
        {
            return;
        }

        // The lock screen goes up before BuyItem so input stays covered until
        // CallbackPurcaseResult removes it.
        EnableLockWindow(true);

        purchaser.BuyItem(typeSelect, CallbackPurcaseResult);
    }

    /// <summary>
    /// 購入が終わった時のコールバック
    /// </summary>
    public void CallbackPurcaseResult(Purchaser.Type type, bool isSuccess, PurchaseFailureReason failureReason)
    {
        string msg = string.Empty;

        if (isSuccess == false)
        {
            // On failure Purchaser turns the reason into the text shown, and the miss effect plays
            // in place of the button sound.
            msg = purchaser.GetErrorMessage(failureReason);

            soundManager.PlaySE(SoundManager.SE.AttackMiss);
        }
        else
        {
            soundManager.PlaySE(SoundManager.SE.ButtonPush);

            msg = StringData.Get(Str.OWC_THANKS_PURCHASE);
        }

        SetMessage(msg);

        // The lock comes off on both outcomes; the window stays open with the result message until
        // the player closes it.
        EnableLockWindow(false);
    }

    /// <summary>
    /// ロックウィンドウを有効にする
    /// </summary>
    private void EnableLockWindow(bool isEnable)
    {
        textLockScreen.text = StringData.Get(Str.OWC_PURCHASING);
        textLockScreenMessage.text = StringData.Get(Str.OWC_DESC_PURCHASING);

        lockScreenForPurchase.SetActive(isEnable);
    }

    /// <summary>
    /// メッセージをセットする
    /// </summary>
    private void SetMessage(string msg)
    {
        StoneAddText.text = msg;
    }

    /// <summary>
    /// 購入画面の中のロード画像を回転させる
    /// </summary>
    private void RotateImageForPurchasing()
    {
        // Turns rotateImageAngle degrees about the Y axis per call, and Update calls it once per
        // frame while the lock screen is active, so 2 degrees at 60 frames per second is 120
        // degrees a second.
        imageLockScreen.transform.Rotate(0f, rotateImageAngle, 0f);
    }


    /// <summary>
    /// 閉じるボタンを押したときの動作
    /// </summary>
    public void OnClickClose()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Only the main window is hidden here, and the option button gets its enabled look back
        // before the close callback runs.
        StoneAddWindow.SetActive(false);

        SetEnableOptionButton(true);

        if (callbackOnClose != null)
        {
            callbackOnClose();
        }
    }

    private void SetEnableOptionButton(bool isEnable)
    {
        buttonOption.interactable = isEnable;

        textButtonOption.color = (isEnable) ? button.colorButtonTextEnable : button.colorButtonTextDisable;
    }
}
