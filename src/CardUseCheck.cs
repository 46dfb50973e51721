/*
 * Lets the player drag a battle card and decides, from where it is released, whether the card
 * attacks, merges into another card, or returns to its slot. A drag creates a floating copy under
 * the card's parent. OnDrag moves that copy, and once it passes an upward threshold it starts the
 * StartAttack coroutine. Otherwise OnEndDrag picks a merge target or the card's own slot and runs
 * StartOverlap. ShowAttackMessage fills shared fields such as carddamage, attackMessage, isAttack,
 * isAvoidance and extraSkill, which StartAttack then reads. Every path ends in
 * DestroyDraggingCard, which puts the card back, unlocks the other cards and re-enables input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The pointer handler interfaces let Unity's EventSystem deliver drag and click events straight to
/// this card's component.
/// </summary>
public class CardUseCheck : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler {
    /// <summary>
    /// These service singletons are fetched in Start, so every handler below assumes Start has
    /// already run.
    /// </summary>
    BattleEvent battleEvent;
    PlayerStatus playerStatus;
    PlayerData playerData;
    UIUpDate uiUpdate;
    CardManager cardManager;
    SoundManager soundManager;
    TutorialController tutorialController;

    // take damage flashing Count
    [SerializeField]int MonsterFlashTimes = 20;
    // take damage flashing interval
    [SerializeField]float MonsterFlashSecond = 0.05f;

    // interval time of avoid message
    [SerializeField]float IntervalAvoidMsg = 1.5f;
    // rate of end animation of attack 
    [SerializeField]float IntervalAtkAnimeRate = 0.5f;

    // animation interval of card's overlap and back
    [SerializeField]float CardMoveIntercalSec = 0.05f;

    // Normal Event
    public NormalEvent _NormalEvent;

    /// <summary>
    /// Card index
    /// </summary>
    public int CardIndex{get;set;}

    /// <summary>
    /// Set to this card's parent on the first drag, not looked up as a Canvas, and the drag copy is
    /// parented under it.
    /// </summary>
    private Transform canvasTran;   // Canvas Object.
    private GameObject draggingObject;  //Dragging Object  
    private RectTransform draggingRectTransform;    //Dragging RecttTransform
    private Color colorSrc; // Original object color

    /// <summary>
    /// When assigned, this replaces the card's own RectTransform as the space used to measure and
    /// move the drag.
    /// </summary>
    public RectTransform Target;    //Your Target Rect Transform
    protected bool dragging = false;//Whether to drag
    private RectTransform rectTransform;//target RectTransform;
    /// <summary>
    /// The drag copy's position in TargetTransform space; it gains each pointer delta and is
    /// clamped to the field limits.
    /// </summary>
    private Vector2 anchoredPosition;   //Miss Click use
    /// <summary>
    /// Captured once, on the first drag, and restored by DestroyDraggingCard after every drag.
    /// </summary>
    private Vector2 baseAnchorPosition; // Original anchored position

    // param
    private bool isSettingAnchorPosition; // Location has been set
    private bool isReset; // Position has been reset
    /// <summary>
    /// Attack is set when OnDrag crosses the attack line, Grow or Back by OnEndDrag, and Stop by
    /// InitParam.
    /// </summary>
    enum Phase {
        Stop,   // stop
        Attack, // attack
        Grow,   // overlap
        Back    // back
    }
    Phase phase = Phase.Stop;

    /// <summary>
    /// Set by ShowAttackMessage when the avoid roll succeeds; StartAttack then skips all damage.
    /// </summary>
    bool isAvoidance;   // surely avoid flag
    bool isAttack;  // attack flag

    /// <summary>
    /// Rolled by GetExtraSkill only for Slash, Stab and Blow cards; InvokeExtraSkill applies the
    /// result.
    /// </summary>
    enum ExtraSkill {
        None,   // Nothing
        Kill,   // Onetap 
        Debuff, // Debuff
        Stun    // Stun
    }
    ExtraSkill extraSkill = ExtraSkill.None;    // extra skill

    /// <summary>
    /// Both values are computed in ShowAttackMessage and may be replaced by InvokeExtraSkill before
    /// StartAttack uses them.
    /// </summary>
    int carddamage = 0; // damage
    string attackMessage = string.Empty; // damage message

    /// <summary>
    /// Caches the singletons used by every handler; a drag that arrives before this runs would find
    /// null fields.
    /// </summary>
    private void Start () {
        battleEvent = BattleEvent.GetInstance();
        playerStatus = PlayerStatus.GetInstance();
        playerData = PlayerData.GetInstance();
        uiUpdate = UIUpDate.GetInstance();
        cardManager = CardManager.GetInstance();
        _NormalEvent = NormalEvent.GetInstance();
        soundManager = SoundManager.GetInstance();
        tutorialController = TutorialController.GetInstance();
	}

    void Update () {
    }

    /// <summary>
    /// Create Drag Object
    /// </summary>
    private void CreateDragObject(){
        // The copy goes last among its siblings so it draws on top of the other cards in the same
        // parent.
        draggingObject = new GameObject("Dragging Object");
        draggingObject.transform.SetParent(this.canvasTran,false);
        draggingObject.transform.SetAsLastSibling();
        draggingObject.transform.localScale = Vector3.one;

        var cg = draggingObject.AddComponent<CanvasGroup>();
        // Turning off raycast blocking keeps the floating copy from catching the pointer events
        // used for the drag.
        cg.blocksRaycasts = false;
        var image = draggingObject.AddComponent<Image>();
        var srcImage = this.GetComponent<Image>();
        // The copy starts with the Dummy sprite, and OnDrag swaps in the card's real sprite on
        // each move.
        image.sprite = Resources.Load<Sprite>("Images/Card/Dummy");
        image.rectTransform.sizeDelta = srcImage.rectTransform.sizeDelta;
        image.color = srcImage.color;
        image.material = srcImage.material;
        // Stores the card's colour at the moment the copy is made.
        colorSrc = srcImage.color;

        draggingRectTransform = draggingObject.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Set the image of the card when dragging
    /// </summary>
    private void SetImage(GameObject draggingObject){
        // Adds an Image only when the object has none; if an Image already exists, nothing is
        // changed, including draggingRectTransform.
        var image = draggingObject.GetComponent<Image>();
        if(image != null) return;

        image = draggingObject.AddComponent<Image>();
        var srcImage = this.GetComponent<Image>();
        image.sprite = srcImage.sprite;
        image.rectTransform.sizeDelta = srcImage.rectTransform.sizeDelta;
        image.color = srcImage.color;
        image.material = srcImage.material;

        draggingRectTransform = draggingObject.GetComponent<RectTransform>();
    }

    /// <summary>
    /// target RectTransForm
    /// </summary>
    public RectTransform TargetTransform{
        // Uses Target when it is set; otherwise it looks up this object's RectTransform once and
        // reuses it.
        get{
            if(this.Target != null){
                return this.Target;
            }
            else{
                if(this.rectTransform == null){
                    this.rectTransform = this.GetComponent<RectTransform>();
                }
                return this.rectTransform;
            }
        }
    }

    /// <summary>
    /// Mouse down edge drag(IBeginDragHandler)
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData){
        // Only the first drag records the resting position and parent, so every later drag returns
        // the card to that same spot.
        if(!this.isSettingAnchorPosition){
            this.isSettingAnchorPosition = true;
            this.baseAnchorPosition = this.TargetTransform.anchoredPosition;
            this.canvasTran = this.transform.parent;
        }

        // While the skill window is open, cards are chosen by clicking instead; returning before
        // dragging is set makes OnDrag and OnEndDrag do nothing.
        if (battleEvent.SkillWindow.activeSelf == true)
        {
            return;
        }

        if(!this.MayDrag(eventData)) return;

        Vector2 position = new Vector2();
        var rectTransform = this.TargetTransform;

        // The converted point itself is not used; the check only makes sure the press maps onto
        // the card's rectangle plane before the drag starts.
        if(RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform,eventData.position,eventData.pressEventCamera,out position)){
            // A CardID equal to CardIndexIsNotExist (0) marks an empty slot, which cannot be
            // dragged.
            if(cardManager.GetCardStatus(this.CardIndex).CardID == CardIndexIsNotExist){
                // When there is no card, it is invalidated
                return;
            }
                
            this.dragging = true;
            // The drag starts from the card's current position, and OnDrag adds pointer deltas to
            // it.
            this.anchoredPosition = this.TargetTransform.anchoredPosition;

            CreateDragObject();
            draggingRectTransform.anchoredPosition = this.anchoredPosition;
            cardManager.SetCardColorInDrag(this.CardIndex, anchoredPosition);
            cardManager.HideSkill();

            SetCardInfoMessage();
        }
    }

    /// <summary>
    /// Dragging(IDragHandler)
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData){
        if(!this.dragging) return;
        // Each move resets isReset and sets phase back to Stop, so only the Attack, Grow or Back
        // step that follows decides the outcome.
        InitParam();

        Vector2 prevLocalPoint = new Vector2();
        Vector2 localPoint = new Vector2();
        var rectTransform = this.TargetTransform;
        // Both the previous and the current screen points are converted into local space, and
        // their difference is added, so the card follows the pointer whatever the canvas scale.
        // For example, previous (10,20) and current (15,32) add (5,12).
        if(RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform,eventData.position- eventData.delta,eventData.pressEventCamera,out prevLocalPoint)){
            if(RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform,eventData.position,eventData.pressEventCamera,out localPoint)){
                anchoredPosition += localPoint-prevLocalPoint ;
                
                // Adjusted to not go out of the field
                if( anchoredPosition.x < cardManager.MinCardX )
                {
                    anchoredPosition.x = cardManager.MinCardX;
                }
                if( anchoredPosition.x > cardManager.MaxCardX )
                {
                    anchoredPosition.x = cardManager.MaxCardX;
                }
                if( anchoredPosition.y < cardManager.MinCardY)
                {
                    anchoredPosition.y = cardManager.MinCardY;
                }
                // Move the card up to 0 and stop moving.
                if( anchoredPosition.y > 0f && tutorialController.IsDisableAttack() )
                {
                    anchoredPosition.y = 0f;
                }

                // Proceed to the next action if MaxCardY is exceeded.
                // MaxCardY : The maximum y position of the card in the recall state
                if ( anchoredPosition.y > cardManager.MaxCardY * cardManager.cardAttackMoveRate && !tutorialController.IsDisableAttack() )
                {
                    dragging = false;
                    phase = Phase.Attack;
                    StartCoroutine(StartAttack());
                    return;
                }

                // Card color change
                cardManager.SetCardColorInDrag(this.CardIndex, anchoredPosition);

                draggingRectTransform.anchoredPosition = anchoredPosition;
                // Replaces the Dummy sprite set in CreateDragObject with the card's real sprite.
                this.draggingObject.GetComponent<Image>().sprite = this.GetComponent<Image>().sprite;

                // Hides the original card while its copy moves, and locks the other cards.
                EnableCard(false);
            }
        }
    }

    /// <summary>
    /// Drag end (IEndDragHandler)
    /// </summary>
    public void OnEndDrag(PointerEventData eventData){
        // Attack drags have already cleared dragging, so they return here.
        if(!this.dragging) return;

        var rectTransform = this.TargetTransform;

        this.dragging = false;
        cardManager.HideSkill();

        if ( phase == Phase.Attack )
        {
            return;
        }

        // Input stays off until DestroyDraggingCard turns it back on when StartOverlap finishes.
        _NormalEvent.DisableInput();
        int nOverlapCard = -1;

        if(draggingRectTransform != null)
        {
            // A non-negative result is the index of the card the copy was dropped on; -1 remains
            // when nothing overlaps.
            nOverlapCard = cardManager.GetOverlappedCard(this.CardIndex, draggingRectTransform.anchoredPosition);
        }

        // When the drag is complete
        // Determine whether the cards overlap
        if ( nOverlapCard >= 0 )
        {
            // Grow slides the copy onto the other card and then upgrades it, while Back slides it
            // home to its own slot.
            phase = Phase.Grow;
            StartCoroutine ( StartOverlap( nOverlapCard ) );
        }
        else
        {
            phase = Phase.Back;
            StartCoroutine ( StartOverlap( this.CardIndex ) );
        }
    }

    /// <summary>
    /// Whether drag and drop is possible
    /// </summary>
    private bool MayDrag(PointerEventData eventData){
        // Refuses the drag when this component is disabled; otherwise the drag is allowed only
        // while the card's Image is enabled, which EnableCard turns on and off.
        if(!enabled){
            Debug.LogError("locked:" + this.CardIndex);
            return false;
        }
        return this.gameObject.GetComponent<Image>().enabled;
    }

    /// <summary>
    /// Initialize
    /// </summary>
    private void InitParam()
    {
        // Clears the flags for one drag cycle; it runs on every move and at the end of each
        // outcome.
        isReset  = false;
        phase = Phase.Stop;
    }
    
    /// <summary>
    /// Destroy card when dragging
    /// </summary>
    private void DestroyDraggingCard()
    {
        // Common end for attack, merge and return. isReset is true only after an attack or a
        // merge, and only then is this slot reset to a freshly drawn card. Position, visibility,
        // the other cards' lock, colours, phase and input are restored every time.
        Destroy(draggingObject);
        draggingRectTransform = null;

        if ( isReset ) 
        {
            // Reset the card and you're done
            this.cardManager.ResetCard( CardIndex );
        }

        // Reset your position
        this.TargetTransform.anchoredPosition = this.baseAnchorPosition;
        EnableCard(true);

        cardManager.SetCardColorRestore();

        InitParam();
        _NormalEvent.EnableInput(false);
    }

    /// <summary>
    /// Card lock and unlock
    /// </summary>
    void EnableCard( bool isEnable )
    {
        // Shows the card as opaque white or fully transparent, toggles its Image, and locks the
        // other cards while this one is hidden.
        this.gameObject.GetComponent<Image>().color = isEnable ? Vector4.one : Vector4.zero;
        this.gameObject.GetComponent<Image>().enabled = isEnable;
        cardManager.LockOtherCard ( this, !isEnable );
    }

    /// <summary>
    /// Card attack action
    /// </summary>
    IEnumerator StartAttack()
    {
        // The floating copy is hidden during the attack, and the per-attack flags are cleared
        // before ShowAttackMessage sets them again.
        EnableCard(false);
        _NormalEvent.DisableInput();
        draggingObject.SetActive(false);

        isAttack = false;
        extraSkill = ExtraSkill.None;

        // Waits at least the standard pre-attack interval. For example, a miss returns
        // IntervalAvoidMsg (1.5), and with a pre-interval of 1.0 the wait is 1.5 seconds.
        float wait = Mathf.Max(ShowAttackMessage(), battleEvent.intervalPlayerAttackPre);
        yield return new WaitForSeconds ( wait );

        wait = battleEvent.intervalPlayerAttackAfter; // turn of standby animation

        string afterDamageMessage = null;

        // On an avoided attack only the miss message is shown, with no damage and no flash.
        if( isAvoidance )
        {
            _NormalEvent.SetMessage( string.Format ( StringData.Get(Str.CUC_AVOID_ATTACK) , battleEvent._MonsterData.MonsterName ) );
            extraSkill = ExtraSkill.None;
        }
        else
        {
            // Scenario where a surefire skill hits first
            if(isAttack && extraSkill == ExtraSkill.Kill)
            {
                InvokeExtraSkill(extraSkill);
            }
            // Debuff and Stun fire only when the hit would not already defeat the monster. Their
            // message is shown first, and the damage together with the saved damage message is
            // held until after the skill interval.
            if ( isAttack && battleEvent._MonsterData.Monsterhp > carddamage && extraSkill != ExtraSkill.None && extraSkill != ExtraSkill.Kill )
            {
                afterDamageMessage = attackMessage;
                wait = InvokeExtraSkill(extraSkill);
            }

            // When a skill fired, attackMessage here holds the skill's message rather than the
            // plain damage message.
            _NormalEvent.SetMessage( attackMessage );
            playerStatus.ShowStatus(false);
            battleEvent.UpdateMonsterHpGauge();

            if ( isAttack )
            {
                // Deferred damage is skipped here and applied after the wait below.
                if(afterDamageMessage == null){
                    battleEvent._MonsterData.AddDamage(carddamage);
                }
                playerStatus.ShowStatus(false);
                battleEvent.UpdateMonsterHpGauge();

                // I succeeded in the attack and updated the maximum damage record
                playerData.RegisterMaxDamage( carddamage );

                // Hit animation
                Image monsterImage = battleEvent.Monster.GetComponent<Image>();
                // Toggles the monster image MonsterFlashTimes × 2 times, each MonsterFlashSecond /
                // 2 apart, for about 20 × 0.05 = 1.0 s by default. The last pass uses an odd i, so
                // the image ends up visible.
                for ( int i = 0; i < MonsterFlashTimes * 2; i++ )
                {
                    monsterImage.enabled = ( i % 2 != 0 ) ;
                    yield return new WaitForSeconds( MonsterFlashSecond / 2 );
                }

                // Wait for the sum of the normal message display time and flash time.
                wait = Mathf.Max(0f,wait - MonsterFlashTimes * MonsterFlashSecond );
            }
        }

        yield return new WaitForSeconds(wait);

        // Applies the damage held back behind a Debuff or Stun message, then gives it its own
        // display interval.
        if(afterDamageMessage != null){
            battleEvent._MonsterData.AddDamage(carddamage);
            _NormalEvent.SetMessage(afterDamageMessage);
            playerStatus.ShowStatus(false);
            battleEvent.UpdateMonsterHpGauge();
            
            yield return new WaitForSeconds(battleEvent.intervalPlayerAttackAfter);
        }

        // Resetting the slot makes the used card slot return as a newly drawn card.
        isReset = true; // I will reset it to the state of drawing the card.
        DestroyDraggingCard();

        // Next turn
        battleEvent.AddTurn(1);
    }

    /// <summary>
    /// Show attack message
    /// </summary>
    /// <returns>wait frame time</returns>
    float ShowAttackMessage()
    {
        // Sets carddamage, attackMessage, isAttack, isAvoidance and extraSkill for StartAttack,
        // and returns the time to wait before the result is shown.
        CardStatus cardStatus = cardManager.GetCardStatus(this.CardIndex);
        MonsterData md = battleEvent._MonsterData;
        PlayerStatus ps = playerStatus;

        carddamage = 0;
        int playerhpgetsum = 0;
        float intervalPre = 0f;

        attackMessage = string.Empty;
        isAvoidance = false;

        // avoid check
        switch(cardStatus.EffectType)
        {
            // Only the four attack types can miss. Random.Range on ints excludes its maximum, so
            // the roll is 0 to 999 against a per-mille value; for example, 300 misses 30% of the
            // time.
            case CardStatus.Effect.Slash:	// Slash
            case CardStatus.Effect.Stab:	// Stab
            case CardStatus.Effect.Blow:	// Blow
            case CardStatus.Effect.Spell:	// Spell
                int nPercent = GetAvoidPercent();

                // perfect evation
                if(Random.Range(0, PercentMax) < nPercent)
                {
                    intervalPre = battleEvent.intervalPlayerAttackPre;
                    isAvoidance = true;
                    // Play SE
                    soundManager.PlaySE(SoundManager.SE.AttackMiss);
                    return IntervalAvoidMsg;
                }
                break;
        }

        switch(cardStatus.EffectType)
        {
            case CardStatus.Effect.Slash:	// Slash
                carddamage = GetDirectDamage();
                Debug.Log("斬撃");

                // For attack cards, CardComment takes the monster name as {0} and the damage as
                // {1}.
                attackMessage = string.Format(cardStatus.CardComment, md.MonsterName, carddamage);
                intervalPre = battleEvent.intervalPlayerAttackPre;
                isAttack = true;
                
                // Play SE
                soundManager.PlaySE(SoundManager.SE.Slash);

                // Only the three physical attack types roll an extra skill.
                extraSkill = GetExtraSkill();
                break;

            case CardStatus.Effect.Stab:	// Stab
                carddamage = GetDirectDamage();
                Debug.Log("刺突");

                attackMessage = string.Format(cardStatus.CardComment, md.MonsterName, carddamage);
                intervalPre = battleEvent.intervalPlayerAttackPre;
                isAttack = true;
                
                // Play SE
                soundManager.PlaySE(SoundManager.SE.Stab);

                extraSkill = GetExtraSkill();
                break;

            case CardStatus.Effect.Blow:	// Blow
                carddamage = GetDirectDamage();
                Debug.Log("打撃");

                attackMessage = string.Format(cardStatus.CardComment, md.MonsterName, carddamage);
                intervalPre = battleEvent.intervalPlayerAttackPre;
                isAttack = true;
                
                // Play SE
                soundManager.PlaySE(SoundManager.SE.Blow);

                extraSkill = GetExtraSkill();
                break;

            case CardStatus.Effect.Spell:	// Spell
                carddamage = GetMagicDamage();
                Debug.Log("魔法攻撃");

                attackMessage = string.Format(cardStatus.CardComment, md.MonsterName, carddamage);
                // Spell waits for a fraction of its attack animation's length; for example, a 2 s
                // animation × 0.5 gives 1 s.
                intervalPre = battleEvent.ShowAttackAnimation(cardStatus.EffectType) * IntervalAtkAnimeRate;
                isAttack = true;
                
                // Play SE
                soundManager.PlaySE(SoundManager.SE.Magic_Thunder);
                break;

            // The message shows the amount RecoveryHpByItem returns, not the raw heal value;
            // isAttack stays false, so no damage or flash follows.
            case CardStatus.Effect.Heal:  //Heal
                playerhpgetsum = GetHealPoint();
                Debug.Log("回復");
                playerhpgetsum = playerData.RecoveryHpByItem( playerhpgetsum );
                attackMessage = string.Format(cardStatus.CardComment, playerhpgetsum);

                intervalPre = battleEvent.StartPlayerHealAnimation();
                
                // Play SE
                soundManager.PlaySE(SoundManager.SE.HpRecoverry);

                break;

            case CardStatus.Effect.Guard:   // Guard
                // Raises defence by CardPower, while the message shows CardPower × 100 from
                // GetGuardUpPoint.
                playerData.SkillUpDef( cardStatus.CardPower );
                Debug.Log("防御");

                attackMessage = string.Format(cardStatus.CardComment, GetGuardUpPoint());
                intervalPre = battleEvent.StartPlayerGuardAnimation();

                // Play SE
                soundManager.PlaySE(SoundManager.SE.Guard);
                break;

            default:	// Other
                Debug.Log("その他");
                // Unlike CalcDamage, this formula uses no attribute multiplier and no minimum of
                // 1.
                carddamage = (int)(cardStatus.CardPower * ps.AtkTotal - md.DefCalced);
                attackMessage = string.Format(cardStatus.CardComment, md.MonsterName, carddamage);
                intervalPre = battleEvent.ShowAttackAnimation(cardStatus.EffectType) * IntervalAtkAnimeRate;

                // Play SE
                soundManager.PlaySE(SoundManager.SE.Slash);

                break;
        }
        Debug.Log( string.Format ( StringData.Get(Str.CUC_ATTACK_DAMAGE), md.MonsterName, carddamage));

        return intervalPre;
    }

    /// <summary>
    /// Calc damage
    /// </summary>
    int CalcDamage ( CardStatus cardStatus, int atk, int def )
    {
        // Damage is max(1, power × atk × attribute − def), truncated. For example, 1.5 × 20 × 1.2
        // − 10 = 26.
        float skillPower = cardStatus.CardPower;
        // The attribute multiplier depends on the monster's attribute and the battle's weapon and
        // other bonus rates.
        float attrPower = playerStatus.equipLoad.GetAttributePower(battleEvent._MonsterData.MonsterAtt, battleEvent.AttackWeaponPlusRate, battleEvent.AttackOtherPlusRate);
        return (int)Mathf.Max(1f, skillPower * atk * attrPower - def );
    }

    /// <summary>
    /// Slides the copy toward the target slot, halving the gap every CardMoveIntercalSec for at
    /// most 10 steps. A 160-unit gap takes 9 steps before the gap measured before a move falls to 1
    /// or less.
    /// </summary>
    IEnumerator StartOverlap ( int baseCardIndex )
    {
        Vector2 posBase = cardManager.GetCardRectTransform( baseCardIndex ).anchoredPosition ;
        Vector2 posCard = draggingRectTransform.anchoredPosition ;

        int count = 10;

        // Draw cards closer to each other
        if ( phase == Phase.Grow )
        {
            soundManager.PlaySE(SoundManager.SE.CardMatch);
        }

        while ( count > 0 )
        {
            yield return new WaitForSeconds( CardMoveIntercalSec );

            // This process is moved closer to the center by half the distance between cards every frame.
            Vector2 posWork = posBase - draggingRectTransform.anchoredPosition ;
            draggingRectTransform.anchoredPosition += posWork /2;

            // End loop if moving close to the same point
            if ( Mathf.Abs(posWork.x) <= 1f && Mathf.Abs(posWork.y) <= 1f ) break;
            count --;
        }

        if ( phase == Phase.Grow )
        {
            // The grown card's ID is the dragged card's ID plus GrowCardIDPlus, written into the
            // target slot; for example, 3 becomes 13.
            CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);
            int growIndex = cardStatus.CardID;
            growIndex += GrowCardIDPlus;
            cardManager.SetCardData(baseCardIndex, growIndex);

            _NormalEvent.SetMessage ( StringData.Get(Str.CUC_LEVELUP_CARD) );

            // Here the dragged card's own slot is reset, because its card was merged into the
            // target.
            isReset = true; // I will reset it to the state of drawing the card.
            DestroyDraggingCard();
            cardManager.SetEnableCard(false);

            // Next turn
            battleEvent.AddTurn(1);
        }
        else
        {
            // Returning a card to its slot uses no turn and does not reset the slot.
            DestroyDraggingCard();
            battleEvent.SkillCheck();
        }
    }

    private void SetCardInfoMessage()
    {
        // No card info is shown during the tutorial.
        if(tutorialController.IsInTutorial())
        {
            return;
        }

        CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);
        string cardName = cardStatus.CardName;
        string cardDesc = string.Empty;

        // Turns the per-mille avoid value into a hit chance in percent; for example, an avoid
        // value of 250 gives (1000 − 250) / 10 = 75.
        int percent = Mathf.RoundToInt((PercentMax - Mathf.Min(GetAvoidPercent(), PercentMax)) / 10f);
        bool isAddSkillDesc = false;
        switch( cardStatus.EffectType )
        {
            case CardStatus.Effect.Slash:	// Slash
                cardDesc = string.Format(cardStatus.CardDesc, GetDirectDamage(), percent);
                isAddSkillDesc = true;
                break;

            case CardStatus.Effect.Stab:	// Stab
                cardDesc = string.Format(cardStatus.CardDesc, GetDirectDamage(), percent);
                isAddSkillDesc = true;
                break;

            case CardStatus.Effect.Blow:	// Blow
                cardDesc = string.Format(cardStatus.CardDesc, GetDirectDamage(), percent);
                isAddSkillDesc = true;
                break;

            case CardStatus.Effect.Spell:	// Spell
                cardDesc = string.Format(cardStatus.CardDesc, GetMagicDamage(), percent);
                break;

            case CardStatus.Effect.Heal:  //Heal
                cardDesc = string.Format ( cardStatus.CardDesc, GetHealPoint() );
                break;

            case CardStatus.Effect.Guard:   // Guard
                cardDesc = string.Format ( cardStatus.CardDesc, GetGuardUpPoint() );
                break;
        }

        // The skill chances use the same units as GetSkillPercent, which GetExtraSkill later
        // multiplies by 10 to get per-mille values.
        if( isAddSkillDesc )
        {
            var skillKillPer = GetSkillPercent(cardStatus, ExtraSkill.Kill);
            var skillDebuffPer = GetSkillPercent(cardStatus, ExtraSkill.Debuff);
            var skillStunPer = GetSkillPercent(cardStatus, ExtraSkill.Stun);

            cardDesc = $"{cardDesc}\n{string.Format(StringData.Get(Str.CARD_SKILL_FORMAT), skillKillPer, skillDebuffPer, skillStunPer)}";
        }

        // Shows the card name and description without the usual message effect.
        _NormalEvent.SetMessageNoEffect( string.Format(StringData.Get(Str.CUC_FMT_CARD_INFO), cardName, cardDesc));
    }

    /// <summary>
    /// Get Player avoid percent.
    /// </summary>
    private int GetAvoidPercent()
    {
        CardStatus cardStatus = cardManager.GetCardStatus(this.CardIndex);
        MonsterData monsterData = battleEvent._MonsterData;

        // The result is per-mille and never negative. For example, agility 40 and power 3 give (40
        // − 15) × 10 = 250, a 25% miss chance.
        return (int)Mathf.Max(0, (monsterData.Monsteragi - cardStatus.CardPower * 5) * 10);
    }

    /// <summary>
    /// Get Direct Damage
    /// </summary>
    private int GetDirectDamage()
    {
        CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);

        // Physical damage uses total attack against the monster's computed defence.
        return CalcDamage ( cardStatus, playerStatus.AtkTotal, battleEvent._MonsterData.DefCalced );
    }

    /// <summary>
    /// Get Magic Damage
    /// </summary>
    private int GetMagicDamage()
    {
        CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);

        // Magic damage uses total magic power, with the monster's Monstermag value as the amount
        // subtracted.
        return CalcDamage ( cardStatus, playerStatus.MagTotal, battleEvent._MonsterData.Monstermag );
    }

    /// <summary>
    /// Get GuardUp
    /// </summary>
    private int GetGuardUpPoint()
    {
        CardStatus cardStatus = cardManager.GetCardStatus(this.CardIndex);

        // Only the displayed guard figure; the actual defence change is made in ShowAttackMessage.
        return (int)(cardStatus.CardPower * 100);
    }

    /// <summary>
    /// Get Heal Point
    /// </summary>
    private int GetHealPoint()
    {
        CardStatus cardStatus = cardManager.GetCardStatus(this.CardIndex);

        // Heal equals card power times total magic power, truncated, before RecoveryHpByItem
        // adjusts it.
        return (int)(cardStatus.CardPower * playerStatus.MagTotal);
    }

    public void OnPointerClick(PointerEventData pointerEventData){
        // Clicks act only while the skill window is open; the card is toggled only when changing
        // is allowed and its effect type matches the chosen skill type.
        if(battleEvent.SkillWindow.activeSelf == true){
            CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);
            if(cardManager.isChangeSkillDisable == true  &&  
                cardStatus.EffectType == cardManager.typeSkillEffect){
                cardManager.ChangeCardEnableSkill ( CardIndex );
            }
        }
    }

    /// <summary>
    /// Get Skill Percent
    /// </summary>
    private float GetSkillPercent(CardStatus cardStatus, ExtraSkill extraSkill)
    {
        // Adds the chance for the requested skill from all equipped items and multiplies it by the
        // card's EffectTurn; None yields 0.
        float percent = 0f;
        switch(extraSkill)
        {
            case ExtraSkill.Debuff:
                // Skill Debuff
                percent = playerStatus.equipLoad.GetSumSkillDebuffPercent();
                break;
            case ExtraSkill.Kill:
                // Skill Kill
                percent = playerStatus.equipLoad.GetSumSkillKillPercent();
                break;
            case ExtraSkill.Stun:
                // Skill Stun
                percent = playerStatus.equipLoad.GetSumSkillStunPercent();
                break;
        }
        // Skill quality check of cards
        // Returns the calculated value.
        return percent * cardStatus.EffectTurn;
    }

    /// <summary>
    /// Get Extra Skill
    /// </summary>
    private ExtraSkill GetExtraSkill()
    {
        CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);

        // Calculate whether to use extra skills.
        int nCalcPercentKill = (int)(GetSkillPercent(cardStatus, ExtraSkill.Kill) * 10f);
        int nCalcPercentDebuff = (int)(GetSkillPercent(cardStatus, ExtraSkill.Debuff) * 10f);
        int nCalcPercentStun = (int)(GetSkillPercent(cardStatus, ExtraSkill.Stun) * 10f);

        // Random value
        int nRandomMax = PercentMax;

        // Check if the calculation value is larger.
        int nCalcSum = nCalcPercentKill + nCalcPercentDebuff + nCalcPercentStun;
        if(nRandomMax < nCalcSum)
        {
            nRandomMax = nCalcSum;
        }

        int nDice = Random.Range(0, nRandomMax);
        int nCalcSlot = 0;

        // 掛け算の結果から分けていく
        nCalcSlot += nCalcPercentKill;
        if(nDice < nCalcSlot)
        {
            return ExtraSkill.Kill;
        }
        nCalcSlot += nCalcPercentDebuff;
        if(nDice < nCalcSlot)
        {
            return ExtraSkill.Debuff;
        }
        nCalcSlot += nCalcPercentStun;
        if(nDice < nCalcSlot)
        {
            return ExtraSkill.Stun;
        }

        return ExtraSkill.None;
    }

    /// <summary>
    /// Invoke Extra Skill
    /// </summary>
    float InvokeExtraSkill(ExtraSkill extraSkill)
    {
        // Kill against a boss multiplies the damage by a boost rate; otherwise it uses the
        // monster's current HP. Each branch rewrites attackMessage and plays a matching sound and
        // animation. The returned interval is ignored for Kill in StartAttack.
        switch(extraSkill)
        {
            case ExtraSkill.Kill:
                // damage to HP
                carddamage = battleEvent.IsBossBattle()
                    ? (int)(carddamage * battleEvent.skillKillToBossAtkBoostRate)
                    : battleEvent._MonsterData.Monsterhp;
                attackMessage = string.Format(StringData.Get(Str.CARD_SKILL_KILL_FORMAT), battleEvent._MonsterData.MonsterName, carddamage);
                // Play SE
                soundManager.PlaySE(SoundManager.SE.Stab);
                battleEvent.ShowAttackAnimation(CardStatus.Effect.Stab);
                break;
            case ExtraSkill.Debuff:
                // 攻撃力・防御力ダウン
                battleEvent._MonsterData.AddDownDefPercent(battleEvent.skillDebuffPercent);
                attackMessage = string.Format(StringData.Get(Str.CARD_SKILL_DEBUFF_FORMAT)
                    , battleEvent._MonsterData.MonsterName
                    , battleEvent.skillDebuffPercent * 100);
                // Play SE
                soundManager.PlaySE(SoundManager.SE.Slash);
                battleEvent.ShowAttackAnimation(CardStatus.Effect.Slash);
                break;
            case ExtraSkill.Stun:
                // 数ターン攻撃してこない
                battleEvent._MonsterData.AddTurn(battleEvent.skillStunTurnNum);
                attackMessage = string.Format(StringData.Get(Str.CARD_SKILL_STUN_FORMAT), battleEvent._MonsterData.MonsterName, battleEvent.skillStunTurnNum);
                // Play SE
                soundManager.PlaySE(SoundManager.SE.Blow);
                battleEvent.ShowAttackAnimation(CardStatus.Effect.Blow);
                break;
        }

        return battleEvent.skillIntervalMsg;
    }

    /// <summary>
    /// 0 marks an empty slot, 10 is the ID step for merging, and 1000 is the per-mille scale used
    /// for every chance.
    /// </summary>
    int CardIndexIsNotExist = 0;
    int GrowCardIDPlus = 10;
    int PercentMax = 1000;
}
