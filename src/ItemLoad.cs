/*
 * Keeps the player's consumable inventory as a list of item ids and stores it as one
 * comma-separated string in PreviewLabs.PlayerPrefs. Awake runs Load, and AddItem (when there is
 * room) and DropItem save immediately. ShowItem picks a random item at or below the stage's rarity
 * into _ItemData and sets the icon, and GetItem then adds that id. Backup and Restore keep one
 * snapshot under a suffixed key.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class ItemLoad : MonoBehaviour
{
    // アイテムデータベース
    public ItemData _ItemData;
    public ItemStatus _ItemStatus;

    // アイテムアイコン
    public GameObject Item;

    [SerializeField]
    private StageDataStatus stageDataStatus;

    // 所持アイテム関連
    const string KEY_ITEM_DATALIST = "ItemLoad.DataList";
    const string BACKUP_SUFFIX = "Backup";

    // アイテム画像パス
    string imagePath = "Images/Item/";
    public string ImagePath { get { return imagePath; } }

    // 最大所持数
    [SerializeField]
    int maxItemCount = 30;
    public int MaxItemCount{ get { return maxItemCount; } }

    // 所持アイテム
    List<int> listItem = new List<int>();
    /// <summary>
    /// Returns the list object itself, so edits made through it are not saved; each carried item is
    /// one entry, and duplicate ids are allowed.
    /// </summary>
    public List<int> ListItem{ get { return listItem; } }

    public void ShowItem(int stageId)
    {
        // Default record used when no database item qualifies, so ShowItemImage always has an
        // object to read.
        _ItemData = new ItemData();

        List<ItemData> list = CreateTreasureItemList(stageId);
        int count = list.Count;

        if (0 < count)
        {
            _ItemData = list[UnityEngine.Random.Range(0, count)];
        }

        ShowItemImage();

        Debug.Log(_ItemData.ItemID + "," + _ItemData.ItemImage);
    }

    void ShowItemImage()
    {
        Item.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + _ItemData.ItemImage);
    }

    public void ShowItemForBattleEnd(int itemId)
    {
        // Shows a specific item by id instead of a random pick; GetItem can then add it.
        _ItemData = _ItemStatus.GetItemData(itemId);

        ShowItemImage();
    }

	void Awake () {
		Load ();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {	
	}

    public bool IsCanAddItem()
    {
        return listItem.Count < maxItemCount;
    }

    /// <summary>
    /// Adds and saves only below maxItemCount; on a full inventory it returns false and nothing
    /// changes.
    /// </summary>
    public bool AddItem(int itemId)
    {
        bool isSuccess = false;

        if (IsCanAddItem())
        {
            listItem.Add(itemId);
            isSuccess = true;
            Save();
        }

        return isSuccess;
    }

    public void GetItem()
    {
        AddItem(_ItemData.ItemID);
    }

    public void DropItem(int index)
    {
        listItem.RemoveAt(index);
        Save();
    }

    public void Save(bool isFlush = false)
    {
        PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_DATALIST, GetStringByIntList(listItem));
        if (isFlush)
        {
            PreviewLabs.PlayerPrefs.Save();
            Debug.Log("ItemLoad.Save: isFlush = " + isFlush);
        }
    }

    /// <summary>
    /// Snapshots only while the backup string is empty, so the first snapshot holds until Restore
    /// clears it.
    /// </summary>
    public void Backup()
    {
        string backup = PreviewLabs.PlayerPrefs.GetString(KEY_ITEM_DATALIST + BACKUP_SUFFIX, string.Empty);
        if (backup.Length == 0)
        {
            PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_DATALIST + BACKUP_SUFFIX, GetStringByIntList(listItem));
        }
    }

    public void Restore()
    {
        // Without the backup key in PreviewLabs, the backup is read from UnityEngine.PlayerPrefs,
        // the same fallback Load uses. In both cases only the stored string changes, not listItem.
        if(!PreviewLabs.PlayerPrefs.HasKey(KEY_ITEM_DATALIST + BACKUP_SUFFIX))
        {
            PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_DATALIST, UnityEngine.PlayerPrefs.GetString(KEY_ITEM_DATALIST + BACKUP_SUFFIX));
        }
        else
        {
            PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_DATALIST, PreviewLabs.PlayerPrefs.GetString(KEY_ITEM_DATALIST + BACKUP_SUFFIX));
        }
        PreviewLabs.PlayerPrefs.SetString(KEY_ITEM_DATALIST + BACKUP_SUFFIX, string.Empty);
    }

    public void SetTutorialItem()
    {
        // The inventory becomes a single entry with id 1.
        SetIntListByString(listItem, "1");
        Save();
    }

    public void Load()
    {
        string data = string.Empty;
        bool isSaveForInit = false;
        // When the PreviewLabs store lacks the key, the UnityEngine.PlayerPrefs value is used, or
        // an empty string if that is absent. It is saved back so the key exists on the next Load.
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_ITEM_DATALIST))
        {
            data = UnityEngine.PlayerPrefs.GetString(KEY_ITEM_DATALIST, string.Empty);
            isSaveForInit = true;
        } 
        else 
        {
            data = PreviewLabs.PlayerPrefs.GetString(KEY_ITEM_DATALIST, string.Empty);
        }

        SetIntListByString(listItem, data);

        if (isSaveForInit)
        {
            Save();
        }
    }

    IEnumerator AddRandomItemForTest()
    {
        // Waits for the database to fill, then makes maxItemCount random add attempts, which stop
        // adding once the inventory is full.
        yield return new WaitUntil(() => 0 < _ItemStatus.listItem.Count);

        for (int i = 0; i < maxItemCount; i++)
        {
            int index = UnityEngine.Random.Range(0, _ItemStatus.listItem.Count);
            AddItem(_ItemStatus.listItem[index].ItemID);
        }
    }

    //------------------------------------------
    public static string GetStringByIntList(List<int> list)
    {
        // Joins ids with commas, e.g. [3,3,7] gives "3,3,7"; an empty list gives an empty string.
        string str = string.Empty;

        foreach(int n in list)
        {
            if (0 < str.Length)
                str += ",";

            str += n.ToString();
        }

        return str;
    }

    public static void SetIntListByString(List<int> list, string data)
    {
        // Clears first, then skips empty pieces, so "" gives an empty list and "1,,2" gives [1,2].
        // Text that is not a number makes int.Parse throw.
        list.Clear();

        string[] strSplit = data.Split(',');
        foreach (string str in strSplit)
        {
            if (0 < str.Length)
            {
                list.Add(int.Parse(str));
            }
        }
    }

    //------------------------------------------
    // 出現アイテムリストを取得する
    public List<ItemData> CreateTreasureItemList(int stageId)
    {
		var rareLv =  stageDataStatus.GetData(stageId).ShopItemRareLv;
		
		List<ItemData> list = new List<ItemData>();
		
		foreach(var item in _ItemStatus.listItem) {
            // Takes every item at or below the stage's rarity, e.g. level 2 takes rarity 1 and 2
            // items, unlike the exact match in EquipLoad.CreateTreasureItemListByRareLv.
            if (item.ItemRare <= rareLv)
            {
                list.Add(item);
            }
		}
		
		return list;

    }
}
