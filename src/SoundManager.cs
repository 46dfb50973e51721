/*
 * Keeps one persistent audio object that plays sound effects and looping background music from
 * clips set in the inspector. Awake files each clip into arrays indexed by the SE and BGM enums
 * and then restores the saved volume level. Callers reach it through GetInstance and choose sounds
 * by enum value. The Volume setter scales both sources from a 0 to MaxVolume step level and saves
 * it through the PreviewLabs preferences on each change. Coroutines on this object run the music
 * fade-out and delayed callbacks.
 */
using System;
using System.Collections;
using UnityEngine;
using PreviewLabs;

/// <summary>
/// 効果音を管理する
/// </summary>
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Filled by Awake, or by an earlier GetInstance call; Awake uses it to detect a second copy.
    /// </summary>
    private static SoundManager instance = null;

    // BGM

    public enum BGM
    {
        /// <summary>
        /// Each value is an index into listAudioClipBGM and Max is its length, so a new track goes
        /// before Max and needs a RegisterAudioClipBGM call in Awake; Max also marks that no track
        /// has been played yet.
        /// </summary>
        Battle = 0,
        BossBattle,
        Dungeon,
        Title,
        LastBossBattle,
        Ending,
		Battle_J,
		Dungeon_J,

        // Max
        Max
    }

    /// <summary>
    /// Values index listAudioClip and Max sizes it; a value added before Max without a
    /// RegisterAudioClip call in Awake leaves its slot null.
    /// </summary>
    public enum SE
    {
        Slash = 0,
        Blow,
        Stab,
        Guard,
        HpRecoverry,
        Magic_Thunder,
        Magic_Flame,
        Magic_Ice,
        CardMatch,
        SkillUse,
        AttackItem,
        LvUp,
        Gameover,
        WinBattle,
        MonsterAttack,
        MonsterSpell,
        AttackMiss,
        Monster_Cry,
        Monster_Cut,
        Monster_Curse,
        Monster_palaly,
        Monster_Poison,
        Monster_Stone,
        TresureBomb,
        FootStep,
        ButtonPush,
        BlackSmith,
        TresureGet,
        DrumJapanese,

        // Max
        Max
    }



    [SerializeField] private AudioSource audioSourceSE;
    [SerializeField] private AudioSource audioSourceBGM;

    
    /// <summary>
    /// These rates scale the step volume of each source and are read only when Volume is set, so a
    /// change made while running takes effect at the next set.
    /// </summary>
    [Header("ボリューム調整（実行前に設定してください）")]
    [SerializeField, Range(0f, 1f)]
    private float volumeRateSE = 1f;
    [SerializeField, Range(0f, 1f)]
    private float volumeRateBGM = 1f;

    [Header("音声ファイル")]
    [SerializeField] private AudioClip audioClipSlash;
    [SerializeField] private AudioClip audioClipBlow;
    [SerializeField] private AudioClip audioClipStab;
    [SerializeField] private AudioClip audioClipGuard;
    [SerializeField] private AudioClip audioClipHpRecoverry;
    [SerializeField] private AudioClip audioClipMagic_Thunder;
    [SerializeField] private AudioClip audioClipMagic_Flame;
    [SerializeField] private AudioClip audioClipMagic_Ice;
    [SerializeField] private AudioClip audioClipCardMatch;
    [SerializeField] private AudioClip audioClipSkillUse;
    [SerializeField] private AudioClip audioClipLevelUp;
    [SerializeField] private AudioClip audioClipGameover;
    [SerializeField] private AudioClip audioClipWinBattle;
    [SerializeField] private AudioClip audioClipMonsterAttack;
    [SerializeField] private AudioClip audioClipMonsterSpell;
    [SerializeField] private AudioClip audioClipAttackMiss;
    [SerializeField] private AudioClip audioClipMonster_Cry;
    [SerializeField] private AudioClip audioClipMonster_Cut;
    [SerializeField] private AudioClip audioClipMonster_Curse;
    [SerializeField] private AudioClip audioClipMonster_palaly;
    [SerializeField] private AudioClip audioClipMonster_Poison;
    [SerializeField] private AudioClip audioClipMonster_Stone;
    [SerializeField] private AudioClip audioClipBombTreasureBox;
    [SerializeField] private AudioClip audioClipFootStep;
    [SerializeField] private AudioClip audioClipButtonPush;
    [SerializeField] private AudioClip audioClipBlackSmith;
    [SerializeField] private AudioClip audioClipTresureGet;
    [SerializeField] private AudioClip audioClipDrumJapanese;

    [SerializeField] private AudioClip audioClipBgmBattle;
    [SerializeField] private AudioClip audioClipBgmBossBattle;
    [SerializeField] private AudioClip audioClipBgmDungeon;
    [SerializeField] private AudioClip audioClipBgmTitle;
    [SerializeField] private AudioClip audioClipBgmLastBossBattle;
    [SerializeField] private AudioClip audioClipBgmEnding;
	[SerializeField] private AudioClip audioClipBgmBattle_J;
	[SerializeField] private AudioClip audioClipBgmDungeon_J;


    [SerializeField] int MaxVolume = 3;
    [SerializeField] int DefaultVolume = 3;

    private int volume;
    public int Volume
    {
        get { return volume; }
        set
        {
            // Clamping keeps saved and loaded levels in range; with MaxVolume 3, a value of 5
            // becomes 3 and -1 becomes 0.
            volume = Mathf.Clamp(value, 0, MaxVolume);
            // Turns the step into a fraction: level 2 of 3 gives about 0.667, which each source's
            // rate then scales, for example 0.667 times 0.5 gives about 0.333.
            float vol = (1.0f / MaxVolume) * volume;
            audioSourceSE.volume = vol * volumeRateSE;
            audioSourceBGM.volume = vol * volumeRateBGM;
            // Every set writes the level back, including the set Load makes in Awake and the
            // restore at the end of a fade.
            Save();
        }
    }

    private AudioClip[] listAudioClip = new AudioClip[(int)SE.Max];
    private AudioClip[] listAudioClipBGM = new AudioClip[(int)BGM.Max];

    private const string KEY_VOLUME = "SoundManager.volume";

    /// <summary>
    /// Last track started by PlayBGM, and Max until then; PlayBGM, RestartBGM and GetCurrentBGM
    /// read it, and StopBGM leaves it unchanged.
    /// </summary>
    private BGM oldBGM = BGM.Max;

    [SerializeField]
    private float intervalFadeTick = 0.025f;


    // staticなGetInstance()
    public static SoundManager GetInstance()
    {
        // When Awake has not run yet, the lookup falls back to a scene object named SoundManager;
        // the result is null if there is none or it has no SoundManager component.
        if (instance == null)
        {
            GameObject obj = GameObject.Find("SoundManager");
            if (obj != null)
            {
                instance = obj.GetComponent<SoundManager>();
            }
        }

        return instance;
    }

    private void Awake()
    {
        // A copy created after the first, for example when a scene holding one loads again,
        // removes itself before registering anything, so the first keeps its clips, volume and
        // playing music.
        if (instance != null && instance != this)
        {
            // 既にインスタンスが存在する場合は破棄
            Destroy(gameObject);
            Debug.Log("SoundManager is already exist! This object was destroyed.");
            return;
        }
        instance = this;

        // このオブジェクトをロード対象外をする
        DontDestroyOnLoad(gameObject);

        // 効果音を登録
        RegisterAudioClip(SE.Slash, audioClipSlash);
        RegisterAudioClip(SE.Blow, audioClipBlow);
        RegisterAudioClip(SE.Stab, audioClipStab);
        RegisterAudioClip(SE.Guard, audioClipGuard);

        RegisterAudioClip(SE.HpRecoverry, audioClipHpRecoverry);
        RegisterAudioClip(SE.Magic_Thunder, audioClipMagic_Thunder);
        RegisterAudioClip(SE.Magic_Flame, audioClipMagic_Flame);
        RegisterAudioClip(SE.Magic_Ice, audioClipMagic_Ice);
        RegisterAudioClip(SE.CardMatch, audioClipCardMatch);
        RegisterAudioClip(SE.SkillUse, audioClipSkillUse);
        RegisterAudioClip(SE.LvUp, audioClipLevelUp);
        RegisterAudioClip(SE.Gameover, audioClipGameover);
        RegisterAudioClip(SE.WinBattle, audioClipWinBattle);
        RegisterAudioClip(SE.MonsterAttack, audioClipMonsterAttack);
        RegisterAudioClip(SE.MonsterSpell, audioClipMonsterSpell);
        RegisterAudioClip(SE.AttackMiss, audioClipAttackMiss);
        RegisterAudioClip(SE.Monster_Cry, audioClipMonster_Cry);
        RegisterAudioClip(SE.Monster_Cut, audioClipMonster_Cut);
        RegisterAudioClip(SE.Monster_Curse, audioClipMonster_Curse);
        RegisterAudioClip(SE.Monster_palaly, audioClipMonster_palaly);
        RegisterAudioClip(SE.Monster_Poison, audioClipMonster_Poison);
        RegisterAudioClip(SE.Monster_Stone, audioClipMonster_Stone);
        RegisterAudioClip(SE.TresureBomb, audioClipBombTreasureBox);
        RegisterAudioClip(SE.FootStep, audioClipFootStep);
        RegisterAudioClip(SE.ButtonPush, audioClipButtonPush);
        RegisterAudioClip(SE.BlackSmith, audioClipBlackSmith);
        RegisterAudioClip(SE.TresureGet, audioClipTresureGet);
        RegisterAudioClip(SE.DrumJapanese, audioClipDrumJapanese);

        RegisterAudioClipBGM(BGM.Battle, audioClipBgmBattle);
        RegisterAudioClipBGM(BGM.BossBattle, audioClipBgmBossBattle);
        RegisterAudioClipBGM(BGM.Dungeon, audioClipBgmDungeon);
        RegisterAudioClipBGM(BGM.Title, audioClipBgmTitle);
        RegisterAudioClipBGM(BGM.LastBossBattle, audioClipBgmLastBossBattle);
        RegisterAudioClipBGM(BGM.Ending, audioClipBgmEnding);
		RegisterAudioClipBGM(BGM.Battle_J, audioClipBgmBattle_J);
		RegisterAudioClipBGM(BGM.Dungeon_J, audioClipBgmDungeon_J);

        // Load runs last because the Volume setter it calls writes to both audio sources.
        Load();
	}

    private void Start()
    {
    }

    private void Update()
    {
    }

    void RegisterAudioClip(SE type, AudioClip audioClip)
    {
        listAudioClip[(int)type] = audioClip;
    }

    void RegisterAudioClipBGM(BGM type, AudioClip audioClip)
    {
        listAudioClipBGM[(int)type] = audioClip;
    }

    AudioClip GetSE(SE type)
    {
        return listAudioClip[(int)type];
    }

    //! SE再生
    public void PlaySE(SE type)
    {
        // All effects share one source, so starting a new effect replaces the clip of one still
        // playing.
        audioSourceSE.clip = GetSE(type);
        audioSourceSE.Play();
    }

    AudioClip GetBGM(BGM type)
    {
        return listAudioClipBGM[(int)type];
    }

    public void PlayBGM(BGM type, bool isPlayForce = false)
    {
        // A request for the current track is ignored unless forced, so scenes can ask for their
        // music without restarting it; this holds even after StopBGM, which is why RestartBGM
        // forces.
        if ((oldBGM == type) && (isPlayForce == false))
        {
            return;
        }

        oldBGM = type;
        audioSourceBGM.clip = GetBGM(type);
        audioSourceBGM.loop = true;
        audioSourceBGM.Play();
    }

    public void StopBGM()
    {
        audioSourceBGM.Stop();
    }

    public void RestartBGM()
    {
        // Replays the last recorded track from the start. If nothing was played yet, oldBGM is
        // Max and there is nothing to replay.
        if (oldBGM == BGM.Max)
        {
            return;
        }
        PlayBGM(oldBGM, true);
    }

    public BGM GetCurrentBGM()
    {
        return oldBGM;
    }

    void Save()
    {
        PreviewLabs.PlayerPrefs.SetInt(KEY_VOLUME, volume);
    }
    void Load()
    {
        // Reads the level from the PreviewLabs store when it has the key, otherwise from Unity's
        // PlayerPrefs, and DefaultVolume when that has none either; the Volume set then clamps it
        // and saves it into the PreviewLabs store.
        if (PreviewLabs.PlayerPrefs.HasKey(KEY_VOLUME) == false)
        {
            Volume = UnityEngine.PlayerPrefs.GetInt(KEY_VOLUME, DefaultVolume);
        }
        else
        {
            Volume = PreviewLabs.PlayerPrefs.GetInt(KEY_VOLUME, DefaultVolume);
        }
    }

    public void FadeOutBGM(float interval)
    {
        StartCoroutine(StartFadeOutBGM(interval));
    }

    IEnumerator StartFadeOutBGM(float interval)
    {
        // Fades from the BGM source volume the Volume setter gives. For example, volume 3, rate 1,
        // interval 1 and tick 0.025 give 40 ticks of 0.025 each.
        float vol = (1.0f / MaxVolume) * volume * volumeRateBGM;
        // Step size is the start volume divided by the step count, so the fade lasts about
        // interval seconds; Mathf.Max below stops the last step at zero, which ends the loop.
        float minusVolume = vol / (interval / intervalFadeTick);
        while (vol > 0)
        {
            vol = Mathf.Max(vol - minusVolume, 0);
            audioSourceBGM.volume = vol;

            yield return new WaitForSeconds(intervalFadeTick);
        }

        // Stopping before the restore means the reset volume lands on a silent source, so the next
        // track starts at the full set level.
        StopBGM();
        Volume = volume;
    }

    /// <summary>
    /// Runs action after interval seconds in a coroutine on this object, which goes on across scene
    /// loads since the object is kept on load.
    /// </summary>
    public void WaitCallback(float interval, Action action)
    {
        StartCoroutine(StartWaitCallback(interval, action));
    }

    IEnumerator StartWaitCallback(float interval, Action action)
    {
        yield return new WaitForSeconds(interval);

        action();
    }
}
