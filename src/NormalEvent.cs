using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NormalEvent : MonoBehaviour
{

    public static string SceneTitle = "TitleScene";

    //--------------------------------------------
    // Component
    //--------------------------------------------

	//--- 基礎テキスト群 ---//

    /// <summary>
    /// メイン文字列テキスト
    /// </summary>
    public Text MainText;

    /// <summary>
    /// NormalButton_Lの中にあるテキスト
    /// </summary>
    public Text NormalButton_LText;

    /// <summary>
    /// NormalButton_Rの中にあるテキスト
    /// </summary>
    public Text NormalButton_RText;

    /// <summary>
    /// キャンセルボタンの中にあるテキスト
    /// </summary>
    public Text CancelButtonText;

	//--- オブジェクト群 ---//

    /// <summary>
    /// ノーマルモードの時に出るボタン１
    /// </summary>
    public GameObject NormalButton_L;

    /// <summary>
    /// ノーマルモードの時に出るボタン２
    /// </summary>
    public GameObject NormalButton_R;

	/// <summary>
	/// ショップで何を売っているか分かりやすく映したもの
	/// </summary>
	public GameObject ShopWindow;

    /// <summary>
    /// スキルボタンを押した時に出てくるウィンドウものから。
    /// スキル名から検索出来るようにする
    /// </summary>
    public GameObject SkillWindow;

    /// <summary>
    /// 便利グッズボタンを押した時に出てくるウィンドウ。
    /// 便利グッズ名から検索出来るようにする。
    /// </summary>
    public GameObject ItemWindow;

    /// <summary>
    /// 装備ボタンを押した時に出てくるウィンドウ。
    /// 装備名から検索出来るようにする。
    /// </summary>
    public GameObject EquipWindow;

    /// <summary>
    /// ステータスボタンを押した時に出てくるウィンドウ
    /// </summary>
    public GameObject StatusWindow;

    /// <summary>
    /// ステータスの効果メッセージを押した時に出てくるウィンドウ
    /// </summary>
    public GameObject StatusMessageWindow;

    /// <summary>
    /// おもちゃの効果メッセージを押した時に出てくるウィンドウ
    /// </summary>
    public GameObject ItemMessageWindow;

    /// <summary>
    /// タッチキャンセル用パネル（メインプログラム用）
    /// </summary>
    public GameObject ToutchCancelPanel;

    /// <summary>
    /// ボタンウィンドウ用パネル
    /// </summary>
    public GameObject ButtonScreen;

    /// <summary>
    /// オプションボタン用パネル
    /// </summary>
    public GameObject OptionButtonScreen;

    public GameObject CanvasUI;

	//--- イベント群 ---//

    /// <summary>
    /// トレジャーイベント
    /// </summary>
    public TresureEvent _TresureEvent;

    /// <summary>
    /// バトルイベント
    /// </summary>
    public BattleEvent _BattleEvent;

    /// <summary>
    /// ショップイベント
    /// </summary>
    public ShopEvent _ShopEvent;

    /// <summary>
    /// ランダムイベント
    /// </summary>
    public RandomEvent _RandomEvent;

	//--- ステータス群 ---//

    /// <summary>
    /// プレイヤーステータス
    /// </summary>
    public PlayerStatus _PlayerStatus;

    /// <summary>
    /// ステージのデータフォーマット
    /// </summary>
    public StageDataStatus _StageDataStatus;

	//--- コントローラ群 ---//

    public GameOverWindowController _GameOverWindowController;
    public ClearWindowController _ClearWindowController;
    public TutorialController _TutorialController;

    //--- アニメーション ---//
    [SerializeField] private SpriteAnimation dugeonAnim01;
    [SerializeField] private SpriteAnimation dugeonAnim02;
    [SerializeField] private SpriteAnimation dugeonAnim03;
    [SerializeField] private SpriteAnimation dugeonAnim04;
    [SerializeField] private SpriteAnimation dugeonAnim05;
    [SerializeField] private SpriteAnimation dugeonAnim06;
    [SerializeField] private SpriteAnimation dugeonAnim07;
    [SerializeField] private SpriteAnimation dugeonAnim08;

    [SerializeField]
    private SpriteAnimation warpAnimation;

    [SerializeField]
    private Image imageBackGround;

    private PlayerData playerData;
    private SoundManager soundManager;

    private bool isFirstNormalEvent = true;

	//--- 以下、private群 ---//

    private int oldEventIndex;
    [SerializeField]
    private int percentShopJp = 0;

    [Header("連続で同じイベントを許可するかどうか（デバッグ用）")]
    [SerializeField]
    private bool isSameEventOk = false;

    private int battleContinuingCount;

    private const int NormalEventOffsetIndex = 100;

    [SerializeField]
    private float intervalDeadByBadStatus = 2.5f;

    [Header("イベント発生確率")]
    [SerializeField]
    private int percentBattle = 40;

    [SerializeField]
    private int percentRandom = 60;

    [SerializeField]
    private int percentShop = 30;

    [Header("イベント発生確率（和風ダンジョン用）")]
    [SerializeField]
    private int percentBattleJp = 40;

    [SerializeField]
    private int percentRandomJp = 60;

    [Header("何も起きないイベント時のメッセージ表示時間")]
    [SerializeField]
    private float intervalNoEvent = 3.0f;

    [Header("戦闘が連続で起きて良い最大回数")]
    [SerializeField]
    private int MaxBattleContinuingCount = 3;

    [Header("ワープや転送時のフェード時間")]
    [SerializeField]
    public float intervalWarpFade = 1.5f;

    [Header("テキストエフェクト：更新速度")]
    [SerializeField]
    private float intervalTextEffect = 0.015f;
    [Header("テキストエフェクト：一度に表示する文字数")]
    [SerializeField]
    public int textEffectCharNum = 2;
    [Header("テキストエフェクト：英語時に上記文字数を何倍にするか")]
    [SerializeField]
    public int textEffectCharNumMultiple = 2;

    private const string KEY_OLD_EVENT_INDEX = "NormalEvent.oldEventIndex";
    private const string KEY_BATTLE_CONTINUING_COUNT = "NormalEvent.battleContinuingCount";

	//--- ゲームボイスモード（ver 2.4 追加） ---//

    private bool isBossFadeExecute;

    // 最後に開始したテキストエフェクトの番号（新しいものが始まると前のものは中止される）
    private int textEffectId;

    public void ResetFirstNormalEventFlag(){
        this.isFirstNormalEvent = true;
    }

    public void SkippedFirstNormalEventFlag()
    {
        this.isFirstNormalEvent = false;
    }

    private enum EventType
    {
        None,
        Battle,
        Random,
        Shop,
        Treasure,
    }

    //--------------------------------------------
    // ライブラリ（初期化不要）
    //--------------------------------------------

    /// <summary>
    /// インスタンス取得
    /// </summary>
    /// <returns></returns>
    public static NormalEvent GetInstance()
    {
        GameObject InstnceObject = GameObject.Find("GameEventManager");

        return InstnceObject != null ? InstnceObject.GetComponent<NormalEvent>() : null;
    }

    /// <summary>
    /// 日本ダンジョン探索記録のリセット（選択画面へのボタン用）
    /// </summary>
    public static void ResetJapanStageData()
    {
        string stageKey = "Jp";
        PreviewLabs.PlayerPrefs.DeleteKey(stageKey + KEY_OLD_EVENT_INDEX);
        PreviewLabs.PlayerPrefs.DeleteKey(stageKey + KEY_BATTLE_CONTINUING_COUNT);
    }

	//--- セーブ（このクラスは、バトル終了/アリーナ終了時と、探索画面読み込み時にｋｓ）

    private void Save(bool isJapanStageReplace = true)
    {
        string stageKey = isJapanStageReplace && playerData.IsInChallengeStage() ? "Jp" : string.Empty;

        PreviewLabs.PlayerPrefs.SetInt(stageKey + KEY_OLD_EVENT_INDEX, this.oldEventIndex);
        PreviewLabs.PlayerPrefs.SetInt(stageKey + KEY_BATTLE_CONTINUING_COUNT, this.battleContinuingCount);
    }

    private void Load()
    {
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_OLD_EVENT_INDEX) && PlayerPrefs.HasKey(KEY_OLD_EVENT_INDEX))
        {
            this.oldEventIndex = PlayerPrefs.GetInt(KEY_OLD_EVENT_INDEX, 0);
            this.battleContinuingCount = PlayerPrefs.GetInt(KEY_BATTLE_CONTINUING_COUNT, 0);
            Save(false);

            // 挑戦ダンジョンの場合、セーブ情報が無い時Localからロードし
            // Localの情報をリセットして挑戦ダンジョン用のデータに置き換える
            if (!this.playerData.IsInChallengeStage()) { return; }
        }

        string stageKey = this.playerData.IsInChallengeStage() ? "Jp" : string.Empty;

        this.oldEventIndex = PreviewLabs.PlayerPrefs.GetInt(stageKey + KEY_OLD_EVENT_INDEX, 0);
        this.battleContinuingCount = PreviewLabs.PlayerPrefs.GetInt(stageKey + KEY_BATTLE_CONTINUING_COUNT, 0);
    }

    private int GetEventIndex(EventType type, RandomEvent.EventType randomEventType)
    {
        int typeIndex = (int)type * NormalEventOffsetIndex;
        return typeIndex + (int)randomEventType;
    }

    private EventType GetEventTypeByIndex(int index)
    {

        int offset = index % NormalEventOffsetIndex;

        return (EventType)((index - offset) / NormalEventOffsetIndex);

    }

    private RandomEvent.EventType GetRandomEventTypeByIndex(int index)
    {

        EventType type = GetEventTypeByIndex(index);

        if (type != EventType.Random) { return RandomEvent.EventType.Normal; }

        return (RandomEvent.EventType)(index % NormalEventOffsetIndex);
    }

    private int GetSelectEventIndex()
    {

        EventType type = EventType.None;
        RandomEvent.EventType randomEventType = RandomEvent.EventType.Normal;

        bool isJapanStage = playerData.IsJapanStage();

        int rateBattle = isJapanStage ? percentBattleJp : percentBattle;
        int rateRandom = isJapanStage ? percentRandomJp : percentRandom;
        int rateShop = isJapanStage ? percentShopJp : percentShop;

        bool isBossBattle = _BattleEvent.IsBossBattle();

        if (isBossBattle || Probability.DetectFromPercent(rateBattle))
        {

            type = EventType.Battle;

        }
        else if (Probability.DetectFromPercent(rateRandom))
        {

            type = EventType.Random;
            randomEventType = _RandomEvent.SelectEvent();

        }
        else if (Probability.DetectFromPercent(rateShop))
        {

            type = EventType.Shop;

        }
        else
        {

            type = EventType.Treasure;

        }


        return GetEventIndex(type, randomEventType);
    }

    public void EventRaise()
    {
        bool isEventOk = false;
        int selectEventIndex = 0;
        EventType eventType = EventType.None;
        RandomEvent.EventType randomEventType = RandomEvent.EventType.Normal;

        bool isBossBattle = this._BattleEvent.IsBossBattle();

        int count = 0;
        do
        {

            selectEventIndex = GetSelectEventIndex();
            eventType = GetEventTypeByIndex(selectEventIndex);
            randomEventType = GetRandomEventTypeByIndex(selectEventIndex);

            // 前回と違うイベントが選択された場合
            if (selectEventIndex != oldEventIndex)
            {

                isEventOk = true; // イベント発生
                this.battleContinuingCount = eventType == EventType.Battle ? 1 : 0;

            }
            else
            {

                // 更に戦闘の場合は最大連続戦闘可能数を超えているかチェック
                if (eventType == EventType.Battle && (isBossBattle || this.battleContinuingCount < MaxBattleContinuingCount))
                {

                    this.battleContinuingCount++;
                    isEventOk = true; // イベント発生

                    continue;
                }

                // そうでないならイベントは発生しない
                eventType = EventType.None;
                selectEventIndex = 0;

                isEventOk = true;
            }

            // 10回処理したら諦めて次にいく（主にデバッグ用）
            count++;
            if (count > 10 && !isEventOk)
            {

                isEventOk = true;
            }


        } while (!isEventOk);

        oldEventIndex = selectEventIndex;
        Save(true);

        if (isBossBattle)
        {

            this.SetBackGround(playerData.StageNumber, this._BattleEvent.GetBossNumber());

			//--- ここから、ゲームボイスモードの ---//
			// 4番目のボス戦の開始イベントを実行する
            if (playerData.StageNumber == 6 && _BattleEvent.GetBossNumber() == 5 && !isBossFadeExecute)
            {
                isBossFadeExecute = true;
                _BattleEvent.StartBossFade();
                return;
            }

        }

        isBossFadeExecute = false;

        //--- 他のイベントのイメージを削除 ---//
        _BattleEvent.DeleteBattleImage();
        _TresureEvent.DeleteTresureImage();
        _RandomEvent.DeleteRandomImage();
        _ShopEvent.DeleteShopImage();
        DeleteNormalImage();
        ShopWindow.SetActive(false);
        ToutchCancelPanel.SetActive(false);

        switch (eventType)
        {

            case EventType.Battle:
                _BattleEvent.BattleEventRaise();
                break;

            case EventType.Random:

                _RandomEvent.RandomEventRaise(randomEventType);
                break;

            case EventType.Shop:

                _ShopEvent.ShopEventRaise();
                break;

            case EventType.Treasure:

                _TresureEvent.TresureEventRaise();
                break;

            case EventType.None:

                DisableInput();

                NormalButton_L.SetActive(true);
                NormalButton_R.SetActive(true);
                SetMessage(this._StageDataStatus.GetData(playerData.StageNumber).NoEventMessage);

                StartCoroutine(StartDeleyNormalMode(intervalNoEvent));
                break;
        }

    }

    public void GetNormalMode()
    {
        GetNormalMode(false);
    }

	/// <summary>
	/// 宿屋に泊まった時に実行
	/// </summary>
	public void GetNormalMode(bool isNoMessage = false)
	{
        this.soundManager.PlayBGM(playerData.IsJapanStage() ? SoundManager.BGM.Dungeon_J : SoundManager.BGM.Dungeon, false);

		//-- 他のイベントのイメージを全て削除 --//
		CardManager.GetInstance().SetEnableCard(false);
		this.ToutchCancelPanel.SetActive(false);
        this.ButtonScreen.SetActive(false);
        _TresureEvent.DeleteTresureImage();
        _TresureEvent._eventType = TresureEvent.EventType.Normal;
		this._RandomEvent.DeleteRandomImage();
		this._BattleEvent.DeleteBattleImage();
		this._ShopEvent.DeleteShopImage();

		if(this.playerData.IsDead()){

			this.GameOver();

			return;
		}

		this.SetBackGround(playerData.StageNumber, this._BattleEvent.GetBossNumber());
			
		this._PlayerStatus.ShowMeter();

		//--- ダンジョン未開放（ゲーム開始時のみ呼ばれる） ---//
		if(playerData.MeterCount == 0){
			playerData.SetStageOpenedFlag(playerData.StageNumber, true);
		}

		this._BattleEvent.IsInBattle = false;
		this.playerData.ResetBattleParameter();

		this._BattleEvent.Save(true);
		this.playerData.Save(true, true);

        string message = StringData.Get(Str.NE_WAIT_COMMAND);
        if (this._StageDataStatus.GetData(this.playerData.StageNumber).Length / 2 == this.playerData.MeterCount)
        {
            message = StringData.Get(Str.NE_OVER_MIDDLE_POINT);// "えきまで　あるいて　きた。";
		}

		//--- どこまで進んだのか（ランキング参照用） ---//
		playerData.SetMaxStageWalkLength(playerData.StageNumber, playerData.MeterCount);

        var buttonMessage_L = StringData.Get(Str.NE_BUTTON_WALK); // "すすむ";
        var buttonMessage_R = playerData.IsJapanStage() ?
                                StringData.Get(Str.NE_BUTTON_EXIT) : // "でる";
                                StringData.Get(Str.BE_BUTTON_WARP); // "にげる"

		//-- ここからボタンのメッセージ更新 --//
		this.NormalButton_L.SetActive(true);
		this.NormalButton_R.SetActive(true);

		this.NormalButton_LText.text = buttonMessage_L;
		this.NormalButton_RText.text = buttonMessage_R;

		//-- 最初のノーマルイベントではないなら --//
		if(this.isFirstNormalEvent)
		{
			this.isFirstNormalEvent = false;
		}
		else
		{
			//=== ここから状態異常のメッセージ発生 ===//
			//--- どくのメッセージを表示---//
			message = this._BattleEvent.CheckBadStatusAndGetMessage(message);

			//--- ステータスウィンドウ表示 ---//
            this._PlayerStatus.ShowStatus(false);
				
			//--- 死んだなら死亡画面 ---//
			if(this.playerData.IsDead()){
						
				//-- Mainテキストの変更 --//
				SetMessage(message);

				//-- 歩行・バトル選択画面になれないようにする --//
				DisableInput();

				//-- 演出が終わり次第死亡ウィンドウ展開 --//
				DelayGameOver(this.intervalDeadByBadStatus);

				return;
			}
		}

        var isBossDuplicate = false;
        var stageNumber = playerData.StageNumber;
		if (isGoal() && stageNumber < 8)
        {
            if (stageNumber == 6)
            {
                isBossDuplicate = true;
            }
            else
            {

                playerData.SetClearFlag(stageNumber, true);

				//=== ここからワープゾーン or クリア演出 ===//
				if(playerData.StageNumber < 6){
									
					message = StringData.Get(Str.NE_WARP_ZONE);//"わーぷぞーんを　みつけた！";
                       
					buttonMessage_L = StringData.Get(Str.NE_BUTTON_DIVE); // "とびこむ";
					this.NormalButton_LText.text = buttonMessage_L;
					this.warpAnimation.ShowAnimationObject ();
					StartCoroutine (warpAnimation.StartAnimation ());			
										
				}else {

                    this._ClearWindowController.ShowWindow();

					return;
				}
			}
		}

		//=== ここから7番目のダンジョンのボス３(最終ボス)を倒した後の処理 ===//
		if (isClearLastBoss ()) { // 7番目のダンジョンのボス３(最終ボス)を倒した場合
				
			this._BattleEvent.DestroyedLastBoss();

			return;
		}
		else if (isBossDuplicate)
        {

            this._PlayerStatus.CountUp();
            this._BattleEvent.StartBossFade();

            return;
        }
		else if (isClearArena() || (isGoal() && playerData.IsJapanStage())){
            this._ClearWindowController.ShowWindow();
				
			return;
        }
		// アリーナにいるなら直接渡す
        else if (playerData.IsInArena())
        {

            _PlayerStatus.CountUp();
            EventRaise();

            return;
        }
        // 3人衆ステージにいる場合はSkipMessageウィンドウ閉じて、イベント抽選を行う
        else if (playerData.IsBlackKnightStage())
        {

            EventRaise();

            return;
        }

        // メッセージ表示しないフラグが立っている時はスルー
        if (!isNoMessage)
        {
            this.SetMessage(message);
        }
    }

	/// <summary>
	/// ノーマルモードのすすむボタンを押した時。
	/// 歩くアニメーションをした後に、以下の関数を呼ぶ。
	/// </summary>
    public void AdvanceEvent()
    {

        Debug.Log("Called Advance Event");

        this.soundManager.PlaySE(SoundManager.SE.ButtonPush);
		this.DisableInput();

		if(isGoal()){

            this.warpAnimation.StopAnimation();
            this.warpAnimation.HideAnimationObject();

            playerData.WarpNextStage();
            this.soundManager.PlaySE(SoundManager.SE.FootStep);

            SceneFadeManager.GetInstance().FadeOut(this.intervalWarpFade, () =>
            {

                this.GetNormalMode(true);

                SetMessage(string.Format(StringData.Get(Str.NE_FMT_WARP_TO_DUNGEON),
                                         _StageDataStatus.GetData(playerData.StageNumber).Name));

                SceneFadeManager.GetInstance().FadeIn(this.intervalWarpFade, () =>
				{
                    if (playerData.StageNumber == 2 || playerData.StageNumber == 5)
                    {
                        ReviewManager.ShowReview(this.CanvasUI);
                    }
                });

			});

			return;

		}

		this.AdvanceEventAfter();
	}

    public void AdvanceEventAfter()
    {

        if(playerData.IsDead()){
			
			this.GameOver();
			
			return;
		}

		this.soundManager.PlaySE(SoundManager.SE.FootStep);
			
		this._PlayerStatus.CountUp();
        playerData.AddTurn();

        var animation = GetCurrentDungeonAnimation(playerData.StageNumber);
        if (playerData.IsInArena()) //～ アリーナならアニメーション処理しないて即次の処理にまえすして地味に速度をあげる
        {
            EventRaise();
            return;
        }

        this.SetMessage(string.Format(StringData.Get(Str.NE_FMT_WALKING), playerData.PlayerName));
        StartCoroutine(animation.StartAnimation());

        this.ToutchCancelPanel.SetActive(true);

    }

    private void AnimationEnd()
    {
        this.ToutchCancelPanel.SetActive(true);
    }

    /// <summary>
    /// ノーマルイベントの画像削除
    /// </summary>
    public void DeleteNormalImage()
    {
        //--- 復路ボタン関連 ---//
        NormalButton_L.SetActive (false);
        NormalButton_R.SetActive (false);
    }

    //--------------------------------------------
    // Main
    //--------------------------------------------

    // Use this for initialization
    void Start()
    {
        playerData = PlayerData.GetInstance();
		this.soundManager = SoundManager.GetInstance();

        InitDungeonAnimation();

        Load();
        textEffectCharNum = StringData.IsLangJp() ? textEffectCharNum : textEffectCharNum * textEffectCharNumMultiple;

        RestoreAllStatus();

    }

    void Update()
    {
    }

    public void PrintMemoryData(string filename)
    {
#if UNITY_EDITOR
        //メモリ監視用
        ProfilerTools.PrintProfileInfo(filename, ProfilerTools.PrintType.Editor);
        ProfilerTools.PrintProfileInfo(filename, ProfilerTools.PrintType.Text);
#endif
    }

    #region BG

    SpriteAnimation GetCurrentDungeonAnimation(int stageNumber)
    {
        SpriteAnimation[] dungeonAnimations = new SpriteAnimation[] { dugeonAnim01, dugeonAnim02, dugeonAnim03, dugeonAnim04, dugeonAnim05, dugeonAnim06, dugeonAnim07, dugeonAnim08, dugeonAnim08, dugeonAnim08 };

        int dungeonIndex = stageNumber - 1;
        if (dungeonIndex < 0 || dungeonIndex >= dungeonAnimations.Length)
            dungeonIndex = 0;

        return dungeonAnimations[dungeonIndex];
    }

    void InitDungeonAnimation()
    {
        dugeonAnim01.onFinished += EventRaise;
        dugeonAnim02.onFinished += EventRaise;
        dugeonAnim03.onFinished += EventRaise;
        dugeonAnim04.onFinished += EventRaise;
        dugeonAnim05.onFinished += EventRaise;
        dugeonAnim06.onFinished += EventRaise;
        dugeonAnim07.onFinished += EventRaise;
        dugeonAnim08.onFinished += EventRaise;
    }

    public void SetBackGround(int stageNumber, int bossNo = 0)
    {
        bool lightStage = bossNo >= 5;

        string path = lightStage || isGoal()
                        ? "Images/Background/Dungeon{0:00}/Background{0:00}_4" : "Images/Background/Dungeon{0:00}/Background{0:00}_3";

        int number = stageNumber;
        if (stageNumber == 9 || stageNumber == 10)
        {
            number = stageNumber + 1;
            path = "Images/Background/Dungeon{0:00}/Background{0:00}";
        }
        else if (bossNo == 6 || bossNo == 7)
        {
            number = 9;
            path = "Images/Background/Dungeon{0:00}/Background{0:00}";
        }
        else if (PlayerData.IsBlackKnightStageNumber(stageNumber))
        {
            number = _BattleEvent.BlackNightBGNumber;
        }

        path = string.Format(path, number);
        Debug.Log(string.Format("SetBackGround: stage:{0} bossNo:{1} path:{2}", stageNumber, bossNo, path));
        imageBackGround.sprite = Resources.Load<Sprite>(path);
    }

    #endregion

    //--------------------------------------------
    // Privateライブラリ
    //--------------------------------------------

    /// <summary>
    /// ゴールに辿り着いたか
    /// </summary>
    /// <returns></returns>
    bool isGoal()
    {
        return playerData.MeterCount >= _StageDataStatus.GetData(playerData.StageNumber).Length;
    }

    bool isClearArena()
    {
        return isGoal() && playerData.IsInArena();
    }

    /// <summary>
    /// 最終ボス(番号7)を倒すと、エンディング(番号8)を表示する
    /// </summary>
    /// <returns>The clear last boss.</returns>
    bool isClearLastBoss()
    {
        return _BattleEvent.GetBossNumber() == 7;
	}

	/// <summary>
	/// ６番のボスに挑むか
	/// </summary>
	/// <returns><c>true</c>, if start battle for last boss was ised, <c>false</c> otherwise.</returns>
	bool isStartBattleForLastBoss()
	{
		return this._BattleEvent.GetBossNumber() == 6;
	}

    public void SetMessageNoEffect(string message)
    {
        this.MainText.text = message;
    }

	/// <summary>
	/// ゲームボイスモード対応
	/// SetMessage相当の機能を、テキストエフェクトで表示させます
	/// </summary>
	public void SetMessage(string message)
	{
		this.SetMessageWithEffect(message);
	}



    public void EnableInput(bool isEnable = false)
    {
        ToutchCancelPanel.SetActive(isEnable);
    }

    public void DisableInput()
    {
        EnableInput(true);
    }

    public void GameOver()
    {
        this._GameOverWindowController.ShowWindow();
    }

    /// <summary>
    /// 探索時にデータを持ってきて再配置用処理
    /// </summary>
    void RestoreAllStatus()
    {
        SetBackGround(playerData.StageNumber);
        _PlayerStatus.ShowMeter();

        if (_TutorialController.IsSwitchToTutorial())
        {
            if (_TutorialController.phase != TutorialController.Phase.None)
                _TutorialController.InitCommon();

            _TutorialController.Play();
        }
        else if (_BattleEvent.IsInBattle)
        {
            _BattleEvent.RestoreBattleStatus();
        }
        else
        {
            GetNormalMode();
        }
    }
    /// <summary>
    /// テキストエフェクトの初期化処理
    /// </summary>
    /// <param name="msg">Message.</param>
    public void SetMessageWithEffect(string msg, Text text = null)
    {
        if (text == null)
        {
            text = MainText;
        }
        StartCoroutine(StartTextEffect(msg, text));
    }
    /// <summary>
    /// テキストエフェクト本処理
    /// </summary>
    /// <returns>The text effect.</returns>
    /// <param name="msg">Message.</param>
    /// <param name="text">出力先のテキスト</param>
    IEnumerator StartTextEffect(string msg, Text text)
    {
        // 番号を進めて、動いているテキストエフェクトを中止させる
        int id = ++textEffectId;
        //テキストエフェクトが中止完了するまで一応待つ
        text.text = string.Empty;
        yield return new WaitForSeconds(0.05f);
        // 待っている間に後のエフェクトが始まっていれば、中止されたものとして全文を出して終える
        if (id != textEffectId)
        {
            text.text = msg;
            yield break;
        }
        int max = msg.Length;
        string data = string.Empty;
        bool isColorTag = false;
        string tag = string.Empty;
        bool isSkip = false;
        int charNum = 0;

        for (int i = 0; i < max; i++)
        {
            char c = msg[i];
            isSkip = false;
            if (c == '<')
            {
                isColorTag = !isColorTag;
                bool isBreak = false;
                for (int j = i; j < max; j++)
                {
                    c = msg[j];
                    if (isBreak)
                    {
                        i = j;
                        break;
                    }
                    data += c;
                    if (c == '>')
                    {
                        isBreak = true;
                        if (j + 1 == max)
                        {
                            i = j;
                            isSkip = true;
                        }
                    }
                }
            }
            if (!isSkip) { data += c; }
            tag = string.Empty;

            if (isColorTag)
            {
                tag = FindCloseTag(msg, i);
            }

            text.text = data + tag;
			charNum++;
            if (charNum < textEffectCharNum)
            {
                continue;
            }
            charNum = 0;
            yield return new WaitForSeconds(intervalTextEffect);
            if (id != textEffectId)
            {
                text.text = msg;
                break;
            }
        }
    }
    
    int GetFindIndex(string msg, char tag, int startIndex)
    {
        int max = msg.Length;
        for (int i = startIndex; i < max; i++)
        {
            if (msg[i] == tag)
            {
                return i;
            }
        }
        return 0;
    }
    string FindCloseTag(string msg, int startIndex)
    {
        int start = GetFindIndex(msg, '<', startIndex);
        int end = GetFindIndex(msg, '>', start);
        return msg.Substring(start, (end - start) + 1);
    }

	/// <summary>
	/// 時間をおいてゲームオーバー画面表示
	/// </summary>
	/// <param name="interval">Interval.</param>
	public void DelayGameOver (float interval = 0f)
	{
		if (interval == 0f) {
			interval = this.intervalDeadByBadStatus;
		}
		StartCoroutine(this.StartDelayGameOver(interval));
	}
	IEnumerator StartDelayGameOver(float interval)
	{
		yield return new WaitForSeconds(interval);
		GameOver();
	}
	/// <summary>
	/// 時間をおいてGetNormalMode()
	/// </summary>
	/// <returns></returns>
	private IEnumerator StartDeleyNormalMode(float interval)
	{
		yield return new WaitForSeconds(interval);
		GetNormalMode();
	}

	public void EnableOptionButton(bool isEnable)
	{
		this.OptionButtonScreen.SetActive(!isEnable);
	}

	public void EnableButtonScreen(bool isEnable)
	{
		this.ButtonScreen.SetActive(isEnable);
	}

	/// <summary>
	/// ログボは二つとも隠す（画面受け取った時に表示させたかったんで）
	/// </summary>
	public void EnableAllButton(bool isEnable)
	{
		this.EnableButtonScreen(!isEnable);
		this.EnableOptionButton(isEnable);
	}

    public void StopWarpAnimation()
    {
        this.warpAnimation.StopAnimation();
        this.warpAnimation.HideAnimationObject();
    }
}
