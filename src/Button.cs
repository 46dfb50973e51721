/*
 * Runs the menu buttons of the field screen and keeps one of the item, equipment, status, warp,
 * stone-add and skill windows open at a time. Each click handler plays the push sound, toggles or
 * forces its own window, closes the others, and then swaps the item and status button sprites
 * between their normal icon and a cancel icon loaded from Resources to match whether a window is
 * now open. When the item or equipment view closes, shop mode ends and control passes either to
 * the clear window or, for item and equipment replacement, to the TresureEvent on the same
 * GameObject. Start must run before any handler, because it fetches the sound manager that every
 * handler uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class Button : MonoBehaviour
{
    public Text MainText;

    /// <summary>
    /// Button labels, filled from StringData whenever a window opens, so they follow the current
    /// language.
    /// </summary>
    public Text SkillButtonText;
    public Text ItemUseButtonText;
    public Text DisposeButtonText;
    public Text CancelButtonText;
    public Text EquipButtonText;
    public Text EquipDisposeButtonText;
    public Text GrowTypeButtonText;

    /// <summary>
    /// Message text of each window; ItemMainText and EquipMainText get the item description and the
    /// drop confirmation prompt.
    /// </summary>
    public Text SkillMainText;
    public Text StatusMainText;
    public Text ItemMainText;
    public Text EquipMainText;
    public Text WarpMainText;
    
    public Text ItemConfirmButton_LText;
    public Text ItemConfirmButton_RText;
    public Text EquipConfirmButton_LText;
    public Text EquipConfirmButton_RText;

    public GameObject CardScreen;
    public GameObject ItemButton;
    public GameObject StatusButton;
    public GameObject SkillButton;
    public GameObject ItemUseButton;
    public GameObject DisposeButton;
    public GameObject CancelButton;
    public GameObject EquipButton;
    public GameObject EquipDisposeButton;
    public GameObject NormalButton_L, NormalButton_R;
    public GameObject RandomButton_L, RandomButton_R;
    public GameObject TresureButton_L, TresureButton_R;
    /// <summary>
    /// Yes/no pairs shown only while a drop is being confirmed; opening a list hides them again.
    /// </summary>
    public GameObject ItemConfirmButton_L, ItemConfirmButton_R;
    public GameObject EquipConfirmButton_L, EquipConfirmButton_R;

    public GameObject GrowTypeButton;
    
    /// <summary>
    /// Tabs that switch between the item list and the equipment list, handled by
    /// ChangeWindowButton1Click and ChangeWindowButton2Click.
    /// </summary>
    public GameObject ItemChangeButton1, ItemChangeButton2;

    public NormalEvent _NormalEvent;

    public WarpWindowController _WarpWindowController;

    public StoneAddController _StoneAddController;
    
    public ClearWindowController _ClearWindowController;

    /// <summary>
    /// Assigned in Start and null before it, so no handler may run earlier.
    /// </summary>
    SoundManager soundManager;
    
    /// <summary>
    /// Resources folder prefix: sprites load as imagePath plus a name, for example
    /// "Images/Button/Cancelbutton".
    /// </summary>
    string imagePath = "Images/Button/";

    /// <summary>
    /// EnableButton uses these two colors to tint the label of a button it enables or disables.
    /// </summary>
    [SerializeField]
    public Color colorButtonTextEnable = Color.white;

    [SerializeField]
    public Color colorButtonTextDisable = Color.gray;

    public void ItemButtonClick()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // While the equipment window is open, the item button closes everything instead of
        // toggling, so it acts as cancel for either list.
        if (!_NormalEvent.EquipWindow.activeSelf)
        {
            // Toggles the window: open becomes closed and closed becomes open.
            _NormalEvent.ItemWindow.SetActive(!_NormalEvent.ItemWindow.activeSelf == true);
        }
        else
        {
            _NormalEvent.ItemWindow.SetActive(false);
        }
        // The other windows are closed only after the item window's new state is decided, so the
        // activeSelf test below sees the result of the toggle.
        _NormalEvent.EquipWindow.SetActive(false);
        _NormalEvent.StatusWindow.SetActive(false);
        _WarpWindowController.WarpWindow.SetActive(false);
        _StoneAddController.StoneAddWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);

        ItemUseButton.SetActive(true);
        DisposeButton.SetActive(true);
        ItemUseButton.SetActive(true);

        // Clears any drop confirmation still pending from an earlier visit.
        ItemConfirmButton_L.SetActive(false);
        ItemConfirmButton_R.SetActive(false);
        
        // The cancel button's label is set to the drop text here.
        ItemUseButtonText.text = StringData.Get(Str.B_BUTTON_ITEM_USE);
        CancelButtonText.text = StringData.Get(Str.B_BUTTON_ITEM_DROP);

        _NormalEvent.ItemMessageWindow.SetActive(true);
        ItemMainText.text = StringData.Get(Str.B_BUTTON_ITEM_DESC);

        var itemWindowController = _NormalEvent.ItemWindow.GetComponent<ItemWindowController>();
        var equipWindowController = _NormalEvent.EquipWindow.GetComponent<EquipWindowController>();
        // The item tab is shown by default; the blacksmith branch hides it again.
        ItemChangeButton1.SetActive(true);
        if (_NormalEvent.ItemWindow.activeSelf)
        {
            ItemButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + "Cancelbutton");
            StatusButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + "Statusbutton");
            itemWindowController.UpdateItemList();
            // Both cursors go back to their start so that a reopened list does not keep an old
            // selection.
            itemWindowController.ResetSelectCursor(true);
            equipWindowController.ResetSelectCursor(true);
            
            //if blacksmith
            if (equipWindowController.IsBlacksmith)
            {
                // At a blacksmith only equipment is listed, so the item window just opened is
                // swapped for the equipment window and the equipment actions are shown.
                _NormalEvent.ItemWindow.SetActive(false);
                _NormalEvent.EquipWindow.SetActive(true);
                equipWindowController.UpdateItemList();
                
                ItemChangeButton1.SetActive(false);
                
                EquipButton.SetActive(true);
                EquipDisposeButton.SetActive(true);
            }
            // The tutorial advances only when the list was opened, not when it was closed.
            if (TutorialController.GetInstance().IsInTutorial())
            {
                TutorialController.GetInstance().PlayNext();
            }
        }
        else
        {
            // Closing the list ends shop mode in both controllers and restores the normal item
            // icon.
            _NormalEvent.ItemWindow.GetComponent<ItemWindowController>().IsShop = false;
            _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().IsShop = false;
            ItemButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + "Itembutton");
            
            // The clear window takes priority; only without it does the treasure event get a turn.
            if (_ClearWindowController.IsActive())
            {
                _ClearWindowController.OnCloseItemWindow();
            }
            else
            {
                // Reads the pending event type from the TresureEvent on this same GameObject; only
                // the two replace cases call CheckItemSlotAndGetTreasure again after the list
                // closes, and every other type does nothing here.
                switch (this.GetComponent<TresureEvent>()._eventType)
                {
                    case TresureEvent.EventType.ItemReplace:
                    case TresureEvent.EventType.EquipReplace:
                        this.GetComponent<TresureEvent>().CheckItemSlotAndGetTreasure();
                        break;
                        
                    default: 
                        break;
                }
            }
        }
    }

    public void ChangeWindowButton1Click()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Unlike the main item button, this tab always opens the item window and never toggles it.
        _NormalEvent.ItemWindow.SetActive(true);
        _NormalEvent.EquipWindow.SetActive(false);
        _NormalEvent.StatusWindow.SetActive(false);
        _WarpWindowController.WarpWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);

        ItemUseButton.SetActive(true);
        DisposeButton.SetActive(true);
        ItemConfirmButton_L.SetActive(false);
        ItemConfirmButton_R.SetActive(false);
        
        ItemMainText.text = StringData.Get(Str.B_BUTTON_ITEM_DESC);
        // Refreshes the action labels through ItemWindowController rather than setting them here.
        _NormalEvent.ItemWindow.GetComponent<ItemWindowController>().UpdateButtonText();
        
        if (_NormalEvent.ItemWindow.activeSelf)
        {
            ItemButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + "Cancelbutton");
            StatusButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + "Statusbutton");
        }
        else
        {
            ItemButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + "Cancelbutton");
        }
    }

    public void ChangeWindowButton2Click()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        _NormalEvent.ItemWindow.SetActive(false);
        // Toggles the equipment window, and the item window is always closed, so clicking this tab
        // while equipment is shown closes both lists.
        _NormalEvent.EquipWindow.SetActive(!_NormalEvent.EquipWindow.activeSelf == true);
        EquipButton.SetActive(true);
        EquipDisposeButton.SetActive(true);

        _NormalEvent.StatusWindow.SetActive(false);
        _WarpWindowController.WarpWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);

        // Item-only actions are hidden because the equipment actions take their place.
        ItemUseButton.SetActive(false);
        DisposeButton.SetActive(false);

        EquipConfirmButton_L.SetActive(false);
        EquipConfirmButton_R.SetActive(false);
        
        EquipButtonText.text = StringData.Get(Str.B_BUTTON_ITEM_EQUIP);
        EquipDisposeButtonText.text = StringData.Get(Str.B_BUTTON_ITEM_DROP);
        if (_NormalEvent.EquipWindow.activeSelf)
        {
            ItemButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + "Cancelbutton");
            StatusButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + "Statusbutton");
            // Cancel and item use are hidden once more after the list opens, and the list is
            // rebuilt before it is seen.
            CancelButton.SetActive(false);
            ItemUseButton.SetActive(false);
            _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().UpdateItemList();
            if (TutorialController.GetInstance().IsInTutorial())
            {
                TutorialController.GetInstance().PlayNext();
            }
        }
        else
        {
            // The tab closed the equip window and every other window is closed, so as in
            // ItemButtonClick shop mode ends and the item button gets its normal icon back.
            _NormalEvent.ItemWindow.GetComponent<ItemWindowController>().IsShop = false;
            _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().IsShop = false;
            ItemButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + "Itembutton");
        }
    }

    public void StatusButtonClick()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Shop mode ends on every status click, whether the window opens or closes.
        _NormalEvent.ItemWindow.GetComponent<ItemWindowController>().IsShop = false;
        _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().IsShop = false;
        GrowTypeButton.SetActive(true);
        // Toggles the status window; the item, equipment, warp and skill windows are then closed.
        _NormalEvent.StatusWindow.SetActive(!_NormalEvent.StatusWindow.activeSelf == true);

        _NormalEvent.ItemWindow.SetActive(false);
        _NormalEvent.EquipWindow.SetActive(false);
        
        _WarpWindowController.WarpWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);
        
        SkillButton.SetActive(false);

        _NormalEvent.StatusMessageWindow.SetActive(true);
        GrowTypeButtonText.text = StringData.Get(Str.B_BUTTON_CHANGE_CLASS_TYPE);
        // While status is open, its own button shows the cancel icon and the item button gets its
        // normal icon back.
        if (_NormalEvent.StatusWindow.activeSelf)
        {
            StatusButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + "Cancelbutton");
            ItemButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + "Itembutton");
            
            CancelButton.SetActive(false);
            ItemUseButton.SetActive(false);
        }
        else
        {
            StatusButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + "Statusbutton");
        }
    }

    /// <summary>
    /// 閉じるボタン.
    /// </summary>
    public void CloseButtonClick()
    {
        // Closes every window, including the shop, hides the skill and cancel buttons and restores
        // both icons, whatever was open before.
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        _NormalEvent.ItemWindow.SetActive(false);
        _NormalEvent.EquipWindow.SetActive(false);
        _NormalEvent.StatusWindow.SetActive(false);
        _WarpWindowController.WarpWindow.SetActive(false);
        _StoneAddController.StoneAddWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);
        
        _NormalEvent.ShopWindow.SetActive(false);
        
        SkillButton.SetActive(false);
        CancelButton.SetActive(false);

        ItemButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + "Itembutton");
        StatusButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + "Statusbutton");
    }

    public void ItemFinalConfirm()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Shows the yes/no pair and writes the drop prompt into ItemMainText through the
        // NormalEvent singleton's SetMessageWithEffect; the pair stays visible until
        // DeleteItemConfirmButton runs or the item list is reopened.
        ItemConfirmButton_L.SetActive(true);
        ItemConfirmButton_R.SetActive(true);
        ItemConfirmButton_LText.text = StringData.Get(Str.B_BUTTON_YES);
        ItemConfirmButton_RText.text = StringData.Get(Str.B_BUTTON_NO);
        NormalEvent.GetInstance().SetMessageWithEffect(StringData.Get(Str.B_DIALOG_DROP_ITEM), ItemMainText);
    }

    public void EquipFinalConfirm()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // The equipment counterpart of ItemFinalConfirm, with the same drop prompt but written
        // into EquipMainText.
        EquipConfirmButton_L.SetActive(true);
        EquipConfirmButton_R.SetActive(true);
        EquipConfirmButton_LText.text = StringData.Get(Str.B_BUTTON_YES);
        EquipConfirmButton_RText.text = StringData.Get(Str.B_BUTTON_NO);
        NormalEvent.GetInstance().SetMessageWithEffect(StringData.Get(Str.B_DIALOG_DROP_ITEM), EquipMainText);
    }

    public void DeleteItemConfirmButton()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Hides only the yes/no pair; the prompt text and the windows stay as they are.
        ItemConfirmButton_L.SetActive(false);
        ItemConfirmButton_R.SetActive(false);
    }

    public void DeleteEquipConfirmButton()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Hides only the equipment yes/no pair, in the same way as DeleteItemConfirmButton.
        EquipConfirmButton_L.SetActive(false);
        EquipConfirmButton_R.SetActive(false);
    }
    void Start()
    {
        soundManager = SoundManager.GetInstance();
        // Both windows start hidden, so the first ItemButtonClick or StatusButtonClick toggles
        // them open.
        _NormalEvent.ItemWindow.SetActive(false);
        _NormalEvent.StatusWindow.SetActive(false);
    }

    void Update()
    {
    }

    /// <summary>
    /// ボタンの有効/無効を切り替える.
    /// </summary>
    public void EnableButton(GameObject buttonObject, bool isEnable)
    {
        // The UI Button is named by its full type name because this class is itself named Button.
        // If it is missing, nothing changes; if only the child Text is missing, interactable still
        // changes and an error is logged.
        var button = buttonObject.GetComponent<UnityEngine.UI.Button>();
        if (button != null)
        {
            button.interactable = isEnable;
            var text = buttonObject.transform.GetComponentInChildren<Text>();
            if (text != null)
            {
                // Tints the first child Text found, so a button with several labels changes only
                // one of them.
                text.color = (isEnable) ? colorButtonTextEnable : colorButtonTextDisable;
            }
            else
            {
                Debug.LogError("EnableButton: text not found " + buttonObject.name);
            }
        }
        else
        {
            Debug.LogError("EnableButton: button not found " + buttonObject.name);
        }
    }
}
