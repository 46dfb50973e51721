/*
 * Runs the equipment and item grid window in three modes, Normal (equip, take off, drop), Shop
 * (sell) and Blacksmith (power up), chosen by the `type` field. Initialize builds three
 * index-aligned lists of slot objects, images and EquipSelect components once, and UpdateItemList
 * fills them from equipLoad. A click in OnClickItem stores the slot in equipSelect, writes the
 * description and enables the two buttons; OnClickEquip or DropItem then acts on equipSelect,
 * recomputes player stats, refreshes the grid and clears the selection. In battle, an equip or
 * drop ends by closing the window after a delay and adding a battle turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

public class EquipWindowController : MonoBehaviour
{
    //装備、アイテム選択画面コントローラー

    [SerializeField]
    private EquipLoad equipLoad;            //装備、所持品選択画面

    [SerializeField]
    private GameObject cursorObject;        //カーソルオブジェクト

    [SerializeField]
    private Text textItemDescription;       //アイテム説明文テキスト

    [SerializeField]
    private UnityEngine.UI.Button buttonEquip;             //装備ボタン
    [SerializeField]
    private UnityEngine.UI.Button buttonDrop;              //捨てるボタン

    [SerializeField]
    private Text textButtonEquip;           //装備ボタンテキスト
    [SerializeField]
    private Text textButtonDrop;            //捨てるボタンテキスト

    [SerializeField]
    private Color colorPrice;               //金額文字色

    [SerializeField]
    private string colorParamEqual = "white";   //色タグ：能力値変化なし

    [SerializeField]
    private string colorParamPlus = "#20ff20";  //色タグ：能力値増加

    [SerializeField]
    private string colorParamMinus = "#ff8080";     //色タグ：能力値減少

    [SerializeField]
    private Button button;

    [SerializeField]
    private Text textTabItem;               //「アイテム」タブのテキスト

    [SerializeField]
    private Text textTabEquip;              //「装備」タブのテキスト

    [SerializeField]
    private ItemWindowController itemWindowController;  //アイテムウィンドウのコントローラ

    [SerializeField]
    private Color colorBlackSmith = Color.green;        //鍛冶屋メッセージカラー

    [SerializeField]
    private int PriceCrystalForBlackSmith = 1;          //鍛冶屋料金（１レア装備につき）

    /// <summary>
    /// The three lists stay index-aligned: entry k of each belongs to the same slot object. When
    /// every named child exists, entries 0–5 are the worn-equipment slots and 6 onward are
    /// carried-item slots.
    /// </summary>
    private List<GameObject> listItemObject = new List<GameObject>();   //アイテムオブジェクトの一覧
    private List<Image> listItemImage = new List<Image>();              //アイテムオブジェクトのイメージ一覧
    private List<EquipSelect> listItemSelect = new List<EquipSelect>(); //アイテムオブジェクトの選択情報一覧

    /// <summary>
    /// Null means nothing is selected. ResetSelectCursor clears it, so any code that needs the
    /// selection must read it before calling ResetSelectCursor.
    /// </summary>
    private EquipSelect equipSelect = null;             //選択中の装備品オブジェクト
    private BattleEvent battleEvent;

    /// <summary>
    /// Sprite name loaded as equipLoad.ImagePath plus this name for any slot with no item.
    /// </summary>
    const string DUMMY_IMAGE = "Equip000";

    /// <summary>
    /// Also the list offset where carried items begin, and the range of indices that are cast to
    /// EquipLoad.EquipType.
    /// </summary>
    const int                   MAX_EQUIP_SLOT_COUNT = 6; //装備最大数

    private enum Type
    {
        Normal,
        Shop,
        Blacksmith
    }

    /// <summary>
    /// Drives button labels, the description layout and what the main button does. Only the two
    /// bool properties below change it.
    /// </summary>
    private Type type = Type.Normal;

    public bool IsShop
    {
        get
        {
            return type == Type.Shop;
        }
        set
        {
            // Both setters write the whole mode, so setting either property to false returns to
            // Normal. For example, IsShop = false while in Blacksmith mode also leaves Blacksmith.
            type = value ? Type.Shop : Type.Normal;
        }
    }

    public bool IsBlacksmith
    {
        get
        {
            return type == Type.Blacksmith;
        }
        set
        {
            type = value ? Type.Blacksmith : Type.Normal;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Awake builds the slot lists before Start runs, so Start's ResetSelectCursor can rely on
        // the serialized UI references being used.
        Initialize();
    }

    // Use this for initialization
    void Start()
    {
        ResetSelectCursor();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// May be called more than once. Strings and singletons are refreshed on every call, but the
    /// slot lists are built only on the first call, guarded by listItemImage being empty.
    /// </summary>
    private void Initialize()
    {
        ChangeCardMessage = string.Empty;
        textTabItem.text = StringData.Get(Str.ITEM_TAB);
        textTabEquip.text = StringData.Get(Str.EQUIP_TAB);

        battleEvent = BattleEvent.GetInstance();
        soundManager = SoundManager.GetInstance();
        playerData = PlayerData.GetInstance();

        if (listItemImage.Count > 0)
        {
            //既に初期化済み
            return;
        }
        //処理効率化のためここでアイテムオブジェクトの一覧取得
        for (int i = 0; i <= 4; ++i)
        {
            // Searches children named "Equip{column}_{row}", for example "Equip3_0" for column 3
            // of row 0. Rows 0–4 by columns 1–6 give up to 30 slots, added row by row.
            for( int j = 1; j <= 6; ++j )
            {
                string name = string.Format("Equip{0}_{1}", j, i);
                Transform item = transform.gameObject.transform.Find(name);
                // A missing child is skipped without a placeholder, so later slots shift down in
                // the lists.
                if (item)
                {
                    var gameObject = item.gameObject;
                    listItemObject.Add(gameObject);
                    listItemImage.Add(gameObject.GetComponent<Image>());
                    var select = gameObject.GetComponent<EquipSelect>();
                    listItemSelect.Add(select);
                    // Row 0 is the worn-equipment row. Every other row holds carried items.
                    if (i == 0)
                    {
                        select.SlotType = EquipSelect.Type.EquipSlot;
                    }
                    else
                    {
                        select.SlotType = EquipSelect.Type.ItemSlot;
                    }
                }
            }
        }
        ResetSelectCursor();
    }

    /// <summary>
    /// Worn items fill list entries 0–5 with ItemIndex set to the equip type number. Carried items
    /// fill entries from 6 onward, with ItemIndex set to the position in equipLoad.ListItem. For
    /// example, the third carried item sits at list entry 8 with ItemIndex 2. The lists must hold
    /// at least 6 + MaxItemCount entries.
    /// </summary>
    public void UpdateItemList()
    {
        //アイテムオブジェクトのイメージ更新

        int startIndex = MAX_EQUIP_SLOT_COUNT;

        //装備中のアイテム情報更新
        for (int i = 0; i < MAX_EQUIP_SLOT_COUNT; ++i)
        {
            string image = DUMMY_IMAGE;
            // The loop counter doubles as the EquipType value, so slot order follows the enum
            // order.
            EquipItemInfo equipItemInfo = equipLoad.GetEquipSlotItem((EquipLoad.EquipType)i);
            if (equipItemInfo != null)
            {
                image = equipLoad._EquipStatus.GetItemData(equipItemInfo.Id).EquipImage;
            }

            listItemSelect[i].ItemInfo = equipItemInfo;
            listItemSelect[i].ItemIndex = i;
            listItemImage[i].sprite = Resources.Load<Sprite>(equipLoad.ImagePath + image);
        }

        //携帯装備アイテム情報更新
        int maxIndex = equipLoad.MaxItemCount;
        // Slots past the end of ListItem, up to MaxItemCount, get a null ItemInfo and the dummy
        // sprite, which marks them as empty.
        for( int i = 0; i < maxIndex; ++i )
        {
            int index = i + startIndex;
            string image = DUMMY_IMAGE;
            EquipItemInfo equipItemInfo = null;

            if (equipLoad.ListItem.Count > i)
            {
                equipItemInfo = equipLoad.ListItem[i];
                var itemData = equipLoad._EquipStatus.GetItemData(equipItemInfo.Id);
                if (itemData != null)
                {
                    image = itemData.EquipImage;
                }
                else
                {
                    // An id with no item data keeps the dummy sprite, but its ItemInfo is still
                    // stored, so the slot stays clickable.
                    Debug.LogError("Invalidate EquipID:" + equipItemInfo);
                }
            }

            listItemSelect[index].ItemInfo = equipItemInfo;
            listItemSelect[index].ItemIndex = i;
            listItemImage[index].sprite = Resources.Load<Sprite>(equipLoad.ImagePath + image);
        }
    }

    /// <summary>
    /// Hides the cursor, drops the selection and disables the main button. Passing false keeps the
    /// current description text, for example a message just written.
    /// </summary>
    public void ResetSelectCursor(bool isResetDescription = true)
    {
        cursorObject.SetActive(false);
        equipSelect = null;
        if( isResetDescription )
        {
            UpdateItemDescription(null);
        }
        // In Blacksmith mode the second button is Cancel (see SetButtonText), so it stays enabled
        // with nothing selected.
        EnableButton(false, IsBlacksmith ? true : false);
        SetButtonText(false);
    }

    /// <summary>
    /// Button text colors are taken from the shared button's enabled and disabled colors, so label
    /// color matches interactability.
    /// </summary>
    private void EnableButton(bool isEnableEquip, bool isEnableDrop )
    {
        buttonEquip.interactable = isEnableEquip;
        buttonDrop.interactable = isEnableDrop;
        textButtonEquip.color = isEnableEquip ? button.colorButtonTextEnable : button.colorButtonTextDisable;
        textButtonDrop.color = isEnableDrop ? button.colorButtonTextEnable : button.colorButtonTextDisable;
    }

    public void OnClickItem(GameObject gameObject, EquipItemInfo itemInfo)
    {
        // The cursor is moved to the clicked object's localPosition. This places it correctly only
        // when both share the same parent space.
        cursorObject.transform.localPosition = gameObject.transform.localPosition;
        cursorObject.SetActive(true);
        equipSelect = gameObject.GetComponent<EquipSelect>();

        UpdateItemDescription(equipSelect.ItemInfo, equipSelect.SlotType);

        bool isEnableEquip = false, isEnableDrop = false;
        switch (equipSelect.SlotType)
        {
            case EquipSelect.Type.EquipSlot:
                // For a worn slot, the main button means take off, and equipLoad decides if that
                // is allowed. Drop needs the slot to be filled.
                isEnableEquip = equipLoad.isRemoveEquip((EquipLoad.EquipType)equipSelect.ItemIndex);
                isEnableDrop = !equipLoad.isEmptyEquipSlot((EquipLoad.EquipType)equipSelect.ItemIndex);
                break;
            case EquipSelect.Type.ItemSlot:
                // itemInfo is the info passed by the clicked cell; equipSelect.ItemInfo is used
                // elsewhere.
                isEnableEquip = equipLoad.isCanEquipItem(itemInfo.Id);
                // A carried item can always be dropped.
                isEnableDrop = true;
                break;
        }
        if(IsShop)
        {
            // In the shop the main button means sell, which is allowed for any filled selection.
            isEnableEquip = equipSelect.ItemInfo != null;
        }
        if(IsBlacksmith)
        {
            // Power-up needs an item that allows it and enough crystals. The price is rarity times
            // PriceCrystalForBlackSmith, so a rarity 3 item at 1 per rarity needs at least 3
            // crystals. Cancel is always enabled.
            isEnableEquip = equipSelect.ItemInfo == null ? false : equipSelect.ItemInfo.IsCanPowerUp() && (playerData.CristalCount >= GetPriceBlackSmith());
            isEnableDrop = true;
        }

        EnableButton(isEnableEquip, isEnableDrop );
        // The take-off label is used only in Normal mode on a worn slot. Shop and Blacksmith
        // labels ignore this flag.
        SetButtonText(equipSelect.SlotType == EquipSelect.Type.EquipSlot);
    }



    /// <summary>
    /// With a null item the text shows placeholder labels and zero stats. The type parameter is the
    /// slot kind, which shadows the mode field; the mode is read as this.type below.
    /// </summary>
    private void UpdateItemDescription(EquipItemInfo itemInfo, EquipSelect.Type type = EquipSelect.Type.ItemSlot )
    {
        string equipName = StringData.Get(Str.SE_LABEL_EQUIP_NAME);
        string equipType = StringData.Get(Str.SE_LABEL_TYPE);
        string equipDesc = StringData.Get(Str.SE_LABEL_DESC);
        string shopComment = string.Empty;

        int plus_atk = 0;
        int plus_def = 0;
        int plus_mag = 0;
        int plus_dex = 0;

        int cur_atk = 0;
        int cur_def = 0;
        int cur_mag = 0;
        int cur_dex = 0;


        // Stats shown are the item's value minus the worn item of the same equip type. Selecting a
        // carried sword with Atk 12 while wearing Atk 8 shows 4 in the increase color.
        if (itemInfo != null)
        {
            equipName = itemInfo.Name;
            equipType = itemInfo.EquipData.EquipComment1;
            equipDesc = itemInfo.EquipData.EquipComment2;
            plus_atk = itemInfo.Atk;
            plus_def = itemInfo.Def;
            plus_mag = itemInfo.Mag;
            // The fourth stat comes from EquipData.EquipAgi for both the selected and the worn
            // item.
            plus_dex = itemInfo.EquipData.EquipAgi;

            var curEquip = equipLoad.GetEquipSlotItem(equipLoad.GetEquipTypeByEquipItem(itemInfo.Id));
            // For a worn slot the comparison values stay 0, so its raw stats are shown.
            if (curEquip != null && type == EquipSelect.Type.ItemSlot)
            {
                cur_atk = curEquip.Atk;
                cur_def = curEquip.Def;
                cur_mag = curEquip.Mag;
                cur_dex = curEquip.EquipData.EquipAgi;
            }

            // Shop mode shows the sell price in colorPrice as placeholder {7}.
            if(IsShop)
            {
                shopComment = string.Format(StringData.Get(Str.SE_FMT_SELL_PRICE), Lib.GetColorString(colorPrice), itemInfo.EquipData.SellPrice);
            }

            // Blacksmith mode shows either the cannot-power-up text or the crystal price, wrapped
            // in a colorPrice tag.
            if(IsBlacksmith)
            {
                string msg = StringData.Get(Str.EWC_CAN_NOT_POWERUP);
                if (itemInfo.IsCanPowerUp())
                {
                    msg = string.Format(StringData.Get(Str.EWC_FMT_STONE_PRICE), GetPriceBlackSmith());
                }
                shopComment = Lib.GetStringWithColorTag(msg, colorPrice);
            }
        }

        string strFormat = string.Empty;
        // Per mode: Normal shows name, type, stats and description ({6}) but no {7}. Shop puts the
        // price after the name and omits the description. Blacksmith shows name, price and stats
        // with no type or description. Placeholders {2}–{5} appear only through the inserted
        // SE_FMT_EQUIP_PARAM string.
        switch (this.type)
        {
            case Type.Normal:
                strFormat = "{0} {1}\n" + StringData.Get(Str.SE_FMT_EQUIP_PARAM) + "\n{6}\n";
                break;
            case Type.Shop:
                strFormat = "{0}  {7}\n{1}\n" + StringData.Get(Str.SE_FMT_EQUIP_PARAM);
                break;
            case Type.Blacksmith:
                strFormat = "{0} {7}\n" + StringData.Get(Str.SE_FMT_EQUIP_PARAM) + "\n\n";
                break;
        }

        textItemDescription.text =
             string.Format(strFormat, 
                Lib.GetStringWithColorTag(equipName, itemWindowController.colorItemName), //{0}
                equipType, //{1}
                GetColorStringParameter(plus_atk - cur_atk, type), //{2}
                GetColorStringParameter(plus_def - cur_def, type), //{3}
                GetColorStringParameter(plus_mag - cur_mag, type), //{4}
                GetColorStringParameter(plus_dex - cur_dex, type), //{5}
                equipDesc, //{6}
                shopComment //{7}
                );

    }

    /// <summary>
    /// Wraps the difference in a rich-text color tag. For example, -3 gives
    /// "&lt;color=#ff8080&gt;-3&lt;/color&gt;" with default colors and 0 gives white. Positive
    /// values carry no plus sign. Worn slots always use the no-change color because they are not
    /// compared.
    /// </summary>
    private string GetColorStringParameter(int plus, EquipSelect.Type type)
    {
        string colorParam = plus == 0 ? colorParamEqual : (plus > 0 ? colorParamPlus : colorParamMinus);
        if (type == EquipSelect.Type.EquipSlot)
        {
            colorParam = colorParamEqual;
        }
        return string.Format("<color={0}>{1}</color>", colorParam, plus.ToString());
    }

    /// <summary>
    /// Restores the selected item's description after a confirmation message replaced it.
    /// equipSelect must be non-null.
    /// </summary>
    public void CancelDropItem()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        UpdateItemDescription(equipSelect.ItemInfo, equipSelect.SlotType);
    }

    public void DropItem()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // The item is captured first because the grid refresh and cursor reset below clear
        // equipSelect. Its name is still needed for the message.
        var itemInfo = equipSelect.ItemInfo;
        bool isOffShield = false;

        switch (equipSelect.SlotType)
        {
            case EquipSelect.Type.EquipSlot:
                equipLoad.RemoveEquipSlotItem((EquipLoad.EquipType)equipSelect.ItemIndex, false, true);
                if (equipSelect.ItemIndex == 0)
                {
                    //シールド外した
                    isOffShield = true;
                }
                break;
            case EquipSelect.Type.ItemSlot:
                // ItemIndex here is the position in equipLoad.ListItem, set by UpdateItemList.
                equipLoad.DropItem(equipSelect.ItemIndex);
                break;
        }
        //装備変更によるステータス変更
        PlayerStatus.GetInstance().ChangeParamByEquip();
        // Order matters: stats are recalculated, then the grid is refreshed, then the selection is
        // cleared. The drop message overwrites the placeholder description written by
        // ResetSelectCursor.
        UpdateItemList();
        ResetSelectCursor();

        ShowMessage(string.Format(StringData.Get(Str.EWC_FMT_DROP_ITEM),itemInfo.Name, string.Empty));

        // In battle, dropping costs the turn; the window closes after a short delay.
        if (battleEvent.IsInBattle)
        {
            StartCloseWindowInBattle();
        }
    }

    public void OnClickItemTab()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // This uses Unity's object truth test, so a destroyed EquipSelect also counts as no
        // selection.
        if (equipSelect)
        {
            UpdateItemDescription(equipSelect.ItemInfo, equipSelect.SlotType);
        }
        else
        {
            ResetSelectCursor();
        }
    }

    /// <summary>
    /// Shop and Blacksmith modes leave early. Only Normal mode equips or takes off items.
    /// </summary>
    public void OnClickEquip()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        if (equipSelect == null)
        {
            return;
        }

        if (IsShop)
        {
            //売る
            SellItem();
            return;
        }

        if (IsBlacksmith)
        {
            //強くする
            PowerUpItem();
            return;
        }

        // Item data is read before the change so the message can still name the item after the
        // lists refresh.
        var itemInfo = equipSelect.ItemInfo;
        int index = equipSelect.ItemIndex;
        var type = (EquipLoad.EquipType)equipSelect.ItemIndex;
        var itemData = itemInfo.EquipData;

        string msg = string.Empty;
        bool isOnShield = false;

        switch (equipSelect.SlotType)
        {
            case EquipSelect.Type.EquipSlot:
                equipLoad.RemoveEquipSlotItem(type, true, false);
                msg = StringData.Get(Str.EWC_FMT_TAKEOFF_ITEM);
                if (type == EquipLoad.EquipType.Weapon)
                {
                    isOnShield = true;
                }
                break;
            case EquipSelect.Type.ItemSlot:
                // Equips the carried item at its ListItem position; equipLoad decides which worn
                // slot it goes into.
                isOnShield = equipLoad.EquipItem(index);
                msg = StringData.Get(Str.EWC_FMT_EQUIP_ITEM);
                break;
        }
        //装備変更によるステータス変更
        PlayerStatus.GetInstance().ChangeParamByEquip();

        // Same refresh-then-reset order as in DropItem; the equip or take-off message replaces the
        // placeholder description.
        UpdateItemList();
        ResetSelectCursor();
        ShowMessage(string.Format(msg, itemData.EquipName));

        if (battleEvent.IsInBattle)
        {
            StartCloseWindowInBattle();
        }
    }

    /// <summary>
    /// Normal mode labels the buttons take off (on a worn slot) or equip, and drop. Shop shows sell
    /// and cancel; Blacksmith shows request and cancel.
    /// </summary>
    public void SetButtonText( bool isModeEquipSlot)
    {
        string equipButton = string.Empty;
        string dropButton = string.Empty;

        switch ( type )
        {
            case Type.Normal:
                equipButton = isModeEquipSlot ? StringData.Get(Str.EWC_BUTTON_TAKEOFF) : StringData.Get(Str.B_BUTTON_ITEM_EQUIP);
                dropButton = StringData.Get(Str.B_BUTTON_ITEM_DROP);
                break;
            case Type.Shop:
                equipButton = StringData.Get(Str.EWC_BUTTON_SELL);
                dropButton = StringData.Get(Str.EWC_BUTTON_CANCEL);
                break;

            case Type.Blacksmith:
                equipButton = StringData.Get(Str.EWC_BUTTON_REQUEST);
                dropButton = StringData.Get(Str.EWC_BUTTON_CANCEL);
                break;
        }

        textButtonEquip.text = equipButton;
        textButtonDrop.text = dropButton;
    }


    /// <summary>
    /// In Shop and Blacksmith modes this button is Cancel and calls button.ItemButtonClick. The
    /// battle close path and PowerUpItem make the same call.
    /// </summary>
    public void OnClickDropButton()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        switch (type)
        {
            case Type.Normal:
                button.EquipFinalConfirm();    //装備画面の「捨てる」「次に進む」も共通ボタンなので直接呼ぶ
                break;
            case Type.Shop:
                button.ItemButtonClick();
                break;
            case Type.Blacksmith:
                button.ItemButtonClick();
                break;
        }
    }

    /// <summary>
    /// Gold is added before DropItem because DropItem clears equipSelect. The thanks text then
    /// replaces DropItem's drop message. In battle, selling also goes through DropItem's
    /// turn-ending close.
    /// </summary>
    private void SellItem()
    {
        PlayerData.GetInstance().AddGold(equipSelect.ItemInfo.EquipData.SellPrice);
        DropItem();
        ShowMessage(StringData.Get(Str.SE_MSG_THANKS));
    }

    private void ShowMessage(string message)
    {
        textItemDescription.text = message;
    }

    public void StartCloseWindowInBattle()
    {
        StartCoroutine(CloseWindowAndAddTurn());
    }

    /// <summary>
    /// Input is disabled first so the window ignores taps during the wait. It waits
    /// itemWindowController.intervalCloseWindowInBattle seconds so the message can be read, then
    /// closes the window and adds a battle turn.
    /// </summary>
    IEnumerator CloseWindowAndAddTurn()
    {
        //アイテムウィンドウの入力を受け付けないように
        button._NormalEvent.DisableInput();

        //メッセージを読む猶予
        yield return new WaitForSeconds(itemWindowController.intervalCloseWindowInBattle);

        button.ItemButtonClick();
        battleEvent.AddTurn();
    }

    PlayerData playerData;
    SoundManager soundManager;

    private string ChangeCardMessage = string.Empty;

    /// <summary>
    /// Slot components already powered up since the last ResetListPowerUpItem. A second request on
    /// the same slot is refused.
    /// </summary>
    private List<EquipSelect> listPowerUpItem = new List<EquipSelect>();

    private void PowerUpItem()
    {
        // A repeat request closes the window and shows the already-powered-up message without
        // charging anything.
        if (listPowerUpItem.Contains(equipSelect))
        {
            button.ItemButtonClick();
            battleEvent._NormalEvent.SetMessage(StringData.Get(Str.EWC_BLACKSMITH_ALREADY_POWERUP));
            return;
        }

        var playerData = PlayerData.GetInstance();
        int price = GetPriceBlackSmith();
        // The crystal count is checked again here, so the button state alone does not decide
        // whether the charge happens.
        if(playerData.CristalCount < price)
        {
            return;
        }

        // The name is captured before PowerUp, so the message shows the name the item had before
        // the upgrade.
        string itemName = equipSelect.ItemInfo.Name;
        equipSelect.ItemInfo.PowerUp();
        //アイテム保存
        equipLoad.Save(false);
        // The item is saved after PowerUp and before crystals are taken. The price was computed
        // before PowerUp changed the item.
        playerData.MinusCrystal(price);

        //パワーアップメッセージ表示
        string powerupMsg = StringData.Get(Str.EWC_BLACKSMITH_POWERUP);
        // Shows "0" when PlusAtk is 0; otherwise it shows the item's PlusNumber text.
        string statusNumStr = equipSelect.ItemInfo.PlusAtk == 0 ? "0" : equipSelect.ItemInfo.PlusNumber;
        string resultMsg = string.Format(StringData.Get(Str.EWC_BLACKSMITH_FMT_RESULT), itemName, statusNumStr );

        battleEvent._NormalEvent.SetMessage(powerupMsg + Lib.GetStringWithColorTag(resultMsg, colorBlackSmith));

        //アイテム一覧更新
        button.ItemButtonClick();
        //SE
        soundManager.PlaySE(SoundManager.SE.BlackSmith);

        // Stats are recomputed after the upgrade, and the status display is refreshed to show
        // them.
        PlayerStatus.GetInstance().ChangeParamByEquip();
        PlayerStatus.GetInstance().ShowStatus();

        listPowerUpItem.Add(equipSelect);

    }

    private int GetPriceBlackSmith()
    {
        if(equipSelect == null)
        {
            return 0;
        }
        // Price is rarity times the per-rarity fee; for example, EquipRare 4 with a fee of 1 costs
        // 4 crystals. It is 0 with no selection, and a selected slot must have a non-null
        // ItemInfo.
        return equipSelect.ItemInfo.EquipData.EquipRare * PriceCrystalForBlackSmith;
    }

    /// <summary>
    /// Lets every slot be powered up again.
    /// </summary>
    public void ResetListPowerUpItem()
    {
        listPowerUpItem.Clear();
    }

}
