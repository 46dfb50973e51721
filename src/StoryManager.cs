/*
 * Plays a story scene: each StoryData panel gets its localized text with the player-name tag
 * replaced, and then the panels are shown one after another with fades from SceneFadeManager. A
 * panel without a final input panel waits for the skip click and fades out; one with it shows that
 * input panel and the loop moves on at once. After the list the scene moves to GameScene on a
 * first play, to the title when no input panel was shown, and otherwise stays until
 * OnClickCredits.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// ストーリー管理
/// </summary>
public class StoryManager : MonoBehaviour
{
    // フェードアウトを管理
    [SerializeField]
    private SceneFadeManager sceneFadeManager;

    [SerializeField]
    private GameObject panelForSkip;

    private bool isSkipped = false;

    [SerializeField]
    private SoundManager.BGM bgm = SoundManager.BGM.Title;

    [System.Serializable]
    public class StoryData
    {
        public GameObject panelStory;
        public GameObject panelLastInput;

        public Str strId;

        public float intervalFadeIn = 1f;
        public float intervalShow = 5f;
        public float intervalFadeOut = 0.5f;
    }
    [SerializeField]
    public List<StoryData> listStoryData = new List<StoryData>();

    [SerializeField]
    private string replcePlayerNameTag = "playername";


    public static bool IsFirstPlay = false;

    private void Start()
    {
        var sound = SoundManager.GetInstance();
        if (sound != null)
        {
            // Not forced, so music already playing the same track keeps running.
            sound.PlayBGM(bgm, false);
        }

        foreach (var storyData in listStoryData)
        {
            // 初期化
            storyData.panelStory.SetActive(false);

            // A panel with no child named StoryText keeps its text as it is.
            Text text = GetTextComponent(storyData); ;
            if (text != null)
            {
                string s = StringData.Get(storyData.strId);

                if (s.Contains(replcePlayerNameTag))
                {
                    s = s.Replace(replcePlayerNameTag, PlayerData.GetPlayerName());
                }

                text.text = s;
            }
        }

        StartCoroutine(ShowStory());
    }

    private void Update()
    {
    }

    private Text GetTextComponent(StoryData storyData)
    {
        Transform trans = storyData.panelStory.transform.Find("StoryText");
        return (trans != null) ? trans.GetComponent<Text>() : null;
    }

    private IEnumerator ShowStory()
    {
        bool isWaitInput = false;
        bool isEnd = false;
        foreach (var storyData in listStoryData)
        {
            storyData.panelStory.SetActive(true);

            // An intervalFadeIn of zero or less shows the panel with no fade and no wait.
            if (storyData.intervalFadeIn > 0)
            {
                isEnd = false;
                sceneFadeManager.FadeIn(storyData.intervalFadeIn, () =>
                {
                    isEnd = true;
                });

                yield return new WaitUntil(() => (isEnd == true));
            }

            // Cleared after the fade-in, so a skip click during the fade-in does not count for
            // this panel.
            isSkipped = false;
            if (storyData.panelLastInput == null)
            {
                while (isSkipped == false)
                {
                    yield return new WaitForSeconds(0f);
                }

                sceneFadeManager.FadeOut(storyData.intervalFadeOut, () =>
                {
                    storyData.panelStory.SetActive(false);
                });

                // The fade-out callback hides the panel, so this polls until the fade has finished
                // before the next panel starts.
                while (storyData.panelStory.activeSelf == true)
                {
                    yield return new WaitForSeconds(0f);
                }
            }
            else
            {
                if (panelForSkip)
                {
                    panelForSkip.SetActive(false);
                }

                storyData.panelLastInput.SetActive(true);

                // The loop does not wait here; later panels in the list still play, and the flag
                // keeps the scene from leaving for the title at the end.
                isWaitInput = true;
            }
        }

        Debug.Log("Finished!");

        // The first-play flag is cleared as it is used, so the next story run ends in the usual
        // way.
        if (IsFirstPlay)
        {
            IsFirstPlay = false;
            sceneFadeManager.MoveScene("GameScene");
            yield break;
        }

        if (isWaitInput == false)
        {
            sceneFadeManager.MoveScene(NormalEvent.SceneTitle);
        }
    }

    public void OnClickCredits()
    {
        sceneFadeManager.MoveScene(NormalEvent.SceneTitle);
    }

    public void OnClickForSkip()
    {
        isSkipped = true;
    }
}
