// アイテムウインドウのカーソル、使う、捨てるの処理
//
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the item window grid. It collects the slot objects, fills them from itemLoad and tracks
/// the selected slot with a cursor. When IsShop is set, the Use button sells the item; otherwise it
/// uses it, and Drop drops it. In battle, an action closes the window after a delay and adds a
/// turn.
/// </summary>
public class ItemWindowController : MonoBehaviour
{
    /// <summary>
    /// When true, the window works as the shop's sell list: Use sells, Drop closes the window, and
    /// descriptions include the sell price.
    /// </summary>
    public bool IsShop { get; set; }

    [SerializeField]
    private ItemLoad itemLoad;
    [SerializeField]
    private GameObject cursorObject;
    [SerializeField]
    private Text textItemDescription;
    [SerializeField]
    private UnityEngine.UI.Button buttonUse;
    [SerializeField]
    private UnityEngine.UI.Button buttonDrop;
    [SerializeField]
    private Text textButtonUse;
    [SerializeField]
    private Text textButtonDrop;
    [SerializeField]
    private GameObject shopWindow;
    [SerializeField]
    private Color colorPrice;
    [SerializeField]
	public Color colorItemName;
    [SerializeField]
    private global::Button button;
    [SerializeField]
	private Text textTabItem;
    [SerializeField]
	private Text textTabEquip;
    [SerializeField]
    private GameObject itemWindow;

    /// <summary>
    /// These three lists are parallel, with one entry per slot in grid order, so index i means the
    /// same slot in each list and position i of itemLoad.ListItem.
    /// </summary>
    private List<GameObject> listItemObject = new List<GameObject>();
    private List<Image> listItemImage = new List<Image>();
    private List<ItemSelect> listItemSelect = new List<ItemSelect>();
    /// <summary>
    /// Null when nothing is selected. Use, drop and sell read its ItemId and ItemIndex, and they
    /// are reached through buttons that only OnClickItem enables.
    /// </summary>
    private ItemSelect itemSelect;

    // インスタンス取得用
    private PlayerData playerData;
    private BattleEvent battleEvent;
    private SoundManager soundManager;

    /// <summary>
    /// Seconds waited before the window closes after a battle action, and before a random box
    /// reveals its outcome.
    /// </summary>
    [SerializeField]
    public float intervalCloseWindowInBattle = 1f;

    private void Awake()
    {
        this.Initialize();
    }

    // Use this for initialization
    private void Start()
    {
        this.ResetSelectCursor(true);
    }

    // Update is called once per frame
    private void Update()
    {
    }

    // 初期化処理
    private void Initialize()
    {
        this.playerData = PlayerData.GetInstance();
        this.battleEvent = BattleEvent.GetInstance();
        this.soundManager = SoundManager.GetInstance();

		this.textTabItem.text = StringData.Get(Str.ITEM_TAB);
		this.textTabEquip.text = StringData.Get(Str.EQUIP_TAB);

		// Slots are collected only once. A repeat call refreshes the instances and tab labels,
		// then returns before the cursor reset below.
		if (listItemImage.Count > 0)
        {
            return;
        }

		// Looks for up to 30 children named Item{col}_{row}, columns 1 to 6 within each row 0 to
		// 4, in the order Item1_0 … Item6_0, Item1_1 and so on. A missing child is skipped, which
		// shifts every later slot down one index.
		for (int row = 0; row <= 4; row++)
		{
			for (int col = 1; col <= 6; col++)
            {
				var itemName = string.Format("Item{0}_{1}", col, row);
                var item = this.itemWindow.transform.Find(itemName);
                if (item)
                {
                    var itemObject = item.gameObject;
                    this.listItemObject.Add(itemObject);
                    this.listItemImage.Add(itemObject.GetComponent<Image>());
                    this.listItemSelect.Add(itemObject.GetComponent<ItemSelect>());
                }
            }
        }

        this.ResetSelectCursor(true);
    }


    // アイテムリストの更新
    public void UpdateItemList()
    {
        this.UpdateButtonText();

        // Every slot below MaxItemCount is rewritten, so the slot lists must hold at least that
        // many entries. With 3 items held, slots 0 to 2 get those ids and images; slots 3 onward
        // get id 0 and the Item000 image.
        var maxItemCount = itemLoad.MaxItemCount;
        for (var i = 0; i < maxItemCount; i++)
        {
            var itemImageName = "Item000";
            var itemId = 0;
            if (itemLoad.ListItem.Count > i)
            {
                itemId = itemLoad.ListItem[i];
                itemImageName = this.itemLoad._ItemStatus.GetItemData(itemId).ItemImage;
            }

            this.listItemSelect[i].ItemId = itemId;
            this.listItemSelect[i].ItemIndex = i;
            this.listItemImage[i].sprite = Resources.Load<Sprite>(this.itemLoad.ImagePath + itemImageName);
        }
    }

    // セレクトカーソルを非表示にする
    public void ResetSelectCursor(bool isResetDescription = true)
    {
        // Hides the cursor, clears the selection and disables both buttons. Passing false keeps
        // the current description text, which the use, drop and sell paths rely on so their result
        // message stays visible.
        this.cursorObject.SetActive(false);
        this.itemSelect = null;

        if (isResetDescription)
        {
            this.UpdateItemDescription(-1);
        }
        this.EnableButton(false);
    }

    // ボタンの活性非活性
    private void EnableButton(bool isEnable)
    {
        // Both buttons always change together. Their label colours come from the enabled and
        // disabled text colours on the shared button component.
        this.buttonUse.interactable = isEnable;
        this.buttonDrop.interactable = isEnable;
        this.textButtonUse.color = isEnable ? this.button.colorButtonTextEnable : this.button.colorButtonTextDisable;
        this.textButtonDrop.color = isEnable ? this.button.colorButtonTextEnable : this.button.colorButtonTextDisable;
    }
    
    public void UpdateButtonText()
    {
        this.textButtonUse.text = this.IsShop ? StringData.Get(Str.EWC_BUTTON_SELL) : StringData.Get(Str.B_BUTTON_ITEM_USE);
        this.textButtonDrop.text = this.IsShop ? StringData.Get(Str.EWC_BUTTON_CANCEL) : StringData.Get(Str.B_BUTTON_ITEM_DROP);
    }

    /// <summary>
    /// Called by ItemSelect with the clicked slot. The cursor moves to the slot's local position,
    /// the description shows that item, the slot's ItemSelect becomes the selection, and only then
    /// are the buttons enabled.
    /// </summary>
    public void OnClickItem(GameObject gameObject, int itemId)
    {
        // カーソルの位置の更新
        this.cursorObject.transform.localPosition = gameObject.transform.localPosition;
        this.cursorObject.SetActive(true);

        this.UpdateItemDescription(itemId);

        // 選択したアイテムを保持
        this.itemSelect = gameObject.GetComponent<ItemSelect>();

        this.EnableButton(true);
    }

    // アイテムの説明文を更新する
    private void UpdateItemDescription(int itemId)
    {
        // Starts from the placeholder labels, and a found item replaces them with its name and
        // first comment. In the shop, the colour-tagged name is formatted together with the sell
        // price in colorPrice. Otherwise, including for the placeholder, only the name is
        // colour-tagged. The text ends up as the name on the first line and the effect on the
        // second.
        var item = this.itemLoad._ItemStatus.GetItemData(itemId);
        var name = StringData.Get(Str.SE_LABEL_ITEM_NAME);
        var effect = StringData.Get(Str.SE_LABEL_ITEM_EFFECT);

        if (item != null)
        {
            name = item.ItemName;
            effect = item.ItemComment1;
            if (this.IsShop)
            {
                name = string.Format(StringData.Get(Str.SE_FMT_NAME_AND_SELL_PRICE), Lib.GetStringWithColorTag(name, this.colorItemName), Lib.GetColorString(this.colorPrice), item.SellPrice);
            }
            else
            {
                name = Lib.GetStringWithColorTag(name, this.colorItemName);
            }

        }
        else
        {
            name = Lib.GetStringWithColorTag(name, this.colorItemName);
        }

        this.textItemDescription.text = name + "\n" + effect;
    }

    // アイテム捨て時の処理
    public void CancelDropItem()
    {
        this.UpdateItemDescription(this.itemSelect.ItemId);
    }

    // アイテムを捨てる
    public void DropItem()
    {
        // The item is looked up before DropItem removes it, so its name is still available for the
        // message. The message is shown after ResetSelectCursor(true), because that call would
        // otherwise replace it with placeholders.
        var item = this.itemLoad._ItemStatus.GetItemData(this.itemSelect.ItemId);

        this.itemLoad.DropItem(this.itemSelect.ItemIndex);

        this.UpdateItemList();
        this.ResetSelectCursor(true);
        this.ShowMessage(string.Format(StringData.Get(Str.IWC_FMT_DROP_ITEM), item.ItemName));

        // In battle a drop counts as the turn's action: the window closes after the delay and one
        // turn is added.
        if (this.battleEvent.IsInBattle)
        {
            this.StartCloseWindowInBattle();
        }
    }

    // オプションウインドウのアイテムタブを開いた時の処理
    public void OnClickItemTab()
    {
        this.soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // セレクト中のアイテムがある場合は、説明文を再度取る
        if (this.itemSelect)
        {
            // With a selection, the description is rebuilt for that item; without one, the cursor
            // and buttons are reset.
            this.UpdateItemDescription(this.itemSelect.ItemId);
        }
        else
        {
            this.ResetSelectCursor(true);
        }
    }

    // アイテムを使う
    public void UseItem()
    {
        // In the shop this sells the item instead of using it. Otherwise, enemy-target items are
        // refused outside battle and not consumed, and the item is dispatched by its Type; a type
        // with no case does nothing. Each handler decides whether the item is consumed.
        if (this.IsShop)
        {
            this.SellItem();
        }
        else
        {
            var item = this.itemLoad._ItemStatus.GetItemData(this.itemSelect.ItemId);

            // 戦闘中以外で敵対象のアイテムは使えない
            if (!BattleEvent.GetInstance().IsInBattle && item.Target == ItemData.TargetType.Enemy)
            {
                this.ShowMessage(StringData.Get(Str.IWC_DESC_ITEM_FOR_MONSTER));
                return;
            }

            var msg1 = string.Format(StringData.Get(Str.IWC_FMT_USE_ITEM), item.ItemName);

            switch (item.Type)
            {
                case ItemData.EffectType.Antidote:
                    this.UseItemAntidote(item, msg1);
                    break;
                case ItemData.EffectType.Blinding:
                    this.UseItemBlinding(item, msg1);
                    break;
                case ItemData.EffectType.CompleteRecovery:
                    this.UseItemCompleteRecovery(item, msg1);
                    break;
                case ItemData.EffectType.CurseCancelation:
                    this.UseItemCurseCancelation(item, msg1);
                    break;
                case ItemData.EffectType.Damage:
                    this.UseItemDamage(item, msg1);
                    break;
                case ItemData.EffectType.Escape:
                    this.UseItemEscape(item, msg1);
                    break;
                case ItemData.EffectType.Healing:
                    this.UseItemHealing(item, msg1);
                    break;
                case ItemData.EffectType.LevelUp:
                    this.UseItemLevelUp(item, msg1);
                    break;
                case ItemData.EffectType.RandomBox:
                    // The random box runs as a coroutine because it waits before revealing its
                    // outcome.
                    this.StartCoroutine(this.UseItemRandomBox(item, msg1));
                    break;
                case ItemData.EffectType.RecoverStone:
                    this.UseItemRecoverStone(item, msg1);
                    break;
                case ItemData.EffectType.LevelUpCard:
                    this.UseItemLevelUpCard(item, msg1);
                    break;
            }
        }
    }

    // アイテム使用時にドロップの処理
    private void DropUsedItem()
    {
        // Flags that an item was used, removes the slot at the selected index, clears the
        // selection while keeping the message text, then redraws the grid. Battle items call this
        // directly instead of going through UseItemAfter.
        this.playerData.IsUseItem = true;
        this.itemLoad.DropItem(this.itemSelect.ItemIndex);
        this.ResetSelectCursor(false);
        this.UpdateItemList();
    }

    // アイテム使用後の処理
    private void UseItemAfter()
    {
        this.DropUsedItem();

        if (this.battleEvent.IsInBattle)
        {
            this.StartCloseWindowInBattle();
        }
    }

    // メッセージ表示
    private void ShowMessage(string msg1, string msg2 = "")
    {
        this.textItemDescription.text = string.Format("{0}\n{1}", msg1, msg2);
    }

    // アイテム使用：解毒
    private void UseItemAntidote(ItemData itemData, string msg1)
    {
        // Only player-target items have any effect; for other targets nothing changes. When the
        // cure reports no effect, an error message is shown and the item is kept.
        if (itemData.Target == ItemData.TargetType.Player)
        {
            var result = this.playerData.RecoverPoisonByItem();
            if (result)
            {
                this.soundManager.PlaySE (SoundManager.SE.HpRecoverry);

                this.ShowMessage(msg1, itemData.ItemComment2);
                this.UseItemAfter();
            }
            else
            {
                this.ShowMessage(StringData.Get(Str.IWC_ERROR_POISON));
            }
        }
        else
        {
        }
    }

    // アイテム使用：石化回復石
    private void UseItemRecoverStone(ItemData itemData, string msg1)
    {
        // Follows the same pattern as the antidote, using the stone recovery result and its own
        // error message.
        if (itemData.Target == ItemData.TargetType.Player)
        {
            var result = this.playerData.RecoveryStoneByItem();
            if (result)
            {
                this.soundManager.PlaySE (SoundManager.SE.HpRecoverry);
                this.ShowMessage(msg1, itemData.ItemComment2);
                this.UseItemAfter();
            }
            else
            {
                this.ShowMessage(StringData.Get(Str.IWC_ERROR_STONE));
            }
        }
        else
        {
        }
    }

    // アイテム使用：呪い解除
    private void UseItemCurseCancelation(ItemData itemData, string msg1)
    {
        if (itemData.Target == ItemData.TargetType.Player)
        {
            var result = this.playerData.RecoveryCurseByItem();
            if (result)
            {
                this.soundManager.PlaySE (SoundManager.SE.HpRecoverry);
                this.ShowMessage(msg1, itemData.ItemComment2);
                this.UseItemAfter();
            }
            else
            {
                this.ShowMessage(StringData.Get(Str.IWC_ERROR_CURSE));
            }
        }
        else
        {
        }
    }

    // アイテム使用：パーフェクヒール
    private void UseItemCompleteRecovery(ItemData itemData, string msg1, bool isUseForce = false)
    {
        // isUseForce consumes the item even when recovery reports no effect. UseItem passes no
        // value, so there it is false and a failed recovery keeps the item.
        var result = this.playerData.RecoveryComplete();
        if (result || isUseForce)
        {
            this.soundManager.PlaySE (SoundManager.SE.HpRecoverry);
            this.ShowMessage(msg1, itemData.ItemComment2);
            this.UseItemAfter();
        }
        else
        {
            this.ShowMessage (StringData.Get (Str.IWC_ERROR_RECOVERY_ALL));
        }
    }

    // アイテム使用：回復系
    private void UseItemHealing(ItemData itemData, string msg1)
    {
        if (itemData.Target == ItemData.TargetType.Player)
        {
            // hp is the amount restored and fills the {0} in the item's second comment, so 30 puts
            // 30 into that text. When hp is zero or less, the full-HP error is shown and the item
            // is kept. The status display refreshes before the item is consumed.
            var hp = this.playerData.RecoveryHpByItem(itemData.EffectVolume);
            if (hp > 0)
            {
                this.soundManager.PlaySE (SoundManager.SE.HpRecoverry);
                this.ShowMessage(msg1, string.Format(itemData.ItemComment2, hp));
                PlayerStatus.GetInstance().ShowStatus(false);
                this.UseItemAfter();
            }
            else
            {
                this.ShowMessage(StringData.Get(Str.IWC_ERROR_HP_FULL));
            }
        }
        else
        {
        }
    }

    // アイテム使用：レベルアップ
    private void UseItemLevelUp(ItemData itemData, string msg1, bool isUseForce = false)
    {
        // level fills the comment's {0}. With no level gained, the item is kept unless isUseForce
        // is set, and UseItem never sets it.
        var level = this.playerData.LevelUpByItem();
        if (level > 0)
        {
            this.soundManager.PlaySE (SoundManager.SE.LvUp);
            this.ShowMessage(msg1, string.Format(itemData.ItemComment2, level));
            this.UseItemAfter();
        }
        else
        {
            this.ShowMessage(StringData.Get(Str.IWC_NO_EFFECT));
            if (isUseForce)
            {
                this.UseItemAfter();
            }
        }
    }
    
    // ボタンの処理を強制的に呼んで、アイテムウインドウを閉じる
    private void CloseWindowForUseBattleItem()
    {
        // Input is disabled first, then ItemButtonClick is invoked as if the item button had been
        // pressed, which closes the window.
        this.button._NormalEvent.DisableInput();
        this.button.ItemButtonClick();
    }

    // アイテム使用：煙幕
    private void UseItemBlinding(ItemData itemData, string msg1)
    {
        if (itemData.Target == ItemData.TargetType.Player)
        {
            Debug.LogError("煙幕のターゲットがプレイヤーになっています");
            return;
        }

        // The item is removed, the window closed, and only then does BattleEvent take over. No
        // CloseWindowAndAddTurn is started here, unlike the UseItemAfter path.
        this.DropUsedItem();
        this.CloseWindowForUseBattleItem();
        this.battleEvent.UseItemBlinding(itemData, msg1);
    }

    // アイテム使用：ダメージ
    private void UseItemDamage(ItemData itemData, string msg1)
    {
        if (itemData.Target == ItemData.TargetType.Player)
        {
            Debug.LogError("煙幕のターゲットがプレイヤーになっています");
            return;
        }

        // Same order as the smoke item: consume the item, close the window, then hand the item and
        // message to BattleEvent.
        this.DropUsedItem();
        this.CloseWindowForUseBattleItem();
        this.battleEvent.UseItemDamage(itemData, msg1);
    }

    // アイテム使用：逃げる
    private void UseItemEscape(ItemData itemData, string msg1)
    {
        if (itemData.Target == ItemData.TargetType.Player)
        {
            Debug.LogError("煙幕のターゲットがプレイヤーになっています");
            return;
        }

        this.DropUsedItem();
        this.CloseWindowForUseBattleItem();
        this.battleEvent.UseItemEscape(itemData, msg1);
    }

    // アイテム使用：ランダム
    private IEnumerator UseItemRandomBox(ItemData itemData, string msg1)
    {
        // Input stays blocked from the message until the outcome is shown; in battle the
        // outcome's close blocks it again until the turn passes.
        this.battleEvent._NormalEvent.DisableInput();

        this.ShowMessage(msg1, itemData.ItemComment2);

        // The use message stays on screen for intervalCloseWindowInBattle seconds before input is
        // re-enabled and the outcome is chosen.
        yield return new WaitForSeconds(this.intervalCloseWindowInBattle);
        this.battleEvent._NormalEvent.EnableInput(false);

        // The integer overload excludes the upper bound, so type is 0, 1 or 2, each equally
        // likely. Every outcome, even one with no effect, consumes the box through UseItemAfter.
        var type = UnityEngine.Random.Range(0, 3);

        switch (type)
        {
            // レベルアップ
            case 0:
                var level = this.playerData.LevelUpByItem();
                if (level > 0)
                {
                    PlayerStatus.GetInstance().ShowStatus(false);
                    this.ShowMessage(StringData.Get(Str.IWC_LEVELUP));
                    this.soundManager.PlaySE (SoundManager.SE.LvUp);
                }
                else
                {
                    this.ShowMessage(StringData.Get(Str.IWC_NO_EFFECT));
                }
                this.UseItemAfter();
                break;
            // 完全回復
            case 1:
                this.playerData.RecoveryComplete();
                PlayerStatus.GetInstance().ShowStatus(false);
                this.soundManager.PlaySE (SoundManager.SE.HpRecoverry);
                this.ShowMessage(string.Format(StringData.Get(Str.IWC_RECOVERY_ALL), this.playerData.PlayerName));
                this.UseItemAfter();
                break;
            // HP1
            case 2:
                this.ShowMessage(string.Format(StringData.Get(Str.IWC_HP_1), this.playerData.PlayerName));
                // The damage is the current HP minus one, so a player at 40 HP takes 39.
                this.playerData.AddDamage(this.playerData.PlayerHp - 1);
                this.soundManager.PlaySE(SoundManager.SE.Monster_Cut);
                PlayerStatus.GetInstance().ShowStatus(false);
                this.UseItemAfter();
                break;
        }
    }

    // アイテム使用：カードレベルアップ
    private void UseItemLevelUpCard(ItemData itemData, string msg1)
    {
        // Raises the card level by one. When this returns false, the card-level error is shown and
        // the item is kept.
        var result = CardManager.GetInstance().LevelUp(1);
        if (result)
        {
            this.soundManager.PlaySE(SoundManager.SE.CardMatch);
            this.ShowMessage(msg1, itemData.ItemComment2);
            this.UseItemAfter();
        }
        else
        {
            this.ShowMessage(StringData.Get(Str.IWC_ERROR_CARD_LEVEL));
        }
    }

    // ドロップボタンクリック時
    public void OnClickDropButton()
    {
        this.soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Outside the shop, Drop goes to ItemFinalConfirm before anything is removed. In the shop
        // this button is labelled Cancel and closes the window through ItemButtonClick.
        if (!this.IsShop)
        {
            this.button.ItemFinalConfirm();
        }
        else
        {
            this.button.ItemButtonClick();
        }
    }

    // アイテム売却
    private void SellItem()
    {
        // The thanks text stays visible because ResetSelectCursor(false) keeps it. The item is
        // looked up before DropItem so its SellPrice can still be added as gold.
        this.ShowMessage(StringData.Get(Str.SE_MSG_THANKS));
        var item = this.itemLoad._ItemStatus.GetItemData(this.itemSelect.ItemId);
        this.playerData.AddGold(item.SellPrice);
        this.itemLoad.DropItem(this.itemSelect.ItemIndex);
        this.ResetSelectCursor(false);
        this.UpdateItemList();
    }

    // 戦闘中に動いた後に、ウインドウを閉じて、ターンを加算する
    public void StartCloseWindowInBattle()
    {
        this.StartCoroutine(this.CloseWindowAndAddTurn());
    }

    private IEnumerator CloseWindowAndAddTurn()
    {
        // Input stays disabled for the whole delay. After that, the window closes and the battle
        // turn count rises by one.
        this.button._NormalEvent.DisableInput();

        yield return new WaitForSeconds(this.intervalCloseWindowInBattle);
        this.button.ItemButtonClick();
        this.battleEvent.AddTurn(1);
    }

    // 戦闘中にメッセージを表示する
    private void ShowBattleMessage(string msg1, string msg2 = "")
    {
        this.battleEvent.SetMessage(msg1 + "\n" + msg2);
    }
}
