/*
 * Runs the option window of a Unity UI: it toggles the window, fills its labels from localized
 * strings, highlights the chosen BGM volume and font, edits the player name, resets all data and
 * starts in-app purchases. Start caches the sound manager and player data singletons, and every
 * button handler relies on those cached references. A purchase or restore locks the screen, then a
 * shared callback shows the result message, unlocks the screen and toggles the option window
 * through OnClickOption. While the lock screen is active, Update spins its image each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.Purchasing;
using UnityEngine.Networking;

public class OptionWindowController : MonoBehaviour
{
    /// <summary>
    /// Labels for the four BGM volume buttons; SetBgmVolume colors exactly one of them with
    /// colorEnable when the volume is 0 to 3.
    /// </summary>
    [SerializeField] Text textBgm3;
    [SerializeField] Text textBgm2;
    [SerializeField] Text textBgm1;
    [SerializeField] Text textBgm0;
    [SerializeField] Text textFontDot;
    [SerializeField] Text textFontNormal;
    [SerializeField] Text textRanking;
    [SerializeField] Text textButtonOption;
    [SerializeField] GameObject optionWindow;
    [SerializeField] GameObject dialogWindow;
    [SerializeField] Text textDialogWindow;
    [SerializeField] Text textDialogButtonL;
    [SerializeField] Text textDialogButtonR;
    [SerializeField] GameObject nameEntryWindow;
    [SerializeField] InputField inputField;
    [SerializeField] UnityEngine.UI.Button NameEntryButton;
    [SerializeField] Text NameEntryButtonText;
    [SerializeField] Text textNameEntryDesc;
    [SerializeField] Text textNameEntryTitle;
    [SerializeField] Text textOptionText;
    [SerializeField] Text textBGM;
    [SerializeField] Text textNamgChange;
    [SerializeField] Text textTutorial;
    [SerializeField] Text textBackToTitle;
    [SerializeField] Text textGrowthBoost;
    [SerializeField] Text textGrowthBoostDesc;
    [SerializeField] Text textAdDelete;
    [SerializeField] Text textRestoreAdDelete;
    [SerializeField] Text textAdDeleteDesc;
    [SerializeField] Button button;
    [SerializeField] PlayerStatus playerStatus;
    [SerializeField] GameObject prefabTutorial;
    [SerializeField] GameObject canvasUI;
    [SerializeField] Purchaser purchaser;
    [SerializeField] GameObject AdDelete;
    [SerializeField] GameObject RestoreAdDelete;
    [SerializeField] GameObject lockScreenForPurchase;
    [SerializeField] Text textLockScreen;
    [SerializeField] Text textLockScreenMessage;
    [SerializeField] Image imageLockScreen;

    /// <summary>
    /// Both references are assigned in Start, so any handler that runs before Start has no sound
    /// manager or player data to use.
    /// </summary>
    private SoundManager soundManager;
    private PlayerData playerData;

    /// <summary>
    /// Highlight colors shared by the BGM and font labels: the selected label gets colorEnable and
    /// the others get colorDisable.
    /// </summary>
    [SerializeField] Color colorDisable = Color.white;
    [SerializeField] Color colorEnable = Color.green;
    /// <summary>
    /// Extra characters the input field accepts beyond PlayerData.MaxPlayerNameLength;
    /// CutPlayerName later trims the text back to the maximum.
    /// </summary>
    [SerializeField] int playerNameLengthPlus = 10;
    /// <summary>
    /// Degrees added around the Y axis on every frame while the purchase lock screen is shown.
    /// </summary>
    [SerializeField] float rotateImageAngle = 2f;

    // Start is called before the first frame update
    void Start()
    {
        // effect音の用意
        soundManager = SoundManager.GetInstance();
        
        // プレイヤーデータ情報の取得
        playerData = PlayerData.GetInstance();

        // Window初期化
        InitWindow();
    }

    /// <summary>
    /// Checks the lock screen every frame instead of using a coroutine, so the spin starts and
    /// stops as EnableLockWindow shows or hides it.
    /// </summary>
    void Update()
    {
        // 支払い処理中ならロック画面の画像を回転させる
        if (lockScreenForPurchase.activeSelf)
        {
            // The turn is per frame and does not use Time.deltaTime, so speed depends on frame
            // rate: 2 degrees at 60 fps is 120 degrees per second.
            RotateImageForPurchasing();
        }
    }

    /// <summary>
    /// Window初期化
    /// </summary>
    private void InitWindow()
    {
        // プレイヤー名の限界文字数を決める
        inputField.characterLimit = PlayerData.MaxPlayerNameLength + playerNameLengthPlus;
        // プレイヤー名入力 プレイヤー名文字数の説明
        textNameEntryDesc.text =
            string.Format(StringData.Get(Str.OWC_FMT_MAX_LENGTH), PlayerData.MaxPlayerNameLength);

        // オプションウィンドウ テキストデータを読み込んで表示させる
        textOptionText.text = StringData.Get(Str.OWC_TITLE);
        // BGM ラベル
        textBGM.text = StringData.Get(Str.OWC_LABEL_BGM);
        // 名前を変更する ボタンラベル
        textNamgChange.text = StringData.Get(Str.OWC_BUTTON_CHANGE_NAME);
        // チュートリアル ボタンラベル
        textTutorial.text = StringData.Get(Str.OWC_BUTTON_TUTORIAL);
        // タイトルへ戻る ボタンラベル
        textBackToTitle.text = StringData.Get(Str.OWC_BUTTON_BACK_TITLE);
        // 育成ブースト ボタンラベル
        textGrowthBoost.text = StringData.Get(Str.OWC_BUTTON_GROWTH_BOOST);
        // 育成ブースト 説明文
        textGrowthBoostDesc.text = StringData.Get(Str.OWC_DESC_GROWTH_BOOST);
        // 広告削除 ボタンラベル
        textAdDelete.text = StringData.Get(Str.OWC_BUTTON_DELETE_AD);
        // 広告削除 説明文
        textAdDeleteDesc.text = StringData.Get(Str.OWC_DESC_AD_DELETE);
        // 購入の復元 ボタンラベル
        textRestoreAdDelete.text = StringData.Get(Str.OWC_BUTTON_RESTORE_PURCHASE);
        // プレイヤー名入力 タイトル
        textNameEntryTitle.text = StringData.Get(Str.OWC_ENTER_NAME);
    }

    #region BGM
    /// <summary>
    /// BGM 音量ボタンイベント
    /// BGM音量設定を書き換える
    /// BGMは自動でループ再生
    /// </summary>
    /// <param name="volume"></param>
    public void OnClickBgm(int volume)
    {
        // Updates the label highlight first, then sets the volume on the sound manager.
        SetBgmVolume(volume);

        // SetBgmVolumeでは音が鳴らないので下もセットで使う
        soundManager.Volume = volume;

        // ボタン SE を再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
    }

    /// <summary>
    /// BGM文字の色を点灯させる
    /// オプションウィンドウのUIとして
    /// 実際の音量とは無関係
    /// </summary>
    /// <param name="volume"></param>
    void SetBgmVolume(int volume)
    {
        // Exactly one flag is set for volumes 0 to 3; any other value matches no case, so all four
        // labels get colorDisable.
        bool Vol3 = false, Vol2 = false, Vol1 = false, Vol0 = false;

        switch (volume)
        {
            case 3:
                Vol3 = true;
                break;

            case 2:
                Vol2 = true;
                break;

            case 1:
                Vol1 = true;
                break;

            case 0:
                Vol0 = true;
                break;
        }
        // Example: volume 2 sets only Vol2, so textBgm2 turns colorEnable and the other three turn
        // colorDisable.
        SetTextColor(textBgm3, Vol3 ? colorEnable : colorDisable);
        SetTextColor(textBgm2, Vol2 ? colorEnable : colorDisable);
        SetTextColor(textBgm1, Vol1 ? colorEnable : colorDisable);
        SetTextColor(textBgm0, Vol0 ? colorEnable : colorDisable);
    }
    #endregion  // BGM

    #region フォント
    /// <summary>
    /// フォントボタン
    /// </summary>
    public void OnClickFont(int type)
    {
        // ボタン SE を再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Only recolors the two font labels; nothing here changes the font actually used.
        SetFontType(type);
    }
    /// <summary>
    /// フォントテキストの色を点灯させる
    /// あくまでオプションウィンドウのUIなので
    /// 意味はない
    /// 0はドットフォント
    /// 1は標準フォント
    /// </summary>
    void SetFontType(int type)
    {
        // Type 0 highlights the dot-font label and type 1 the normal-font label; any other value
        // falls to default and leaves both disabled.
        bool DotFont = false, NormalFont = false;

        switch (type)
        {
            case 0:
                DotFont = true;
                break;

            case 1:
                NormalFont = true;
                break;

            default:
                break;
        }
        SetTextColor(textFontDot, DotFont ? colorEnable : colorDisable);
        SetTextColor(textFontNormal, NormalFont ? colorEnable : colorDisable);
    }
    #endregion  // フォント

    /// <summary>
    /// Single point through which the BGM and font labels get their highlight color.
    /// </summary>
    void SetTextColor(Text text, Color color)
    {
        text.color = color;
    }

    #region ボタンイベント
    /// <summary>
    /// オプションボタンイベント
    /// </summary>
    public void OnClickOption()
    {
        // ボタン SE を再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // ウィンドウをひっくり返す
        bool isVisible = !optionWindow.activeSelf;

        // 表示されるなら初期化
        if (isVisible)
        {
            // ウィンドウの初期化
            InitWindow();

            // BGMのオン・オフ
            SetBgmVolume(SoundManager.GetInstance().Volume);

            // フォントの種類
            SetFontType(0);

            // 広告削除の有無
            ShowBuyAdDelete();
        }
        // ダイアログを念のためOFF
        ShowDialogWindow(false);

        // Because isVisible is the negation of activeSelf, each call flips the window. The refresh
        // above runs only when opening, so the labels, volume highlight, font highlight (always
        // reset to dot font) and purchase buttons are rebuilt each time it opens.
        optionWindow.SetActive(isVisible);

        // ボタンテキストも書き換える
        textButtonOption.text = isVisible ?
            StringData.Get(Str.OWC_BUTTON_BACK) : StringData.Get(Str.OWC_BUTTON_OPTION);
    }

    /// <summary>
    /// ランキングボタンイベント
    /// </summary>
    public void OnClickRanking()
    {
        // ボタン SE を再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Plays the button sound and writes only a log line; it does not change the UI.
        Debug.Log("ランキング表示は未実装");
    }

    /// <summary>
    /// タイトルに戻る ボタンイベント
    /// </summary>
    public void OnClickBackTitle()
    {
        // ボタン SE を再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Returns to the title scene through the fade manager without saving or resetting anything
        // here.
        SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }

    /// <summary>
    /// 育成ブースト ボタンイベント
    /// </summary>
    public void OnClickGrowthBoost()
    {
        // ボタン SE を再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // 支払い中のロック画面をON
        EnableLockWindow(true);

        // 育成ブーストを購入する
        purchaser.BuyItem(Purchaser.Type.Boost, OnCallbackBuyAdDelete);
    }

    /// <summary>
    /// 広告削除ボタンイベント
    /// </summary>
    public void OnClickAdDelete()
    {
        // ボタン SE を再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // 支払い中のロック画面をON
        EnableLockWindow(true);

        // 課金処理に合わせて広告を削除する
        purchaser.BuyItem(Purchaser.Type.AdDelete, OnCallbackBuyAdDelete);
    }

    /// <summary>
    /// リストア・ボタンイベント
    /// </summary>
    public void OnClickRestoreAdDelete()
    {
        // ボタン SE を再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // 支払い中のロック画面をON
        EnableLockWindow(true);

        // 課金状況を復元する
        purchaser.RestorePurchases(OnCallbackBuyAdDelete);
    }

    /// <summary>
    /// Shared completion handler for the growth boost purchase, the ad-removal purchase and the
    /// restore. Type None marks the restore path. Either path posts a message, hides the lock
    /// screen and calls OnClickOption, which flips the option window's visibility again rather than
    /// forcing it to a fixed state.
    /// </summary>
    public void OnCallbackBuyAdDelete(Purchaser.Type type, bool isSuccess, PurchaseFailureReason failureReason)
    {
        string str = string.Empty;

        // Restore result: on failure shows the generic purchase error with the miss sound, and on
        // success shows the restore message with no extra sound.
        if (type == Purchaser.Type.None)
        {
            // リストアの成否
            if (!isSuccess)
            {
                str = StringData.Get(Str.OWC_ERROR_PURCHASE);
                // SE効果音
                soundManager.PlaySE(SoundManager.SE.AttackMiss);
            }
            else
            {
                str = StringData.Get(Str.OWC_RESTORE_PURCHASE_SUCCESS);
            }
            button._NormalEvent.SetMessage(str);

            // 支払い中のロック画面をOFF
            EnableLockWindow(false);

            // オプションをひっくり返して再起動する
            OnClickOption();

            // The return keeps the restore path from falling through to the purchase messages
            // below, which would post a second message and toggle the window a second time.
            return;
        }

        // 課金に成功したかどうか
        if (!isSuccess)
        {
            // The purchaser turns the failure reason into the message text; on success a fixed
            // thank-you string is used instead.
            str = purchaser.GetErrorMessage(failureReason);
            // SE効果音
            soundManager.PlaySE(SoundManager.SE.AttackMiss);
        }
        else
        {
            str = StringData.Get(Str.OWC_THANKS_PURCHASE);
            // SE効果音
            soundManager.PlaySE(SoundManager.SE.ButtonPush);
        }

        // 結果のメッセージを表示
        button._NormalEvent.SetMessage(str);

        // 支払い中のロック画面をOFF
        EnableLockWindow(false);

        // オプションをひっくり返して再起動する
        OnClickOption();
    }
    #endregion // ボタンイベント

    #region データを完全に消す
    /// <summary>
    /// データリセット ボタンイベント
    /// </summary>
    public void OnClickDataResetAll()
    {
        // ボタン SE を再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Only opens the confirmation dialog; nothing is deleted until its left button is pressed.
        ShowDialogWindow(true);
    }

    /// <summary>
    /// ダイアログウィンドウ 左ボタンイベント
    /// </summary>
    public void OnClickDialogButtonL()
    {
        // ボタン SE を再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // The left dialog button confirms the reset, and the right one, below, only closes the
        // dialog.
        ResetAll();
    }

    /// <summary>
    /// ダイアログウィンドウ 右ボタンイベント
    /// </summary>
    public void OnClickDialogButtonR()
    {
        // ボタン SE を再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        ShowDialogWindow(false);
    }

    /// <summary>
    /// 確認ダイアログウィンドウの表示・非表示（true・false）
    /// オプションウィンドウより最前面に表示する
    /// </summary>
    public void ShowDialogWindow(bool isShow = true)
    {
        // Shared by the reset flow and OnClickOption, which hides the dialog every time the option
        // window is toggled.
        dialogWindow.SetActive(isShow);
    }

    /// <summary>
    /// 全部のデータをリセットしてタイトルへ戻る
    /// </summary>
    void ResetAll()
    {
        // Clears all player data before the title scene loads, so the title scene starts from
        // reset data.
        PlayerData.ResetAllData();

        SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }
    #endregion  // データを完全に消す

    #region プレイヤー名の変更

    /// <summary>
    /// プレイヤー名入力ボタンイベント
    /// ボタンイベントで最初にプレイヤー名を表示しておく
    /// それからウィンドウを表示する
    /// プレイヤー名入力フィールドを最初から選択しておく
    /// </summary>
    public void OnClickNameChange()
    {
        // プレイヤー名入力ウィンドウを表示
        ShowNameEntry(true);
    }

    /// <summary>
    /// プレイヤー名入力ウィンドウを表示
    /// 表示するときにだけテキストを初期化する
    /// 表示するときにはフィールドを選択しておく
    /// </summary>
    void ShowNameEntry(bool isShow = true)
    {
        // プレイヤー名入力ウィンドウを表示
        if (isShow)
        {
            // Loads the saved name and focuses the field only when opening, so closing the window
            // leaves the field's text unchanged.
            inputField.text = playerData.PlayerName;
            inputField.ActivateInputField();

            // 入力フィールドで文字が入力されているかどうかでボタンの表示を切り替える
            UpdateNameEntryButton();
        }
        // The window is shown or hidden after the field is prepared, so it never opens showing
        // stale text or the wrong button state.
        nameEntryWindow.SetActive(isShow);
    }

    /// <summary>
    /// テキストが編集されたとき
    /// </summary>
    public void OnEditingName()
    {
        // Logs the current text, then re-checks whether the OK button should be enabled.
        Debug.Log(inputField.text);

        // 入力フィールドで文字が入力されているかどうかでボタンの表示を切り替える
        UpdateNameEntryButton();
    }

    /// <summary>
    /// 文字が入力されているかどうかで入力ボタンの表示を切り替える
    /// </summary>
    void UpdateNameEntryButton()
    {
        // An empty field disables the OK button and grays its label, so the OK handler cannot be
        // reached with an empty name.
        bool enable = inputField.text.Length > 0;
        NameEntryButton.interactable = enable;

        // OKボタンの文字色
        NameEntryButtonText.color = enable ? button.colorButtonTextEnable : button.colorButtonTextDisable;
    }

    /// <summary>
    /// Enterキーで入力した時
    /// 決定ボタンイベントと重複するので注意
    /// </summary>
    public void OnEnterName()
    {
        // Pressing Enter only trims the text and refreshes the button; saving happens only in the
        // OK handler.
        CutPlayerName();
    }

    /// <summary>
    /// プレイヤー名が規定文字数を超えていないか？
    /// </summary>
    void CutPlayerName()
    {
        // 文字数を規定以下になるかどうか切る
        string playerName = inputField.text;
        // Example: if the maximum were 8, the field would accept up to 18 characters by default,
        // and a 12-character entry would be cut to its first 8 here.
        if (playerName.Length > PlayerData.MaxPlayerNameLength)
        {
            playerName = playerName.Substring(0, PlayerData.MaxPlayerNameLength);
        }

        // 入力フィールドにプレイヤー名を表示する
        inputField.text = playerName;

        // 入力フィールドで文字が入力されているかどうかでボタンの表示を切り替える
        UpdateNameEntryButton();
    }

    /// <summary>
    /// プレイヤー名 OKボタン押下した時
    /// </summary>
    public void OnCkickNameEntryOk()
    {
        // ボタン SE を再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // プレイヤーネームの保存
        playerData.PlayerName = inputField.text;

        // プレイヤーネームを保存する
        playerData.Save(false, true);

        // プレイヤーステータスの再描画
        playerStatus.ShowStatus(false);

        // プレイヤー名入力ウィンドウを消す
        ShowNameEntry(false);
    }
    #endregion  // プレイヤー名の変更

    /// <summary>
    /// チュートリアルボタンイベント
    /// </summary>
    public void OnClickTutorial()
    {
        // ボタン SE を再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // チュートリアルのPrefabを生成する
        Instantiate(prefabTutorial, canvasUI.transform, false);
    }

    #region 支払い中の画面のON/OFF
    /// <summary>
    /// 購入処理中のロック画面の部分のオブジェクトのON/OFF
    /// </summary>
    void EnableLockWindow(bool isEnable)
    {
        // 支払い中のロック画面の文字列
        textLockScreen.text = StringData.Get(Str.OWC_PURCHASING);
        // 支払い中のロック画面のメッセージ
        textLockScreenMessage.text = StringData.Get(Str.OWC_DESC_PURCHASING);

        // 支払い処理中かどうか
        lockScreenForPurchase.SetActive(isEnable);
    }

    /// <summary>
    /// 支払い処理中のロック画面の画像を回転させる
    /// </summary>
    void RotateImageForPurchasing()
    {
        // Rotate applies the angle relative to the image's current rotation, so repeated calls
        // keep turning it.
        imageLockScreen.transform.Rotate(0, rotateImageAngle, 0);
    }
    #endregion // 支払い中の画面のON/OFF

    #region 課金
    /// <summary>
    /// 課金状況に応じて課金関連ボタンの表示を切り替える
    /// </summary>
    void ShowBuyAdDelete()
    {
        // 広告削除ボタンの有無
        AdDelete.SetActive(!playerData.IsDeletedAd);

        // 復元ボタンの有無
        RestoreAdDelete.SetActive(!playerData.IsDeletedAd || !playerData.IsGrowthBoost);

        // 育成ブーストの有無
        textGrowthBoost.gameObject.SetActive(!playerData.IsGrowthBoost);

        // リストアボタンは非表示にする
        RestoreAdDelete.SetActive(false);
    }
    #endregion // 課金
}
