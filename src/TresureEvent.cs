/*
 * Runs the treasure chest event as a small state machine kept in _eventType. TresureEventRaise
 * rolls a normal or crystal chest, TresureInspectClick rolls trap, mimic, item, gold or equipment,
 * and TrapDecision resolves a trap into a bomb or poison animation or into loot. Each animation's
 * finish callback applies that penalty. Loot paths set Itemget or Equipget and, after a delay,
 * call TreasureGet, which adds the loot or, when inventory is full, moves to a Replace state that
 * CheckItemSlotAndGetTreasure later retries. waitSecond resets the state to Normal at once and
 * hands control back to NormalEvent after its delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TresureEvent : MonoBehaviour
{
	/// <summary>
	/// Values are stored in _eventType; ItemReplace and EquipReplace mark loot waiting for a free
	/// slot, and BuyCrystal marks a crystal chest waiting for more crystals.
	/// </summary>
	public enum EventType : int
	{
		Normal = 0,
		Trap,
		TrapMonster,
		Itemget,
		Equipget,
		ItemReplace,
		EquipReplace,
        CrystalTreasureBox,     // 魔石宝箱
        BuyCrystal              // 魔石購入
	}

	/// <summary>
	/// Checked in order trap, mimic, item, gold, each only after every earlier roll failed; if a
	/// roll succeeds with its percent chance, the defaults give trap 40%, mimic 12%, item 19.2%,
	/// gold 8.64% and equipment the remaining 20.16%.
	/// </summary>
	[Header("イベント発生確率（通常）")]
	[SerializeField]
	private int percentTrap = 40;
	[SerializeField]
	private int percentMimic = 20;
	[SerializeField]
	private int percentItem = 40;
	[SerializeField]
	private int percentGold = 30;

	/// <summary>
	/// Same cascade, read instead of the fields above when PlayerData reports a Japan stage.
	/// </summary>
	[Header("イベント発生確率（和風ダンジョン用）")]
	[SerializeField]
	private int percentTrapJp = 40;
	[SerializeField]
	private int percentMimicJp = 20;
	[SerializeField]
	private int percentItemJp = 40;
	[SerializeField]
	private int percentGoldJp = 30;

	/// <summary>
	/// Chance that a failed trap releases poison fog instead of exploding.
	/// </summary>
	[Header("トラップ宝箱で毒霧の確率")]
	[SerializeField]
	private int percentTrapPoison = 50;
	[SerializeField]
	private int percentTrapPoisonJp = 50;

    /// <summary>
    /// Passed to DetectFromPercent in TresureEventRaise; success picks a normal chest, failure a
    /// crystal chest.
    /// </summary>
    [Header("通常の宝箱が出る確率（100 - この値 = 魔石宝箱の確率になります）")]
    [SerializeField]
    private int percentNormalTreasureBox = 75;

    [Header("通常の宝箱が出る確率 和風ステージ用（100 - この値 = 魔石宝箱の確率になります）")]
    [SerializeField]
    private int percentNormalTreasureBoxJp = 100;

    /// <summary>
    /// Crystals consumed to open a crystal chest, the threshold checked before buying more, and the
    /// number shown in the chest prompt.
    /// </summary>
    [SerializeField]
    private int UseCrystalToOpen = 5;       // 魔石宝箱を空けるのに必要な数

    public Text ItemGetButtonText;
	public Text CancelButtonText;

	//ボタン
	public Text TresureButton_LText;
	public Text TresureButton_RText;
	public Text TrapButton_LText;
	public Text TrapButton_RText;

	public GameObject ItemGetButton;
	public GameObject CancelButton;

	public GameObject TresureButton_L;
	public GameObject TresureButton_R;
	public GameObject TrapButton_L;
	public GameObject TrapButton_R;

	public GameObject ToutchCancelPanel;

	public GameObject TreasureChest; 	 //宝箱
	public GameObject TreasureChestOpen; //宝箱_Open
	public GameObject TreasureChestBomb; //宝箱_Bomb
	public GameObject TrapMon; 	 //トラップ_モンスター
	public GameObject Item; 	 //アイテム
	public GameObject Gold; 	 //ゴールド
	public GameObject Equip; 	 //装備品

    [SerializeField]
    private GameObject CrystalTreasureChest;        // 魔石宝箱
    [SerializeField]
    private GameObject CrystalTreasureChestOpen;    // 魔石宝箱(開封)

    [SerializeField]
    SpriteAnimation BombAnim;

    [SerializeField]
    SpriteAnimation PoisonAnim;

    public NormalEvent _NormalEvent;
	public BattleEvent _BattleEvent;
	public ShopEvent _ShopEvent;
	public RandomEvent _RandomEvent;
	public ItemLoad _ItemLoad;
	public EquipLoad _EquipLoad;
	public ItemData _ItemData;
	public ItemStatus _ItemStatus;

    [SerializeField]
    private StoneAddController _StoneAddController = null;

    [SerializeField]
    private Color colorNote = Color.yellow;

    // 魔石宝箱の装備ランクレンジ
    [SerializeField]
    private int crystalTreasureLvMin = 3;
    [SerializeField]
    private int crystalTreasureLvMax = 5;

    // 宝箱入手時のメッセージウェイト
    [Header("宝箱入手時のメッセージウェイト")]
    [SerializeField]
    private float intervalTreasureGet = 2.5f;

    /// <summary>
    /// Read by TreasureGet and both button handlers, so each transition must set it before the next
    /// input or delayed call arrives.
    /// </summary>
    public EventType _eventType;

	private PlayerData playerData;
	private SoundManager soundManager;

	/// <summary>
	/// Fetching here guarantees playerData is set when Start reads it for the stage check.
	/// </summary>
	void Awake()
	{
		playerData = PlayerData.GetInstance();
		soundManager = SoundManager.GetInstance ();
	}

	void Start()
	{
		// 毒霧と爆発アニメーションの終了コールバックを設定
		BombAnim.onFinished += new SpriteAnimation.OnFinished(TresureTrapDamage);
		PoisonAnim.onFinished += new SpriteAnimation.OnFinished(TreasureTrapPoision);

        // Japan stages swap chest sprites and overwrite each animation frame in place; frame files
        // are numbered from one with two digits, so i = 0 loads Bomb01_j.
        if (playerData.IsJapanStage())
        {
            Lib.ReplaceImageSprite(TreasureChest.GetComponent<Image>(), "Images/Event/TresureChest_j");
            Lib.ReplaceImageSprite(TreasureChestBomb.GetComponent<Image>(), "Images/Event/TresureChestOpen_j");
            Lib.ReplaceImageSprite(TreasureChestOpen.GetComponent<Image>(), "Images/Event/TresureChestOpen_j");

            for (int i = 0; i < BombAnim.clip.Length; i++)
            {
                BombAnim.clip[i] = Lib.LoadSprite(string.Format("Images/Event/TresureBomb_j/Bomb{0:00}_j", i + 1));
            }
            for (int i = 0; i < PoisonAnim.clip.Length; i++)
            {
                PoisonAnim.clip[i] = Lib.LoadSprite(string.Format("Images/Event/TresureFog_j/TresureFog{0:00}_J", i + 1));
            }
        }
    }

	void Update()
	{

	}

    /// <summary>
    /// 宝箱を発見し、イベントボタンを有効化する
    /// </summary>
    public void TresureEventRaise()
	{
        Debug.Log("TresureEventRaise");

        // With the default 75, a successful roll gives a normal chest and a failed one a crystal
        // chest.
        int percent = playerData.IsJapanStage() ? percentNormalTreasureBoxJp : percentNormalTreasureBox;
        _eventType = Probability.DetectFromPercent(percent) ? EventType.Normal : EventType.CrystalTreasureBox;
        // ボタンを配置
        TresureButton_L.SetActive(true);
        TresureButton_R.SetActive(true);

        if (_eventType == EventType.Normal)
        {
            TreasureChest.SetActive(true);

            // 通常の宝箱
            _NormalEvent.SetMessage(StringData.Get(Str.TE_EVENT_START));
        	TresureButton_LText.text = StringData.Get(Str.TE_BUTTON_CHECK);
            TresureButton_RText.text = StringData.Get(Str.TE_BUTTON_IGNORE);
        }
        else
        {
            CrystalTreasureChest.SetActive(true);

            // 魔石宝箱
            SetCrystalTreasureMessage();
        }
    }

    /// <summary>
    /// 魔石宝箱を発見時のメッセージをセット
    /// </summary>
    private void SetCrystalTreasureMessage()
    {
        var msgBegin = StringData.Get(Str.TE_EVENT_START_STONE);
        // UseCrystalToOpen is inserted into the format, and that colored note is appended after
        // the opening line.
        var msgStone = string.Format(StringData.Get(Str.TE_FMT_DESC_USE_STONE), UseCrystalToOpen);
        _NormalEvent.SetMessage(msgBegin + Lib.GetStringWithColorTag(msgStone, colorNote));
        TresureButton_LText.text = StringData.Get(Str.TE_BUTTON_USE_STONE);
        TresureButton_RText.text = StringData.Get(Str.TE_BUTTON_IGNORE);
    }

    /// <summary>
    /// 宝箱を開けたとき
    /// </summary>
    public void TresureInspectClick()
    {
        // Crystal chests skip the loot rolls and go straight to the crystal spend or buy path.
        if (_eventType == EventType.CrystalTreasureBox)
        {
            TreasureSetCrystalClick();
            return;
        }

        bool japan = playerData.IsJapanStage();
        // These locals shadow the fields, so the fields are read through this.
        int percentTrap = japan ? this.percentTrapJp : this.percentTrap;
        int percentMimic = japan ? this.percentMimicJp : this.percentMimic;
        int percentItem = japan ? this.percentItemJp : this.percentItem;
        int percentGold = japan ? this.percentGoldJp : this.percentGold;

        // 確率にてイベントを判別
        if (Probability.DetectFromPercent(percentTrap))
        {
            Debug.Log("EventType.Trap");
            // In Trap state TresureEventButton_L calls TrapDecision and TresureEventButton_R gives
            // up.
            _eventType = EventType.Trap;

            // 「？」ボタンを非表示
            TresureButton_L.SetActive(false);
            TresureButton_R.SetActive(false);

            //ボタンを配置
            TrapButton_L.SetActive(true);
            TrapButton_R.SetActive(true);

            TreasureChest.SetActive(true);
            _NormalEvent.SetMessage(StringData.Get(Str.TE_TRAP));
			TrapButton_LText.text = StringData.Get(Str.TE_BUTTON_CLEAR_TRAP);
			TrapButton_RText.text = StringData.Get(Str.TE_BUTTON_GIVEUP);
        }
        else if (Probability.DetectFromPercent(percentMimic))
        {
            // BattleEvent takes over with a mimic fight for the current stage, and the closed
            // chest is hidden.
            _BattleEvent.ShowEnemy(playerData.StageNumber, BattleEvent.EnemyType.Mimic);

			TreasureChest.SetActive(false);
            _eventType = EventType.TrapMonster;
        }
        else if (Probability.DetectFromPercent(percentItem))
        {
            Debug.Log("EventType.Itemget");
            // State must be Itemget before WaitAndGetTreasure, because its delayed TreasureGet
            // branches on it.
            _eventType = EventType.Itemget;

            TreasureChest.SetActive(false);
            TreasureChestOpen.SetActive(true);

            Item.SetActive(true);
            // ShowItem fills _ItemLoad._ItemData, which the message reads next.
            _ItemLoad.ShowItem(playerData.StageNumber);

            WaitAndGetTreasure(string.Format(StringData.Get(Str.TE_FMT_FIND_ITEM), _ItemLoad._ItemData.ItemName));
        }
        else if (Probability.DetectFromPercent(percentGold))
        {
            Debug.Log("EventType.Itemget");
            _eventType = EventType.Itemget;

            ItemGetButton.SetActive(true);
            CancelButton.SetActive(true);

            TreasureChest.SetActive(false);
            TreasureChestOpen.SetActive(true);

            Gold.SetActive(true);
            _ItemLoad.ShowItem(playerData.StageNumber);

            string msg = japan ? StringData.Get(Str.TE_FMT_GET_GOLD_JP) : StringData.Get(Str.TE_FMT_GET_GOLD);
            // Gold equals ten times player level, e.g. level 7 gives 70, and is added immediately,
            // before any button is pressed.
            _NormalEvent.SetMessage(string.Format(msg, playerData.PlayerLv * 10));
            playerData.AddGold(playerData.PlayerLv * 10);

            ItemGetButtonText.text = StringData.Get(Str.TE_BUTTON_GET_GOLD);
            CancelButtonText.text = StringData.Get(Str.TE_BUTTON_IGNORE);
            _NormalEvent.ButtonScreen.SetActive(true);

            soundManager.PlaySE(SoundManager.SE.TresureGet);

            // waitSecond resets the state to Normal at once and returns to normal mode after three
            // seconds.
            StartCoroutine(waitSecond(3.0f));
        }
        else
        {
            Debug.Log("EventType.Itemget");
            _eventType = EventType.Equipget;

            TreasureChest.SetActive(false);
            TreasureChestOpen.SetActive(true);

            Equip.SetActive(true);
            // ShowEquip sets _EquipLoad._EquipItemInfo, whose name the message reads.
            ShowEquip();

            WaitAndGetTreasure(string.Format(StringData.Get(Str.TE_FMT_FIND_ITEM), _EquipLoad._EquipItemInfo.Name));
        }
    }

	/// <summary>
	/// 取得しないボタン
	/// </summary>
	public void TresureIgnore()
	{
		_NormalEvent.SetMessage(StringData.Get(Str.TE_MSG_GIVEUP));

		_NormalEvent.ButtonScreen.SetActive(true);
		// Resets state at once and returns to normal mode after 1.5 seconds.
		StartCoroutine(waitSecond(1.5f));
	}

    /// <summary>
    /// 宝箱の中身を取得するとき
    /// </summary>
	public void TreasureGet()
	{
        string format = StringData.Get(Str.TE_FMT_GET_ITEM);
        string itemName = string.Empty;

        // Itemget and Equipget either add the loot or, when full, switch to the matching Replace
        // state so the next call goes to ItemButtonClick.
        switch (_eventType)
        {
            case EventType.Itemget:
                itemName = _ItemLoad._ItemData.ItemName;

                if (_ItemLoad.IsCanAddItem())
                {
                    _ItemLoad.GetItem();
                    TreasureGetEnd(format, itemName);
                }
                else
                {
                    SetItemFullMessage();
                    _eventType = EventType.ItemReplace;
                }
                break;

            case EventType.Equipget:
                itemName = _EquipLoad._EquipItemInfo.Name;

                if (_EquipLoad.IsCanAddItem())
                {
                    _EquipLoad.GetItem();
                    TreasureGetEnd(format, itemName);
                }
                else
                {
                    SetItemFullMessage();
                    _eventType = EventType.EquipReplace;
                }
                break;

            case EventType.ItemReplace:
                // Replace states come from a full inventory; here the press calls ItemButtonClick
                // on this object's Button component.
                GetComponent<Button>().ItemButtonClick();
                break;

            case EventType.EquipReplace:
                GetComponent<Button>().ItemButtonClick();
                break;

            case EventType.BuyCrystal:
                // Opens the crystal add screen; OnCallbackAddStoneScreen runs on return and
                // rechecks the count.
                _StoneAddController.StoneAddMode(OnCallbackAddStoneScreen);
                break;

            default:
                // Reached, for example, once waitSecond has already reset the state to Normal.
                Debug.LogError("TreasureGet no handling!");
                break;
        }
    }

    /// <summary>
    /// アイテム取得数が最大値に達している場合のメッセージをセットする
    /// </summary>
    private void SetItemFullMessage()
    {
        // NormalEvent input is disabled and ButtonScreen hidden, leaving the organize and cancel
        // buttons for the choice.
        _NormalEvent.EnableInput(false);
        _NormalEvent.SetMessage(StringData.Get(Str.TE_DIALOG_ITEM_FULL));

        ItemGetButtonText.text = StringData.Get(Str.TE_BUTTON_ORGANIZE);
        CancelButtonText.text = StringData.Get(Str.TE_BUTTON_CANCE_GET);
        ItemGetButton.SetActive(true);
        CancelButton.SetActive(true);
        _NormalEvent.ButtonScreen.SetActive(false);
    }

	/// <summary>
	/// ？ボタンを押したとき
	/// </summary>
	public void TresureEventButton_R()
	{
		soundManager.PlaySE(SoundManager.SE.ButtonPush);

		// Trap and Itemget reset state and return to normal mode after 1.5 seconds; other states
		// just play the sound.
		switch (_eventType)
		{
		case EventType.Trap:
			Debug.Log("トラップ解除を諦める");
			StartCoroutine(waitSecond(1.5f));
			break;

		case EventType.Itemget:
			Debug.Log("入手しない");
			StartCoroutine(waitSecond(1.5f));
            break;

		default:
			break;
		}
	}

	/// <summary>
	/// !ボタンを押したとき
	/// </summary>
	public void TresureEventButton_L()
	{
		soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Only Trap acts here; every other state just plays the button sound.
        switch (_eventType)
        {
        case EventType.Trap:
            TrapDecision();
            Debug.Log("トラップ解除");
            break;

        case EventType.Itemget:
            break;

        default:
            break;
        }
    }

	/// <summary>
	/// 一定時間後、通常モード起動
	/// </summary>
	IEnumerator waitSecond(float sec)
	{
		// 2重チェック防止
		_eventType = EventType.Normal;

		// Unity runs a coroutine up to its first yield inside StartCoroutine, so the Normal reset
		// above takes effect before the caller continues.
		yield return new WaitForSeconds(sec);

        _NormalEvent.GetNormalMode();
    }

    /// <summary>
    /// トラップ解除
    /// </summary>
    public void TrapDecision()
	{
		Debug.Log("TrapDecision");

		PlayerStatus playerStatus = PlayerStatus.GetInstance();
		// StatusCalc runs first so TrapAvoidRate reflects current status before the roll.
		playerStatus.StatusCalc();

		//トラップ回避率
		if (Probability.DetectFromPercent(playerStatus.TrapAvoidRate) == false)
		{
            // 和風ステージかどうかを見て、和風ステージの場合専用パラメータ変更
            bool jp = playerData.IsJapanStage();
			// Poison or bomb is chosen once, and the animation, sound and message all follow that
			// choice; the penalty itself comes from the animation's onFinished callback wired in
			// Start.
			bool poison = Probability.DetectFromPercent(jp ? percentTrapPoisonJp : percentTrapPoison);
			var anim = poison ? PoisonAnim : BombAnim;
			var se = poison ? SoundManager.SE.Monster_Poison : SoundManager.SE.TresureBomb;
			string msg = poison ? StringData.Get(Str.TE_POISONED) : StringData.Get(Str.TE_EXPLOSION);
            
			Debug.Log("解除失敗、爆発");
			ToutchCancelPanel.SetActive(true);
			// The bomb chest replaces the closed and open chest while the animation plays.
			TreasureChestBomb.SetActive(true);

            TreasureChest.SetActive(false);
			TreasureChestOpen.SetActive(false);

			StartCoroutine(anim.StartAnimation());

			soundManager.PlaySE(se);

			_NormalEvent.SetMessage(msg);
			TresureButton_LText.text = StringData.Get(Str.NE_BUTTON_WALK);
			TresureButton_RText.text = StringData.Get(Str.TE_BUTTON_STONE);
		}//爆発
		else if (Probability.DetectFromPercent(50))
		{
			// After a successful disarm a 50 roll picks item or equipment, each then added by the
			// delayed WaitAndGetTreasure path.
			Debug.Log("アイテム入手");
			TreasureChest.SetActive(false);
			TreasureChestOpen.SetActive(true);

			Item.SetActive(true);
			_ItemLoad.ShowItem(playerData.StageNumber);
			_eventType = EventType.Itemget;

            WaitAndGetTreasure(string.Format(StringData.Get(Str.TE_FMT_CLEAR_TRAP_SUCCESS), _ItemLoad._ItemData.ItemName));
		}//解除成功
		else
		{
			Debug.Log("装備入手");
			TreasureChest.SetActive(false);
			TreasureChestOpen.SetActive(true);

			Equip.SetActive(true);
			ShowEquip();
			_eventType = EventType.Equipget;

            WaitAndGetTreasure(string.Format(StringData.Get(Str.TE_FMT_CLEAR_TRAP_SUCCESS), _EquipLoad._EquipItemInfo.Name));
        }//解除成功
	}

	/// <summary>
	/// Hides every chest, loot and button object; _eventType is left unchanged.
	/// </summary>
	public void DeleteTresureImage()
	{
		Item.SetActive(false);
		Equip.SetActive(false);
		Gold.SetActive(false);
		TreasureChest.SetActive(false);
		TreasureChestOpen.SetActive(false);
		TreasureChestBomb.SetActive(false);
        CrystalTreasureChest.SetActive(false);
        CrystalTreasureChestOpen.SetActive(false);

        TrapMon.SetActive(false);

		TresureButton_L.SetActive(false);
		TresureButton_R.SetActive(false);
		TrapButton_L.SetActive(false);
		TrapButton_R.SetActive(false);

		ItemGetButton.SetActive(false);
		CancelButton.SetActive(false);
	}


	/// <summary>
	/// トラップ解除に失敗し、爆発ダメージが付与されるとき
	/// </summary>
	public void TresureTrapDamage()
	{
        // Called when BombAnim finishes; Japan stages deal ten times player level (level 12 gives
        // 120), others ten times the stage number squared (stage 3 gives 90).
        int damage = 0;

        // 他と仕組みが異なるので分ける
        if (playerData.IsJapanStage())
        {
            // 和風ステージ
            damage = playerData.PlayerLv * 10;
        }
        else
        {
            // 他ステージ
            damage = playerData.StageNumber * playerData.StageNumber * 10;
        }

		Debug.Log("トラップ爆発ダメージ");
		_NormalEvent.SetMessage(string.Format(StringData.Get(Str.TE_FMT_TRAP_DAMAGE), playerData.PlayerName, damage));
        playerData.AddDamage(damage);

		PlayerStatus.GetInstance().ShowStatus(false);
		_NormalEvent.DisableInput();

		_BattleEvent.StartPlayerGuardAnimation();

        StartCoroutine(waitSecond(2.0f));
    }

	/// <summary>
	/// トラップ解除に失敗、毒霧状態付与されるとき
	/// </summary>
	public void TreasureTrapPoision()
	{
		// Called when PoisonAnim finishes; sets the poison status instead of dealing damage, then
		// returns to normal mode after two seconds.
		Debug.Log("トラップ毒霧");
		_NormalEvent.SetMessage(string.Format(StringData.Get(Str.BE_FMT_STATUS_POISON), playerData.PlayerName));
        playerData.SetPoison();

		_NormalEvent.DisableInput();

		_BattleEvent.StartPlayerGuardAnimation();

        StartCoroutine(waitSecond(2.0f));
    }

	/// <summary>
	/// 宝物庫で、アイテムと装備の所持数がマックスだったときの処理
	/// </summary>
	public void CheckItemSlotAndGetTreasure()
	{
		// Retries after the player organizes inventory: with a free slot the state reverts to
		// Itemget or Equipget and TreasureGet adds the loot; if still full the Replace state
		// stays, and other states are ignored.
		switch (_eventType)
		{
		case EventType.ItemReplace:
			if (_ItemLoad.IsCanAddItem())
			{
				_eventType = EventType.Itemget;
		        TreasureGet();
			}
			break;

		case EventType.EquipReplace:
			if (_EquipLoad.IsCanAddItem())
			{
				_eventType = EventType.Equipget;
		        TreasureGet();
			}
			break;
		}
	}

    /// <summary>
    /// 宝箱を入手したときの後処理
    /// </summary>
    private void TreasureGetEnd(string format, string itemName)
    {
        // format takes the item name as {0}.
        _NormalEvent.SetMessage(string.Format(format, itemName));
        _NormalEvent.ButtonScreen.SetActive(true);
        StartCoroutine(waitSecond(intervalTreasureGet));
    }

    /// <summary>
    /// モンスターがアイテムをドロップしたとき
    /// </summary>
    public void MonsterDropItemGet(MonsterData monsterData)
    {
        // Drop ids below 100 are items and 100 or more equipment, e.g. 42 shows an item and 105
        // equipment; the id goes to the loader unchanged.
        int drop = monsterData.Monsterdrop;
        string format = StringData.Get(Str.TE_FMT_FIND_MONSTER_ITEM);
        string itemName = string.Empty;

        if (drop < 100)
        {
            _ItemLoad.ShowItemForBattleEnd(drop);
            Item.SetActive(true);
            itemName = _ItemLoad._ItemData.ItemName;

            // Only state and display are set here; the loot is added when TreasureGet is called
            // later.
            _eventType = EventType.Itemget;
        }
        else
        {
            _EquipLoad.ShowItemForBattleEnd(drop);
            Equip.SetActive(true);
            itemName = _EquipLoad._EquipItemInfo.Name;

            _eventType = EventType.Equipget;
        }
        soundManager.PlaySE(SoundManager.SE.TresureGet);

        _NormalEvent.SetMessage(string.Format(format, monsterData.MonsterName, itemName));
    }

    /// <summary>
    /// 魔石宝箱を開けたときの処理
    /// </summary>
    private void TreasureSetCrystalClick()
    {
        // With the default 5, holding 3 crystals moves to BuyCrystal; holding 5 or more deducts 5
        // and opens the chest.
        if (playerData.CristalCount < UseCrystalToOpen)
        {
            // 魔石購入
            _eventType = EventType.BuyCrystal;
            _NormalEvent.SetMessage(StringData.Get(Str.TE_NO_STONE));

            ItemGetButton.SetActive(true);
            CancelButton.SetActive(true);
            ItemGetButtonText.text = StringData.Get(Str.TE_BUTTON_BUY_STONE);
            CancelButtonText.text = StringData.Get(Str.TE_BUTTON_CANCE_GET_STONEBOX);
        }
        else
        {
            // 魔石消費
            playerData.MinusCrystal(UseCrystalToOpen);

            // 宝箱システム
            _eventType = EventType.Equipget;
            CrystalTreasureChest.SetActive(false);
            CrystalTreasureChestOpen.SetActive(true);
            Equip.SetActive(true);

            // Crystal chest equipment comes from ShowCrystalTreasureBoxItem and is added after the
            // usual delay.
            _EquipLoad.ShowCrystalTreasureBoxItem(playerData.StageNumber);
            WaitAndGetTreasure(string.Format(StringData.Get(Str.TE_FMT_FIND_ITEM), _EquipLoad._EquipItemInfo.Name));
        }
    }

    /// <summary>
    /// 宝石追加したときのコールバック
    /// </summary>
    public void OnCallbackAddStoneScreen()
    {
        // If the count still falls short nothing changes: state stays BuyCrystal and the buy and
        // cancel buttons remain.
        if (playerData.CristalCount >= UseCrystalToOpen)
        {
            // 宝石を追加したと判定
            ItemGetButton.SetActive(false);
            CancelButton.SetActive(false);
            // Returning to CrystalTreasureBox lets the next TresureInspectClick deduct the
            // crystals and open the chest.
            _eventType = EventType.CrystalTreasureBox;

            SetCrystalTreasureMessage();
        }
        else
        {
            // 宝石を追加しなかった判定
        }
    }

    /// <summary>
    /// 【共通】アイテム取得時にウェイトしてから、宝箱の中身を取得
    /// </summary>
    private void WaitAndGetTreasure(string msg)
    {
        // Input stays disabled during the wait, and TreasureGet runs afterwards, so _eventType
        // must already name the loot kind.
        _NormalEvent.DisableInput();
        soundManager.PlaySE(SoundManager.SE.TresureGet);
        _NormalEvent.SetMessage(msg);
        StartCoroutine(StartWaitAndGetTreasure());
    }

    /// <summary>
    /// 指定時間 ウェイトし、宝箱の中身を取得
    /// </summary>
    private IEnumerator StartWaitAndGetTreasure()
    {
        // Waits intervalTreasureGet, 2.5 seconds by default.
        yield return new WaitForSeconds(intervalTreasureGet);
        TreasureGet();
    }

    /// <summary>
    /// アクセサリーを入手する
    /// </summary>
    public void GetAccessory()
    {
        // Accessory loot follows the same delayed path as chest equipment, with the cemetery
        // message.
        Equip.SetActive(true);
        _EquipLoad.ShowEquipAccessory(playerData.StageNumber);
        _eventType = EventType.Equipget;

        WaitAndGetTreasure(string.Format(StringData.Get(Str.TE_FMT_FIND_ITEM_IN_CEMETERY), _EquipLoad._EquipItemInfo.Name));
    }

    /// <summary>
    /// 【共通】装備アイテム表示をセットする
    /// </summary>
    private void ShowEquip()
    {
        if (playerData.IsJapanStage())
        {
            // On Japan stages a meter phase of 2 or higher uses stage-based equipment, lower
            // phases rare level 2.
            int phase = _BattleEvent._StageDataStatus.GetMeterPhase(playerData.StageNumber, playerData.MeterCount);
            if (phase >= 2)
            {
                _EquipLoad.ShowEquip(playerData.StageNumber);
            }
            else
            {
                _EquipLoad.ShowEquipByRareLv(2);
            }
        }
        else
        {
            _EquipLoad.ShowEquip(playerData.StageNumber);
        }
    }
}
