/*
 * Runs a scripted tutorial battle as a linear state machine over Phase. NextPhase steps the phase
 * by one, stores it through SetPhase, saves battle and player data, then Play calls the matching
 * On handler. Message phases hand NextPhase to the battle message player as its callback. Card and
 * item phases set up a player turn with chosen lock panels and don't advance on their own; a later
 * NextPhase or PlayNext call moves them on. OnNone backs up the player's cards, items, equipment
 * and data before loading tutorial ones, and OnEnd restores them. IsSwitchToTutorial decides
 * whether the tutorial runs at all.
 */
using UnityEngine.UI;
using UnityEngine;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// NextPhase adds one to the numeric value, and the stored phase is that same integer, so
    /// declaration order is the tutorial order. Reordering or inserting members changes both the
    /// sequence and the meaning of saved values.
    /// </summary>
    public enum Phase
    {
        None,
        Start,
        UseAttackCard,
        UseMagicCard,
        UseDeffenceCard,
        MonsterAttack,
        MonsterAttackDescription,
        UseHealCard,
        LevelUpCard,
        UseLevevUpCard,
        MonsterAttack2,
        UseSkill,
        UseSkillAfter,
        OpenItemBox,
        UseItemHealingHerb,
        OpenItemBox2,
        OpenEquipTab,
        EquipClub,
        LastDescription,
        End,
        Completed,
    }

    [Header("強制的にチュートリアルを開始する場合チェックする")]
    [SerializeField]
    private bool isTest;

    [SerializeField]
    private BattleEvent _BattleEvent;

    [SerializeField]
    private NormalEvent _NormalEvent;

    [SerializeField]
    private CardManager _CardManager;

    [SerializeField]
    private MonsterStatus _MonsterStatus;

    [SerializeField]
    private ItemLoad _ItemLoad;

    [SerializeField]
    private EquipLoad _EquipLoad;

    [SerializeField]
    private PlayerData playerData;

    [SerializeField]
    private UnityEngine.UI.Button ItemChangeButton1;

    [SerializeField]
    private UnityEngine.UI.Button ItemChangeButton2;

    [SerializeField]
    private UnityEngine.UI.Button EquipChangeButton1;

    [SerializeField]
    private UnityEngine.UI.Button EquipChangeButton2;

    [SerializeField]
    private Text ItemWindowMessage;

    [SerializeField]
    private Text EquipWindowMessage;

    [SerializeField]
    private GameObject TutorialLockPanel;

    [SerializeField]
    private GameObject CardLock;

    [SerializeField]
    private GameObject ItemLock;

    [SerializeField]
    private GameObject StatusLock;

    [SerializeField]
    private GameObject AdvanceLock;

    [SerializeField]
    private GameObject WarpLock;

    [SerializeField]
    private GameObject OptionLock;

    [Header("デバッグ用に新データをクリアしてからロード")]
    [SerializeField]
    private bool isDebugResetNewData;

    /// <summary>
    /// Cached pass flag. Assigning the field changes memory only, while the IsPassed setter also
    /// writes it to storage.
    /// </summary>
    private bool isPassed = false;

    private const string KEY_TUTORIAL_PHASE = "TutorialController.Phase";

    private const string KEY_TUTORIAL_IS_PASSED = "TutorialController.IsPassed";

    [Header("チュートリアルに登場する敵のID")]
    [SerializeField]
    private int TurotialCharacterId = 999;

    /// <summary>
    /// Setting this property changes memory only; SetPhase is what persists a phase.
    /// </summary>
    public Phase phase { get; set; }

    /// <summary>
    /// The getter reads the cached field, and the setter writes the value to storage as an int
    /// through Lib.GetIntValueByBool.
    /// </summary>
    public bool IsPassed
    {
        get
        {
            return isPassed;
        }
        set
        {
            isPassed = value;
            PreviewLabs.PlayerPrefs.SetInt(KEY_TUTORIAL_IS_PASSED, Lib.GetIntValueByBool(value));
        }
    }

    /// <summary>
    /// Static and reads storage directly, so it works without an instance; an absent key counts as
    /// 0.
    /// </summary>
    public static bool IsPassedCheck()
    {
        return Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_TUTORIAL_IS_PASSED, 0));
    }

    /// <summary>
    /// Returns null when no GameObject named "GameManager" exists, or when that object has no
    /// TutorialController.
    /// </summary>
    public static TutorialController GetInstance()
    {
        GameObject obj = GameObject.Find("GameManager");
        if (obj != null)
        {
            return obj.GetComponent<TutorialController>();
        }

        return null;
    }

    private void Awake()
    {
        // Runs in Awake so phase and the pass flag are set before any Start method or
        // IsSwitchToTutorial call reads them.
        Load();
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    /// <summary>
    /// When the PreviewLabs store lacks the phase key, values come from UnityEngine.PlayerPrefs (0
    /// gives None and not passed) and are written back through SetPhase and IsPassed. Otherwise
    /// both are read from the PreviewLabs store.
    /// </summary>
    public void Load()
    {
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_TUTORIAL_PHASE))
        {
            phase = (Phase)UnityEngine.PlayerPrefs.GetInt(KEY_TUTORIAL_PHASE, 0);
            isPassed = Lib.IsFlagByInt(UnityEngine.PlayerPrefs.GetInt(KEY_TUTORIAL_IS_PASSED, 0));
            // If the read phase is one SetPhase does not store, the key stays missing and later
            // loads take this branch again.
            SetPhase(phase);
            IsPassed = isPassed;
        }
        else
        {
            phase = (Phase)PreviewLabs.PlayerPrefs.GetInt(KEY_TUTORIAL_PHASE, 0);
            isPassed = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_TUTORIAL_IS_PASSED, 0));
        }
    }

    /// <summary>
    /// These four phases are set in memory but not stored, so a reload resumes at the phase before
    /// them. For example, at UseItemHealingHerb (14) the store keeps OpenItemBox (13), and at
    /// EquipClub (17) it keeps OpenItemBox2 (15).
    /// </summary>
    public void SetPhase(Phase phase)
    {
        this.phase = phase;

        switch (phase)
        {
            case Phase.UseItemHealingHerb:
            case Phase.OpenEquipTab:
            case Phase.EquipClub:
            case Phase.UseLevevUpCard:
                break;

            default:
                PreviewLabs.PlayerPrefs.SetInt(KEY_TUTORIAL_PHASE, (int)phase);
                break;
        }    
    }

    /// <summary>
    /// Example: from UseSkillAfter (12) this moves to OpenItemBox (13), stores it, saves, and runs
    /// OnOpenItemBox. Pass false to store and save without running the new phase's handler.
    /// </summary>
    public void NextPhase(bool isPlay = true)
    {
        phase += 1;
        SetPhase(phase);
        _BattleEvent.Save(true);
        playerData.Save(false, true);

        if (isPlay)
        {
            Play();
        }
    }

    public bool IsInTutorial()
    {
        // True for every phase except Completed, None included.
        return phase != Phase.Completed;
    }

    public void PlayNext()
    {
        // Form with no arguments that always plays the next phase.
        NextPhase();
    }

    public void Play()
    {
        switch (phase)
        {
            case Phase.None: OnNone(); break;
            case Phase.Start: OnStart(); break;
            case Phase.UseAttackCard: OnUseAttackCard(); break;
            case Phase.UseMagicCard: OnUseMagicCard(); break;
            case Phase.UseDeffenceCard: OnUseDeffenceCard(); break;
            case Phase.MonsterAttack: OnMonsterAttack(); break;
            case Phase.MonsterAttackDescription: OnMonsterAttackDescription(); break;
            case Phase.UseHealCard: OnUseHealCard(); break;
            case Phase.LevelUpCard: OnLevelUpCard(); break;
            case Phase.UseLevevUpCard: OnUseLevevUpCard(); break;
            case Phase.UseSkill: OnUseSkill(); break;
            case Phase.UseSkillAfter: OnUseSkillAfter(); break;
            // MonsterAttack2 reuses the same enemy attack handler as MonsterAttack.
            case Phase.MonsterAttack2: OnMonsterAttack(); break;
            case Phase.OpenItemBox: OnOpenItemBox(); break;
            case Phase.UseItemHealingHerb: OnUseItemHealingHerb(); break;
            case Phase.OpenItemBox2: OnOpenItemBox2(); break;
            case Phase.OpenEquipTab: OnOpenEquipTab(); break;
            case Phase.EquipClub: OnEquipClub(); break;
            case Phase.LastDescription: OnLastDescription(); break;
            case Phase.End: OnEnd(); break;
            case Phase.Completed: OnCompleted(); break;
        }
    }

    /// <summary>
    /// Locks everything but advancing. NextPhase is passed as the callback, so the phase moves on
    /// only when that callback runs.
    /// </summary>
    private void PlayScenerio(string[] list)
    {
        EnableNextOnly();
        _BattleEvent.PlayBattleMessage(list, () => { NextPhase(); });
    }

    private void OnNone()
    {
        // Backups come before the tutorial items and equipment replace the player's own; OnEnd
        // restores from them.
        _CardManager.Backup();
        _ItemLoad.Backup();
        _EquipLoad.Backup();
        playerData.Backup();

        _ItemLoad.SetTutorialItem();
        _EquipLoad.SetTutorialEquip();
        // Recomputes player parameters after the equipment swap so the battle uses tutorial stats.
        _NormalEvent._PlayerStatus.ChangeParamByEquip();

        InitCommon();

        NextPhase();
    }

    /// <summary>
    /// Puts the battle into the tutorial state: in battle, enemy built from TurotialCharacterId,
    /// SkillOldType reset, BGM, battle image, and all five TutorialSetCard arguments zero.
    /// </summary>
    public void InitCommon()
    {
        _BattleEvent.IsInBattle = true;
        _BattleEvent._MonsterData = new MonsterData(_MonsterStatus.GetMonsterData(TurotialCharacterId));

        _BattleEvent.SkillOldType = 0;

        _BattleEvent.SetBGM();
        _CardManager.ShowCardScreen(true, true);
        _CardManager.TutorialSetCard(0, 0, 0, 0, 0);
        _NormalEvent.DeleteNormalImage();
        _BattleEvent.ShowBattleImage();

        EnableNextOnly();
    }

    private void OnStart()
    {
        string[] list = {
            StringData.Get(Str.TC_START_01),
            StringData.Get(Str.TC_START_02),
            StringData.Get(Str.TC_START_03),
            StringData.Get(Str.TC_START_04),
            StringData.Get(Str.TC_START_05),
            StringData.Get(Str.TC_START_06),
        };
        PlayScenerio(list);
    }

    /// <summary>
    /// Card-turn pattern shared with the other card phases: set the five card arguments (here only
    /// the third is nonzero), show the message, run SkillCheck, lift only the card lock, and start
    /// the player turn with 2f.
    /// </summary>
    private void OnUseAttackCard()
    {
        _CardManager.TutorialSetCard(0, 0, 31, 0, 0);
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage(StringData.Get(Str.TC_USE_START_CARD));
        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnUseMagicCard()
    {
        _CardManager.TutorialSetCard(0, 0, 34, 0, 0);
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage(StringData.Get(Str.TC_USE_MAGIC_CARD));
        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnUseDeffenceCard()
    {
        _CardManager.TutorialSetCard(0, 0, 36, 0, 0);
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage(StringData.Get(Str.TC_USE_DEFFENCE_CARD));
        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2f);
    }

    /// <summary>
    /// Blocks input and runs the enemy attack as a coroutine on this component; both MonsterAttack
    /// phases use it.
    /// </summary>
    private void OnMonsterAttack()
    {
        _NormalEvent.DisableInput();
        StartCoroutine(_BattleEvent.EnemyAttack(false));
    }

    private void OnMonsterAttackDescription()
    {
        string[] list = { StringData.Get(Str.TC_MONSTER_ATTACK_DESC) };
        PlayScenerio(list);
    }

    private void OnUseHealCard()
    {
        _CardManager.TutorialSetCard(0, 0, 35, 0, 0);
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage(StringData.Get(Str.TC_USE_HEAL_CARD));
        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnLevelUpCard()
    {
        // Gives the same nonzero value in the second and fourth arguments. IsDisableAttack is true
        // only in this phase.
        _CardManager.TutorialSetCard(0, 31, 0, 31, 0);
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage(StringData.Get(Str.TC_LEVELUP_CARD));
        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2f);
    }

    /// <summary>
    /// Calls no TutorialSetCard, so the cards left by the previous phase stay; this phase is also
    /// never stored.
    /// </summary>
    private void OnUseLevevUpCard()
    {
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage(StringData.Get(Str.TC_USE_LEVELUP_CARD));
        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnUseSkill()
    {
        _CardManager.TutorialSetCard(0, 11, 21, 31, 0);
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage(StringData.Get(Str.TC_USE_SKILL));
        _BattleEvent.SkillCheck();
        // Unlike the other card phases, this lifts AdvanceLock instead of CardLock.
        EnableObject(AdvanceLock);
        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnUseSkillAfter()
    {
        string[] list = { StringData.Get(Str.TC_SKILL_AFTER), };
        PlayScenerio(list);
    }

    private void OnOpenItemBox()
    {
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage(StringData.Get(Str.TC_OPEN_ITEM_BOX));
        _BattleEvent.SkillCheck();
        EnableObject(ItemLock);
        // Loads the tutorial items again before the item box opens.
        _ItemLoad.SetTutorialItem();
        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnUseItemHealingHerb()
    {
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessageWithEffect(StringData.Get(Str.TC_USE_ITEM_HEALING_HERB), ItemWindowMessage);
        _BattleEvent.SkillCheck();

        // Takes 1 HP when health is full, so HP is below maximum during the healing herb step.
        if (playerData.isHpFull())
        {
            playerData.AddDamage(1);
        }

        // AdvanceLock is lifted and CardLock turned off after it, leaving both open while both
        // item change buttons stay disabled.
        EnableObject(AdvanceLock);
        CardLock.SetActive(false);
        ItemChangeButton1.interactable = false;
        ItemChangeButton2.interactable = false;
        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnOpenItemBox2()
    {
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage(StringData.Get(Str.TC_OPEN_ITEM_BOX2));
        _BattleEvent.SkillCheck();
        EnableObject(ItemLock);
        _EquipLoad.SetTutorialEquip();
        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnOpenEquipTab()
    {
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessageWithEffect(StringData.Get(Str.TC_OPEN_EQUIP_TAB), ItemWindowMessage);
        _BattleEvent.SkillCheck();
        EnableObject(CardLock);
        CardLock.SetActive(false);
        ItemChangeButton1.interactable = false;
        // Only the second item change button is usable in this step.
        ItemChangeButton2.interactable = true;
        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnEquipClub()
    {
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessageWithEffect(StringData.Get(Str.TC_EQUIP_CLUB), EquipWindowMessage);
        _BattleEvent.SkillCheck();
        EnableObject(AdvanceLock);
        CardLock.SetActive(false);
        // Both equipment change buttons are disabled while the club is equipped.
        EquipChangeButton1.interactable = false;
        EquipChangeButton2.interactable = false;
        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnLastDescription()
    {
        string[] list = {
            StringData.Get(Str.TC_LAST_DESC_01),
            StringData.Get(Str.TC_LAST_DESC_02),
            StringData.Get(Str.TC_LAST_DESC_03),
            StringData.Get(Str.TC_LAST_DESC_04),
            StringData.Get(Str.TC_LAST_DESC_05),
            StringData.Get(Str.TC_LAST_DESC_06),
            StringData.Get(Str.TC_LAST_DESC_07),
            StringData.Get(Str.TC_LAST_DESC_08),
            StringData.Get(Str.TC_LAST_DESC_09),
        };
        PlayScenerio(list);
    }

    /// <summary>
    /// Restores the backed-up cards, items and equipment, leaves battle, clears the enemy, and
    /// saves before player data is restored.
    /// </summary>
    private void OnEnd()
    {
        _CardManager.Restore();
        _ItemLoad.Restore();
        _EquipLoad.Restore();

        _BattleEvent.IsInBattle = false;
        _BattleEvent._MonsterData = null;
        _BattleEvent.Save(true);

        playerData.Restore();
        // Restore writes only to storage; reading it back keeps the Saves below from writing the
        // tutorial's values over it.
        playerData.Load();

        // The pass flag is stored before NextPhase moves to Completed, whose handler changes
        // scene.
        IsPassed = true;
        playerData.Save(true, true);

        NextPhase();
    }

    private void OnCompleted()
    {
        // Completed is reached through OnEnd's NextPhase and loads "GameScene" through the scene
        // fader.
        SceneFadeManager.GetInstance().MoveScene("GameScene");
    }

    /// <summary>
    /// Only UseAttackCard re-applies its lock state; every other phase leaves the locks unchanged.
    /// </summary>
    public void EnableInput()
    {
        switch (phase)
        {
            case Phase.UseAttackCard:
                EnableCardOnly();
                break;
        }
    }

    private void EnableCardOnly()
    {
        EnableObject(CardLock);
    }

    /// <summary>
    /// EnableObject turns WarpLock on, so it is switched off afterward, leaving both advance and
    /// warp open.
    /// </summary>
    private void EnableNextOnly()
    {
        EnableObject(AdvanceLock);
        WarpLock.SetActive(false);
    }

    /// <summary>
    /// Shows the lock panel and activates every lock except the one passed, compared by reference;
    /// null keeps all six active.
    /// </summary>
    private void EnableObject(GameObject liftedLock)
    {
        TutorialLockPanel.SetActive(true);
        CardLock.SetActive(CardLock != liftedLock);
        ItemLock.SetActive(ItemLock != liftedLock);
        StatusLock.SetActive(StatusLock != liftedLock);
        AdvanceLock.SetActive(AdvanceLock != liftedLock);
        WarpLock.SetActive(WarpLock != liftedLock);
        OptionLock.SetActive(OptionLock != liftedLock);
    }

    public bool IsDisableAttack()
    {
        return phase == Phase.LevelUpCard;
    }

    /// <summary>
    /// Checks run in order. A passed tutorial is stored as Completed and skipped. Any phase other
    /// than None resumes. At None with a battle already in progress, the tutorial is marked passed
    /// and skipped. Otherwise it starts from None.
    /// </summary>
    public bool IsSwitchToTutorial()
    {
        if (IsPassed)
        {
            SetPhase(Phase.Completed);
            return false;
        }

        if (phase != Phase.None)
        {
            return true;
        }

        if (_BattleEvent.IsInBattle)
        {
            SetPhase(Phase.Completed);
            IsPassed = true;
            return false;
        }

        SetPhase(Phase.None);
        return true;
    }

    /// <summary>
    /// Clears the stored pass flag and stores None, so the next IsSwitchToTutorial call starts
    /// over, unless a battle is then in progress.
    /// </summary>
    public void ResetTutorial()
    {
        IsPassed = false;
        SetPhase(Phase.None);
    }
}
