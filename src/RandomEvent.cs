/*
 * Runs the dungeon's random encounters. SelectEvent draws an event type. RandomEventRaise then
 * shows that event's picture, message and two button labels. RandomEvent_L and RandomEvent_R act
 * on the stored _eventType when the player presses the left or right button. Most choices start a
 * short coroutine that waits and then calls a matching Decision method, which rolls the outcome,
 * changes gold, HP, level, crystals, cards or curse, and moves _eventType to EventEnd or
 * EventBattle so that later presses leave the event instead of repeating it. Japanese-style stages
 * swap thresholds, prices, texts and sprites, and the rest-stop event tracks its current step in
 * eventPhase across presses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ランダムイベントの処理を行うクラス.
/// </summary>
public class RandomEvent : MonoBehaviour
{
    // ボタンのテキスト
    public Text RandomButton_LText;
    public Text RandomButton_RText;

    // ボタンの部品
    public GameObject RandomButton_L;
    public GameObject RandomButton_R;
    public GameObject LeftButton;
    public GameObject RightButton;

    // イベント用モンスター画像
    public GameObject Monster;
    /// <summary>
    /// DeadMan03 is the picture for the level-up potion event and DeadMan02 the one for the rest
    /// stop; Start swaps both sprites on Japanese stages.
    /// </summary>
    public GameObject DeadMan02;
    public GameObject DeadMan03;
    public GameObject FloorTrap;
    public GameObject Devilstatue;
    public GameObject Godstatue;
    public GameObject Cemetary;
    /// <summary>
    /// Gold and Stone are shown as rewards by CemetaryDecision and FloorDecision and stay visible
    /// until DeleteRandomImage hides them.
    /// </summary>
    public GameObject Gold;
    public GameObject Stone;
    /// <summary>
    /// Shown for the blacksmith event; among this class's methods only DeleteRandomImage hides it
    /// again.
    /// </summary>
    public GameObject Blacksmith;

    public NormalEvent _NormalEvent;
    public TresureEvent _TresureEvent;
    public ShopEvent _ShopEvent;
    public BattleEvent _BattleEvent;
    public WarpWindowController _WarpWindowController;
    public ItemData _ItemData;
    public Button _Button;

    // ダンジョン用アニメ設定
    [SerializeField]
    private SpriteAnimation dugeonAnim01;

    // 床トラップアニメ設定
    [SerializeField]
    private SpriteAnimation TrapAnim01;

    /// <summary>
    /// These two Japanese-stage thresholds have no initializer here, so they stay 0 unless set in
    /// the inspector, while every other threshold has a default below.
    /// </summary>
    [SerializeField]
    private int percentCemetaryJp;

    [SerializeField]
    private int percentBlacksmithJp;

    /// <summary>
    /// playerData and soundManager are assigned only in Start, so every button and decision method
    /// relies on Start having run first.
    /// </summary>
    private PlayerData playerData;

    private SoundManager soundManager;

    // 0:開始、1:問い合わせ、2:問い合わせなしヒール、3:問い合わせありヒール
    private int eventPhase;

    /// <summary>
    /// eventPhase moves from Start (set when the rest stop is raised) to Dialog after the first
    /// left press, then to InnNoRisk when the player pays or InnHaveRisk when the player declines.
    /// </summary>
    private const int healPhaseStart = 0;

    private const int healPhaseDialog = 1;

    private const int healPhaseInnNoRisk = 2;

    private const int healPhaseInnHaveRisk = 3;

    //イベントの種類
    public enum EventType
    {
        Normal,     //[0]通常
        Powerup,    //[1]レベルアップ
        Heal,       //[2]回復
        Chase,      //[3]追跡者
        Floor,      //[4]床
        Warp,       //[5]ﾜｰﾌﾟ
        Skill,      //[6]秘伝書
        EventEnd,    //[7]イベント終了後
        EventBattle, //[8]イベント戦闘
        Devilstatue,//[9]邪神像
        Godstatue,  //[10]守護神像
        Cemetary,   //[11]墓地
        Blacksmith, //[12]鍛冶屋
    }

    /// <summary>
    /// Each value is passed to its own roll in SelectEvent in a fixed order, so the values are not
    /// shares of one 100 and need not add up; a later event gets its roll only if every earlier
    /// roll failed.
    /// </summary>
    [Header("イベント発生確率（通常）")]
    //レベルアップの確率
    [SerializeField]
    private int percentPowerup = 10;

    //回復の確率
    [SerializeField]
    private int percentHeal = 15;

    //追跡者の確率
    [SerializeField]
    private int percentChase = 15;

    //邪神像
    [SerializeField]
    private int percentDevilstatue = 20;

    //守護神像
    [SerializeField]
    private int percentGodstatue = 30;

    //墓地
    [SerializeField]
    private int percentCemetary = 35;

    //鍛冶屋
    [SerializeField]
    private int percentBlacksmith = 40;

    [Header("イベント発生確率（和風ダンジョン用）")]
    //レベルアップの確率
    [SerializeField]
    private int percentPowerupJp = 10;

    //回復の確率
    [SerializeField]
    private int percentHealJp = 15;

    //追跡者の確率
    [SerializeField]
    private int percentChaseJp = 15;

    //邪神像
    [SerializeField]
    private int percentDevilstatueJp = 20;

    //守護神像
    [SerializeField]
    private int percentGodstatueJp = 30;

    // [和風] 回復亡者の宿屋代金（所持金に掛け合わせる） .
    [Header("回復亡者の宿屋代金（所持金*n）")]
    [SerializeField]
    private float percentInnPrice = 0.2f;

    // [和風] 回復亡者が出るために必要な最低所持金（レベルで掛けて必要金額を算出する） .
    [Header("回復亡者発生条件の最低所持金(この値＊レベル)")]
    [SerializeField]
    private int minInnGold = 5;

    //カウント
    public static int count = 1;

    /// <summary>
    /// Current event, read by both button handlers to pick their branch; the Decision methods
    /// overwrite it with EventEnd or EventBattle once an outcome is chosen.
    /// </summary>
    public EventType _eventType;

    //イベント分岐
    public EventType SelectEvent()
    {
        // Tries the events one roll at a time and keeps the first that succeeds. If each roll
        // succeeds at its given percent, then with the default values Powerup comes out 10% of the
        // time and Heal at most 0.9 × 0.15 = 13.5%. Normal is never returned, and Floor is what is
        // left when every roll fails.
        EventType eventType = EventType.Normal;

        // Whether the stage is Japanese is read once and then picks the Jp or normal threshold for
        // every roll below.
        bool isJapan = playerData.IsJapanStage();
        int thPowerup = isJapan ? percentPowerupJp : percentPowerup;
        int thHeal = isJapan ? percentHealJp : percentHeal;
        int thChase = isJapan ? percentChaseJp : percentChase;
        int thDevilstatue = isJapan ? percentDevilstatueJp : percentDevilstatue;
        int thGodstatue = isJapan ? percentGodstatueJp : percentGodstatue;
        int thCemetary = isJapan ? percentCemetaryJp : percentCemetary;
        int thBlacksmith = isJapan ? percentBlacksmithJp : percentBlacksmith;

        if (Probability.DetectFromPercent(thPowerup))
        {
            eventType = EventType.Powerup;
        }
        else if (Probability.DetectFromPercent(thHeal) && IsInnValidate())
        {
            // Heal needs both its roll and IsInnValidate; with too little gold the chain moves on
            // to the Chase roll even though the Heal roll succeeded.
            eventType = EventType.Heal;
        }
        else if (Probability.DetectFromPercent(thChase))
        {
            eventType = EventType.Chase;
        }
        else if (Probability.DetectFromPercent(thDevilstatue))
        {
            eventType = EventType.Devilstatue;
        }
        else if (Probability.DetectFromPercent(thGodstatue))
        {
            eventType = EventType.Godstatue;
        }
        else if (Probability.DetectFromPercent(thCemetary))
        {
            eventType = EventType.Cemetary;
        }
        else if (Probability.DetectFromPercent(thBlacksmith))
        {
            eventType = EventType.Blacksmith;
        }
        else
        {
            // Fallback when all seven rolls fail.
            eventType = EventType.Floor;
        }

        return eventType;
    }

    /// <summary>
    /// ランダムイベントの発生（画像・メッセージ・ボタンの表示）.
    /// </summary>
    public void RandomEventRaise(EventType eventType)
    {
        // Must run before either button is pressed, since both handlers branch on the _eventType
        // stored here. The other events' images are hidden first so only this event's picture
        // remains; Chase and Floor show no picture.
        _eventType = eventType;
        RandomButton_L.SetActive(true);
        RandomButton_R.SetActive(true);

        _NormalEvent.DeleteNormalImage();
        _TresureEvent.DeleteTresureImage();
        _ShopEvent.DeleteShopImage();
        _BattleEvent.DeleteBattleImage();
        _NormalEvent.ShopWindow.SetActive(false);
        _NormalEvent.ToutchCancelPanel.SetActive(false);
        Devilstatue.SetActive(false);
        Godstatue.SetActive(false);
        Cemetary.SetActive(false);
        DeadMan02.SetActive(false);
        DeadMan03.SetActive(false);

        switch (eventType)
        {
            case EventType.Powerup:
                int levelUpPotionPrice = 0;
                // The price comes from the current level and is shown as {0} in the message;
                // RandomEvent_L recomputes it when the player actually buys.
                levelUpPotionPrice = GetPriceLevelUpPotion();

                string message = (playerData.IsJapanStage() ? StringData.Get(Str.RE_POWERUP_START_JP)
                                                            : StringData.Get(Str.RE_POWERUP_START));
                _NormalEvent.SetMessage(string.Format(message, levelUpPotionPrice));

                RandomButton_LText.text = StringData.Get(Str.RE_BUTTON_DRINK);
                RandomButton_RText.text = StringData.Get(Str.RE_BUTTON_IGNORE);
                DeadMan03.SetActive(true);
                break;
            case EventType.Heal:
                _NormalEvent.SetMessage(playerData.IsJapanStage() ? StringData.Get(Str.RE_HEAL_START2_JP)
                                                                  : StringData.Get(Str.RE_HEAL_START2));
                RandomButton_LText.text = StringData.Get(Str.RE_BUTTON_REST);
                RandomButton_RText.text = StringData.Get(Str.RE_BUTTON_IGNORE);
                DeadMan02.SetActive(true);
                // Resets the rest-stop step so a phase left over from an earlier rest stop does
                // not carry into this one.
                eventPhase = healPhaseStart; // 開始.
                break;
            case EventType.Chase:
                _NormalEvent.SetMessage(StringData.Get(Str.RE_CHASE_START));
                RandomButton_LText.text = StringData.Get(Str.RE_BUTTON_CHECK_BACK);
                RandomButton_RText.text = StringData.Get(Str.RE_BUTTON_IGNORE);
                break;
            case EventType.Devilstatue:
                _NormalEvent.SetMessage(playerData.IsJapanStage() ? StringData.Get(Str.RE_DEVILSTATUE_START_JP)
                                                                  : StringData.Get(Str.RE_DEVILSTATUE_START));
                RandomButton_LText.text = StringData.Get(Str.RE_BUTTON_GIVE);
                RandomButton_RText.text = StringData.Get(Str.RE_BUTTON_IGNORE);
                Devilstatue.SetActive(true);
                break;
            case EventType.Godstatue:
                _NormalEvent.SetMessage(playerData.IsJapanStage() ? StringData.Get(Str.RE_GODSTATUE_START_JP)
                                                                  : StringData.Get(Str.RE_GODSTATUE_START));
                RandomButton_LText.text = StringData.Get(Str.RE_BUTTON_PRAY);
                RandomButton_RText.text = StringData.Get(Str.RE_BUTTON_IGNORE);
                Godstatue.SetActive(true);
                break;
            case EventType.Cemetary:
                _NormalEvent.SetMessage(StringData.Get(Str.RE_CEMETERY_START));
                RandomButton_LText.text = StringData.Get(Str.RE_BUTTON_CHECK_CEMETERY);
                RandomButton_RText.text = StringData.Get(Str.RE_BUTTON_IGNORE);
                Cemetary.SetActive(true);
                break;
            case EventType.Blacksmith:
                _NormalEvent.SetMessage(StringData.Get(Str.RE_BLACKSMITH_START));
                RandomButton_LText.text = StringData.Get(Str.RE_BUTTON_SELECT);
                RandomButton_RText.text = StringData.Get(Str.RE_BUTTON_EXIT_BS);
                Blacksmith.SetActive(true);
                //レベルアップｱｲﾃﾑを表示しないように変更
                _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().ResetListPowerUpItem();
                break;
            case EventType.Floor:
                _NormalEvent.SetMessage(StringData.Get(Str.RE_FLOOR_START));
                RandomButton_LText.text = StringData.Get(Str.RE_BUTTON_CHECK_FLOOR);
                RandomButton_RText.text = StringData.Get(Str.RE_BUTTON_IGNORE);
                Debug.Log("EventType.Floor");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// ランダムボタンを押した時の分岐処理(左).
    /// </summary>
    public void RandomEvent_L()
    {
        // Acts on the left button. Most branches show ButtonScreen and start a coroutine that
        // waits and then calls the matching Decision method. Chase and Blacksmith act at once, and
        // EventEnd and EventBattle return to normal mode.
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        switch (_eventType)
        {
            case EventType.Normal:
                // カウントアップ.
                playerData.CountUpMeter(10);

                // アニメーション終了後に通常モードへ戻る.
                StartCoroutine(dugeonAnim01.StartAnimation());
                // dugeonAnim01.onFinished was wired to GetNormalMode in Start, so normal mode
                // returns only when this animation ends.
                _NormalEvent.ToutchCancelPanel.SetActive(true);
                break;
            case EventType.Powerup:
                _NormalEvent.ButtonScreen.SetActive(true);
                int levelUpPotionPrice = GetPriceLevelUpPotion();
                // With enough gold the price is taken now, before PowerupDecision rolls, so the
                // gold is spent even when that roll fails or the player is already at the level
                // cap.
                if (playerData.GoldCount >= levelUpPotionPrice)
                {
                    _NormalEvent.SetMessage(StringData.Get(Str.RE_POWERUP_DRINK));
                    DeadMan03.SetActive(false);
                    playerData.MinusGold(levelUpPotionPrice);
                    PlayerStatus.GetInstance().ShowStatus(false);
                    StartCoroutine(waitforpowerup(2f));
                }
                else
                {
                    _NormalEvent.SetMessage(playerData.IsJapanStage() ? StringData.Get(Str.RE_POWERUP_NO_MONEY_JP)
                                                                      : StringData.Get(Str.RE_POWERUP_NO_MONEY));
                    // Too little gold: nothing is charged and the game returns to normal mode
                    // after 2 seconds.
                    StartCoroutine(waitSecond(2f));
                }
                break;
            case EventType.Heal:
                // GetInnPrice multiplies GoldCount by percentInnPrice and the int cast drops the
                // fraction: 250 gold × 0.2 gives 50, 7 gold × 0.2 = 1.4 gives 1. It is recomputed
                // on each press, so the charge equals the quoted price only while gold is
                // unchanged.
                int innPrice = GetInnPrice();
                // The first press only quotes the price and relabels the buttons yes and no; the
                // next left press takes the else branch, pays and guarantees the heal.
                if (eventPhase == healPhaseStart) // 開始段階.
                {
                    eventPhase = healPhaseDialog; // 問い合わせ.

                    // 宿屋代金の問い合わせ.
                    string text = string.Format(playerData.IsJapanStage() ? StringData.Get(Str.RE_HEAL_DIALOG_JP)
                                                                           : StringData.Get(Str.RE_HEAL_DIALOG), innPrice);
                    _NormalEvent.SetMessage(text);
                    //「はい」
                    RandomButton_LText.text = StringData.Get(Str.B_BUTTON_YES);
                    //「いいえ」
                    RandomButton_RText.text = StringData.Get(Str.B_BUTTON_NO);
                }
                else
                {
                    // 所持金から料金を引く.
                    playerData.MinusGold(innPrice);
                    PlayerStatus.GetInstance().ShowStatus(false);

                    // 問い合わせ後.
                    eventPhase = healPhaseInnNoRisk;
                    _NormalEvent.SetMessage(StringData.Get(Str.RE_POWERUP_REST));
                    _NormalEvent.ButtonScreen.SetActive(true);
                    DeadMan02.SetActive(false);
                    // After 2 seconds HealDecision runs; the InnNoRisk phase set above makes its
                    // success branch certain.
                    StartCoroutine(waitforheal(2f));
                }
                break;
            case EventType.Chase:
                // Chase has no wait: the left button goes straight to the battle set up by
                // ChaseDecision.
                ChaseDecision();
                break;
            case EventType.Godstatue:
                _NormalEvent.SetMessage(playerData.IsJapanStage() ? StringData.Get(Str.RE_GODSTATUE_PRAY_JP)
                                                                  : StringData.Get(Str.RE_GODSTATUE_PRAY));
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitforgoddess(2f));
                break;
            case EventType.Devilstatue:
                _NormalEvent.SetMessage(playerData.IsJapanStage() ? StringData.Get(Str.RE_DEVILSTATUE_GIVE_JP)
                                                                  : StringData.Get(Str.RE_DEVILSTATUE_GIVE));
                _NormalEvent.ButtonScreen.SetActive(true);
                soundManager.PlaySE(SoundManager.SE.Monster_Cut);
                // Damage is half of the current HP with integer division: 15 HP gives 7 damage,
                // and 1 HP gives 0.
                playerData.AddDamage(playerData.PlayerHp / 2);
                PlayerStatus.GetInstance().ShowStatus(false);
                StartCoroutine(waitfordevil(2f));
                break;
            case EventType.Cemetary:
                _NormalEvent.SetMessage(StringData.Get(Str.RE_CEMETERY_CHECKING));
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitforcemetary(2f));
                break;
            case EventType.Blacksmith:
                OnClickBlackSmith();
                break;
            case EventType.Floor:
                _NormalEvent.SetMessage(StringData.Get(Str.RE_FLOOR_CHECKING));
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitforfloor(2f));
                break;
            case EventType.EventEnd:
                // EventEnd and EventBattle are the states left by the Decision methods; the left
                // button simply returns to normal mode from both.
                _NormalEvent.GetNormalMode();
                break;
            case EventType.EventBattle:
                _NormalEvent.GetNormalMode();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// ランダムボタンを押した時の分岐処理(右).
    /// </summary>
    public void RandomEvent_R()
    {
        // Acts on the right button, which for most events means leaving: ButtonScreen is shown and
        // normal mode returns after 1 second. Heal, Blacksmith, Skill, Warp and EventEnd add their
        // own steps.
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        switch (_eventType)
        {
            case EventType.Normal:
                break;
            case EventType.Powerup:
                _NormalEvent.SetMessage(playerData.IsJapanStage() ? StringData.Get(Str.RE_POWERUP_CANCEL_JP) : StringData.Get(Str.RE_POWERUP_CANCEL));
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitSecond(1f));
                break;
            case EventType.Heal:
                // At the dialog step, saying no still rests the player, but the InnHaveRisk phase
                // leaves HealDecision to roll; at the start step the right button just leaves.
                if (eventPhase == healPhaseDialog) // 問い合わせ段階.
                {
                    eventPhase = healPhaseInnHaveRisk; // 問い合わせありの宿屋.

                    // 再開.
                    _NormalEvent.SetMessage(StringData.Get(Str.RE_POWERUP_REST));
                    _NormalEvent.ButtonScreen.SetActive(true);
                    DeadMan02.SetActive(false);
                    StartCoroutine(waitforheal(2f));
                }
                else
                {
                    _NormalEvent.ButtonScreen.SetActive(true);
                    StartCoroutine(waitSecond(1f));
                }
                break;
            case EventType.Chase:
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitSecond(1f));
                break;
            case EventType.Cemetary:
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitSecond(1f));
                break;
            case EventType.Godstatue:
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitSecond(1f));
                break;
            case EventType.Devilstatue:
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitSecond(1f));
                break;
            case EventType.Blacksmith:
                // Clears the blacksmith flag that OnClickBlackSmith sets, so the equip window no
                // longer opens in blacksmith mode.
                _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().IsBlacksmith = false;
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitSecond(1f));
                break;
            case EventType.Floor:
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitSecond(1f));
                break;
            // SelectEvent never returns Skill or Warp. For Skill, this branch hides the skill
            // window and starts a battle; for Warp, it closes the warp window and returns to
            // normal mode.
            case EventType.Skill:
                _NormalEvent.SetMessage(StringData.Get(Str.RE_SKILL_START));
                _NormalEvent.SkillWindow.SetActive(false);
                _BattleEvent.BattleEventRaise();
                break;
            case EventType.Warp:
                _WarpWindowController.WarpWindow.SetActive(false);
                _NormalEvent.GetNormalMode();
                break;
            case EventType.EventEnd:
                // After an outcome the right button opens warp mode, while the left button returns
                // to normal mode.
                _WarpWindowController.WarpMode();
                break;
            case EventType.EventBattle:
                _NormalEvent.GetNormalMode();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// レベルアップのイベント処理.
    /// </summary>
    public void PowerupDecision()
    {
        // _eventType becomes EventEnd first, so the next press goes to the EventEnd branches. The
        // level-up needs both the 90 roll and a level below PlayerLvMax; at the cap the failure
        // text is shown.
        _eventType = RandomEvent.EventType.EventEnd;
        if (Probability.DetectFromPercent(90) && playerData.PlayerLv < PlayerData.PlayerLvMax)
        {
            playerData.LevelUpByItem();
            _NormalEvent.SetMessage(string.Format(StringData.Get(Str.RE_POWERUP_SUCCESS), playerData.PlayerName));
            soundManager.PlaySE(SoundManager.SE.LvUp);
            StartCoroutine(waitSecond(2f));
        }
        else
        {
            _NormalEvent.SetMessage(StringData.Get(Str.RE_POWERUP_FAILURE));
            StartCoroutine(waitSecond(2f));
        }
    }

    /// <summary>
    /// 待機後にレベルアップ判定.
    /// </summary>
    private IEnumerator waitforpowerup(float sec)
    {
        // Delay between the purchase message and PowerupDecision.
        yield return new WaitForSeconds(sec);
        PowerupDecision();
    }

    /// <summary>
    /// 回復の死亡判定.
    /// </summary>
    public void HealDecision()
    {
        // Success comes from the 90 roll or from having paid (InnNoRisk), so only an unpaid rest
        // can fail. On failure LostHalfGold takes half the gold instead of restoring HP.
        _eventType = RandomEvent.EventType.EventEnd;
        if (Probability.DetectFromPercent(90) || eventPhase == healPhaseInnNoRisk)
        {
            _NormalEvent.SetMessage(StringData.Get(Str.RE_HEAL_SUCCESS));
            playerData.RecoveryHpFull();
            soundManager.PlaySE(SoundManager.SE.HpRecoverry);
            StartCoroutine(waitSecond(2f));
        }
        else
        {
            _NormalEvent.SetMessage(playerData.IsJapanStage() ? StringData.Get(Str.RE_HEAL_FAILURE_JP)
                                                              : StringData.Get(Str.RE_HEAL_FAILURE));

            // 所持金半額.
            playerData.LostHalfGold();
            PlayerStatus.GetInstance().ShowStatus(false);
            StartCoroutine(waitSecond(2f));
        }
    }

    /// <summary>
    /// 待機後に回復判定.
    /// </summary>
    private IEnumerator waitforheal(float sec)
    {
        // Delay between the rest message and HealDecision.
        yield return new WaitForSeconds(sec);
        HealDecision();
    }

    /// <summary>
    /// 追跡者イベントの判定.
    /// </summary>
    public void ChaseDecision()
    {
        // _eventType is set to EventBattle before the enemy appears, so after the fight both
        // buttons route to GetNormalMode.
        _eventType = RandomEvent.EventType.EventBattle;

        _BattleEvent.ShowEnemy(playerData.StageNumber, BattleEvent.EnemyType.Cross);
    }

    /// <summary>
    /// 邪神像.
    /// </summary>
    public void DevilStatueDecision()
    {
        // An 80 roll tries to raise the hand's cards by one level through CardManager; if LevelUp
        // returns false, the text switches to the no-effect message. When the roll fails, a curse
        // is set instead. Both outcomes return to normal mode after 2 seconds.
        _eventType = RandomEvent.EventType.EventEnd;
        if (Probability.DetectFromPercent(80))
        {
            // The card screen is opened before LevelUp is called.
            CardManager.GetInstance().ShowCardScreen(false, true);

            // 手札のカードのレベルアップ.
            string str = playerData.IsJapanStage() ? StringData.Get(Str.RE_DEVILSTATUE_SUCCESS_JP)
                                                   : StringData.Get(Str.RE_DEVILSTATUE_SUCCESS);

            if (CardManager.GetInstance().LevelUp(1))
            {
                soundManager.PlaySE(SoundManager.SE.CardMatch);
            }
            else
            {
                str = StringData.Get(Str.RE_DEVILSTATUE_NO_EFFECT);
            }

            _NormalEvent.SetMessage(str);
            StartCoroutine(waitSecond(2f));
        }
        else
        {
            _eventType = RandomEvent.EventType.EventEnd;

            // 呪い.
            _NormalEvent.SetMessage(playerData.IsJapanStage() ? StringData.Get(Str.RE_DEVILSTATUE_FAILURE_JP)
                                                              : StringData.Get(Str.RE_DEVILSTATUE_FAILURE));
            soundManager.PlaySE(SoundManager.SE.Monster_Curse);
            playerData.SetCurse();
            playerData.IsCursedInThisBattle = false;
            StartCoroutine(waitSecond(2f));
        }
    }

    /// <summary>
    /// 待機後に邪神像の判定.
    /// </summary>
    private IEnumerator waitfordevil(float sec)
    {
        // Delay between the offering message and DevilStatueDecision.
        yield return new WaitForSeconds(sec);
        DevilStatueDecision();
    }

    /// <summary>
    /// 守護神像.
    /// </summary>
    public void PrayDecision()
    {
        // Rolls are nested. If each succeeds at its given percent, full recovery comes 50% of the
        // time, level-up plus recovery 0.5 × 0.15 = 7.5%, and a battle the remaining 42.5%.
        _eventType = RandomEvent.EventType.EventEnd;
        if (Probability.DetectFromPercent(50))
        {
            // 全回復.
            _NormalEvent.SetMessage(StringData.Get(Str.RE_GODSTATUE_SUCCESS));
            playerData.RecoveryAllStatus();
            soundManager.PlaySE(SoundManager.SE.HpRecoverry);
            StartCoroutine(waitSecond(3f));
        }
        else if (Probability.DetectFromPercent(15))
        {
            // レベルアップと全回復.
            _NormalEvent.SetMessage(string.Format(StringData.Get(Str.RE_GODSTATUE_SUCCESS_LVUP), playerData.PlayerName));
            playerData.LevelUpByItem();
            playerData.RecoveryAllStatus();
            soundManager.PlaySE(SoundManager.SE.LvUp);
            StartCoroutine(waitSecond(3f));
        }
        else
        {
            // 戦闘.
            _eventType = RandomEvent.EventType.EventBattle;
            // No waitSecond is started on this branch: the statue and ButtonScreen are hidden and
            // BattleEvent.ShowEnemy takes over.
            Godstatue.SetActive(false);
            _NormalEvent.ButtonScreen.SetActive(false);
            _BattleEvent.ShowEnemy(playerData.StageNumber, BattleEvent.EnemyType.Goddess);
        }
    }

    /// <summary>
    /// 待機後に守護神像の判定.
    /// </summary>
    private IEnumerator waitforgoddess(float sec)
    {
        yield return new WaitForSeconds(sec);
        // Delay between the prayer message and PrayDecision.
        PrayDecision();
    }

    /// <summary>
    /// 墓地.
    /// </summary>
    public void CemetaryDecision()
    {
        // Four nested outcomes. If each roll succeeds at 30%, the split is gold 30%, crystals 0.7
        // × 0.3 = 21%, an accessory 0.49 × 0.3 = 14.7%, and a battle the remaining 34.3%.
        _eventType = RandomEvent.EventType.EventEnd;
        if (Probability.DetectFromPercent(30))
        {
            //小判
            Gold.SetActive(true);
            int money = 0;
            // Gold scales with level: level 7 gives 7 × 20 = 140.
            money = playerData.PlayerLv * 20;
            _NormalEvent.SetMessage(string.Format(StringData.Get(Str.RE_CEMETERY_FMT_GOLD), money));
            playerData.AddGold(money);
            soundManager.PlaySE(SoundManager.SE.TresureGet);
            StartCoroutine(waitSecond(3f));
        }
        else if (Probability.DetectFromPercent(30))
        {
            //石
            Stone.SetActive(true);
            int stone = 0;
            // Crystals scale with stage: stage 3 gives 3 × 2 = 6.
            stone = playerData.StageNumber * 2;
            _NormalEvent.SetMessage(string.Format(StringData.Get(Str.RE_CEMETERY_FMT_STONE), stone));
            playerData.AddCrystal(stone);
            _NormalEvent.ButtonScreen.SetActive(true);
            soundManager.PlaySE(SoundManager.SE.TresureGet);
            StartCoroutine(waitSecond(3f));
        }
        else if (Probability.DetectFromPercent(30))
        {
            //アクセサリー
            _TresureEvent.GetAccessory();
        }
        else
        {
            _eventType = RandomEvent.EventType.EventBattle;
            _NormalEvent.ButtonScreen.SetActive(false);
            _BattleEvent.ShowEnemy(playerData.StageNumber, BattleEvent.EnemyType.Cemetary);
        }
    }

    /// <summary>
    /// 待機後に墓地の判定.
    /// </summary>
    private IEnumerator waitforcemetary(float sec)
    {
        yield return new WaitForSeconds(sec);
        // Delay between the search message and CemetaryDecision.
        CemetaryDecision();
    }

    /// <summary>
    /// フロア.
    /// </summary>
    public void FloorDecision()
    {
        // A 40 roll gives a reward, otherwise a trap. Japanese stages pay gold equal to the
        // current MeterCount, and other stages pay crystals equal to StageNumber (stage 4 gives
        // 4).
        _eventType = RandomEvent.EventType.EventEnd;

        if (Probability.DetectFromPercent(40))
        {
            if (playerData.IsJapanStage())
            {
                // 小判.
                Gold.SetActive(true);
                int money = playerData.MeterCount;
                _NormalEvent.SetMessage(string.Format(StringData.Get(Str.RE_FLOOR_FMT_GOLD), money));
                playerData.AddGold(money);
            }
            else
            {
                //石
                Stone.SetActive(true);
                int stone = 0;
                stone = playerData.StageNumber;
                _NormalEvent.SetMessage(string.Format(StringData.Get(Str.RE_FLOOR_FMT_STONE), stone));
                playerData.AddCrystal(stone);
            }

            _NormalEvent.ButtonScreen.SetActive(true);
            soundManager.PlaySE(SoundManager.SE.TresureGet);
            StartCoroutine(waitSecond(3f));
        }
        else
        {
            // The trap's damage is not applied here: TrapAnim01.onFinished was wired to
            // FloorTrapDamage in Start, so it runs when the animation ends.
            FloorTrap.SetActive(true);
            _NormalEvent.SetMessage(StringData.Get(Str.RE_FLOOR_FAILURE)); // 罠.
            _NormalEvent.ButtonScreen.SetActive(true);
            soundManager.PlaySE(SoundManager.SE.Stab);

            StartCoroutine(TrapAnim01.StartAnimation());
        }
    }

    /// <summary>
    /// 床トラップ.
    /// </summary>
    public void FloorTrapDamage()
    {
        // Runs when the trap animation finishes. StatusCalc is called before TrapAvoidRate is
        // read, so the avoid roll uses freshly calculated status.
        PlayerStatus playerStatus = PlayerStatus.GetInstance();
        playerStatus.StatusCalc();

        // Input stays disabled until the 2-second return to normal mode below.
        _NormalEvent.DisableInput();

        if (Probability.DetectFromPercent(playerStatus.TrapAvoidRate))
        {
            _NormalEvent.SetMessage(string.Format(StringData.Get(Str.RE_FLOOR_FMT_AVOID_DAMAGE), playerData.PlayerName)); // 〜はうまくよけた！.
            soundManager.PlaySE(SoundManager.SE.AttackMiss);
        }
        else
        {
            // Japanese stages scale damage with level, others with the square of the stage: level
            // 6 gives 6 × 5 + 5 = 35, and stage 3 gives 3 × 3 × 5 = 45.
            int damage = playerData.IsJapanStage() ?
                            playerData.PlayerLv * 5 + 5
                          : playerData.StageNumber * playerData.StageNumber * 5;

            _NormalEvent.SetMessage(string.Format(StringData.Get(Str.RE_FLOOR_FMT_DAMAGE), playerData.PlayerName, damage)); // 〜は＊＊＊のダメージ.
            playerData.AddDamage(damage);
            playerStatus.ShowStatus(false);
            soundManager.PlaySE(SoundManager.SE.MonsterAttack);
            _BattleEvent.StartPlayerGuardAnimation();
        }

        // Dodge or hit, both paths return to normal mode after 2 seconds.
        StartCoroutine(waitSecond(2f));
    }

    /// <summary>
    /// 待機後に床の判定.
    /// </summary>
    private IEnumerator waitforfloor(float sec)
    {
        // Delay between the floor-check message and FloorDecision.
        yield return new WaitForSeconds(sec);
        FloorDecision();
    }

    /// <summary>
    /// 待機後に通常モードへ戻る.
    /// </summary>
    private IEnumerator waitSecond(float sec)
    {
        // Shared return path: nearly every outcome in this class ends by waiting here and then
        // calling GetNormalMode.
        yield return new WaitForSeconds(sec);
        _NormalEvent.GetNormalMode();
    }

    /// <summary>
    /// 待機のみ.
    /// </summary>
    private IEnumerator waitforSecond(float sec)
    {
        // Only waits; nothing follows the delay.
        yield return new WaitForSeconds(sec);
    }

    /// <summary>
    /// ランダム用画像の削除.
    /// </summary>
    public void DeleteRandomImage()
    {
        // Hides every picture this class can show, including the Gold and Stone rewards and
        // Blacksmith, and hides both event buttons. RandomButton_L is re-enabled through _Button
        // before it is hidden.
        DeadMan02.SetActive(false);
        DeadMan03.SetActive(false);
        Gold.SetActive(false);
        Stone.SetActive(false);
        _Button.EnableButton(RandomButton_L, true);
        RandomButton_L.SetActive(false);
        RandomButton_R.SetActive(false);
        FloorTrap.SetActive(false);
        Devilstatue.SetActive(false);
        Godstatue.SetActive(false);
        Cemetary.SetActive(false);
        Blacksmith.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        // Caches the shared player and sound instances that every other method here uses.
        playerData = PlayerData.GetInstance();

        soundManager = SoundManager.GetInstance();

        // Wires animation ends to their follow-up steps: the dungeon animation returns to normal
        // mode and the trap animation applies FloorTrapDamage.
        dugeonAnim01.onFinished += _NormalEvent.GetNormalMode;
        TrapAnim01.onFinished += FloorTrapDamage;

        // Japanese stages get different sprites, loaded by path, and the gold picture is resized
        // to 96 × 96; this is decided once, when Start runs.
        if (playerData.IsJapanStage())
        {
            Lib.ReplaceImageSprite(Gold.GetComponent<Image>(), "Images/Equip/Koban");
            Gold.GetComponent<RectTransform>().sizeDelta = new Vector2(96f, 96f);
            Lib.ReplaceImageSprite(DeadMan02.GetComponent<Image>(), "Images/Monster/Ebisu");
            Lib.ReplaceImageSprite(DeadMan03.GetComponent<Image>(), "Images/Monster/Komuso");
            Lib.ReplaceImageSprite(Devilstatue.GetComponent<Image>(), "Images/Event/Statue/Rakan");
            Lib.ReplaceImageSprite(Godstatue.GetComponent<Image>(), "Images/Event/Statue/Senju");
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// レベルアップの薬の値段、レベルに合わせて変動する.
    /// </summary>
    /// <returns>薬の値段。</returns>
    public int GetPriceLevelUpPotion()
    {
        // Japanese stages price linearly, others by the square of the level: level 10 costs 10 × 5
        // = 50 in Japanese style and 10 × 10 × 3 = 300 otherwise.
        if (playerData.IsJapanStage())
        {
            return playerData.PlayerLv * 5;
        }
        return playerData.PlayerLv * playerData.PlayerLv * 3;
    }

    /// <summary>
    /// 鍛冶屋ボタンが押されたときの処理.
    /// </summary>
    public void OnClickBlackSmith()
    {
        // Puts the equip window in blacksmith mode and then opens it through the item button;
        // RandomEvent_R clears the flag when the player leaves.
        _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().IsBlacksmith = true;
        _Button.ItemButtonClick();
    }

    /// <summary>
    /// 和風専用.
    /// </summary>
    /// <returns>回復亡者の宿屋料金</returns>
    private int GetInnPrice()
    {
        // 所持金の一定割合をhealイベント時には取られる.
        return (int)(playerData.GoldCount * percentInnPrice);
    }

    /// <summary> .
    /// 和風用 .
    /// 回復亡者の宿屋の発生条件 .
    /// </summary>
    /// <returns>判定結果</returns>
    private bool IsInnValidate()
    {
        // Gold must be at least level × minInnGold: at level 4 with the default 5, that is 20
        // gold. Because the check runs in SelectEvent, a poor player never sees the rest stop.
        return playerData.GoldCount >= playerData.PlayerLv * minInnGold;
    }
}
