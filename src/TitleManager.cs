/*
 * Runs the title screen. On Start it fetches the sound, ranking and player-data singletons, fills
 * every label from StringData, and shows either the first menu or the beta-reset notice. Button
 * handlers play a click sound, then swap the visible panel through ShowPanel, open a dialog or
 * toast, or leave the scene through SceneFadeManager. Stage launches go through StartGame, which
 * records the stage in PlayerData before a scene is chosen. A language change reruns InitText so
 * every label is fetched again, and Update turns the ranking object on once the ranking manager
 * has initialized.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TitleManager : MonoBehaviour {

    // 以下次第で削除
    public static string SCENE_STORY = "StoryScene";
    /// <summary>
    /// Scene names handed to SceneFadeManager.MoveScene; StartGame and MoveScene choose between the
    /// game scene and the Japan title scene.
    /// </summary>
    public static string SCENE_GAME = "GameScene";
    public static string SCENE_TUTORIAL = "Tutorial";
    public static string SCENE_JAPAN_TITLE = "JapanTitleScene";

    /// <summary>
    /// From here down, the panels other than NameEntry and Ranking are switched together by
    /// ShowPanel; NameEntry and Ranking are activated directly elsewhere.
    /// </summary>
    [SerializeField] GameObject FirstSelect;    // 最初の選択画面
    [SerializeField] GameObject StageSelect;    // ステージ選択画面
    [SerializeField] GameObject Information;    // インフォメーション画面
    [SerializeField] GameObject Story;          // ストーリー画面
    [SerializeField] GameObject Staff;          // スタッフクレジット画面
    [SerializeField] GameObject NameEntry;      // 名前入力画面
    /// <summary>
    /// InitText sets its characterLimit to MaxPlayerNameLength plus playerNameLengthPlus, and
    /// CutPlayerName trims the entry back to the real maximum.
    /// </summary>
    [SerializeField] InputField inputField;     // 名前入力フィールド
    [SerializeField] Text textNameEntryTitle;       // 名前入力タイトルテキスト
    [SerializeField] Text textNameEntryDesc;        // 名前入力ディスクリプションテキスト
    [SerializeField] UnityEngine.UI.Button NameEntryButton;        // 名前入力ボタン
    [SerializeField] Text NameEntryButtonText;     // 名前入力ボタンのテキスト
    [SerializeField] GameObject BetaPlayerReset;    // ベータプレイ朝の画面
    [SerializeField] GameObject ChallengeJapanStage;// 日本の挑戦モード確認画面
    [SerializeField] GameObject ChallengeBlackKnight;// ブラックナイトの挑戦モード確認画面
    [SerializeField] GameObject Ranking;            // ランキング
    [SerializeField] GameObject LanguageSetting;    // 言語設定
    [SerializeField] GameObject DataReset;          // データリセット
    [SerializeField] Text textToastMessage;         // トーストメッセージ用テキスト
    [Header("ボタン用テキスト")]
    [SerializeField] Text textStart;                // 始めからボタン用テキスト
    [SerializeField] Text textInfo;                 // 情報ボタン用テキスト
    [SerializeField] Text textTutorial;             // チュートリアルボタン用テキスト
    [SerializeField] Text textRanking;              // ランキングボタン用テキスト
    [SerializeField] Text textLanguage;             // 言語選択ボタン用テキスト
    [SerializeField] Text textNormal;               // 通常モードボタン用テキスト
    [SerializeField] Text textChallengeJapanStage;  // 挑戦の国ボタン用テキスト
    [SerializeField] Text textChallengeBlackKnight; // 挑戦のブラックナイトボタン用テキスト
    [SerializeField] Text textColoseum1;            // 文化祭レベル1ボタン用テキスト
    [SerializeField] Text textColoseum2;            // 文化祭レベル2ボタン用テキスト
    [SerializeField] Text textExtraStage1;          // ストーリーモードバトルエクストラステージ1ボタン用テキスト
    [SerializeField] Text textExtraStage2;          // ストーリーモードバトルエクストラステージ2ボタン用テキスト
    [SerializeField] Text textBackStageSelect;      // 戻るボタン用テキスト
    [SerializeField] Text textStory;                // ストーリーボタンテキスト
    [SerializeField] Text textStaff;                // スタッフボタンテキスト
    [SerializeField] Text textPrivacyPolicy;        // プライバシーポリシーボタンテキスト
    [SerializeField] Text textDataReset;            // データリセットボタンテキスト
    [SerializeField] Text textBackInfomation;       // インフォメーション画面戻るボタンテキスト
    [SerializeField] Text textLanguageSettingTitle; // 言語設定タイトル
    [SerializeField] Text textLanguageJapanese;     // 日本語切り替えボタンテキスト
    [SerializeField] Text textLanguageEnglish;      // 英語切り替えボタンテキスト
    [SerializeField] Text textBackLanguageSetting;  // 言語設定画面戻るボタンテキスト
    [SerializeField] Text textVersion;              // バージョンテキスト
    [SerializeField] Text textSelectLanguage;       // 使用言語テキスト
    // プレハブ
    [SerializeField] GameObject prefabTutorial;     // チュートリアルプレハブ
    // 親オブジェクト
    [SerializeField] GameObject canvasTitle;        // タイトルキャンバス

    [SerializeField] StageDataStatus stageDataStatus;   // ステージ名を取得するのに必要
    [SerializeField] Text textDataResetDesc;        // リセット画面ディスクリプションテキスト
    [SerializeField] Text textDataResetYes;         // リセット画面YESテキスト
    [SerializeField] Text textDataResetNo;          // リセット画面NOテキスト
    [SerializeField] Text textChallengeDesc;        // 挑戦画面ディスクリプションテキスト
    [SerializeField] Text textChallengeYes;         // 挑戦画面YESテキスト
    [SerializeField] Text textChallengeNo;          // 挑戦画面NOテキスト
    [SerializeField] Text textChallengeJpDesc;      // 日本挑戦画面ディスクリプションテキスト
    [SerializeField] Text textChallengeJpYes;       // 日本挑戦画面YESテキスト
    [SerializeField] Text textChallengeJpNo;        // 日本挑戦画面NOテキスト
    [SerializeField] Text textStaffCredit;          // スタッフクレジットテキスト

    [Header("ベータ版か否か、正式リリース版ビルド時はチェックを外してください")]
    [SerializeField] public bool IsBetaVersion = true;      // RELEASE
    /// <summary>
    /// Seconds the toast stays visible before it hides and runs its callback.
    /// </summary>
    [SerializeField] private float intervalToastMessage = 2f;
    /// <summary>
    /// Label colors shared by SetEnableText, UpdateNameEntryButton and UpdateLanguageSelect.
    /// </summary>
    [SerializeField] private Color textColorNormal = Color.white;
    [SerializeField] private Color textColorDisable = Color.gray;
    [SerializeField] private Color textColorSelect = Color.green;
    /// <summary>
    /// Example: with a maximum of 6, the field accepts 10 characters while typing, and
    /// CutPlayerName cuts the result to 6 on submit.
    /// </summary>
    [SerializeField] private int playerNameLengthPlus = 4;
    private PlayerData playerData;
    private SoundManager soundManager;
    private RankingManager rankingManager;
    /// <summary>
    /// Filled in InitText, so it follows the language that was active when the labels were last
    /// refreshed.
    /// </summary>
    private string PrivacyPolicyURL = string.Empty;

    /// <summary>
    /// soundManager is assigned first because OnClickLanguageJapanese below plays a click through
    /// it.
    /// </summary>
    private void Start() {
        soundManager = SoundManager.GetInstance();
        soundManager.PlayBGM(SoundManager.BGM.Title, false);
        rankingManager = RankingManager.GetInstance();
        playerData = PlayerData.GetInstance();
        InitText();

        // Both challenge labels stay gray and ignore pointer hits until
        // TutorialController.IsPassedCheck returns true.
        SetEnableText(textChallengeJapanStage, TutorialController.IsPassedCheck());
        SetEnableText(textChallengeBlackKnight, TutorialController.IsPassedCheck());
        // Sets Japanese on every start; through ChangeLanguage this refreshes the language button
        // colors and reruns InitText, and it also plays the click sound.
        OnClickLanguageJapanese();

        // ベータ版で、正式版のタイトル画面に来たときはベータのレベル破棄を通知する
        if (playerData.IsBetaPlayer && IsBetaVersion == false)
            ShowPanel(BetaPlayerReset);
        else
            ShowPanel(FirstSelect);
    }

    /// <summary>
    /// ランキングがオフだった場合にオンにしたのちに取得して表示するのはここでしか行わないこと
    /// </summary>
    private void Update() {
        // Checked every frame. Once the ranking manager has initialized, the inactive ranking
        // object is switched on, and from then on the first condition stays false.
        if (false == Ranking.activeSelf &&
            rankingManager.IsInitialized) {
            Ranking.SetActive(true);
        }
    }

    /// <summary>
    /// Runs at start and again on each language change, so every label must be set here to follow
    /// the selected language.
    /// </summary>
    private void InitText() {
        // URL
        PrivacyPolicyURL = StringData.Get(Str.TM_URL_PRIVACY_POLICY);
        // ニックネーム
        inputField.characterLimit = PlayerData.MaxPlayerNameLength + playerNameLengthPlus;
        textNameEntryTitle.text = StringData.Get(Str.OWC_ENTER_NAME);
        textNameEntryDesc.text = string.Format(StringData.Get(Str.OWC_FMT_MAX_LENGTH), PlayerData.MaxPlayerNameLength);   // 日本語・英語同じフォーマットでOK
        textVersion.text = string.Format(StringData.Get(Str.TM_FMT_VERSION), Application.version);      // 日本語・英語同じフォーマットでOK
        textSelectLanguage.text = StringData.Get(Str.TM_LABEL_LANGUAGE);
        // ダイアログ
        textDataResetDesc.text = StringData.Get(Str.TM_DIALOG_RESET);
        textDataResetYes.text = StringData.Get(Str.TM_DIALOG_YES);
        textDataResetNo.text = StringData.Get(Str.TM_DIALOG_NO);
        textChallengeDesc.text = StringData.Get(Str.TM_DIALOG_CHALLENGE);
        textChallengeYes.text = StringData.Get(Str.TM_DIALOG_YES);
        textChallengeNo.text = StringData.Get(Str.TM_DIALOG_NO);
        textChallengeJpDesc.text = StringData.Get(Str.TM_DIALOG_CHALLENGE_JP);
        textChallengeJpYes.text = StringData.Get(Str.TM_DIALOG_YES);
        textChallengeJpNo.text = StringData.Get(Str.TM_DIALOG_NO);
        // デフォルトテキスト
        inputField.placeholder.GetComponent<Text>().text = StringData.Get(Str.TM_ENTER_NAME_PLACEHOLDER);
        // ボタンテキスト
        textStart.text = StringData.Get(Str.TM_BUTTON_START);
        textInfo.text = StringData.Get(Str.TM_BUTTON_INFO);
        textTutorial.text = StringData.Get(Str.TM_BUTTON_TUTORIAL);
        textRanking.text = StringData.Get(Str.TM_BUTTON_RANKING);
        textLanguage.text = StringData.Get(Str.TM_BUTTON_LANGUAGE);
        textNormal.text = StringData.Get(Str.TM_BUTTON_NORMAL);
        // Only the label texts change here; the colors SetEnableText applied in Start stay as they
        // are.
        textChallengeBlackKnight.text = StringData.Get(Str.TM_BUTTON_CHALLENGE_BLACK_KNIGHT);
        textChallengeJapanStage.text = StringData.Get(Str.TM_BUTTON_CHALLENGE_JAPAN);
        // 戻るボタン
        textBackStageSelect.text = StringData.Get(Str.TM_BUTTON_BACK);
        // ストーリーボタン
        textStory.text = StringData.Get(Str.TM_BUTTON_STORY);
        // スタッフボタン
        textStaff.text = StringData.Get(Str.TM_BUTTON_STAFF_CREDIT);
        // プライバシーポリシー
        textPrivacyPolicy.text = StringData.Get(Str.TM_BUTTON_PRIVACY_POLICY);
        // レベルリセット
        textDataReset.text = StringData.Get(Str.TM_BUTTON_LV_RESET);
        // 戻るボタン（インフォメーションページから戻る）
        textBackInfomation.text = StringData.Get(Str.TM_BUTTON_BACK);
        // 言語切り替え
        textLanguageSettingTitle.text = StringData.Get(Str.TM_LABEL_LANGUAGE_SETTING);
        textLanguageJapanese.text = StringData.Get(Str.TM_BUTTON_JAPANESE);
        textLanguageEnglish.text = StringData.Get(Str.TM_BUTTON_ENGLISH);
        textBackLanguageSetting.text = StringData.Get(Str.TM_BUTTON_BACK);
        // スタッフクレジット
        textStaffCredit.text = StringData.Get(Str.SM_STAFF_CREDIT);
    }

    #region 始めから 未使用の処理
    /// <summary>
    /// 始めからボタンを押した際の処理
    /// </summary>
    public void PushStartButton() {
        // Skips the first-boot check of OnClickStart and goes straight to the scene for the
        // current stage.
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        MoveScene();
    }
    #endregion

    public void OnClickStart() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // The first launch goes to name entry, whose OK button opens the story scene; later
        // launches go to the current stage.
        if (PlayerData.IsFirstBoot())
            ShowNameEntry(true);
        else
            StartGame();
    }

    private void SetEnableText(Text text, bool isEnable) {
        // With raycastTarget off, disabled text no longer receives pointer hits.
        text.color = (isEnable) ? (textColorNormal) : (textColorDisable);
        text.raycastTarget = isEnable;
    }

    public void OnClickRanking() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        rankingManager.ShowLeaderBoard();
    }

    public void OnClickInformation() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        ShowPanel(Information);
    }

    public void OnClickBack() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        ShowPanel(FirstSelect);
    }

    public void OnClickBackInformation() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        ShowPanel(Information);
    }

    public void OnClickContinue() {
        // With no stage number, StartGame skips all stage bookkeeping and only picks the scene.
        StartGame();
    }

    public void OnClickColoseum1() {
        StartGame(9);   // Challenge: 文化祭 1
    }

    public void OnClickColoseum2() {
        StartGame(10);  // Challenge: 文化祭 2
    }

    public void OnClickExtraStage1() {
        StartGame(7);   // Challenge: BXstage 1
    }

    public void OnClickExtraStage2() {
        StartGame(8);   // Challenge: BXstage 2
    }

    public void OnClickTutorial() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // The tutorial prefab is spawned under the title canvas with worldPositionStays false, and
        // the title panels stay as they are.
        Instantiate(prefabTutorial, canvasTitle.transform, false);
    }

    public void OnClickStory() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        SceneFadeManager.GetInstance().MoveScene(SCENE_STORY);
    }

    public void OnClickStaff() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Turned on without ShowPanel, so the panel shown before stays active as well.
        Staff.SetActive(true);
    }

    public void OnClickPrivacyPolicy() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        Application.OpenURL(PrivacyPolicyURL);
    }

    /// <summary>
    /// A stage number of zero or less, including the default -1, goes straight to MoveScene.
    /// Example: StartGame(8) while the player is on a challenge stage, if IsChallengeStage(8) is
    /// true. beforeStage takes OldStageNumber, or 1 if that is also a challenge stage.
    /// SwitchStage(8, beforeStage) is called, and the Japan title scene opens.
    /// </summary>
    private void StartGame(int stageNumber = -1) {
        if (0 < stageNumber) {
            if (PlayerData.IsChallengeStage(stageNumber)) {
                // 通常モードから挑戦モードに行くとき
                int beforeStage = playerData.StageNumber;
                // 現在が挑戦モードならば
                if (PlayerData.IsChallengeStage(beforeStage)) {
                    // A player already on a challenge stage keeps the normal stage stored before
                    // it, so moving between challenge stages does not lose it.
                    beforeStage = playerData.OldStageNumber;
                }

                // まだ、通常モードかつ挑戦モードからの遷移の
                // どちらにも当てはまらない場合（謎対策）
                if (PlayerData.IsChallengeStage(beforeStage)) {
                    beforeStage = 1;
                }

                // The challenge path changes scene itself and returns, so SetStartStage and
                // MoveScene below never run for challenge stages.
                PlayerData.SwitchStage(stageNumber, beforeStage);
                // ストーリーにたどり着く前に
                // ジャパンステージに遷移する時
                if (stageNumber == 8) {
                    SceneFadeManager.GetInstance().MoveScene(SCENE_JAPAN_TITLE);
                } else {
                    SceneFadeManager.GetInstance().MoveScene(SCENE_GAME);
                }
                return;
            } else if (stageNumber == 9 || stageNumber == 10) {
                // When 9 or 10 is not a challenge stage, the current stage is registered before
                // SetStartStage replaces it.
                playerData.RegisterCurrentStage();
            }

            playerData.SetStartStage(stageNumber);
        }

        //　試合開始時の選択で
        // 挑戦モードを選んでいた場合はそのまま移動
        // それ以外はそれぞれの世界を新しく始める
        MoveScene();
    }

    private void MoveScene() {
        // The Japan title scene is used whenever PlayerData reports a Japan stage.
        string scene = (playerData.IsJapanStage()) ? SCENE_JAPAN_TITLE : SCENE_GAME;
        SceneFadeManager.GetInstance().MoveScene(scene);
    }

    #region 名前の入力画面
    /// <summary>
    /// 名前の入力画面を表示するかどうかの処理。
    /// </summary>
    /// <param name="isShow">画面を表示するかどうか。</param>
    private void ShowNameEntry(bool isShow = true) {
        // isShow only toggles the panel; the field is refilled and focused, and the OK button
        // refreshed, in either case.
        NameEntry.SetActive(isShow);
        inputField.text = playerData.PlayerName;    // 初回は空欄になる
        inputField.ActivateInputField();
        UpdateNameEntryButton();
    }

    /// <summary>
    /// 名前が入力された際にコールバックされる処理。
    /// </summary>
    public void OnEditingName() {
        Debug.Log(inputField.text);
        UpdateNameEntryButton();
    }

    /// <summary>
    /// 入力の有無に応じて Ok ボタンの状態と文字色を切り替える
    /// </summary>
    private void UpdateNameEntryButton() {
        // Only emptiness is checked here; length is limited by characterLimit while typing and by
        // CutPlayerName on submit.
        bool isEntered = (0 < inputField.text.Length);
        NameEntryButton.interactable = isEntered;
        NameEntryButtonText.color = (isEntered) ? (textColorNormal) : (textColorDisable);
    }

    /// <summary>
    /// プレイヤーネームのチェック
    /// </summary>
    public void OnEnterName() {
        CutPlayerName();
    }

    /// <summary>
    /// 長すぎる場合は６文字でカット
    /// </summary>
    private void CutPlayerName() {
        // Example: with MaxPlayerNameLength 6, a nine-character entry keeps its first six
        // characters, and shorter names are written back unchanged.
        string name = inputField.text;
        if (PlayerData.MaxPlayerNameLength < name.Length) {
            name = name.Substring(0, PlayerData.MaxPlayerNameLength);
        }
        inputField.text = name;
        UpdateNameEntryButton();
    }

    /// <summary>
    /// 名前入力画面の Ok ボタンが押された際にコールバックされる処理。
    /// </summary>
    public void OnCkickNameEntryOk() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // The name and first-boot flag are set before playerData.Save runs, and PlayerPrefs.Save
        // then writes pending Unity PlayerPrefs to disk before the scene changes.
        playerData.PlayerName = inputField.text;
        PlayerData.SetFirstBooted();
        playerData.Save(true, true);
        PlayerPrefs.Save();
        StoryManager.IsFirstPlay = true;
        SceneFadeManager.GetInstance().MoveScene(SCENE_STORY);
    }
    #endregion
    #region ステージセレクトを含むタイトル画面の組み換え
    private void ShowPanel(GameObject panel) {
        // Each panel is active only if it is the argument, so one panel of this list shows, or
        // none when null is passed.
        FirstSelect.SetActive(FirstSelect == panel);
        StageSelect.SetActive(StageSelect == panel);
        Information.SetActive(Information == panel);
        Story.SetActive(Story == panel);
        Staff.SetActive(Staff == panel);
        DataReset.SetActive(DataReset == panel);
        BetaPlayerReset.SetActive(BetaPlayerReset == panel);
        ChallengeJapanStage.SetActive(ChallengeJapanStage == panel);
        ChallengeBlackKnight.SetActive(ChallengeBlackKnight == panel);
        LanguageSetting.SetActive(LanguageSetting == panel);
    }
    #endregion

    public void OnClickDataReset() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        ShowPanel(DataReset);
    }

    /// <summary>
    /// データリセットを実行する
    /// </summary>
    public void OnClickDataResetExecute() {
	    // Battle flag, card collection, Japan stage progress and player data are all cleared
	    // before any panel or toast changes.
	    soundManager.PlaySE(SoundManager.SE.ButtonPush);

		// データリセット時に、途中のバトルデータを取りやめ
		BattleEvent.SaveBattleFlag (false, false);

		// カードコレクション
		CardManager.ResetCard ();
        // ジャパンステージも途中スタートを消す
        PlayerData.ResetJapanStageDataAll();
		
		playerData.ResetData();
        
        // Hides every switchable panel while the toast shows; the callback then brings back
        // FirstSelect and plays the click sound again.
        ShowPanel(null);
        // 完了したら Title に戻る
        // Toast も２秒表示するように
        ShowToastMessage(StringData.Get(Str.TM_RESET_DATA), delegate() {
            OnClickBack();
        });
    }

    private delegate void OnCallbackToastMessage();

    private void ShowToastMessage(string msg, OnCallbackToastMessage callback = null) {
        // The coroutine runs on this component, so it stops if this GameObject is deactivated or
        // destroyed before the wait ends.
        StartCoroutine(StartShowToastMessage(msg, callback));
    }

    private IEnumerator StartShowToastMessage(string msg, OnCallbackToastMessage callback = null) {
        textToastMessage.text = msg;
        textToastMessage.gameObject.SetActive(true);
        // WaitForSeconds uses scaled time, so a timeScale of 0 keeps the toast on screen.
        yield return new WaitForSeconds(intervalToastMessage);
        textToastMessage.gameObject.SetActive(false);
        if (callback != null) {
            callback();
        }
    }

    public void OnClickAllResetExecute() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        PlayerData.ResetAllDataForBetaPlayerData();
        SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }

    public void OnClickStageSelect() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // 初回ならストーリー直行、２回目以降ならステージ選択画面へ
        // ステージ選択画面のストーリーの続きからボタンも動く
        if (PreviewLabs.PlayerPrefs.HasKey("JpPlayerData.PlayerLv")) {
            StartGame();

        } else {
            ShowPanel(StageSelect);
        }
    }

    // メインページ
    // 挑戦の国 選択時の処理
    public void OnClickChallengeJapanStage() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // If stage 8 is not opened yet, a notice dialog is shown and no panel changes.
        bool isOpenedJapanStage = playerData.IsStageOpened(8);
        if (isOpenedJapanStage == false) {
            ShowDialogNoReleaseJapanStage();
            return;
        }

        ShowPanel(ChallengeJapanStage);
    }
    public void OnClickChallengeJapanStageYes() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        StartGame(8);
    }

    public void OnClickChallengeJapanStageNo() {
        // This reuses OnClickStageSelect, so depending on the saved key it may start the game
        // instead of showing stage select.
        OnClickStageSelect();
    }

    // メインページ
    // 挑戦のブラックナイト 選択時の処理
    public void OnClickChallengeBlackKnight() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        ShowPanel(ChallengeBlackKnight);
    }
    public void OnClickChallengeBlackKnightYes() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        StartGame(11);
    }

    public void OnClickChallengeBlackKnightNo() {
        OnClickStageSelect();
    }

    private void ShowDialogNoReleaseJapanStage() {
        // The message is formatted with the name of stage 3 from stageDataStatus.
        string stageName = stageDataStatus.GetStageName(3);
        string msg = string.Format(StringData.Get(Str.TM_DESC_SPECIAL_STAGE), stageName);
        // Dialog id 0 with only an OK label; the empty callback means closing it changes nothing.
        UIDialog.Show(0, canvasTitle, msg, string.Empty, StringData.Get(Str.TM_BUTTON_OK), delegate (int dialogId, UIDialog.Result result) { });
    }
    #region 言語切り替え
    public void OnClickLanguage() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        UpdateLanguageSelect();
        ShowPanel(LanguageSetting);
    }

    public void OnClickLanguageJapanese() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        StringData.SetLanguage(StringData.Lang.Japanese);
        ChangeLanguage();
    }

    public void OnClickLanguageEnglisth() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        StringData.SetLanguage(StringData.Lang.English);
        ChangeLanguage();
    }

    private void ChangeLanguage() {
        // Button colors are updated first, then InitText reloads every label in the new language.
        UpdateLanguageSelect();
        StringData.Lang nowLang = StringData.GetLanguage();
        InitText();
    }

    private void UpdateLanguageSelect() {
        bool isJp = StringData.IsLangJp();
        // The active language's button uses textColorSelect and the other uses textColorNormal.
        textLanguageJapanese.color = (isJp) ? (textColorSelect) : (textColorNormal);
        textLanguageEnglish.color = (isJp) ? (textColorNormal) : (textColorSelect);
    }
    #endregion
}
