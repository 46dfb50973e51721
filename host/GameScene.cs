using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GameScene: the logic roots, the game canvas (field, status bar, cards, windows, bottom
/// buttons, then the panels that block what lies below them), the dialog canvas, the fade, the prefabs.
/// </summary>
public partial class SceneBuilder
{
    /// <summary>PlayerStatus fields shown on the status bar; its other fields go in the status window.</summary>
    private static readonly string[] StatusBarFields =
    {
        "playerStatusBG", "nameText", "lvText", "hpRatio", "hpmax", "maxHpText", "expText", "goldText", "cristalText",
        "meterText", "stagename", "turnCount", "MeterGauge", "playerHpGauge", "playerExpGauge", "statustext",
        "textStatusUpInfo",
    };

    private void BuildGame()
    {
        // Objects from Keepers() are activated first of all, ahead of the tables, at the Activate
        // call near the end.
        List<GameObject> order = Keepers();
        GameObject tables = Make("GameTables", null);
        Add<MonsterStatus>(tables);
        Add<SkillLoad>(tables);
        Add<CardLoad>(tables);
        Add<StageDataStatus>(tables);
        Add<GrowthTypeStatus>(tables);
        Add<EquipStatus>(tables);
        Add<ItemStatus>(tables);
        Add<EquipLoad>(tables);
        Add<ItemLoad>(tables);
        Add<Purchaser>(tables);
        GameObject data = Make("GameData", null);
        Add<PlayerData>(data);
        // Start runs in hierarchy order: the events, then PlayerStatus and NormalEvent, then the cards.
        GameObject events = Make("EventManager", null);
        Add<RandomEvent>(events);
        Add<ShopEvent>(events);
        Add<TresureEvent>(events);
        Add<Button>(events);
        GameObject manager = Make("GameEventManager", null);
        Add<PlayerStatus>(manager);
        // A Color field left unset is transparent, so the damage flash needs its colour set here.
        Set(Add<BattleEvent>(manager), "colorDamageFlash", Color.red);
        // The scene's first-strike percent (the field defaults to 0, which would make a first strike impossible).
        Set(manager.GetComponent<BattleEvent>(), "MonsterFirstStrikePercent", 30);
        Add<NormalEvent>(manager);
        GameObject game = Make("GameManager", null);
        game.tag = "GameManager";
        Add<TutorialController>(game);
        Add<CardAction>(game, true);
        Add<CardManager>(game);

        GameObject canvas = Named("CanvasGame", null, false);
        // Portrait reference size: canvas units in drag commands and positions are measured
        // against 1080 by 1920.
        canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080f, 1920f);
        Named("BackGround", canvas);
        GameObject field = Named("Field", canvas, false);
        Named("Animations", field, false);
        Add<UIUpDate>(Make("UIUpDate", field));
        // The monster image lies inside its mask: hiding the mask at a battle's end hides the monster.
        Named("MonsterMask", field, false);
        GameObject bar = Named("StatusBar", canvas, false);
        string[] icons = { "iconConfuse", "iconBleed", "iconPoison", "iconParalysis", "iconStone", "iconDeadCurse" };
        // The loop index is ShowHelp's argument, so the icon order fixes the help shown: 0 is
        // iconConfuse and 5 is iconDeadCurse.
        for (int i = 0; i < icons.Length; i++)
        {
            Btn(bar, icons[i], null, "BadStatusHelpController.ShowHelp:" + i);
        }
        Named("MainMessageWindow", canvas);
        GameObject cardArea = Named("CardArea", canvas, false);
        GameObject cards = Named("Cards", cardArea, false);
        GameObject cardScreen = Named("CardScreen", cardArea);
        for (int i = 0; i < 5; i++)
        {
            Make("CardBack" + i, cardScreen).AddComponent<Image>();
        }
        // CardScreen stops taps on everything under Cards, but not on the CardBack images, which
        // lie under CardScreen itself.
        Blocking.Area[cardScreen] = Blocking.Over(cards);

        GameObject skill = Named("SkillWindow", canvas);
        Named("SkillMessageWindow", skill);
        Btn(skill, "SkillUseButton", "SkillUseButtonText", "BattleEvent.OnCkickUseSkill");
        Btn(skill, "SkillCancelButton", "SkillCancelButtonText", "Button.CloseButtonClick");
        GridWindow<ItemWindowController, ItemSelect>("Item", "itemWindowController");
        // named["ItemWindow"] exists only after GridWindow has made it, so this line must follow
        // that call.
        Named("ItemMessageWindow", named["ItemWindow"]);
        GridWindow<EquipWindowController, EquipSelect>("Equip", "equipWindowController");
        GameObject status = Named("StatusWindow", canvas);
        Named("StatusMessageWindow", status);
        Btn(status, "GrowTypeButton", "GrowTypeButtonText", "PlayerData.ChengeGrowthTypeToNext");
        ShopWindow();
        WarpWindow();

        GameObject menu = Named("MenuButtons", canvas, false);
        Btn(menu, "ItemButton", null, "Button.ItemButtonClick").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Button/Itembutton");
        Btn(menu, "StatusButton", null, "Button.StatusButtonClick").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Button/Statusbutton");
        GameObject bottom = Named("BottomButtons", canvas, false);
        Btn(bottom, "NormalButton_L", "NormalButton_LText", "NormalEvent.AdvanceEvent");
        Btn(bottom, "NormalButton_R", "NormalButton_RText", "WarpWindowController.WarpMode");
        Btn(bottom, "BattleButton_L", "BattleButton_LText", "BattleEvent.SkillMode");
        Btn(bottom, "BattleButton_R", "BattleButton_RText", "BattleEvent.EscapeMode");
        Btn(bottom, "RandomButton_L", "RandomButton_LText", "RandomEvent.RandomEvent_L");
        Btn(bottom, "RandomButton_R", "RandomButton_RText", "RandomEvent.RandomEvent_R");
        Btn(bottom, "TresureButton_L", "TresureButton_LText", "TresureEvent.TresureInspectClick");
        Btn(bottom, "TresureButton_R", "TresureButton_RText", "TresureEvent.TresureIgnore");
        Btn(bottom, "TrapButton_L", "TrapButton_LText", "TresureEvent.TresureEventButton_L");
        Btn(bottom, "TrapButton_R", "TrapButton_RText", "TresureEvent.TresureEventButton_R");
        Btn(bottom, "ItemGetButton", "ItemGetButtonText", "TresureEvent.TreasureGet");
        Btn(bottom, "TresureCancelButton", "TresureCancelButtonText", "TresureEvent.TresureIgnore");
        Btn(bottom, "ShopButton_L", "ShopButton_LText", "ShopEvent.ShopMode");
        Btn(bottom, "ShopButton_R", "ShopButton_RText", "ShopEvent.IgnoreMode");
        // The treasure's get and cancel buttons stand over the bottom-left and bottom-right buttons.
        string[] kinds = { "Normal", "Battle", "Random", "Tresure", "Trap", "Shop" };
        // Both areas look buttons up by name, so all twelve left and right buttons must be made
        // before these lines.
        Blocking.Area[named["ItemGetButton"]] = Blocking.Over(kinds.Select(k => named[k + "Button_L"]).ToArray());
        Blocking.Area[named["TresureCancelButton"]] = Blocking.Over(kinds.Select(k => named[k + "Button_R"]).ToArray());
        GameObject buttonScreen = Named("ButtonScreen", bottom);
        // Before covers only the siblings made earlier under BottomButtons; a bottom button added
        // after ButtonScreen would stay tappable.
        Blocking.Area[buttonScreen] = Blocking.Before(buttonScreen);

        // A clear colour still takes hits: while the panel is active it blocks every object drawn
        // before it.
        Blocker("ToutchCancelPanel", canvas).GetComponent<Image>().color = Color.clear;
        // Above the touch panel: the tutorial shows it while input is still disabled (OnMonsterAttack → MonsterAttackDescription).
        Btn(canvas, "ButtonNextMessage", "textButtonNextMessage", "BattleEvent.OnClickNextMessage");
        GameObject fadeWindow = Blocker("FadeWindow", canvas);
        // Blocking skips FadeWindow while its alpha is 0, so the fade blocks taps only while it is
        // visible.
        fadeWindow.GetComponent<Image>().color = Color.clear;
        Add<FadeWindowController>(fadeWindow);
        ModalWindows(canvas);
        // The ad lock screens of the Japan result and of the challenge exit show while their windows are hidden.
        foreach (System.Type t in new[] { typeof(ClearWindowJpController), typeof(WarpWindowController) })
        {
            // Both controllers own a child named lockScreenForPurchase, keyed by (controller,
            // field). It sits on the canvas rather than inside the window, so it can show while
            // the window is hidden.
            own[(Find(t), "lockScreenForPurchase")] = Make("lockScreenForPurchase", canvas);
            own[(Find(t), "lockScreenForPurchase")].AddComponent<Image>();
        }
        Btn(canvas, "OptionButton", "textButtonOption", "OptionWindowController.OnClickOption");
        GameObject optionScreen = Named("OptionButtonScreen", canvas);
        Blocking.Area[optionScreen] = Blocking.Over(named["OptionButton"]);
        GameObject help = Make("BadStatusHelpController", canvas);
        Add<BadStatusHelpController>(help);
        Wire(Blocker("badStatusBasePanel", help), "BadStatusHelpController.HideHelp");
        home[typeof(BadStatusHelpController)] = "badStatusBasePanel";
        GameObject locks = Named("TutorialLockPanel", canvas, false);
        string[][] lockAreas =
        {
            new[] { "CardLock", "CardArea" }, new[] { "ItemLock", "ItemButton" }, new[] { "StatusLock", "StatusButton" },
            new[] { "AdvanceLock", "BottomButtons", "ButtonNextMessage" }, new[] { "WarpLock", "NormalButton_R" }, new[] { "OptionLock", "OptionButton" },
        };
        // The first name is the lock and the rest are the areas it covers; AdvanceLock covers both
        // BottomButtons and ButtonNextMessage.
        foreach (string[] l in lockAreas)
        {
            Blocking.Area[Named(l[0], locks)] = Blocking.Over(l.Skip(1).Select(k => named[k]).ToArray());
        }

        GameObject canvasUI = Named("CanvasUI", null, false);
        GameObject fade = FadeManager();
        CardPrefab();
        named["prefabTutorial"] = HowTo();
        GameSceneTables();

        Finish("ToutchCancelPanel", "ButtonScreen", "ButtonNextMessage", "OptionButtonScreen", "TutorialLockPanel", "SkillWindow",
            "ShopWindow", "WarpWindow", "gameOverWindow", "BuyStone", "clearWindow", "clearWindowJp", "StoneAddWindow",
            "optionWindow", "dialogWindow", "nameEntryWindow", "badStatusBasePanel", "ItemConfirmButton_L", "ItemConfirmButton_R",
            "EquipConfirmButton_L", "EquipConfirmButton_R", "ItemGetButton", "TresureCancelButton", "LeftButton", "RightButton");
        // The clear window's new-record mark is a fixed label.
        Set(Add<StringLoad>(named["textNewRecord"], true), "stringId", Str.CWJC_NEW_RECORD);
        // Only the two lock screens match this filter. As full blockers they stop taps on objects
        // earlier in hierarchy order, and they start hidden.
        foreach (KeyValuePair<(Component, string), GameObject> o in own.Where(o => o.Key.Item2 == "lockScreenForPurchase"))
        {
            Blocking.Full.Add(o.Value);
            o.Value.SetActive(false);
        }

        // Awake order: tables, PlayerData, the canvas (UIUpDate, FadeWindow) without the windows whose
        // Awake asks for BattleEvent, the events, GameEventManager, those windows, then the cards' manager.
        GameObject[] late = { named["ItemWindow"], named["EquipWindow"], named["clearWindowJp"].transform.parent.gameObject };
        // Deactivated first, so activating the canvas does not wake these windows before the
        // events and GameEventManager.
        foreach (GameObject go in late)
        {
            go.SetActive(false);
        }
        Activate(order.Concat(new[] { tables, data, canvas, events, manager }));
        Activate(late);
        // After Activate(late) the equip window is set inactive again; the item window and the
        // Japan result holder are left as Activate put them.
        named["EquipWindow"].SetActive(false);
        // The game roots come last, so CardManager wakes after the windows.
        Activate(new[] { game, canvasUI, fade });
    }

    /// <summary>
    /// The item or equip window ("Item"/"Equip"): its controller on it, the tabs, the buttons and the 6x5 cells
    /// {kind}{col}_{row}.
    /// </summary>
    private void GridWindow<TController, TSelect>(string kind, string field) where TController : Component where TSelect : Component
    {
        GameObject window = Named(kind + "Window", named["CanvasGame"]);
        TController controller = Add<TController>(window);
        // The scene's text colours: a Color field left unset is transparent.
        Set(controller, "colorPrice", Color.yellow);
        if (kind == "Item")
        {
            Set(controller, "colorItemName", new Color(1f, 0.8f, 0.4f, 1f));
        }
        string c = typeof(TController).Name + ".";
        // The tab handlers are fixed whatever the kind: tab 1 always reaches the item tab handler
        // and tab 2 the equip one, in both windows.
        GameObject tab1 = Btn(window, kind + "ChangeButton1", null, "Button.ChangeWindowButton1Click", "ItemWindowController.OnClickItemTab");
        GameObject tab2 = Btn(window, kind + "ChangeButton2", null, "Button.ChangeWindowButton2Click", "EquipWindowController.OnClickItemTab");
        // Both windows have labels named textTabItem and textTabEquip; registering each under its
        // controller keeps them apart.
        Tab(controller, tab1, "textTabItem");
        Tab(controller, tab2, "textTabEquip");
        string use = kind == "Item" ? "ItemUseButton" : "EquipButton";
        string drop = kind == "Item" ? "DisposeButton" : "EquipDisposeButton";
        Btn(window, use, use + "Text", c + (kind == "Item" ? "UseItem" : "OnClickEquip"));
        Btn(window, drop, drop + "Text", c + "OnClickDropButton");
        // Each confirm button calls the controller and also the matching
        // Button.Delete…ConfirmButton handler, for example Button.DeleteItemConfirmButton.
        Btn(window, kind + "ConfirmButton_L", kind + "ConfirmButton_LText", c + "DropItem", "Button.Delete" + kind + "ConfirmButton");
        Btn(window, kind + "ConfirmButton_R", kind + "ConfirmButton_RText", c + "CancelDropItem", "Button.Delete" + kind + "ConfirmButton");
        // Rows 0..4 and columns 1..6 make 30 cells, from Item1_0 to Item6_4.
        for (int row = 0; row <= 4; row++)
        {
            for (int col = 1; col <= 6; col++)
            {
                Cell<TSelect>(window, string.Format("{0}{1}_{2}", kind, col, row), field, controller);
            }
        }
    }

    /// <summary>The shop window: the sell button and cells Item1_2..Item6_2, Equip1_3..Equip6_3 for the shop.</summary>
    private void ShopWindow()
    {
        GameObject window = Named("ShopWindow", named["CanvasGame"]);
        Btn(window, "SellButton", "textSellItem", "ShopEvent.OnClickSellItem");
        // ShopEvent was added to EventManager above, so Find has a component to return here.
        Component shop = Find(typeof(ShopEvent));
        for (int col = 1; col <= 6; col++)
        {
            // These names repeat the item and equip windows' rows 2 and 3. Target picks the first
            // active match, so a path is needed when both windows show.
            Cell<ItemSelect>(window, string.Format("Item{0}_2", col), "shopEvent", shop);
        }
        for (int col = 1; col <= 6; col++)
        {
            Cell<EquipSelect>(window, string.Format("Equip{0}_3", col), "shopEvent", shop);
        }
    }

    /// <summary>
    /// The warp window under an always-active WarpWindowController: per stage 1..6 a row with "Stage_0Nname"
    /// and the two buttons (their labels StageNN, StageNNhalf); stages 7..10 a button each.
    /// </summary>
    private void WarpWindow()
    {
        GameObject holder = Make("WarpWindowController", named["CanvasGame"]);
        WarpWindowController controller = Add<WarpWindowController>(holder);
        GameObject window = Named("WarpWindow", holder);
        home[typeof(WarpWindowController)] = "WarpWindow";
        // Stages 1..6 get a row holding a name text and two buttons, for example Stage01Button and
        // Stage01halfButton. Stages 7..10 get only StageNNButton, placed directly in the window.
        for (int n = 1; n <= 10; n++)
        {
            GameObject row = window;
            if (n <= 6)
            {
                row = Make(string.Format("StageRow{0:00}", n), window);
                Make(string.Format("Stage_{0:00}name", n), row).AddComponent<Text>();
            }
            foreach (string suffix in n <= 6 ? new[] { "", "half" } : new[] { "" })
            {
                string label = string.Format("Stage{0:00}{1}", n, suffix);
                WarpSelect select = Add<WarpSelect>(Btn(row, label + "Button", label, "WarpSelect.OnClick"), true);
                // Every WarpSelect points at the one controller on the always-active holder.
                Set(select, "warpWindowController", controller);
            }
        }
        Btn(window, "WarpButton", "WarpButtonText", "WarpWindowController.OnClickWarp");
        Btn(window, "WarpCancelButton", "WarpCancelButtonText", "Button.CloseButtonClick");
        Btn(window, "AddStone", "AddStoneText", "StoneAddController.StoneAddMode");
    }

    /// <summary>The windows drawn over the fade: game over, clear, Japan result, stone shop, options.</summary>
    private void ModalWindows(GameObject canvas)
    {
        GameObject holder = Make("GameOverWindowController", canvas);
        Add<GameOverWindowController>(holder);
        // The game over window is a blocker; the clear windows below are made with Named, so they
        // leave the buttons under them tappable.
        GameObject window = Blocker("gameOverWindow", holder);
        home[typeof(GameOverWindowController)] = "gameOverWindow";
        const string G = "GameOverWindowController.";
        Btn(window, "RetryButton", "textRetryLabel", G + "OnClickRebirth");
        Btn(window, "RetryResetStageButton", "textRetryResetStageLabel", G + "OnClickRestartNoMinusGold");
        Btn(window, "RetryResetStage2Button", "textRetryResetStage2Label", G + "OnClickRestart");
        Btn(window, "BackTitleButton", null, G + "OnClickBackTitle");
        // BuyStone sits on the holder rather than inside gameOverWindow, so it is a separate
        // object from the window.
        Btn(holder, "BuyStone", "textButtonAddStone", "StoneAddController.StoneAddMode");

        // The clear windows leave the bottom and menu buttons usable (the Japan result rewires BattleButton_L/R).
        holder = Make("ClearWindowController", canvas);
        Add<ClearWindowController>(holder);
        window = Named("clearWindow", holder);
        home[typeof(ClearWindowController)] = "clearWindow";
        Btn(window, "ButtonL", "textButtonL", "ClearWindowController.OnClickButtonL");
        Btn(window, "ButtonR", "textButtonR", "ClearWindowController.OnClickButtonR");
        holder = Make("ClearWindowJpController", canvas);
        Add<ClearWindowJpController>(holder);
        window = Named("clearWindowJp", holder);
        home[typeof(ClearWindowJpController)] = "clearWindowJp";
        Btn(window, "ButtonYesJp", "textButtonYesJp", "ClearWindowJpController.OnClickTitleForJapanStage");
        Btn(window, "ButtonNoJp", "textButtonNoJp", "ClearWindowJpController.OnClickRetryForJapanStage");

        holder = Make("StoneAddController", canvas);
        Add<StoneAddController>(holder);
        window = Blocker("StoneAddWindow", holder);
        home[typeof(StoneAddController)] = "StoneAddWindow";
        const string S = "StoneAddController.";
        for (int i = 1; i <= 4; i++)
        {
            // The argument runs 1..4 and matches the digit in the button's name.
            Btn(window, "StoneBuy0" + i, "StoneBuyChoice0" + i, S + "OnClickBuyItem:" + i);
        }
        Btn(window, "StoneBuyAd", "StoneBuyChoiceAd", S + "OnClickWatchAdMovie");
        Btn(window, "StoneAddButton", "StoneAddButtonText", S + "OnClickBuy");
        Btn(window, "StoneCancelButton", "StoneCancelButtonText", S + "OnClickClose");

        holder = Make("OptionWindowController", canvas);
        OptionWindowController option = Add<OptionWindowController>(holder);
        window = Blocker("optionWindow", holder);
        home[typeof(OptionWindowController)] = "optionWindow";
        const string O = "OptionWindowController.";
        // The BGM choices are 0..3.
        for (int i = 0; i <= 3; i++)
        {
            Btn(window, "Bgm" + i, "textBgm" + i, O + "OnClickBgm:" + i);
        }
        // Font argument 0 is the dot font and 1 the normal font.
        Btn(window, "FontDot", "textFontDot", O + "OnClickFont:0");
        Btn(window, "FontNormal", "textFontNormal", O + "OnClickFont:1");
        Btn(window, "NameChange", "textNamgChange", O + "OnClickNameChange");
        Btn(window, "TutorialButton", "textTutorial", O + "OnClickTutorial");
        Btn(window, "BackToTitle", "textBackToTitle", O + "OnClickBackTitle");
        Btn(window, "RankingButton", "textRanking", O + "OnClickRanking");
        Btn(window, "GrowthBoost", "textGrowthBoost", O + "OnClickGrowthBoost");
        Btn(window, "AdDelete", "textAdDelete", O + "OnClickAdDelete");
        Btn(window, "RestoreAdDelete", "textRestoreAdDelete", O + "OnClickRestoreAdDelete");
        Btn(window, "DataResetAll", null, O + "OnClickDataResetAll");
        GameObject dialog = Blocker("dialogWindow", holder);
        Named("textDialogWindow", dialog, false).AddComponent<Text>();
        Btn(dialog, "DialogButtonL", "textDialogButtonL", O + "OnClickDialogButtonL");
        Btn(dialog, "DialogButtonR", "textDialogButtonR", O + "OnClickDialogButtonR");
        // The reset dialog's fixed labels (nothing in the code writes them).
        Set(Add<StringLoad>(named["textDialogWindow"], true), "stringId", Str.TM_DIALOG_RESET);
        Set(Add<StringLoad>(named["textDialogButtonL"], true), "stringId", Str.TM_DIALOG_YES);
        Set(Add<StringLoad>(named["textDialogButtonR"], true), "stringId", Str.TM_DIALOG_NO);
        GameObject entry = Blocker("nameEntryWindow", holder);
        Named("textNameEntryTitle", entry, false).AddComponent<Text>();
        Named("textNameEntryDesc", entry, false).AddComponent<Text>();
        // Both handlers ignore the typed string; the controller reads the field itself.
        InputBox(entry, "inputField", s => option.OnEditingName(), s => option.OnEnterName());
        Btn(entry, "NameEntryButton", "NameEntryButtonText", O + "OnCkickNameEntryOk");
    }

    /// <summary>The card prefab: Image, CardStatus, CardUseCheck and a child "CardRect" Image.</summary>
    private void CardPrefab()
    {
        GameObject card = Prefab("CardPrefab");
        ((RectTransform)card.transform).sizeDelta = new Vector2(200f, 280f);
        card.AddComponent<CardStatus>();
        card.AddComponent<CardUseCheck>();
        Make("CardRect", card).AddComponent<Image>();
    }

    /// <summary>A window tab's label, the controller's own (both windows have textTabItem and textTabEquip).</summary>
    private void Tab(Component controller, GameObject tab, string field)
    {
        GameObject label = Make(field, tab);
        label.AddComponent<Text>();
        // Keyed by (controller, field), so the same label name can belong to each window
        // separately.
        own[(controller, field)] = label;
    }

    /// <summary>A grid cell: Image and the select component pointing at its window (or the shop).</summary>
    private void Cell<T>(GameObject parent, string name, string field, Component owner) where T : Component
    {
        GameObject cell = Make(name, parent);
        cell.AddComponent<Image>();
        Set(Add<T>(cell, true), field, owner);
    }

    /// <summary>GameScene's sharing and placement, as "key=value" pairs.</summary>
    private void GameSceneTables()
    {
        perComponent.UnionWith(("cursorObject textItemDescription textTabItem textTabEquip lockScreenForPurchase textLockScreen " +
            "textLockScreenMessage imageLockScreen textMessage textTitle textDescription CancelButton CancelButtonText").Split(' '));
        Pairs(alias, "imageBackGround=BackGround cardParent=Cards cardScreen=CardScreen canvasScaler=CanvasGame canvasUI=CanvasUI " +
            "cardPrefab=CardPrefab itemWindow=ItemWindow buttonOption=OptionButton Button.SkillButton=SkillUseButton " +
            "Button.SkillButtonText=SkillUseButtonText Button.CancelButton=SkillCancelButton Button.CancelButtonText=DisposeButtonText " +
            "ItemWindowController.buttonUse=ItemUseButton ItemWindowController.buttonDrop=DisposeButton " +
            "ItemWindowController.textButtonUse=ItemUseButtonText ItemWindowController.textButtonDrop=DisposeButtonText " +
            "EquipWindowController.buttonEquip=EquipButton EquipWindowController.buttonDrop=EquipDisposeButton " +
            "EquipWindowController.textButtonEquip=EquipButtonText EquipWindowController.textButtonDrop=EquipDisposeButtonText " +
            "TutorialController.ItemWindowMessage=ItemMainText TutorialController.EquipWindowMessage=EquipMainText " +
            "ClearWindowJpController.buttonItem=ItemButton ClearWindowJpController.buttonStatus=StatusButton " +
            "ClearWindowJpController.optionButtonScreen=OptionButtonScreen " +
            "TresureEvent.CancelButton=TresureCancelButton TresureEvent.CancelButtonText=TresureCancelButtonText");
        // The help panel shows icons of its own, one at a time, not the status bar's.
        Pairs(alias, string.Join(" ", new[] { "Confuse", "Bleed", "Poison", "Paralysis", "Stone", "Curse" }
            .Select(n => "BadStatusHelpController.icon" + n + "=helpIcon" + n)));
        named["canvasScaler"] = named["CanvasGame"];
        // The entries read "field=parent": every status bar field is placed under StatusBar, and
        // the rest under the object named after the "=".
        Pairs(place, string.Join(" ", StatusBarFields.Select(f => f + "=StatusBar")) + " MainText=MainMessageWindow " +
            "SkillMainText=SkillMessageWindow ItemMainText=ItemMessageWindow StatusMainText=StatusMessageWindow " +
            "EquipMainText=EquipWindow imageSkillButtonEffect=BattleButton_L textEnemyTurn=EnemyTurn WarpMainText=WarpWindow " +
            "imageLockScreen=lockScreenForPurchase textLockScreen=lockScreenForPurchase textLockScreenMessage=lockScreenForPurchase " +
            "Monster=MonsterMask textStoneCount=iconStone textCurseCount=iconDeadCurse textBleedCount=iconBleed textConfuseCount=iconConfuse DeadMan01=Field");
        foreach (System.Type t in new[] { typeof(NormalEvent), typeof(BattleEvent), typeof(RandomEvent), typeof(TresureEvent),
            typeof(EquipLoad), typeof(ItemLoad), typeof(Button), typeof(TutorialController), typeof(UIUpDate) })
        {
            // These controllers' home is Field.
            home[t] = "Field";
        }
        home[typeof(PlayerStatus)] = "StatusWindow";
        home[typeof(ShopEvent)] = "ShopWindow";
        home[typeof(CardManager)] = "CardArea";
    }

    /// <summary>
    /// Entries are separated by spaces and split on "=", so names may hold neither character. An
    /// entry without "=" throws IndexOutOfRangeException, and a repeated key keeps the last value.
    /// </summary>
    private static void Pairs(Dictionary<string, string> table, string pairs)
    {
        foreach (string[] p in pairs.Split(' ').Select(p => p.Split('=')))
        {
            table[p[0]] = p[1];
        }
    }
}
