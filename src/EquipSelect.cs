/*
 * Makes an equipment or item slot image clickable: Start adds an EventTrigger whose PointerClick
 * entry calls OnClickImage, and it caches the sound manager. A click plays the button sound and
 * passes the slot's GameObject and ItemInfo to the equip window controller when one is assigned,
 * or to the shop event otherwise. Equip slots forward every click, even with no item; item slots
 * forward only when ItemInfo is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class EquipSelect : MonoBehaviour {
    public enum Type {
        EquipSlot,                    // 装備
        ItemSlot,                  // アイテム
    }
    [SerializeField]
    private EquipWindowController equipWindowController;
    [SerializeField]
    private ShopEvent             shopEvent;
    SoundManager                 soundManager;
  
    public int ItemIndex {
        get;
        set;
    }

    public Type SlotType {
        get;
        set;
    }

    public EquipItemInfo ItemInfo;



    void Start()
    {
        // 対象オブジェクトの追加
        var trigger = gameObject.AddComponent<EventTrigger>();

        // イベントの登録(Entry:目的のイベント, Delegate:処理内容)
        var entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        entry.callback.AddListener((eventData) =>
        {
            // クリック時に実行する処理
            OnClickImage();
        });

        trigger.triggers.Add(entry); // トリガーに設定したイベントを登録


        this.soundManager = SoundManager.GetInstance();
    }

    void Update()
    {

    }

    public void OnClickImage() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        if ((SlotType == Type.EquipSlot) || (ItemInfo != null)) {
            if (this.equipWindowController != null) {
                equipWindowController.OnClickItem(this.gameObject, ItemInfo);
            }
            else {
                this.shopEvent.OnClickEquip(this.gameObject, ItemInfo);
            }

        }
    }

}
