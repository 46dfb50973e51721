/*
 * Builds and runs the row of battle cards. It creates CardMax card objects side by side and keeps
 * parallel lists of each card's status, image, highlight frame and transform. It restores or deals
 * their cards from saved preferences, storing card IDs and whether the card screen is shown
 * through PreviewLabs.PlayerPrefs, under keys prefixed with "Jp" while the player is in the
 * challenge stage. During drags it colours the cards that share the dragged card's ID and finds
 * which one the drop lands on. It picks the skill to fire from the effect types of cards not
 * switched off, flashes the matching frames, then replaces those cards and adds a turn. Level
 * changes rewrite card IDs in steps of ten, and a shuffle animation scales cards and screen along
 * X while dealing a new hand; Awake must run CardCreate first, since the index-based getters read
 * lists filled there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardManager : MonoBehaviour
{

    /// <summary>
    /// Its reference resolution width, divided by CardMax, gives each card's width and the spacing
    /// between card centres.
    /// </summary>
    [SerializeField]
    private CanvasScaler canvasScaler;

    // カード生成設定
    public GameObject cardPrefab;
    public Transform cardParent;

    // カード情報
    public int CardMax = 5;
    /// <summary>
    /// Supplies card data by ID and deals a random card into a slot; used whenever a slot has no
    /// valid saved ID or is being redealt.
    /// </summary>
    public CardLoad _CardLoad;
    [SerializeField]
    private Color colorCardRect = Color.yellow;
    [SerializeField]
    public float cardAttackMoveRate = 0.5f;

    // スキル情報
    public SkillLoad _SkillLoad;
    /// <summary>
    /// Set by ShowSkill when four or more cards share the skill's effect; adds the card-toggle hint
    /// to the skill text and is cleared by ResetSkillDisableFlag.
    /// </summary>
    [HideInInspector]
    public bool isChangeSkillDisable = false;
    /// <summary>
    /// Effect type most recently passed to ShowSkill; Dummy means none is shown.
    /// </summary>
    [HideInInspector]
    public CardStatus.Effect typeSkillEffect = CardStatus.Effect.Dummy;

    // 画面構築
    [SerializeField]
    private GameObject cardScreen;
    /// <summary>
    /// Appended after the card frames in listCardImageRect, so it pulses and hides together with
    /// them.
    /// </summary>
    [SerializeField]
    private Image imageSkillButtonEffect;

    // 定義
    private const int MaxCardId = 50;
    /// <summary>
    /// Resources folder prefix for card sprites; the card's CardImage name or "Dummy" is appended.
    /// </summary>
    private const string imagePath = "Images/Card/";
    private TutorialController tutorialController;
    private PlayerData playerData;
    #region セーブデータキー
    /// <summary>
    /// Base key names; Save and Load put "Jp" in front for the challenge stage, and Backup and
    /// Restore append BACKUP_SUFFIX.
    /// </summary>
    private const string KEY_LIST_CARD_ID = "CardManager.ListCardId";
    private const string KEY_IS_SHOW_CARD_SCREEN = "CardManager.IsShowCardScreen";
    private const string BACKUP_SUFFIX = "Backup";
    #endregion

    /// <summary>
    /// Bounds of the card row in anchored coordinates, set once in CardCreate: X from the first to
    /// the last card centre, Y from 0 to a card's height.
    /// </summary>
    public float MinCardX { get; set; }
    public float MinCardY { get; set; }
    public float MaxCardX { get; set; }
    public float MaxCardY { get; set; }

    // スキル演出
    [SerializeField]
    private float intervalSkillFlash = 1.00f;
    /// <summary>
    /// With intervalSkillFlash this sets the highlight pulse: one fade in plus one fade out takes
    /// intervalSkillFlash seconds, in twice this many steps.
    /// </summary>
    [SerializeField]
    private int countFadeSkillFlash = 10;

    /// <summary>
    /// intervalSkillExecFlash is the total blink time for the firing cards, split over
    /// countSkillExecFlash on/off pairs; intervalSkillExecAfter is the pause before they are
    /// redealt.
    /// </summary>
    [SerializeField]
    private float intervalSkillExecFlash = 1.50f;
    [SerializeField]
    private int countSkillExecFlash = 20;
    [SerializeField]
    private float intervalSkillExecAfter = 0.50f;

    /// <summary>
    /// Shuffle timing: each of the four scale phases takes countCardRotete steps of
    /// intervalCardRotate / (2 × countCardRotete) seconds.
    /// </summary>
    [SerializeField]
    private float intervalCardRotate = 0.25f;
    [SerializeField]
    private int countCardRotete = 5;
    /// <summary>
    /// Number of running FlashSkillRect loops; a new one exits at once when this is above zero, so
    /// only one pulse runs at a time.
    /// </summary>
    private int countSkillShowing = 0;
    /// <summary>
    /// Keeps the pulse loop going; HideSkill clears it to end the loop.
    /// </summary>
    private bool isShowSkill = false;

    /// <summary>
    /// Parallel lists indexed by slot 0..CardMax-1, filled in CardCreate; listCardImageRect holds
    /// one extra entry, the skill button effect, at index CardMax.
    /// </summary>
    public List<GameObject> cardList = new List<GameObject>();
    private List<CardStatus> listCardStatus = new List<CardStatus>();
    private List<Image> listCardImage = new List<Image>();
    private List<Image> listCardImageRect = new List<Image>();
    private List<RectTransform> listCardRectTransform = new List<RectTransform>();
    /// <summary>
    /// Reused buffer of the IDs gathered by the latest Save; Backup writes it as it stands.
    /// </summary>
    private List<int> listWorkSave = new List<int>();
    /// <summary>
    /// IDs parsed from the saved string in Load.
    /// </summary>
    private List<int> listWorkLoad = new List<int>();
    class CardTypeNum
    {
        public CardStatus.Effect type { get; set; }
        public int num { get; set; }
        public void Reset()
        {
            this.type = CardStatus.Effect.Dummy;
            this.num = 0;
        }
    };
    private CardTypeNum cardTypeNum = new CardTypeNum();
    /// <summary>
    /// One counter per Effect value, indexed by the value's int, so the values must run from 0 up
    /// to below the member count.
    /// </summary>
    private int[] listEffectTypeCount = new int[System.Enum.GetValues(typeof(CardStatus.Effect)).Length];

    /// <summary>
    /// Searches the scene for an object named GameManager on each call and returns its CardManager,
    /// or null when no such object exists.
    /// </summary>
    public static CardManager GetInstance()
    {
        GameObject objectGameManager = GameObject.Find("GameManager");
        if (objectGameManager != null)
        {
            return objectGameManager.GetComponent<CardManager>();
        }
        return null;
    }

    /// <summary>
    /// カード生成
    /// </summary>
    private void CardCreate()
    {
        // Declared outside the loop so the last card's transform supplies MaxCardY; CardMax must
        // therefore be at least 1.
        RectTransform rectTransform = null;
        for (int ii = 0; ii < CardMax; ii++)
        {
            // worldPositionStays false places the card by its prefab's local values under
            // cardParent.
            var cardObject = Instantiate(cardPrefab, cardParent, false);
            rectTransform = cardObject.GetComponent<RectTransform>();
            // Centred anchors and pivot make anchoredPosition the card centre relative to the
            // parent's centre, which IsOverlappCard compares against.
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition = new Vector2(GetCardX(ii), 0);

            cardObject.name = "card" + ii;
            // Unity throws if a tag is not defined in the project's tag list, so tags card0 up to
            // card(CardMax-1) must exist.
            cardObject.tag = "card" + ii;
            cardList.Add(cardObject);
            listCardStatus.Add(cardObject.GetComponent<CardStatus>());
            listCardImage.Add(cardObject.GetComponent<Image>());
            // Each card prefab needs a child named CardRect with an Image; it is the frame shown
            // by ShowSkill.
            listCardImageRect.Add(cardObject.transform.Find("CardRect").GetComponent<Image>());
            listCardRectTransform.Add(rectTransform);

            // Tells the card's drag handler which slot it is, matching its list index.
            cardObject.GetComponent<CardUseCheck>().CardIndex = ii;
        }

        // Added after the loop, so it sits at index CardMax, past all card frames.
        listCardImageRect.Add(imageSkillButtonEffect);

        // カード最小・最大設定
        MinCardY = 0;
        MaxCardY = rectTransform.rect.height;
        MinCardX = GetCardX(0);
        MaxCardX = GetCardX(CardMax - 1);
        Debug.Log("MaxCardY:" + MaxCardY);

        // データ読込
        Load();
        // Writes the loaded or dealt IDs back, including any slot that got a random card because
        // its saved ID had no data.
        Save(isFlush:false, isJapanStageReplace:true);
    }

    private float GetCardWidth()
    {
        // Example: a reference width of 750 and CardMax 5 give 150 units per card.
        return this.canvasScaler.referenceResolution.x / CardMax;
    }

    private float GetCardX(int index)
    {
        var width = GetCardWidth();
        // Offset from the centre: with width 150, index 0 is at -300, index 2 at 0 and index 4 at
        // 300, so five cards sit symmetrically around the middle.
        return -(width * 2) + index * width;
    }

    private void Awake()
    {
        // Both are fetched before CardCreate because Load, Save and ResetCard use them.
        this.tutorialController = TutorialController.GetInstance();
        this.playerData = PlayerData.GetInstance();
        CardCreate();
    }

    // Use this for initialization
    void Start()
    {
        // カードは認証アイコンを押すまで使えません
        this.SetEnableCard( isEnable: false );

        // ページ更新  カード位置
        GameObject gameManager = GameObject.FindGameObjectWithTag("GameManager");
        // The cards made in Awake already exist here, since Start runs after this object's Awake.
        gameManager.GetComponent<CardAction>().Getcardposition();

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// カードリセット（画面表示＋全リセット）
    /// </summary>
    public void ResetCardAll()
    {
        // Forces the card screen visible unless a battle blocks it, saves, then deals every slot.
        this.ShowCardScreen(isShow: true, isSave: true);
        for (int ii = 0; ii < CardMax; ii++)
        {
            // Each call may save on its own; the Save below writes the final hand once more.
            ResetCard(ii);
        }
        Save(isFlush: false, isJapanStageReplace: true);
    }
    /// <summary>
    /// カードをリセット
    /// </summary>
    /// <param name="index">0-4</param>
    public void ResetCard(int index)
    {
        // In the tutorial the slot gets null data, which shows the Dummy sprite; otherwise
        // CardLoad deals a random card and the new ID is saved.
        if (this.tutorialController.IsInTutorial())
        {
            SetCardData(index, cardData: null, isSave: true);   // チュートリアル中はダミーカードになる
        }
        else
        {
            // ランダムカード生成
            _CardLoad.ShowCard(index);

            Save(isFlush: false, isJapanStageReplace: true);
        }
    }

    /// <summary>
    /// カード効果情報取得
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public CardStatus GetCardStatus(int cardIndex)
    {
        // No bounds check: cardIndex must be 0..CardMax-1 or the list access throws.
        return this.listCardStatus[cardIndex];
    }

    /// <summary>
    /// カードのイメージ取得
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public Image GetCardImage(int cardIndex)
    {
        return this.listCardImage[cardIndex];
    }

    /// <summary>
    /// カードの座標取得
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public RectTransform GetCardRectTransform(int cardIndex)
    {
        return this.listCardRectTransform[cardIndex];
    }

    // セーブ
    public void Save(bool isFlush = false, bool isJapanStageReplace = true)
    {
        // Gathers the slot IDs in slot order; the buffer is also what Backup writes.
        this.listWorkSave.Clear();
        foreach ( CardStatus c in this.listCardStatus )
        {
            this.listWorkSave.Add(c.CardID);
        }
        // Jp keys are used only when replacement is requested and the player is in the challenge
        // stage; every call in this class passes true.
        bool isJapan = ( isJapanStageReplace && playerData.IsInChallengeStage() );
        string keyPrefix = ( isJapan ? "Jp" : string.Empty );
        // IDs are joined by Lib.GetStringByIntList and split again by Lib.SetIntListByString in
        // Load; the screen flag is stored as an int.
        PreviewLabs.PlayerPrefs.SetString(keyPrefix + KEY_LIST_CARD_ID, Lib.GetStringByIntList(this.listWorkSave));
        PreviewLabs.PlayerPrefs.SetInt(keyPrefix + KEY_IS_SHOW_CARD_SCREEN, Lib.GetIntValueByBool(this.IsShowCardScreen()));
        // Without isFlush the values are only set on the PreviewLabs store; this is the only place
        // its Save is called.
        if ( isFlush )
        {
            PreviewLabs.PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// 世界をめぐれ！リセットメソッド
    /// </summary>
    public static void ResetJapanStageData()
    {
        // Deletes only the challenge-stage keys, so the next Load there finds an empty ID string
        // and deals a fresh hand.
        string keyPrefix = "Jp";
        PreviewLabs.PlayerPrefs.DeleteKey(keyPrefix + KEY_LIST_CARD_ID);
        PreviewLabs.PlayerPrefs.DeleteKey(keyPrefix + KEY_IS_SHOW_CARD_SCREEN);
    }

    // バックアップ＆リストア（ポップアップ系に適用）
    public void Backup()
    {
        // An empty backup string means no snapshot is pending; an existing one is kept, so
        // repeated calls keep the first snapshot until Restore clears it.
        string backupValCardId = PreviewLabs.PlayerPrefs.GetString(KEY_LIST_CARD_ID + CardManager.BACKUP_SUFFIX, string.Empty);
        if ( backupValCardId.Length == 0 )
        {   // まだ１回もバックアップしていなければ
            // Writes the IDs from the latest Save, not a fresh read of the cards.
            PreviewLabs.PlayerPrefs.SetString(KEY_LIST_CARD_ID + CardManager.BACKUP_SUFFIX, Lib.GetStringByIntList(this.listWorkSave));
            PreviewLabs.PlayerPrefs.SetInt(KEY_IS_SHOW_CARD_SCREEN + CardManager.BACKUP_SUFFIX, Lib.GetIntValueByBool(this.IsShowCardScreen()));
        }
    }
    public void Restore()
    {
        // When the PreviewLabs store has no backup key the values are read from
        // UnityEngine.PlayerPrefs instead; either way they go to the unprefixed live keys.
        if ( !PreviewLabs.PlayerPrefs.HasKey(KEY_LIST_CARD_ID + CardManager.BACKUP_SUFFIX) )
        {
            PreviewLabs.PlayerPrefs.SetString(KEY_LIST_CARD_ID              , UnityEngine.PlayerPrefs.GetString(KEY_LIST_CARD_ID + CardManager.BACKUP_SUFFIX));
            PreviewLabs.PlayerPrefs.SetInt   (KEY_IS_SHOW_CARD_SCREEN       , UnityEngine.PlayerPrefs.GetInt   (KEY_IS_SHOW_CARD_SCREEN + CardManager.BACKUP_SUFFIX));
        }
        else
        {
            PreviewLabs.PlayerPrefs.SetString(KEY_LIST_CARD_ID, PreviewLabs.PlayerPrefs.GetString(KEY_LIST_CARD_ID + CardManager.BACKUP_SUFFIX));
            PreviewLabs.PlayerPrefs.SetInt(KEY_IS_SHOW_CARD_SCREEN, PreviewLabs.PlayerPrefs.GetInt(KEY_IS_SHOW_CARD_SCREEN + CardManager.BACKUP_SUFFIX));
        }

        // バックアップを削除
        PreviewLabs.PlayerPrefs.SetString(KEY_LIST_CARD_ID + CardManager.BACKUP_SUFFIX, string.Empty);
        PreviewLabs.PlayerPrefs.SetString(KEY_IS_SHOW_CARD_SCREEN + CardManager.BACKUP_SUFFIX, string.Empty);
    }

    // ロード
    public void Load()
    {
        bool isShow = true;
        string cardIdStr = string.Empty;
        // Only when the PreviewLabs store lacks the flag key but UnityEngine.PlayerPrefs has it
        // are the older values copied across, into the unprefixed keys.
        if ( ( !PreviewLabs.PlayerPrefs.HasKey(KEY_IS_SHOW_CARD_SCREEN) ) && ( PlayerPrefs.HasKey(KEY_IS_SHOW_CARD_SCREEN) ) )
        {   // unity5.6での古い書き方から移行したものです
            isShow = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_IS_SHOW_CARD_SCREEN, 1));
            cardIdStr = PlayerPrefs.GetString(KEY_LIST_CARD_ID, string.Empty);

            // unity5.6時代のキーにデータがあったということは、そっちに保存する
            PreviewLabs.PlayerPrefs.SetString(KEY_LIST_CARD_ID, cardIdStr);
            PreviewLabs.PlayerPrefs.SetInt(KEY_IS_SHOW_CARD_SCREEN, Lib.GetIntValueByBool(isShow));
        }

        // These reads replace the values set above and are the ones that take effect; a missing
        // flag defaults to 1, which shows the screen.
        string keyPrefix = ( this.playerData.IsInChallengeStage() ? "Jp" : string.Empty );
            isShow   = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(keyPrefix + KEY_IS_SHOW_CARD_SCREEN, 1));
            cardIdStr = PreviewLabs.PlayerPrefs.GetString(keyPrefix + KEY_LIST_CARD_ID, string.Empty);

        // isSave false avoids saving before the slots are filled.
        ShowCardScreen(isShow, isSave: false);

        Lib.SetIntListByString(this.listWorkLoad, cardIdStr);
        // An empty ID string means no saved hand: a fresh one is dealt, which also shows the
        // screen and saves, overriding the flag just read.
        if ( string.Equals(cardIdStr,string.Empty))
        {
            ResetCardAll();
            return;
        }
        // Slot by slot, a saved ID with data is used; a short list or an ID without data leaves
        // that slot to a random deal. Example: a saved list of two IDs with CardMax 5 restores
        // slots 0 and 1 and deals slots 2 to 4.
        for ( int ii = 0, iimax = CardMax ; ii < iimax ; ii++ )
        {
            bool isSetOK = false;
            if ( this.listWorkLoad.Count > ii )
            {
                Entity_CardData.Param data = this._CardLoad.GetCardData(this.listWorkLoad[ii]);
                if (data != null)
                {
                    this.SetCardData(ii, data, isSave: false);
                    isSetOK = true;
                }
            }
            if ( !isSetOK )
            {
                this._CardLoad.ShowCard(ii);
            }
        }
    }

    // カードの作成とカードデータのみ変更する
    public void SetCardData(int cardIndex, Entity_CardData.Param cardData, bool isSave = true)
    {
        // The data, null included, is passed to the slot's CardStatus; null gets the Dummy sprite
        // below.
        GetCardStatus(cardIndex).CopyCardData(cardData);
        if (cardData != null)
        {
            // Resources.Load returns null when no sprite exists at that path, leaving the image
            // without a sprite.
            GetCardImage(cardIndex).sprite = Resources.Load<Sprite>(imagePath + cardData.CardImage);
        }
        else
        {
            GetCardImage(cardIndex).sprite = Resources.Load<Sprite>(imagePath + "Dummy");
        }
        if (isSave)
        {
            Save(isFlush: false, isJapanStageReplace: true);
        }
    }
    public void SetCardData(int cardIndex, int cardId)
    {
        // Always saves through the default isSave; if GetCardData returns null the slot shows the
        // Dummy sprite.
        SetCardData(cardIndex, this._CardLoad.GetCardData(cardId));
    }

    #region カードドラッグ
    /// <summary>
    /// ドラッグ中カードの色替え
    /// </summary>
    /// <param name="dragCardIndex"></param>
    /// <param name="position"></param>
    public void SetCardColorInDrag(int dragCardIndex, Vector2 position)
    {
        // The dragged card's ID is the match key for every other slot.
        int cardId = GetCardStatus(dragCardIndex).CardID;
        Color overlapped = Vector4.one * 0.5f;  // 重なっている場合
        Color correct = Color.yellow;   // 重ねられるカード

        for (int ii = 0; ii < CardMax; ii++)
        {
            // ドラッグ中のカードの表示色は無視
            if (ii == dragCardIndex)
            {
                continue;
            }
            // Grey marks a card that cannot take the dragged one; a match turns yellow while the
            // pointer is over it and white otherwise.
            Color color = overlapped;
            // 取得したカードと同じならば色の変更
            if (GetCardStatus(ii).CardID == cardId && cardId < MaxCardId)
            {
                GetCardImage(ii).color = Vector4.one * 0.5f;
                color = IsOverlappCard(ii, dragCardIndex, position) ? correct : Color.white;
            }

            GetCardImage(ii).color = color;
        }
    }
    /// <summary>
    /// ドラッグ終了後、カードの色を元に戻す
    /// </summary>
    public void SetCardColorRestore()
    {
        // Sets every card to opaque white, which also replaces the grey set by
        // SetEnableCard(false).
        for (int ii = 0; ii < CardMax; ii++)
        {
            GetCardImage(ii).color = Vector4.one;
        }
    }

    /// <summary>
    /// カードが重なっているかのチェック
    /// </summary>
    /// <param name="index1"></param>
    /// <param name="index2"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public bool IsOverlappCard(int index1, int index2, Vector2 position)
    {
        // A card never overlaps itself, so the dragged slot is never returned as a target.
        if (index1 == index2)
        {
            return false;
        }

        RectTransform rectTransform1 = GetCardRectTransform(index1);
        RectTransform rectTransform2 = GetCardRectTransform(index2);

        // position must be in the same anchored space as the cards; it hits when inside card
        // index1's box. Example: width 150 and height 200 give a hit for |dx| < 75 and |dy| < 100.
        // index2 serves only the check above.
        Vector2 diffPos = (rectTransform1.anchoredPosition - position);
        var cardHeight = this.listCardRectTransform[index1].rect.height;
        if (Mathf.Abs(diffPos.x) < GetCardWidth() / 2 && Mathf.Abs(diffPos.y) < cardHeight / 2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ドラッグエンド時に指定の場所にカードが重なっているかのチェック
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public int GetOverlappedCard(int cardIndex, Vector2 position)
    {
        // Returns the first slot in index order whose box contains position and whose ID equals
        // the dragged card's, with that ID below MaxCardId; -1 when none does.
        int cardId = GetCardStatus(cardIndex).CardID;

        for (int ii = 0; ii < CardMax; ii++)
        {
            // カードIDが同じ かつ MAXではないならば
            if (IsOverlappCard(ii, cardIndex, position) && GetCardStatus(ii).CardID == cardId && cardId < MaxCardId)
            {
                return ii;
            }
        }
        return -1;
    }
    #endregion

    /// <summary>
    /// カード情報から発動スキルを取得
    /// </summary>
    /// <returns></returns>
    public Entity_SkillData.Param GetSkillData()
    {
        // The counters are zeroed on each call because the array is a shared field.
        foreach (CardStatus.Effect type in System.Enum.GetValues(typeof(CardStatus.Effect)))
        {
            this.listEffectTypeCount[(int)type] = 0;
        }
        foreach (CardStatus cardStatus in this.listCardStatus)
        {
            // Cards the player switched off do not count toward any skill.
            if (cardStatus.IsSkillDisable)
            {
                continue;
            }
            this.listEffectTypeCount[(int)cardStatus.EffectType]++;
        }
        // Scanned in enum order; with five cards only one type can reach three. Example: effects
        // A, A, B, A, A give A a count of 4, and SkillLoad is asked for type A with 4.
        foreach (CardStatus.Effect type in System.Enum.GetValues(typeof(CardStatus.Effect)))
        {
            var num = this.listEffectTypeCount[(int)type];
            if (num >= 3)
            {   // 3枚同じカードのカード効果になったら、それが発生するスキル
                return this._SkillLoad.GetSkillData(type, num);
            }
        }
        return null;
    }

    /// <summary>
    /// スキル発動で消したフラグのリセット
    /// </summary>
    public void ResetSkillDisableFlag()
    {
        // Clears every card's off flag and the shown skill state, ready for the next skill check.
        for (int ii = 0; ii < CardMax; ii++)
        {
            GetCardStatus(ii).IsSkillDisable = false;
        }
        this.typeSkillEffect = CardStatus.Effect.Dummy;
        this.isChangeSkillDisable = false;
    }

    /// <summary>
    /// スキル効果を持つカードを押下
    /// </summary>
    /// <param name="cardIndex"></param>
    public void ChangeCardEnableSkill(int cardIndex)
    {
        // Toggle first, then re-check: if no skill remains the toggle is undone and the miss sound
        // plays. Example: with four A cards, switching one off leaves three and keeps the skill;
        // switching a second off leaves two, so it is reverted.
        bool isDisable = !GetCardStatus(cardIndex).IsSkillDisable;
        SoundManager.SE se = SoundManager.SE.ButtonPush;

        GetCardStatus(cardIndex).IsSkillDisable = isDisable;
        Entity_SkillData.Param skillData = GetSkillData();
        if (skillData == null)
        {
            se = SoundManager.SE.AttackMiss;
            isDisable = !isDisable;
            GetCardStatus(cardIndex).IsSkillDisable = isDisable;
        }
        else
        {
            BattleEvent.GetInstance().SkillMainText.text = GetSkillDescription(skillData);
        }
        // The frame shows only while the card counts toward the skill.
        this.listCardImageRect[cardIndex].enabled = !isDisable;

        SoundManager.GetInstance().PlaySE(se);
    }

    /// <summary>
    /// スキル説明
    /// </summary>
    /// <param name="skillData"></param>
    /// <returns></returns>
    public string GetSkillDescription(Entity_SkillData.Param skillData)
    {
        // The third line holds the card-toggle hint only when isChangeSkillDisable is set, and is
        // empty otherwise.
        string canDisableText = isChangeSkillDisable ? StringData.Get(Str.CM_DESC_USE_SKILL_CARD) : string.Empty;
        return string.Format(
            "{0}\n{1}\n{2}",
            SkillLoad.GetName(skillData),
            SkillLoad.GetDescription(skillData),
            canDisableText);
    }

    /// <summary>
    /// スキルが発動すると表示
    /// </summary>
    /// <param name="type"></param>
    public void ShowSkill(CardStatus.Effect type)
    {
        typeSkillEffect = type;
        // Frames start transparent in colorCardRect; FlashSkillRect fades them in.
        Color ecolor = colorCardRect;
        ecolor.a = 0;

        bool existsFlag = false;
        int count = 0;
        for (int ii = 0; ii < CardMax; ii++)
        {
            // Matches by effect type alone, whatever IsSkillDisable says; the skill button effect
            // at index CardMax is set separately below.
            bool visible = (GetCardStatus(ii).EffectType == type);
            Image imageRect = this.listCardImageRect[ii];
            imageRect.enabled = visible;
            imageRect.color = ecolor;
            if (visible)
            {
                existsFlag = true;
                count++;
            }
        }
        // Example: four cards of the type, so one may be switched off and three still fire the
        // skill.
        if (count >= 4)
        {   // 4枚以上ある場合、スキルを消せる演出を出す
            isChangeSkillDisable = true;
        }
        imageSkillButtonEffect.color = new Color(1f, 1f, 1f, 0f);
        imageSkillButtonEffect.enabled = existsFlag;

        // If a pulse is already running the new coroutine exits at once, and the running one keeps
        // animating the updated frames.
        StartCoroutine(FlashSkillRect());
    }

    /// <summary>
    /// スキル確認情報を非表示
    /// </summary>
    public void HideSkill()
    {
        // Ends the pulse loop at its next check and hides every frame, including the skill button
        // effect.
        this.isShowSkill = false;
        foreach (var imageRect in this.listCardImageRect)
        {
            imageRect.enabled = false;
            imageRect.color = Color.clear;
        }
    }

    /// <summary>
    /// 発動スキルの演出
    /// </summary>
    /// <returns></returns>
    IEnumerator FlashSkillRect()
    {
        if (countSkillShowing > 0)
        {
            yield break;
        }
        this.countSkillShowing++;
        this.isShowSkill = true;
        float interval = 0;
        float alphaPlus = 0f;
        bool isPlus = false;
        int count = 0;

        // Example: 1.0 s and 10 steps give 0.05 s per step and an alpha change of 0.1 per step, so
        // 0.5 s to fade in and 0.5 s to fade out.
        interval = this.intervalSkillFlash / 2 / this.countFadeSkillFlash;
        while (this.isShowSkill)
        {
            // At each half-cycle start the direction flips and every frame's alpha is set to that
            // half's start value, 0 when fading in and 1 when fading out.
            if (count == 0)
            {
                count = this.countFadeSkillFlash;
                isPlus = !isPlus;
                alphaPlus = 1f / this.countFadeSkillFlash * (isPlus ? 1 : -1);
                foreach (var imageRect in this.listCardImageRect)
                {
                    Color tcolor = imageRect.color;
                    tcolor.a = (alphaPlus > 0) ?  0f : 1f;
                    imageRect.color = tcolor;
                }
            }
            yield return new WaitForSeconds(interval);
            foreach (var imageRect in this.listCardImageRect)
            {
                Color tcolor = imageRect.color;
                tcolor.a += alphaPlus;
                imageRect.color = tcolor;
            }
            count--;
        }
        // Reached only after HideSkill; lets the next ShowSkill start a new pulse.
        this.countSkillShowing--;
        yield break;
    }

    // スキルを使用して使用できないカードを戻し、スキルを実行
    #region スキル演出
    /// <summary>
    /// スキル演出
    /// </summary>
    /// <param name="type"></param>
    public void UseSkill(CardStatus.Effect type)
    {
        StartCoroutine(SkillExecuteFlash(type));
    }
    /// <summary>
    /// 実行するスキルを演出
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    IEnumerator SkillExecuteFlash(CardStatus.Effect type)
    {
        HideSkill();
        // Example with defaults: 1.5 s over 40 steps gives 0.0375 s per step; even steps show the
        // cards and odd steps hide them, so after step 39 they stay hidden until re-enabled below.
        float interval = this.intervalSkillExecFlash / (countSkillExecFlash * 2);

        for ( int ii = 0 ; ii < countSkillExecFlash * 2 ; ii++ )
        {
            for ( int jj = 0 ; jj < CardMax ; jj++ )
            {
                CardStatus card = GetCardStatus(jj);
                if ( card.EffectType == type && !card.IsSkillDisable )
                {
                    GetCardImage( jj ).enabled = ( ii % 2 == 0 ) ?  true : false;
                }
            }
            yield return new WaitForSeconds(interval);
        }

        // Cards are locked and greyed before being redealt; this method does not enable them
        // again.
        SetEnableCard(false);
        yield return new WaitForSeconds(intervalSkillExecAfter);

        // カードを戻す
        for ( int ii = 0 ; ii < CardMax ; ii++ )
        {
            // Only the cards that fired, with the matching type and not switched off, are redealt
            // and shown again; the others stay as they were.
            CardStatus card = GetCardStatus(ii);
            if (card.EffectType == type && !card.IsSkillDisable)
            {
                this.ResetCard(ii);
                GetCardImage(ii).enabled = true;
            }
        }

        Save(isFlush: false, isJapanStageReplace: true);

        // Using a skill costs one turn.
        BattleEvent.GetInstance().AddTurn(1);
    }
    #endregion

    /// <summary>
    /// カードを持っている間、指定したカード以外を表示しないようにする
    /// </summary>
    /// <param name="cardUseCheck"></param>
    public void LockOtherCard(CardUseCheck cardUseCheck, bool isLock)
    {
        // Enables or disables the drag handler on every other card; the held card's handler is
        // left as it is.
        foreach (Image image in listCardImage)
        {
            CardUseCheck checkTarget = image.gameObject.GetComponent<CardUseCheck>();
            if (checkTarget != cardUseCheck)
            {
                checkTarget.enabled = (!isLock);
            }
        }
    }

    // カードを操作できるか
    public void SetEnableCard(bool isEnable)
    {
        // Disabling also hides any shown skill frames.
        if (!isEnable)
        {
            HideSkill();
        }
        foreach (Image image in listCardImage)
        {
            CardUseCheck cardUseCheck = image.gameObject.GetComponent<CardUseCheck>();
            cardUseCheck.enabled = isEnable;
            image.color = isEnable ? Color.white : Color.gray;
        }
    }

    // カード一覧の表示・非表示
    public void ShowCardScreen(bool isShow = true, bool isSave = true)
    {
        // ダメージモーション中は絶対にカード一覧を表示状態にさせない
        if ( isShow && BattleEvent.GetInstance().IsInBattle )
        {
            isShow = false;
        }
        this.cardScreen.SetActive(isShow);
        if (isSave)
        {
            Save(isFlush: false, isJapanStageReplace: true);
        }
    }

    public bool IsShowCardScreen()
    {
        // activeSelf is the screen's own flag, which is what Save stores.
        return this.cardScreen.activeSelf;
    }

    /// <summary>
    /// カードレベルアップメソッド
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public bool LevelUp(int level = 1)
    {
        // Runs level passes per slot, re-reading the ID each pass, and returns true if any card
        // changed. Example: ID 33 with level 2 becomes 43 then 53; 53 then stays.
        bool isNextLevelUp = false;
        for (int ii = 0 ; ii < CardMax ; ii++)
        {
            for (int jj = 0 ; jj < level ; jj++)
            {
                var cardId = this.GetCardStatus(ii).CardID;
                if (cardId < MaxCardId)
                {
                    // Each call loads the new sprite and saves.
                    SetCardData(ii, cardId + 10);
                    isNextLevelUp = true;
                }
            }
        }
        return isNextLevelUp;
    }

    /// <summary>
    /// カードレベルダウンメソッド
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public bool LevelDown(int level = 1)
    {
        // Lowers by 10 while the ID is above 20. Example: 35 with level 2 becomes 25 then 15, and
        // 15 stays.
        bool isNextLevelDown = false;
        for (int ii = 0 ; ii < CardMax ; ii++)
        {
            for (int jj = 0 ; jj < level ; jj++)
            {
                var cardId = this.GetCardStatus(ii).CardID;
                if (cardId > 20)
                {
                    SetCardData(ii, cardId - 10);
                    isNextLevelDown = true;
                }
            }
        }
        return isNextLevelDown;
    }

    /// <summary>
    /// カードセーブデータのリセットメソッド
    /// </summary>
    public static void ResetCard()
    {
        // Clears the unprefixed keys in both stores, so the next Load outside the challenge stage
        // deals a fresh hand; being static, it needs no CardManager instance.
        PlayerPrefs.SetString(KEY_LIST_CARD_ID, string.Empty);
        PlayerPrefs.SetInt(KEY_IS_SHOW_CARD_SCREEN, 1);

        PreviewLabs.PlayerPrefs.SetString(KEY_LIST_CARD_ID, string.Empty);
        PreviewLabs.PlayerPrefs.SetInt(KEY_IS_SHOW_CARD_SCREEN, 1);
    }

    /// <summary>
    /// チュートリアル専用カード
    /// </summary>
    /// <param name="id1"></param>
    /// <param name="id2"></param>
    /// <param name="id3"></param>
    /// <param name="id4"></param>
    /// <param name="id5"></param>
    public void TutorialSetCard(int id1, int id2, int id3, int id4, int id5)
    {
        // Fills slots 0 to 4 in order; each call saves, so this writes five times, and CardMax
        // must be at least 5.
        SetCardData(1 - 1, id1);
        SetCardData(2 - 1, id2);
        SetCardData(3 - 1, id3);
        SetCardData(4 - 1, id4);
        SetCardData(5 - 1, id5);
    }

    public void ShuffleCard()
    {
        // The coroutine runs on this component, so disabling or destroying its GameObject stops it
        // partway.
        StartCoroutine(ShuffleCardStart());
    }

    private IEnumerator ShuffleCardStart()
    {
        // The left battle button stays blocked for the whole shuffle and is enabled again at the
        // end.
        var btn = BattleEvent.GetInstance().BattleButton_L.GetComponent<UnityEngine.UI.Button>();
        btn.interactable = false;
        // Original scales are taken from the first screen child and the first card before anything
        // changes, and are applied to all of them.
        float orgScaleScreenX = GetCardScreenTransform(0).localScale.x;
        float orgScaleScreenXplus = orgScaleScreenX / countCardRotete;
        float orgScaleX = GetCardImage(0).gameObject.transform.localScale.x;
        float orgScaleXplus = orgScaleX / countCardRotete;
        int count = cardScreen.transform.childCount;
        for (int ii = 0; ii < count; ii++)
        {
            // Screen children start collapsed so they can open after the cards close.
            SetCardScaleX(GetCardScreenTransform(ii), 0);
        }
        // Example with defaults: 0.25 / 10 = 0.025 s per step.
        var interval = intervalCardRotate / (countCardRotete * 2);
        var soundManager = SoundManager.GetInstance();
        soundManager.PlaySE(SoundManager.SE.SkillUse);

        for (int ii = 0; ii < countCardRotete; ii++)
        {
            // Example: orgScaleX 1 and 5 steps give 1, 0.8, 0.6, 0.4, then 0 on the last step.
            float scale = orgScaleX - orgScaleXplus * ii;
            if (ii == countCardRotete - 1)
            {
                scale = 0;
            }
            for (int jj = 0; jj < CardMax; jj++)
            {
                SetCardScaleX(GetCardImage(jj).transform, scale);
            }
            yield return new WaitForSeconds(interval);
        }

        // Screen phase: open the screen children, redeal every card, then close them again.
        cardScreen.SetActive(true);

        for (int ii = 0; ii < countCardRotete; ii++)
        {
            // With an original scale of 1 and 5 steps: 0, 0.2, 0.4, 0.6, then the original scale
            // on the last step.
            float scale = orgScaleScreenXplus * ii;
            if (ii == countCardRotete - 1)
            {
                scale = orgScaleScreenX;
            }
            for (int jj = 0; jj < count; jj++)
            {
                SetCardScaleX(GetCardScreenTransform(jj).transform, scale);
            }
            yield return new WaitForSeconds(interval);
        }
        // ResetCardAll shows the screen and saves the new hand while the screen is open.
        ResetCardAll();

        cardScreen.SetActive(true);
        for (int ii = 0; ii < countCardRotete; ii++)
        {
            float scale = orgScaleScreenX - orgScaleScreenXplus * ii;
            if (ii == countCardRotete - 1)
            {
                scale = 0;
            }
            for (int jj = 0; jj < count; jj++)
            {
                SetCardScaleX(GetCardScreenTransform(jj).transform, scale);
            }
            yield return new WaitForSeconds(interval);
        }

        // The cards reopen showing the new hand, the reverse of the first phase.
        for (int ii = 0; ii < countCardRotete; ii++)
        {
            float scale = orgScaleXplus * ii;
            if (ii == countCardRotete - 1)
            {
                scale = orgScaleX;
            }
            for (int jj = 0; jj < CardMax; jj++)
            {
                SetCardScaleX(GetCardImage(jj).transform, scale);
            }
            yield return new WaitForSeconds(interval);
        }

        // Ends with the screen hidden and its children back at full width, so a later
        // ShowCardScreen shows them normally.
        cardScreen.SetActive(false);
        for (int ii = 0; ii < count; ii++)
        {
            SetCardScaleX(GetCardScreenTransform(ii), orgScaleScreenX);
        }

        btn.interactable = true;
        // Shuffling costs one turn.
        BattleEvent.GetInstance().AddTurn(1);
    }

    private Transform GetCardScreenTransform(int index)
    {
        // index must be below cardScreen's child count.
        return cardScreen.transform.GetChild(index);
    }

    public void SetCardScaleX(Transform transform, float scaleX)
    {
        // Only X changes; Y and Z keep their values.
        Vector3 tScale = transform.localScale;
        tScale.x = scaleX;
        transform.localScale = tScale;
    }
}
