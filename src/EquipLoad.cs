/*
 * Keeps the player's equipment inventory (listItem) and the equipped slots (listEquip, indexed by
 * EquipType), stores both as strings in PreviewLabs.PlayerPrefs, and answers combat queries about
 * what is equipped. Awake calls Load, which parses the stored strings through
 * SetEquipItemInfoListByString. AddItem (when it succeeds), DropItem, ReplaceItem and
 * RemoveEquipSlotItem call Save, which writes both lists back through GetStringEquipItemInfoList.
 * EquipItem moves an inventory entry into its slot and puts the displaced item back at the same
 * inventory position, with extra steps for two-handed weapons and shields. The Show methods pick a
 * random EquipData by rarity into _EquipItemInfo and set the icon sprite, and GetItem then adds
 * that pick to the inventory.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class EquipLoad : MonoBehaviour
{
    // 装備データベース
    public EquipStatus _EquipStatus;

    // 選択装備
    public EquipItemInfo _EquipItemInfo;

    // 装備アイコン
    public GameObject Equip;

    /// <summary>
    /// Supplies ShopItemRareLv for a stage id to CreateTreasureItemList and
    /// ShowCrystalTreasureBoxItem.
    /// </summary>
    [SerializeField]
    private StageDataStatus stageDataStatus;

    // 所持装備関連
    const string KEY_ITEM_DATALIST = "EquipLoad.DataList";
    /// <summary>
    /// Key for the equipped-slot string, which uses the same comma-separated id:plusAtk format as
    /// the inventory key, one entry per slot in EquipType order.
    /// </summary>
    const string KEY_ITEM_EQUIP_LIST = "EquipLoad.EquipList";
    /// <summary>
    /// Appended to both keys to form the backup keys, e.g. EquipLoad.DataList becomes
    /// EquipLoad.DataListBackup.
    /// </summary>
    const string BACKUP_SUFFIX = "Backup";

    // 装備画像パス
    string imagePath = "Images/Equip/";
    /// <summary>
    /// ShowItemImage joins this prefix with the item's image name to form the Resources.Load path.
    /// </summary>
    public string ImagePath { get { return imagePath; } }
    
    // 最大所持数
    [SerializeField]
    int maxItemCount = 24;
    /// <summary>
    /// Only IsCanAddItem and AddItem check this cap; Load and ReplaceItem do not.
    /// </summary>
    public int MaxItemCount{ get { return maxItemCount; } }

    // 所持装備
    List<EquipItemInfo> listItem = new List<EquipItemInfo>();
    /// <summary>
    /// The property returns the list object itself, so changes made through it are not persisted
    /// until something calls Save.
    /// </summary>
    public List<EquipItemInfo> ListItem{ get { return listItem; } }

    // 装備
    EquipItemInfo[] listEquip = new EquipItemInfo[(int)EquipType.Max];
    /// <summary>
    /// Has fixed length EquipType.Max and is indexed by (int)EquipType; a null entry means the slot
    /// is empty.
    /// </summary>
    public EquipItemInfo[] ListEquip{ get { return listEquip; } }

    /// <summary>
    /// Used when no equip string is stored under the key: six entries, the first for the Weapon
    /// slot and the rest 0, so those slots load as null.
    /// </summary>
    [SerializeField]
    private string DefaultEquipItems = "131,0,0,0,0,0";

    /// <summary>
    /// Picks a random item of exactly the stage's rarity, prepares it as _EquipItemInfo with
    /// SetInitPlusAtk, and shows its icon so GetItem can add it later.
    /// </summary>
    public void ShowEquip(int stageId)
    {
        // If no database item matches the rarity, the constructor gets this default EquipData
        // instead of nothing.
        EquipData _EquipData = new EquipData();

        List<EquipData> list = CreateTreasureItemList(stageId);
        int count = list.Count;

        if (0 < count)
        {
            // Random.Range with int arguments excludes the upper bound, so the index runs from 0
            // to count-1.
            _EquipData = list[UnityEngine.Random.Range(0, count)];
        }

        _EquipItemInfo = new EquipItemInfo(_EquipData, 0);
        _EquipItemInfo.SetInitPlusAtk();
        ShowItemImage();

        Debug.Log(_EquipData.EquipID + "," + _EquipData.EquipImage);
    }

    /// <summary>
    /// Needs Equip to carry an Image component and _EquipItemInfo to be set before the call.
    /// </summary>
    void ShowItemImage()
    {
        Equip.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + _EquipItemInfo.EquipData.EquipImage);
    }

    /// <summary>
    /// Shows a specific item looked up by id instead of a random pick; GetItem can then add it.
    /// </summary>
    public void ShowItemForBattleEnd(int itemId)
    {
        _EquipItemInfo = new EquipItemInfo(_EquipStatus.GetItemData(itemId), 0);
        _EquipItemInfo.SetInitPlusAtk();
        ShowItemImage();
    }

    /// <summary>
    /// Load runs here so the lists are filled before any Start method reads them.
    /// </summary>
    void Awake()
    {
        Load();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// With the default cap of 24, 23 items gives true and 24 gives false.
    /// </summary>
    public bool IsCanAddItem()
    {
        return listItem.Count < maxItemCount;
    }

    /// <summary>
    /// Adds and saves only when there is room. On a full inventory nothing changes and false is
    /// returned. A null entry is accepted and is written as 0:0.
    /// </summary>
    public bool AddItem(EquipItemInfo equipItemInfo)
    {
        bool isSuccess = false;

        if (IsCanAddItem())
        {
            listItem.Add(equipItemInfo);
            isSuccess = true;
            Save();
        }

        return isSuccess;
    }

    /// <summary>
    /// Adds the item last prepared by a Show method; the result of AddItem is not returned to the
    /// caller.
    /// </summary>
    public void GetItem()
    {
        AddItem(_EquipItemInfo);
    }

    /// <summary>
    /// Removing shifts every later entry down by one place. RemoveAt throws if index is out of
    /// range.
    /// </summary>
    public void DropItem(int index)
    {
        listItem.RemoveAt(index);
        Save();
    }

    /// <summary>
    /// A null replacement removes the entry instead of storing it, so the list shrinks: replacing
    /// index 1 of [A,B,C] with null gives [A,C]. EquipItem relies on this when the target slot was
    /// empty.
    /// </summary>
    public void ReplaceItem(int index, EquipItemInfo equipItemInfo)
    {
        if (equipItemInfo == null)
        {
            listItem.RemoveAt(index);
        }
        else
        {
            listItem[index] = equipItemInfo;
        }
        Save();
    }

    public EquipData GetEquipData(int equipId)
    {
        return _EquipStatus.GetItemData(equipId);
    }

    /// <summary>
    /// Both strings are always rewritten; PreviewLabs.PlayerPrefs.Save is called only when isFlush
    /// is true.
    /// </summary>
    public void Save(bool isFlush = false)
    {
        PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_DATALIST, GetStringEquipItemInfoList(listItem));
        PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_EQUIP_LIST, GetStringEquipItemInfoList(new List<EquipItemInfo>(listEquip)));
        if (isFlush)
        {
            PreviewLabs.PlayerPrefs.Save();
            Debug.Log("EquipLoad.Save: isFlush = " + isFlush);
        }
    }

    /// <summary>
    /// Writes a snapshot only while the stored backup is empty, so repeated calls keep the first
    /// snapshot until Restore blanks it.
    /// </summary>
    public void Backup()
    {
        string backupItems = PreviewLabs.PlayerPrefs.GetString(KEY_ITEM_DATALIST + BACKUP_SUFFIX, string.Empty);
        if (backupItems.Length == 0)
        {
            PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_DATALIST + BACKUP_SUFFIX, GetStringEquipItemInfoList(listItem));
            PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_EQUIP_LIST + BACKUP_SUFFIX, GetStringEquipItemInfoList(new List<EquipItemInfo>(listEquip)));
        }
    }

    /// <summary>
    /// Copies the backup strings over the live keys, then blanks the backup so the next Backup
    /// records a new snapshot. Only stored strings change; listItem and listEquip keep their values
    /// until Load runs again.
    /// </summary>
    public void Restore()
    {
        // When the PreviewLabs store lacks the backup key, the backup strings are read from
        // UnityEngine.PlayerPrefs instead, the same fallback source that Load uses.
        if(!PreviewLabs.PlayerPrefs.HasKey(KEY_ITEM_DATALIST + BACKUP_SUFFIX))
        {
            PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_DATALIST, UnityEngine.PlayerPrefs.GetString(KEY_ITEM_DATALIST + BACKUP_SUFFIX));
            PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_EQUIP_LIST, UnityEngine.PlayerPrefs.GetString(KEY_ITEM_EQUIP_LIST + BACKUP_SUFFIX));
        } 
        else 
        {
            PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_DATALIST, PreviewLabs.PlayerPrefs.GetString(KEY_ITEM_DATALIST + BACKUP_SUFFIX));
            PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_EQUIP_LIST, PreviewLabs.PlayerPrefs.GetString(KEY_ITEM_EQUIP_LIST + BACKUP_SUFFIX));
        }
        PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_DATALIST + BACKUP_SUFFIX, string.Empty);
        PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_EQUIP_LIST + BACKUP_SUFFIX, string.Empty);
    }

    /// <summary>
    /// Replaces the inventory with one item parsed from "131" with plus 0, clears every slot, then
    /// saves.
    /// </summary>
    public void SetTutorialEquip()
    {
        SetEquipItemInfoListByString(listItem, "131");
        int length = (int)EquipType.Max;
        for (int i = 0; i < length; ++i)
        {
            listEquip[i] = null;
        }
        Save();
    }

    /// <summary>
    /// Joins entries with commas as id:plusAtk and writes 0:0 for null. For example, [item 12 with
    /// plus 3, null] gives "12:3,0:0", and an empty list gives an empty string.
    /// </summary>
    public string GetStringEquipItemInfoList(List<EquipItemInfo> list)
    {
        string str = string.Empty;

        foreach (EquipItemInfo itemInfo in list)
        {
            if (0 < str.Length)
                str += ",";

            str += (itemInfo == null) ? "0:0" : string.Format("{0}:{1}", itemInfo.Id, itemInfo.PlusAtk);
        }

        return str;
    }

    /// <summary>
    /// Reverses GetStringEquipItemInfoList. It clears the list first and skips empty pieces. It
    /// reads the id and an optional plus value, which defaults to 0. Id 0 becomes null, so empty
    /// slots keep their positions. Text that is not a number makes int.Parse throw.
    /// </summary>
    void SetEquipItemInfoListByString(List<EquipItemInfo> list, string data)
    {
        list.Clear();

        string[] strSplit = data.Split(',');
        foreach (string str in strSplit)
        {
            if (0 < str.Length)
            {
                string[] itemInfo = str.Split(':');
                if (0 < itemInfo.Length)
                {
                    int id = int.Parse(itemInfo[0]);
                    int plusAtk = 0;
                    if (1 < itemInfo.Length)
                    {
                        plusAtk = int.Parse(itemInfo[1]);
                    }

                    list.Add((id == 0) ? null : new EquipItemInfo(GetEquipData(id), plusAtk));
                }
            }
        }
    }

    /// <summary>
    /// Reads the PreviewLabs keys when the inventory key exists there. Otherwise it reads the same
    /// keys from UnityEngine.PlayerPrefs and saves at the end, so the PreviewLabs store holds them
    /// from then on.
    /// </summary>
    public void Load()
    {
        string data;

        List<EquipItemInfo> listEquipForSet = new List<EquipItemInfo>();

        bool isSaveForInit = false;
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_ITEM_DATALIST))
        {
            data = UnityEngine.PlayerPrefs.GetString(KEY_ITEM_DATALIST, string.Empty);
            SetEquipItemInfoListByString(listItem, data);

            // DefaultEquipItems applies only when the key is absent from the store being read.
            data = UnityEngine.PlayerPrefs.GetString(KEY_ITEM_EQUIP_LIST, DefaultEquipItems);
            SetEquipItemInfoListByString(listEquipForSet, data);
            isSaveForInit = true;
        }
        else
        {
            data = PreviewLabs.PlayerPrefs.GetString(KEY_ITEM_DATALIST, string.Empty);
            SetEquipItemInfoListByString(listItem, data);

            data = PreviewLabs.PlayerPrefs.GetString(KEY_ITEM_EQUIP_LIST, DefaultEquipItems);
            SetEquipItemInfoListByString(listEquipForSet, data);
        }

        int length = (int)EquipType.Max;
        // An empty stored equip string parses to an empty list and leaves every slot null.
        if (listEquipForSet.Count == 0)
        {
            // データなしの場合は空装を用意
            for (int i = 0; i < length; ++i)
            {
                listEquip[i] = null;
            }
        }
        else
        {
            // A non-empty equip list must hold at least EquipType.Max entries in slot order; any
            // extra entries are ignored.
            for (int i = 0; i < length; ++i)
            {
                listEquip[i] = listEquipForSet[i];
            }
        }

        if (isSaveForInit)
        {
            Save();
        }
    }

    void TestEquipReplace()
    {
        // 先に装備
        int lastItemId = -1;
        // Drops items from the front until the list is empty, saving each time; lastItemId ends as
        // the id of the entry that was last in the list.
        while (0 < listItem.Count)
        {
            lastItemId = listItem[0].Id;
            DropItem(0);
        }

        // テストデータを追加
        int i = 0;
        // i becomes the database position just after lastItemId. For example, ids [10,20,30,40]
        // with last id 20 give i = 2. If the id is not found, i equals Count and nothing is added.
        if (lastItemId != -1)
        {
            foreach (var equip in _EquipStatus.listEquip)
            {
                if (equip.EquipID == lastItemId)
                {
                    i++;
                    break;
                }
                i++;
            }
        }

        if (0 <= i)
        {
            // Adds database entries from position i onward until the inventory is full. When the
            // inventory was empty at the start, i stays 0 and filling starts from the first entry.
            for (int k = i; k < _EquipStatus.listEquip.Count; k++)
            {
                if (IsCanAddItem())
                {
                    AddItem(new EquipItemInfo(_EquipStatus.listEquip[k], 0));
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Waits until the database has entries, then makes maxItemCount random add attempts.
    /// Duplicates are possible, and AddItem adds nothing once the inventory is full.
    /// </summary>
    IEnumerator AddRandomEquipForTest()
    {
        yield return new WaitUntil(() => 0 < _EquipStatus.listEquip.Count);

        for (int i = 0; i < maxItemCount; i++)
        {
            int index = UnityEngine.Random.Range(0, _EquipStatus.listEquip.Count);
            AddItem(new EquipItemInfo(_EquipStatus.listEquip[index], 0));
        }
    }

    public EquipItemInfo GetEquipSlotItem(EquipType type)
    {
        return listEquip[(int)type];
    }

    // 装備情報（プラス値を含んだ情報）ではなく、そのIDの持つステータス情報を取得するために使用すること。
    public EquipItemInfo GetEquipDataSlotItem(EquipType type)
    {
        return GetEquipSlotItem(type);
    }

    /// <summary>
    /// Writes the slot without saving; EquipItem persists its changes afterward through ReplaceItem
    /// or RemoveEquipSlotItem.
    /// </summary>
    public void SetEquipSlotItem(EquipType type, EquipItemInfo equipItemInfo)
    {
        listEquip[(int)type] = equipItemInfo;
    }

    //#17473 アイテム所持数確認追加
    public int GetCountEmptySlot()
    {
        // Free inventory places, e.g. a cap of 24 with 22 items gives 2.
        return MaxItemCount - ListItem.Count;
    }

    //#17473 1個あいていれば外せる
    public bool isRemoveEquip(EquipType type)
    {
        // Unequipping puts the item into the inventory, so an occupied slot can be removed only
        // with at least one free place; an empty slot never can.
        if (isEmptyEquipSlot(type))
        {
            return false;
        }

        return GetCountEmptySlot() >= 1;
    }

    public EquipItemInfo RemoveEquipSlotItem(EquipType type, bool isAdd = false, bool isForceRemove = false)
    {
        // #17473 外せるかどうかをここで判定するようにしたが、外から呼び出してる場所が結構あり得ないルートで外すケースもあるため
        // 強制的に外させるようにフラグを追加した
        if (!isForceRemove && !isRemoveEquip(type))
        {
            return null;
        }

        // Returns the removed entry; a forced removal of an empty slot returns null.
        EquipItemInfo ret = GetEquipSlotItem(type);

        SetEquipSlotItem(type, null);
        
        // When the inventory is full, AddItem adds nothing, so the returned value is then the only
        // reference to the item.
        if (isAdd)
        {
            AddItem(ret);
        }
        // Saves even when nothing was added, which persists the cleared slot.
        Save();

        return ret;
    }

    public bool isEmptyEquipSlot(EquipType type)
    {
        return GetEquipSlotItem(type) == null;
    }

    public bool isCanEquipItem(int equipId)
    {
        // Returns false only for a two-handed item while both Weapon and Shield are occupied and
        // the inventory has no free place. EquipItem's last weapon branch then returns two items
        // but frees only one position, so it needs one free place.
        if (isTwoHandedWeapon(equipId))
        {
            // 武器と盾の両方を装備しているか
            if (!isEmptyEquipSlot(EquipType.Weapon) && !isEmptyEquipSlot(EquipType.Shield))
            {
                // 空きスロットがあるか（装備可能か）
                if (GetCountEmptySlot() >= 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        return true;
    }

    public EquipItemInfo GetEquipDataBySlotIndex(int index)
    {
        return listItem[index];
    }

    /// <summary>
    /// Equips inventory entry index into its slot and stores the item it displaces back at the same
    /// index. Returns true when the weapon's look may change: a weapon whose EquipType differs from
    /// the previous weapon's, or with no previous weapon, or a shield that forces a two-handed
    /// weapon off.
    /// </summary>
    public bool EquipItem(int index)
    {
        var equipItemInfo = GetEquipDataBySlotIndex(index);
        // A null or data-less entry, or a type with no slot, returns false and changes nothing.
        if (equipItemInfo == null || equipItemInfo.EquipData == null)
        {
            return false;
        }
        var data = equipItemInfo.EquipData;

        var equipType = GetEquipTypeByEquipItem(data.EquipID);
        if (equipType == EquipType.Max)
        {
            return false;
        }

        var equipItemID = data.EquipID;

        var weaponItemInfo = GetEquipSlotItem(EquipType.Weapon);
        int weaponEquipItemID = weaponItemInfo == null ? 0 : weaponItemInfo.Id;
        // Captured before any slot changes, so the comparisons below use the old weapon.
        var weaponEquipData = weaponItemInfo == null ? null : weaponItemInfo.EquipData;

        // The current occupant of the target slot goes back into the inventory at index; if the
        // slot was empty, the entry is removed instead.
        var replaceEquipItemInfo = GetEquipSlotItem(equipType);

        bool ret = false;
        switch (equipType)
        {
            case EquipType.Shield:
                // A shield cannot sit beside a two-handed weapon, so the weapon is removed by
                // force with no inventory check and takes the shield's old inventory place.
                if (isTwoHandedWeapon(weaponEquipItemID))
                {
                    RemoveEquipSlotItem(EquipType.Weapon, false, true);
                    SetEquipSlotItem(equipType, equipItemInfo);
                    ReplaceItem(index, weaponItemInfo);
                    ret = true;
                }
                else
                {
                    SetEquipSlotItem(equipType, equipItemInfo);
                    ReplaceItem(index, replaceEquipItemInfo);
                }
                break;

            case EquipType.Weapon:
                if (isTwoHandedWeapon(equipItemID))
                {
                    var isWeaponEmpty = isEmptyEquipSlot(EquipType.Weapon);
                    var isShieldEmpty = isEmptyEquipSlot(EquipType.Shield);

                    if (isWeaponEmpty && isShieldEmpty)
                    {
                        // Both slots are empty, so the inventory entry is removed and the list
                        // shrinks by one.
                        SetEquipSlotItem(equipType, equipItemInfo);
                        ReplaceItem(index, replaceEquipItemInfo);
                    }
                    else if (!isWeaponEmpty && isShieldEmpty)
                    {
                        // The old weapon swaps into index; there is no shield to clear.
                        SetEquipSlotItem(equipType, equipItemInfo);
                        ReplaceItem(index, replaceEquipItemInfo);
                    }
                    else if (isWeaponEmpty && !isShieldEmpty)
                    {
                        // The shield comes off and takes the new weapon's old inventory place.
                        SetEquipSlotItem(equipType, equipItemInfo);
                        replaceEquipItemInfo = RemoveEquipSlotItem(EquipType.Shield, false, true);
                        ReplaceItem(index, replaceEquipItemInfo);
                    }
                    else 
                    {
                        // Both slots are occupied: the old weapon takes index and the shield is
                        // appended. That append needs the free place that isCanEquipItem checks
                        // for.
                        replaceEquipItemInfo = RemoveEquipSlotItem(EquipType.Weapon, false, true);
                        SetEquipSlotItem(equipType, equipItemInfo);
                        ReplaceItem(index, replaceEquipItemInfo);
                        replaceEquipItemInfo = RemoveEquipSlotItem(EquipType.Shield, false, true);
                        AddItem(replaceEquipItemInfo);
                    }

                    // 見た目の更新のためにログアウト必要ならチェックしておく
                    if (weaponEquipData == null || weaponEquipData.EquipType != data.EquipType)
                    {
                        ret = true;
                    }
                }
                else
                {
                    SetEquipSlotItem(equipType, equipItemInfo);
                    ReplaceItem(index, replaceEquipItemInfo);
                    // 見た目の更新のためにログアウト必要ならチェックしておく
                    if (weaponEquipData == null || weaponEquipData.EquipType != data.EquipType)
                    {
                        ret = true;
                    }
                }
                break;
            default:
                // Armor, helm and accessories swap one for one and return false.
                SetEquipSlotItem(equipType, equipItemInfo);
                ReplaceItem(index, replaceEquipItemInfo);
                break;
        }
        return ret;
    }

    public EquipType GetEquipTypeByEquipItem(int equipId)
    {
        var data = GetEquipData(equipId);
        // Max also serves as the not-found value: missing data or an unlisted type stays Max and
        // logs an error.
        EquipType equipType = EquipType.Max;
        if (data != null)
        {
            switch (data.GetEquipType())
            {
                case EquipData.Type.Dagger:
                case EquipData.Type.Sword:
                case EquipData.Type.Spear:
                case EquipData.Type.Axe:
                case EquipData.Type.TwoHandedSword:
                case EquipData.Type.TwoHandedAxe:
                case EquipData.Type.TwoHandedNuckle:
                    equipType = EquipType.Weapon;
                    break;
                case EquipData.Type.Shield:
                    equipType = EquipType.Shield;
                    break;
                case EquipData.Type.Armor:
                    equipType = EquipType.Armor;
                    break;
                case EquipData.Type.Helm:
                    equipType = EquipType.Helm;
                    break;
                case EquipData.Type.AccessoryA:
                    equipType = EquipType.AccessoryA;
                    break;
                case EquipData.Type.AccessoryB:
                    equipType = EquipType.AccessoryB;
                    break;
                case EquipData.Type.Wand:
                    equipType = EquipType.Weapon;
                    break;
            }
        }

        if (equipType == EquipType.Max)
        {
            Debug.LogError("GetEquipTypeByEquipItem: invalid equipId = " + equipId);
        }
        return equipType;
    }

    public bool isTwoHandedWeapon(int equipId)
    {
        // Only the three two-handed types count; if GetEquipData gives null, the result is false.
        var data = GetEquipData(equipId);
        if (data != null)
        {
            switch (data.GetEquipType())
            {
                case EquipData.Type.TwoHandedSword:
                case EquipData.Type.TwoHandedAxe:
                case EquipData.Type.TwoHandedNuckle:
                    return true;
            }
        }
        return false;
    }

    // 出現武具リストを取得する
    public List<EquipData> CreateTreasureItemList(int stageId)
    {
        // Matches the rarity exactly, unlike CreateTreasureItemListByMaxRareLv, which takes every
        // level up to the given one.
        return CreateTreasureItemListByRareLv(stageDataStatus.GetData(stageId).ShopItemRareLv);
    }

    // 出現武具リストを取得する（レアリティ一致版）
    public List<EquipData> CreateTreasureItemListByRareLv(int rareLv)
    {
        List<EquipData> list = new List<EquipData>();

        foreach (var item in _EquipStatus.listEquip)
        {
            if (item.EquipRare == rareLv)
            {
                list.Add(item);
            }
        }

        return list;
    }

    // 1段階開放してみた版
    public void ShowCrystalTreasureBoxItem(int stageId)
    {
        var stageRareLv = stageDataStatus.GetData(stageId).ShopItemRareLv;

        // Uses one rarity above the stage, capped at 5: stage 3 gives 4 and stage 5 stays 5. The
        // list is indexed directly, so it must not be empty.
        var rareLv = Mathf.Min(stageRareLv + 1, 5);
        List<EquipData> list = CreateTreasureItemListByRareLv(rareLv);
        var equipData = list[UnityEngine.Random.Range(0, list.Count)];

        _EquipItemInfo = new EquipItemInfo(equipData, 0);
        _EquipItemInfo.SetInitPlusAtk();
        ShowItemImage();
    }
    
    /// <summary>
    /// Returns 1.0 for attribute 0 or when the weapon's attribute differs from the monster's.
    /// Otherwise it returns weaponPlusRate plus otherPlusRate for each other matching slot. For
    /// example, 1.5 and 0.1 with a matching shield and helm give 1.7.
    /// </summary>
    public float GetAttributePower(int monsterAtt, float weaponPlusRate, float otherPlusRate)
    {
        float rate = 1.0f;
        if (monsterAtt == 0)
        {
            return rate;
        }

        // 武器のスロットとの属性関係
        if (IsMatchAttribute(monsterAtt, EquipType.Weapon))
        {
            rate = weaponPlusRate;

            // 防具との相性分
            rate += IsMatchAttribute(monsterAtt, EquipType.Shield) ? otherPlusRate : 0.0f;
            rate += IsMatchAttribute(monsterAtt, EquipType.Armor) ? otherPlusRate : 0.0f;
            rate += IsMatchAttribute(monsterAtt, EquipType.Helm) ? otherPlusRate : 0.0f;
            rate += IsMatchAttribute(monsterAtt, EquipType.AccessoryA) ? otherPlusRate : 0.0f;
            rate += IsMatchAttribute(monsterAtt, EquipType.AccessoryB) ? otherPlusRate : 0.0f;
        }

        Debug.Log("GetAttributePower:" + rate);

        return rate;
    }

    private bool IsMatchAttribute(int attribute, EquipType type)
    {
        var info = GetEquipSlotItem(type);

        // Assumes that any equipped entry has non-null EquipData.
        return (info != null && info.EquipData.EquipAtt == attribute);
    }

    public string GetEquipAttributeStatusDesc(float weaponPlusRate, float otherPlusRate)
    {
        string ret = string.Empty;

        // 装備中の武器の場合
        EquipItemInfo equipItemInfo = GetEquipSlotItem(EquipType.Weapon);
        // Only a weapon with EquipAtt above 0 gets a description; otherwise the result is an empty
        // string.
        if (equipItemInfo != null && 0 < equipItemInfo.EquipData.EquipAtt)
        {
            string attName = string.Empty;
            // An attribute outside these four cases leaves attName empty.
            switch (equipItemInfo.EquipData.AttackAttribute)
            {
                case EquipData.AttributeType.Fire:      attName = StringData.Get(Str.EL_ATTR_FIRE);  break;
                case EquipData.AttributeType.Water:     attName = StringData.Get(Str.EL_ATTR_WATER);  break;
                case EquipData.AttributeType.Dragon:    attName = StringData.Get(Str.EL_ATTR_DRAGON);  break;
                case EquipData.AttributeType.Light:     attName = StringData.Get(Str.EL_ATTR_DARKNESS);  break;
            }

            // Passes the weapon's own attribute as the monster attribute, so the weapon always
            // matches. For example, 1.5 and 0.1 with a matching helm show 1.6.
            float power = GetAttributePower(equipItemInfo.EquipData.EquipAtt, weaponPlusRate, otherPlusRate);

            ret = string.Format(StringData.Get(Str.EL_FORMAT_ATTACK_DESC), attName, power);
        }

        return ret;
    }

    public bool IsResistPoison()
    {
        bool ret = false;
        // True if any equipped slot's data reports the resistance. Max is skipped because it is
        // the slot count, not a slot. The methods below repeat this scan for other ailments.
        foreach (EquipType e in Enum.GetValues(typeof(EquipType)))
        {
            if (e == EquipType.Max)
            {
                continue;
            }

            var equipItem = GetEquipSlotItem(e);

            ret |= (equipItem != null && equipItem.EquipData.IsResistPoison());
        }

        return ret;
    }
    public bool IsResistPalysis()
    {
        bool ret = false;
        foreach (EquipType e in Enum.GetValues(typeof(EquipType)))
        {
            if (e == EquipType.Max)
            {
                continue;
            }

            var equipItem = GetEquipSlotItem(e);

            // Every slot is scanned even after a match, because |= keeps earlier true results.
            ret |= (equipItem != null && equipItem.EquipData.IsResistParalysis());
        }

        return ret;
    }
    public bool IsResistBleed()
    {
        bool ret = false;
        foreach (EquipType e in Enum.GetValues(typeof(EquipType)))
        {
            if (e == EquipType.Max)
            {
                continue;
            }

            var equipItem = GetEquipSlotItem(e);

            ret |= (equipItem != null && equipItem.EquipData.IsResistBleed());
        }

        return ret;
    }
    public bool IsResistStone()
    {
        bool ret = false;
        foreach (EquipType e in Enum.GetValues(typeof(EquipType)))
        {
            if (e == EquipType.Max)
            {
                continue;
            }

            var equipItem = GetEquipSlotItem(e);

            // Empty slots count as not resisting.
            ret |= (equipItem != null && equipItem.EquipData.IsResistStone());
        }

        return ret;
    }
    public bool IsResistCurse()
    {
        bool ret = false;
        foreach (EquipType e in Enum.GetValues(typeof(EquipType)))
        {
            if (e == EquipType.Max)
            {
                continue;
            }

            var equipItem = GetEquipSlotItem(e);

            ret |= (equipItem != null && equipItem.EquipData.IsResistCurse());
        }

        return ret;
    }

    public void ShowEquipAccessory(int stageId)
    {
        EquipData _EquipData = new EquipData();

        List<EquipData> list = CreateTreasureItemList(stageId);

        List<EquipData> accessoryList = new List<EquipData>();

        int accessoryStart = 240;
        int accessoryEnd = 273;
        foreach (var item in list)
        {
            // Keeps only stage-rarity items with ids between accessoryStart and accessoryEnd,
            // inclusive at both ends; with no match, the default EquipData is shown.
            if (accessoryStart <= item.EquipID && item.EquipID <= accessoryEnd)
            {
                accessoryList.Add(item);
            }
        }
        
        int count = accessoryList.Count;
        if (0 < count)
        {
            _EquipData = accessoryList[UnityEngine.Random.Range(0, count)];
        }

        // Unlike ShowEquip, this path does not call SetInitPlusAtk.
        _EquipItemInfo = new EquipItemInfo(_EquipData, 0);
        ShowItemImage();
    }

    //------------------------------------------------
    // 出現武具リストを取得する（レアリティ上限を指定して取得する）
    // １段階開放機能を入れるために
    // rareLvが2の場合、レア1、レア2の武具リストが結果として返ってくる
    public List<EquipData> CreateTreasureItemListByMaxRareLv(int rareLv)
    {
        List<EquipData> list = new List<EquipData>();

        foreach (var item in _EquipStatus.listEquip)
        {
            if (item.EquipRare <= rareLv)
            {
                list.Add(item);
            }
        }

        return list;
    }

    //------------------------------------------------

    public void ShowEquipByRareLv(int rareLv)
    {
        // Same flow as ShowEquip, but the exact rarity is passed in directly instead of read from
        // stage data.
        EquipData _EquipData = new EquipData();

        List<EquipData> list = CreateTreasureItemListByRareLv(rareLv);
        int count = list.Count;

        if (0 < count)
        {
            _EquipData = list[UnityEngine.Random.Range(0, count)];
        }

        _EquipItemInfo = new EquipItemInfo(_EquipData, 0);
        _EquipItemInfo.SetInitPlusAtk();
        ShowItemImage();

        Debug.Log(_EquipData.EquipID + "," + _EquipData.EquipImage);
    }

    //------------------------------------------------

    public float GetSumSkillKillPercent()
    {
        float ret = 0.0f;

        // Sums EquipKill over equipped slots, skipping empty slots and entries without data; for
        // example, 5 and 10 give 15.
        foreach (var item in this.ListEquip)
        {
            if (item != null)
            {
                if (item.EquipData != null)
                {
                    ret += item.EquipData.EquipKill;
                }
            }
        }

        return ret;
    }

    public float GetSumSkillDebuffPercent()
    {
        float ret = 0.0f;

        // Uses the same summing rule for EquipDebuff.
        foreach (var item in this.ListEquip)
        {
            if (item != null)
            {
                if (item.EquipData != null)
                {
                    ret += item.EquipData.EquipDebuff;
                }
            }
        }

        return ret;
    }

    public float GetSumSkillStunPercent()
    {
        float ret = 0.0f;

        // Uses the same summing rule for EquipStun.
        foreach (var item in this.ListEquip)
        {
            if (item != null)
            {
                if (item.EquipData != null)
                {
                    ret += item.EquipData.EquipStun;
                }
            }
        }

        return ret;
    }

    //------------------------------------------------
    public enum EquipType
    {
        /// <summary>
        /// This order sets both the listEquip index and the position in the stored equip string.
        /// Max is the slot count and also the not-found value.
        /// </summary>
        Weapon,
        Shield,
        Armor,
        Helm,
        AccessoryA,
        AccessoryB,
        Max
    }
}
