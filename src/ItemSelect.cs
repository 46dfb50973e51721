/*
 * Makes an item slot image clickable. At Start it attaches a pointer-click trigger to the slot.
 * Each click plays the button sound, then passes the slot object and its item id to the item
 * window, or to the shop when no item window is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemSelect : MonoBehaviour
{
    [SerializeField]
    private ItemWindowController itemWindowController;
    [SerializeField]
    private ShopEvent shopEvent;

    public int ItemId { get; set; }
    public int ItemIndex { get; set; }

    private SoundManager soundManager;

    // Use this for initialization
    private void Start()
    {
        EventTrigger eventTrigger = this.gameObject.AddComponent<EventTrigger> ();
        // クリック時の設定
        EventTrigger.Entry entry = new EventTrigger.Entry(){
            eventID = EventTriggerType.PointerClick
        };
        entry.callback.AddListener((data) => OnClickImage ());
        eventTrigger.triggers.Add (entry);
        
        this.soundManager = SoundManager.GetInstance();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void OnClickImage ()
    {
        this.soundManager.PlaySE(SoundManager.SE.ButtonPush);

            // Id 0 marks an empty slot, as ItemWindowController.UpdateItemList writes it, so a
            // click on an empty slot only plays the sound.
            if (this.ItemId > 0) {
                if (this.itemWindowController != null) {
                    this.itemWindowController.OnClickItem (this.gameObject, this.ItemId);
                } else {
                    this.shopEvent.OnClickItem (this.gameObject, this.ItemId);
                }
            }
    }
}
