/*
 * Runs a shop event: it shows the shopkeeper and a yes/no prompt, opens a window of six item slots
 * and six equipment slots, and handles the selection cursor, descriptions and purchases. Start
 * calls Initialize to collect the slot objects from the window. ShopMode then fills those slots
 * with random stock through InitializeShopItem and UpdateItemList. OnClickItem or OnClickEquip
 * records the selected slot, and OnClickBuyItem spends gold and empties that slot. The inShop flag
 * decides whether the left button opens the shop or buys, and IgnoreMode clears it when the player
 * leaves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopEvent : MonoBehaviour
{
    //シーン内
    public GameObject DeadMan01;   // 店主のオブジェクト
    public GameObject ShopWindow;  // ショップウィンドウ（非表示を切り替え。小窓表示に使います）
    public GameObject ShopButton_L; // ボタン(はい。非表示を切り替え。小窓表示に使います）
    public GameObject ShopButton_R; // ボタン（いいえ。非表示を切り替え。小窓表示に使います）
    public GameObject CancelButton; // キャンセルボタン
    public Text ShopButton_LText;   // ボタン(はい）のテキスト
    public Text ShopButton_RText;   // ボタン（いいえ）のテキスト
    public Text CancelButtonText;   // キャンセルボタンのテキスト

    public NormalEvent _NormalEvent;    // 他のスクリプトにある変数を使います
    public TresureEvent _TresureEvent;  // 他のスクリプトにある変数を使います
    public BattleEvent _BattleEvent;    // 他のスクリプトにある変数を使います
    public RandomEvent _RandomEvent;    // 他のスクリプトにある変数を使います
    public PlayerStatus _PlayerStatus;  // 他のスクリプトにある変数を使います

    public Button button;

    //csv用
    [SerializeField]
    private GameObject cursorObject;
    [SerializeField]
    private ItemLoad itemLoad;
    [SerializeField]
    private EquipLoad equipLoad;
    [SerializeField]
    private Text textItemDescription;
    [SerializeField]
    private Text textTitle;
    [SerializeField]
    private Text textSellItem;
    [SerializeField]
    private Color colorPrice = Color.white;
    /// <summary>
    /// ボタンテキストの通常時の色
    /// </summary>
    [SerializeField]
    private Color colorButtonTextNormal = Color.white;
    /// <summary>
    /// ボタンテキストの無効時の色
    /// </summary>
    [SerializeField]
    private Color colorButtonTextDisable = Color.gray;
    [SerializeField]
    private string colorParamEqual = "white";
    [SerializeField]
    private string colorParamPlus = "#20ff20";
    [SerializeField]
    private string colorParamMinus = "#ff8080";
    /// <summary>
    /// Only one of itemSelect and equipSelect is set at a time, because each click handler clears
    /// the other; OnClickBuyItem uses whichever is set.
    /// </summary>
    private ItemSelect itemSelect = null;
    private EquipSelect equipSelect = null;

    /// <summary>
    /// These three lists are filled together in Initialize, so index i in each refers to the same
    /// item slot.
    /// </summary>
    private List<GameObject> listItemObject = new List<GameObject>();
    private List<Image> listItemImage = new List<Image>();
    private List<ItemSelect> listItemSelect = new List<ItemSelect>();
    /// <summary>
    /// Holds the drawn item ids by slot index; a bought slot is set to 0 instead of removed so
    /// later slots keep their positions.
    /// </summary>
    private List<int> listItemId = new List<int>();
    private const string DUMMY_IMAGE_ITEM = "Item000";

    private List<GameObject> listEquipObject = new List<GameObject>();
    private List<Image> listEquipImage = new List<Image>();
    private List<EquipSelect> listEquipSelect = new List<EquipSelect>();
    /// <summary>
    /// Holds the drawn equipment by slot index; a bought or undrawn slot holds null.
    /// </summary>
    private List<EquipItemInfo> listEquipInfo = new List<EquipItemInfo>();
    private const string DUMMY_IMAGE_EQUIP = "Equip000";

    private PlayerData playerData;
    /// <summary>
    /// False until the shop window is opened; while true, the left button buys the selected goods
    /// instead of opening the shop.
    /// </summary>
    private bool inShop = false;
    /// <summary>
    /// Sets both the number of slots searched for in Initialize and the number of goods drawn in
    /// InitializeShopItem.
    /// </summary>
    private int maxSellItem = 6;
    private ItemWindowController itemWindowController;

    /// <summary>
    /// イベント開始
    /// </summary>
    public void ShopEventRaise()
    {
        _NormalEvent.SetMessage(StringData.Get(Str.SE_EVENT_START));
        ShopButton_LText.text = StringData.Get(Str.SE_BUTTON_BUY); // ボタン(はい。非表示を切り替え。小窓表示に使います）
        ShopButton_RText.text = StringData.Get(Str.SE_BUTTON_IGNORE); //ボタン（いいえ。非表示を切り替え。小窓表示に使います）
        DeadMan01.SetActive(true);
        ShopButton_L.SetActive(true);
        ShopButton_R.SetActive(true);
        // The buy button starts interactable here, and ResetSelectCursor disables it again once
        // the shop opens.
        EnableButton(true);
    }
    /// <summary>
    /// 大窓用。使わないオブジェクトの非表示を行います
    /// </summary>
    public void DeleteShopImage()
    {
        DeadMan01.SetActive(false);
        ShopButton_L.SetActive(false);
        ShopButton_R.SetActive(false);
    }

    /// <summary>
    /// ショップボタンを押した時
    /// </summary>
    public void ShopMode()
    {
        // ショップモードでない場合だけイベントを動かす
        if (!inShop)
        {
            // The first press opens the window and draws stock; any press after that, until
            // IgnoreMode, buys the selected goods.
            _NormalEvent.MainText.text = StringData.Get(Str.SE_LABEL_ITEM_NAME);
            ShopWindow.SetActive(true);
            ShopButton_RText.text = StringData.Get(Str.SE_BUTTON_EXIT);
            InitializeShopItem();
            ResetSelectCursor();
            UpdateMessage(StringData.Get(Str.SE_EVENT_BUY_AND_SELL), true);
            inShop = true;
        }
        else
        {
            // The left button's label reads "buy" by now, so a second press goes straight to the
            // purchase.
            OnClickBuyItem();
        }
    }
    /// <summary>
    /// いいえを押した時
    /// </summary>
    public void IgnoreMode()
    {
        _NormalEvent.SetMessage(StringData.Get(Str.SE_EVENT_BYE));
        _NormalEvent.ButtonScreen.SetActive(true); // 『はい』か『いいえ』ボタンを表示しない 
        // The event returns to normal mode through GetNormalMode after two seconds of scaled time,
        // while the window closes at once.
        StartCoroutine(waitSecond(2f)); // 2秒後にウエイトに移動  
        ShopWindow.SetActive(false);  // ショップウィンドウを表示しない     
        // Clearing the flag makes the next ShopMode call draw fresh stock instead of buying.
        inShop = false;
    }
    IEnumerator waitSecond(float sec)
    {
        yield return new WaitForSeconds(sec);
        _NormalEvent.GetNormalMode();
    }

    /// <summary>
    /// 持ち物から売却する
    /// </summary>
    public void OnClickSellItem()
    {
        // Both inventory windows are flagged as being in the shop before the item button opens
        // them for selling.
        _NormalEvent.ItemWindow.GetComponent<ItemWindowController>().IsShop = true;

        _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().IsShop = true;

        button.ItemButtonClick();
    }

    /// <summary>
    /// 起動時
    /// </summary>
    private void Start()
    {
        Initialize();
    }

    /// <summary>
    /// 使用しない場合は、Updateを削除すると、カクつきが無くなります。
    /// </summary>
    private void Update()
    {
    }
    private void Initialize()
    {
        // The description and click handlers read the gold count from this instance.
        playerData = PlayerData.GetInstance();

        textTitle.text = StringData.Get(Str.SE_LABEL_TITLE);
        textSellItem.text = StringData.Get(Str.SE_LABEL_SELL_ITEM);

        itemWindowController=_NormalEvent.ItemWindow.GetComponent<ItemWindowController>();
        // Only the text labels and the window controller are refreshed on a repeated call, so the
        // slot lists are never filled twice.
        if (listItemImage.Count > 0)
        {
            return;
        }
        int max_count = maxSellItem;

        #region  アイテム系画像の取得

        // The number becomes the suffix of each child name, so item slots are looked up as Item1_2
        // through Item6_2 and equipment slots as Equip1_3 through Equip6_3.
        int imageLine = 2;
        for (int i = 1; i <= max_count; i++)
        {
            // A child that cannot be found is skipped, so the lists can hold fewer than
            // maxSellItem entries.
            Transform imageTransform = ShopWindow.transform.Find(string.Format("Item{0}_{1}", i, imageLine));
            if (imageTransform)
            {
                GameObject itemWindowObject = imageTransform.gameObject;
                listItemObject.Add(itemWindowObject);
                listItemImage.Add(itemWindowObject.GetComponent<Image>());
                listItemSelect.Add(itemWindowObject.GetComponent<ItemSelect>());
            }
        }

        #endregion

        #region  装備系画像の取得

        imageLine = 3;
        for (int i = 1; i <= max_count; i++)
        {
            Transform imageTransform = ShopWindow.transform.Find(string.Format("Equip{0}_{1}", i, imageLine));
            if (imageTransform)
            {
                GameObject itemWindowObject = imageTransform.gameObject;
                listEquipObject.Add(itemWindowObject);
                listEquipImage.Add(itemWindowObject.GetComponent<Image>());
                EquipSelect select = itemWindowObject.GetComponent<EquipSelect>();
                // Equipment slots in the shop are marked as item slots, which makes
                // UpdateEquipDescription compare their stats with the equipped gear.
                select.SlotType = EquipSelect.Type.ItemSlot;
                listEquipSelect.Add(select);
            }
        }

        #endregion
    }

    /// <summary>
    /// 販売するアイテムと装備を選ぶ
    /// </summary>
    public void InitializeShopItem()
    {
        int floor = PlayerData.GetInstance().StageNumber;
        // The candidate items depend on the current stage number.
        List<ItemData> listItem = itemLoad.CreateTreasureItemList(floor);
        listItemId.Clear();
        // Each drawn item is removed from the candidate list, so no item appears twice. For
        // example, with 4 candidates, slots 0 to 3 get ids, slots 4 and 5 get 0, and listItemId
        // ends with 4 entries.
        for (int i = 0; i < maxSellItem; ++i)
        {
            int listCount = listItem.Count;
            int getItemId = 0;
            if(listCount>0)
            {
                ItemData data = listItem[UnityEngine.Random.Range(0, listCount)];
                getItemId = data.ItemID;
                listItemId.Add(getItemId);
                listItem.Remove(data);
            }
            // This indexing expects at least maxSellItem slots to have been found in Initialize.
            listItemSelect[i].ItemId = getItemId;
            listItemSelect[i].ItemIndex = i;
        }

        List<EquipData> listEquip = equipLoad.CreateTreasureItemList(floor);

        // Matches are gathered first and removed afterwards, because removing from listEquip
        // inside the foreach would throw.
        List<EquipData> removeData = new List<EquipData>();
        foreach(EquipData d in listEquip)
        {
            switch(d.EquipID)
            {
                case 257:
                case 258:
                case 259:
                case 260:
                case 261:
                case 262:
                case 263:
                case 264:
                    removeData.Add(d);
                    break;
            }
        }

        foreach(EquipData d in removeData)
        {
            listEquip.Remove(d);
        }

        // Equipment is drawn the same way as items, and a slot left without stock gets null.
        listEquipInfo.Clear();
        for (int i = 0; i < maxSellItem; ++i)
        {
            int listCount = listEquip.Count;
            EquipItemInfo getItemInfo = null;
            if (listCount > 0)
            {
                EquipData data = listEquip[UnityEngine.Random.Range(0, listCount)];
                getItemInfo = new EquipItemInfo(data, 0);
                listEquipInfo.Add(getItemInfo);
                listEquip.Remove(data);
            }
            listEquipSelect[i].ItemInfo = getItemInfo;
            listEquipSelect[i].ItemIndex = i;
        }
        // UpdateItemList sets the slot images from the new stock, and ResetSelectCursor clears any
        // old selection.
        UpdateItemList();
        ResetSelectCursor();
    }

    /// <summary>
    /// カーソルをリセットする
    /// </summary>
    /// <param name="isResetDescription">説明文をリセットするか</param>
    public void ResetSelectCursor(bool isResetDescription=true)
    {
        // Only itemSelect is cleared here; equipSelect keeps its value until an item is clicked.
        cursorObject.SetActive(false);
        itemSelect = null;
        if (isResetDescription)
        {
            // The id -1 is passed so that, when the lookup returns no data, the placeholder name
            // and effect labels are shown.
            UpdateItemDescription(-1);
        }
        // With nothing selected the buy button is disabled until a click shows that the player can
        // afford the goods.
        EnableButton(false);
    }

    public void UpdateItemList()
    {
        for (int i = 0; i < listItemObject.Count; ++i)
        {
            string imageName = DUMMY_IMAGE_ITEM;
            int itemId = 0;
            // listItemId can be shorter than the slot list, and a slot past its end or with id 0
            // shows the dummy image.
            if(listItemId.Count>i)
            {
                itemId = listItemId[i];
                if(itemId>0)
                {
                    ItemData data = itemLoad._ItemStatus.GetItemData(itemId);
                    imageName = data.ItemImage;
                }
            }
            listItemSelect[i].ItemId = itemId;
            listItemSelect[i].ItemIndex = i;
            // The sprite is loaded from Resources under the loader's image path plus the image
            // name.
            listItemImage[i].sprite = Resources.Load<Sprite>(itemLoad.ImagePath + imageName);
        }

        // A missing or null entry shows the equipment dummy image.
        for (int i = 0; i < listEquipObject.Count; ++i)
        {
            string imageName = DUMMY_IMAGE_EQUIP;
            EquipItemInfo itemInfo = null;
            if (listEquipInfo.Count > i)
            {
                itemInfo = listEquipInfo[i];
                if (itemInfo != null)
                {
                    EquipData data = equipLoad._EquipStatus.GetItemData(itemInfo.Id);
                    imageName = data.EquipImage;
                }
            }
            listEquipSelect[i].ItemInfo = itemInfo;
            listEquipSelect[i].ItemIndex = i;
            listEquipImage[i].sprite = Resources.Load<Sprite>(equipLoad.ImagePath + imageName);
        }
    }
    private void UpdateItemDescription(int itemId)
    {
        ItemData data = itemLoad._ItemStatus.GetItemData(itemId);
        string name = StringData.Get(Str.SE_LABEL_ITEM_NAME);
        string effect = StringData.Get(Str.SE_LABEL_ITEM_EFFECT);
        // Without data the placeholder labels remain; with data the name is tinted with the item
        // window's name color and followed by the price in colorPrice.
        if (data != null)
        {
            name = string.Format(StringData.Get(Str.SE_FMT_NAME_AND_SELL_PRICE),
                                Lib.GetStringWithColorTag(data.ItemName, itemWindowController.colorItemName),
                                Lib.GetColorString(colorPrice),
                                data.ItemPrice);
            effect = data.ItemComment1;
        }
        UpdateMessage(name + "\n" + effect, false);
    }

    private void UpdateEquipDescription(int itemId, EquipSelect.Type type=EquipSelect.Type.ItemSlot)
    {
        EquipData data = equipLoad.GetEquipData(itemId);
        string name = StringData.Get(Str.SE_LABEL_EQUIP_NAME);
        string typeText = StringData.Get(Str.SE_LABEL_TYPE);
        string desc = StringData.Get(Str.SE_LABEL_DESC);
        string price = string.Empty;
        int atk = 0;
        int def = 0;
        int mag = 0;
        int agi = 0;
        int atkSlot = 0;
        int defSlot = 0;
        int magSlot = 0;
        int agiSlot = 0;
        if (data != null)
        {
            name = data.EquipName;
            typeText = data.EquipComment1;
            desc = data.EquipComment2;
            atk = data.EquipAtk;
            def = data.EquipDef;
            mag = data.EquipMag;
            agi = data.EquipAgi;
            // The player's equipped gear of the same type is looked up so that the shown stats are
            // differences from it.
            EquipItemInfo info = equipLoad.GetEquipSlotItem(equipLoad.GetEquipTypeByEquipItem(data.EquipID));
            // For any other slot type the slot values stay 0, so the raw stats are shown.
            if (info != null && type== EquipSelect.Type.ItemSlot)
            {
                atkSlot = info.Atk;
                defSlot = info.Def;
                magSlot = info.Mag;
                agiSlot = info.EquipData.EquipAgi;
            }
            price = string.Format(StringData.Get(Str.SE_FMT_SELL_PRICE),
                                Lib.GetColorString(colorPrice),
                                data.EquipPrice);
        }
        // The name goes in {0} and the price in {7} on the first line, the type in {1} on the
        // second, and the stat differences and description in {2} to {6} of the parameter format.
        UpdateMessage(string.Format("{0}  {7}\n{1}\n" + StringData.Get(Str.SE_FMT_EQUIP_PARAM),
                Lib.GetStringWithColorTag(name, itemWindowController.colorItemName),
                typeText,
                GetColorStringParameter(atk - atkSlot,type),
                GetColorStringParameter(def - defSlot,type),
                GetColorStringParameter(mag - magSlot,type),
                GetColorStringParameter(agi - agiSlot,type),
                desc,
                price),false);
    }

    private void UpdateMessage(string msg,bool isEffect=false)
    {
        // Messages with the effect flag are passed to NormalEvent for display; the others are
        // written straight into the label.
        if (isEffect)
        {
            NormalEvent.GetInstance().SetMessageWithEffect(msg,textItemDescription);
        }
        else
        {
            textItemDescription.text = msg;
        }
    }

    private void EnableButton(bool isEnable)
    {
        // Only the left button is switched; its text color follows, so a disabled button also
        // looks grey.
        ShopButton_L.GetComponent<UnityEngine.UI.Button>().interactable = isEnable;
        ShopButton_LText.color = isEnable ? colorButtonTextNormal : colorButtonTextDisable;
    }

    private string GetColorStringParameter(int difference,EquipSelect.Type type)
    {
        // A difference of 0 uses colorParamEqual, above 0 colorParamPlus, and below 0
        // colorParamMinus. For example, attack 12 against an equipped 9 gives
        // "<color=#20ff20>3</color>".
        string colorName = (difference == 0) ? colorParamEqual : (difference > 0) ? colorParamPlus : colorParamMinus;
        return string.Format("<color={0}>{1}</color>", colorName, difference.ToString());
    }
    public void OnClickItem(GameObject gameObject, int itemId)
    {
        // The cursor is placed at the clicked slot's local position, so both share a parent
        // coordinate space.
        cursorObject.transform.localPosition = gameObject.transform.localPosition;
        cursorObject.SetActive(true);
        UpdateItemDescription(itemId);
        itemSelect = gameObject.GetComponent<ItemSelect>();
        equipSelect = null;
        int price = itemLoad._ItemStatus.GetItemData(itemId).ItemPrice;
        // For example, with 100 gold and a price of 120 the buy button stays disabled.
        EnableButton(playerData.GoldCount >= price);
    }
    public void OnClickEquip(GameObject gameObject, EquipItemInfo itemInfo)
    {
        cursorObject.transform.localPosition = gameObject.transform.localPosition;
        cursorObject.SetActive(true);
        equipSelect = gameObject.GetComponent<EquipSelect>();
        itemSelect = null;
        // The description uses the slot's stored info, while the price below comes from the
        // itemInfo argument.
        UpdateEquipDescription(equipSelect.ItemInfo.Id,equipSelect.SlotType);
        int price = equipLoad._EquipStatus.GetItemData(itemInfo.Id).EquipPrice;
        EnableButton(playerData.GoldCount >= price);
    }
    public void OnClickBuyItem()
    {
        SoundManager.GetInstance().PlaySE(SoundManager.SE.ButtonPush);
        string Full = StringData.Get(Str.SE_ITEM_FULL);
        string ThankYou = StringData.Get(Str.SE_MSG_THANKS);

        // Unity's bool conversion treats a null or destroyed component as false.
        if (itemSelect)
        {
            // The bag is checked before any gold is spent, so a full bag leaves gold and stock as
            // they are.
            if (itemLoad.IsCanAddItem() == false)
            {
                UpdateMessage(Full, true);
                return;
            }

            itemLoad.AddItem(itemSelect.ItemId);
            playerData.MinusGold(itemLoad._ItemStatus.GetItemData(itemSelect.ItemId).ItemPrice);
            // The bought slot is set to 0 in both places, so UpdateItemList shows the dummy image
            // there and the other slots stay in place.
            listItemId[itemSelect.ItemIndex] = 0;
            listItemSelect[itemSelect.ItemIndex].ItemId = 0;
            UpdateItemList();
            ResetSelectCursor();
            UpdateMessage(ThankYou, true);
        }
        else if (equipSelect)
        {
            if (equipLoad.IsCanAddItem() == false)
            {
                UpdateMessage(Full, true);
                return;
            }
            // The same EquipItemInfo instance drawn for the slot is handed to the loader, and then
            // the slot is set to null.
            equipLoad.AddItem(equipSelect.ItemInfo);
            playerData.MinusGold(equipLoad._EquipStatus.GetItemData(equipSelect.ItemInfo.Id).EquipPrice);
            listEquipInfo[equipSelect.ItemIndex] = null;
            listEquipSelect[equipSelect.ItemIndex].ItemInfo = null;
            UpdateItemList();
            ResetSelectCursor();
            UpdateMessage(ThankYou, true);
        }
    }
}
