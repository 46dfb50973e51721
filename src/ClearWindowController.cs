/*
 * Shows the result window when a non-Japan stage is cleared and handles its two buttons; Japan
 * stages are handed to ClearWindowJpController instead. ShowWindow opens the window, and
 * UpdateTrophy records the clear, ranks the turn count and, in the arena only, looks up the
 * stage's reward item and tries to add it to the inventory. A phase field decides what the buttons
 * do: in the Twitter phase they share the result or return to the title, and in the ItemFull phase
 * they open item management or give up the reward. IsGotClearItem, set and saved when the item is
 * granted, keeps the reward from being given twice, and OnCloseItemWindow retries the grant after
 * the player has made room.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClearWindowController : MonoBehaviour {
    /// <summary>
    /// Decides what the left and right buttons do; SetTweetPromptMessage sets Twitter, and
    /// UpdateTrophy sets ItemFull when the reward cannot be added.
    /// </summary>
    private enum Phase {
        Twitter,
        ItemFull,
    };

    private enum Trophy {
        Bronze,
        Silver,
        Gold,
    };

    // クリア用のウィンドウ
    [SerializeField]
    private GameObject clearWindow;

    // 称号テキスト
    [SerializeField]
    private Text textTitle;

    // 称号のイメージ
    [SerializeField]
    private Image imageTrophy;

    // 称号名テキスト
    [SerializeField]
    private Text textTrophy;

    // ターン数テキスト
    [SerializeField]
    private Text textTurn;

    // 記録更新テキスト
    [SerializeField]
    private Text textNewRecord;

    // アイテム名称テキスト
    [SerializeField]
    private Text textItemName;

    // アイテムのイメージ
    [SerializeField]
    private Image imageItem;

    // ゲームクリアターン数テキスト
    [SerializeField]
    private Text textClearTurn;

    // 入手アイテムテキスト
    [SerializeField]
    private Text textGetPrize;

    // ラベル-ゲームクリアターン数
    [SerializeField]
    private Text textClearTurnLabel;

    // ラベル-入手アイテム名称
    [SerializeField]
    private Text textGetPrizeLabel;

    // メッセージ
    [SerializeField]
    private Text textMessage;

    // 左側のボタンテキスト
    [SerializeField]
    private Text textButtonL;

    // 右側のボタンテキスト
    [SerializeField]
    private Text textButtonR;

    // 称号のしきい値（最速ターン）
    [SerializeField]
    private int turnGold = 20;

    // 称号のしきい値（準最速ターン）
    [SerializeField]
    private int turnSilver = 50;

    // 称号獲得(最速クリアのアイテム)
    [SerializeField]
    private Sprite spriteGoldTrophy;

    // 称号獲得(準最速クリアのアイテム)
    [SerializeField]
    private Sprite spriteSilverTrophy;

    // 称号獲得（スランプクリアのアイテム）
    [SerializeField]
    private Sprite spriteBronzeTrophy;
    
    // ステータスウィンドウ
    [SerializeField]
    private ItemStatus _ItemStatus;

    // 装備ロード
    [SerializeField]
    private EquipLoad _EquipLoad;

    // ステージデータステータス
    [SerializeField]
    private StageDataStatus _StageDataStatus;

    // ボタン
    [SerializeField]
    private Button _Button;

    // 日本ステージ時にゲームクリア表示するためのウィンドウコントローラー
    [SerializeField]
    private ClearWindowJpController clearWindowJpController;

    // プレイヤーデータ
    private PlayerData playerData;

    // 獲得した装備
    private EquipData equipData;

    // フェーズ
    private Phase phase;

    // 宝箱のアイテム（ステージ9：金）
    private int stage09GoldItem = 129;

    // 宝箱のアイテム（ステージ9：銀）
    private int stage09SilverItem =149;

    // 宝箱のアイテム（ステージ9：銅）
    private int stage09BronzeItem =296;

    // 宝箱のアイテム（ステージ10：金）
    private int stage10GoldItem = 293;

    // 宝箱のアイテム（ステージ10：銀）
    private int stage10SilverItem = 302;

    // 宝箱のアイテム（ステージ10：銅）
    private int stage10BronzeItem = 278;

    // Use this for initialization
    private void Start () {
        // Label texts come from the string table once at start; UpdateTrophy later hides the prize
        // label on normal stages.
        this.textClearTurnLabel.text = StringData.Get(Str.CWC_LABEL_CLEAR_TURN_COUNT);
        this.textGetPrizeLabel.text = StringData.Get(Str.CWC_LABEL_GET_ITEM);
    }

    private void Update () {
    }

    // ウィンドウ表示
    public void ShowWindow () {
        // playerData is assigned only here, so UpdateTrophy and every button handler rely on
        // ShowWindow having run first.
        playerData = PlayerData.GetInstance();

        // 日本ステージの場合は分岐
        if (playerData.IsJapanStage()) {
            // Japan stages use their own screen and skip the clear flag, rank, record and reward
            // steps below.
            clearWindowJpController.ShowClear();
            return;
        }

        this.clearWindow.SetActive(true);

        this.UpdateTrophy();
    }

    // 称号更新
    private void UpdateTrophy() {
        Sprite trophySprite = null;

        int stage09ItemNumber = 0;
        int stage10ItemNumber = 0;

        // The turn count is read once and used for both the rank and the displayed turns; the
        // current stage's clear flag is then set before any display work.
        int playerTurn = playerData.PlayerTurn;

        // クリアフラグの登録
        playerData.SetClearFlag(playerData.StageNumber, true);

        // 汎用でもアリーナでも記録を残すようにしました。

        string title = StringData.Get(Str.CWC_TITLE_GAME_CLEAR);
        // In the arena the generic clear title is replaced by a win title formatted with the stage
        // name.
        if (playerData.IsInArena()) {
            // 再設定.ゲームクリアを勝利に変更.
            title = string.Format(StringData.Get(Str.CWC_TITLE_WIN), this._StageDataStatus.GetStageName(playerData.StageNumber));
        }

        textTitle.text = title;

        string trophyName = string.Empty;
        // Bounds are strict: with the default thresholds 20 and 50, turn 19 is gold, turns 20 to
        // 49 are silver, and 50 or more is bronze. The same branch also picks the reward item IDs
        // for stages 9 and 10.
        if (playerTurn < turnGold) {
            trophySprite = spriteGoldTrophy;
            trophyName = StringData.Get(Str.CWC_RANK_GOLD);
            
            stage09ItemNumber = stage09GoldItem;
            stage10ItemNumber = stage10GoldItem;

        } else if (playerTurn < turnSilver) {
            trophySprite = spriteSilverTrophy;
            trophyName = StringData.Get(Str.CWC_RANK_SILVER);

            stage09ItemNumber = stage09SilverItem;
            stage10ItemNumber = stage10SilverItem;

        } else {
            trophySprite = spriteBronzeTrophy;
            trophyName = StringData.Get(Str.CWC_RANK_BRONZE);
            
            stage09ItemNumber = stage09BronzeItem;
            stage10ItemNumber = stage10BronzeItem;
        }

        // The rank is always computed, but its name and sprite are shown only in the arena.
        if (playerData.IsInArena()) {
            // アリーナの場合
            textTrophy.text = string.Format(StringData.Get(Str.CWC_FMT_TROPHY), trophyName);
            imageTrophy.sprite = trophySprite;
        
        } else {
            // 通常ステージの場合は非表示
            this.textTrophy.enabled = false;
            this.imageTrophy.enabled = false;
        }

        textTurn.text = playerTurn.ToString();

        // The flag returned by RegisterMinClearTurn is used only to show or hide the new-record
        // text.
        bool isNewRecord = playerData.RegisterMinClearTurn();
        textNewRecord.enabled = isNewRecord;

        // Outside the arena there is no reward: the prize label, name and image are hidden, and
        // the window goes straight to the Twitter phase with a congratulation message.
        if (!playerData.IsInArena()) {
            // 通常ステージの場合は獲得アイテムを表示しない
            this.textGetPrizeLabel.enabled = false;
            this.textItemName.enabled = false;
            this.imageItem.enabled = false;
            this.SetTweetPromptMessage(StringData.Get(Str.CWC_CONGRATURATIONS));

        } else {
            // アリーナの場合は獲得アイテムを表示する

            int clearItemID = 0;
            // Only stages 9 and 10 map to reward items; for any other arena stage clearItemID
            // stays 0, and that is the ID passed to GetEquipData.
            if (playerData.StageNumber == 9)
            {
                clearItemID = stage09ItemNumber;
            }
            else if (playerData.StageNumber == 10)
            {
                clearItemID = stage10ItemNumber;
            }

            // アイテム情報を取得して、読み込む
            equipData = this._EquipLoad.GetEquipData(clearItemID);
            textItemName.text = equipData.EquipName;
            // The sprite is loaded from Resources at the equip loader's image path followed by the
            // item's image name.
            imageItem.sprite = Resources.Load<Sprite>(_EquipLoad.ImagePath + equipData.EquipImage);

            // Once GetItem has set and saved IsGotClearItem, only the stage-clear share prompt is
            // shown.
            if (!playerData.IsGotClearItem) {
                // クリアアイテムが未取得の場合
                string msg = string.Format(StringData.Get(Str.CWC_FMT_GET_TROPHY), equipData.EquipName);
                // With room in the inventory the item is granted at once; otherwise the
                // full-inventory notice is appended and the buttons become organize and cancel.
                if (_EquipLoad.IsCanAddItem()) {
                    // アイテム追加可能
                    GetItem();
                    SetTweetPromptMessage(msg);

                } else {
                    // アイテム追加不可
                    SetMessageAndButtonText(
                            msg + StringData.Get(Str.CWC_FMT_DIALOG_ITEM_FULL),
                            StringData.Get(Str.TE_BUTTON_ORGANIZE),
                            StringData.Get(Str.TE_BUTTON_CANCE_GET));

                    // From here the button handlers follow the ItemFull branch until the reward is
                    // taken or given up.
                    this.phase = Phase.ItemFull;
                }
                
            } else {
                // クリアアイテムが取得済みの場合
                this.SetTweetPromptMessage(string.Format(StringData.Get(Str.CWC_FMT_STAGE_CLEAR), this._StageDataStatus.GetStageName(playerData.StageNumber)));
            }
        }
    }

    // アイテム獲得
    private void GetItem() {
        // Adds the item, marks the reward as taken and saves at once, which keeps UpdateTrophy and
        // OnCloseItemWindow from granting it again.
        _EquipLoad.AddItem(new EquipItemInfo(equipData, 0));

        playerData.IsGotClearItem = true;
        playerData.Save(true, true);
    }

    // ツイートを促すメッセージ
    private void SetTweetPromptMessage(string msg) {
        // Every path that ends in the share prompt passes through here, so the phase always
        // matches the text on screen.
        this.phase = Phase.Twitter;
        SetMessageAndButtonText(msg + "\n" + StringData.Get(Str.CWC_DIALOG_TWEET), StringData.Get(Str.CWC_BUTTON_TWEET_YES), StringData.Get(Str.CWC_BUTTON_TWEET_NO));
    }

    // メッセージとボタンのテキスト指定
    private void SetMessageAndButtonText(string msg, string buttonLText, string buttonRText) {
        this.textMessage.text = msg;
        this.textButtonL.text = buttonLText;
        this.textButtonR.text = buttonRText;
    }

    // タイトルへ戻る
    public void OnClickBackTitle() {
        SwitchSceneTitle();
    }

    // 左ボタン押下
    public void OnClickButtonL() {
        // The left button means share in the Twitter phase and make room in the ItemFull phase.
        switch (this.phase) {
        case Phase.Twitter:
            ShareTwitter();
            break;
        case Phase.ItemFull:
            // The grant is not retried here; OnCloseItemWindow checks the inventory again.
            _Button.ItemButtonClick();
            break;
        }
    }
    
    // 右ボタン押下
    public void OnClickButtonR() {
        switch (this.phase) {
        case Phase.Twitter:
            SwitchSceneTitle();
            break;
        case Phase.ItemFull:
            // Giving up leaves IsGotClearItem false and moves to the Twitter phase, so the right
            // button then returns to the title.
            this.SetTweetPromptMessage(string.Format(StringData.Get(Str.CWC_FMT_ABANDON_ITEM), equipData.EquipName));
            break;
        }
    }

    // タイトルへ戻る
    private void SwitchSceneTitle() {
        // Clears the game-clear state, sets the start stage back to OldStageNumber and saves
        // before the scene fade begins.
        playerData.ResetGameClear();
        playerData.SetStartStage(playerData.OldStageNumber);
        playerData.Save(true, true);
        SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }

    // Twitterへ投稿
    private void ShareTwitter ()
    {
        string message = string.Format(StringData.Get(Str.CWC_FMT_CLEAR_TURN), this._StageDataStatus.GetStageName(playerData.StageNumber), playerData.PlayerTurn);
        // The message is URL-escaped and placed in a Twitter intent URL with a fixed hashtag,
        // which Application.OpenURL then opens.
        string url = string.Format("https://twitter.com/intent/tweet?text={0}&hashtags={1}", WWW.EscapeURL(message), "DarkBlood");
        Debug.Log("shareURL:" + url);
        Application.OpenURL(url);
    }

    // 表示しているかどうか
    public bool IsActive() {
        // Reports the window's own active flag, not whether its parents are active.
        return clearWindow.activeSelf;
    }

    // ステータスウィンドウのXボタン押下
    public void OnCloseItemWindow() {
        // アイテム画面から戻った時に再度アイテム有効数を調べる
        if (_EquipLoad.IsCanAddItem() && !playerData.IsGotClearItem) {
            // アイテム追加可能
            GetItem();
            // After a successful grant the buttons switch to the share prompt; if the inventory is
            // still full, nothing runs and the ItemFull buttons stay as they were.
            this.SetTweetPromptMessage(string.Format(StringData.Get(Str.CWC_FMT_GET_TROPHY), equipData.EquipName));
        }
    }
}
