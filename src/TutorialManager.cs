/*
 * Runs a four-page tutorial screen. Start fetches the SoundManager and shows page one. Each button
 * handler plays the push sound, if a SoundManager was found, then shows the chosen page or leaves
 * for the title scene.
 */
using Lean.Touch;
using UnityEngine.EventSystems;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    [SerializeField]
    private SceneFadeManager sceneFadeManager;

    [SerializeField]
    private GameObject tutorial01;

    [SerializeField]
    private GameObject tutorial02;

    [SerializeField]
    private GameObject tutorial03;

    [SerializeField]
    private GameObject tutorial04;

    private SoundManager soundManager;

    void Start()
    {
        soundManager = SoundManager.GetInstance();
        SwitchPanel(tutorial01);
    }

    void Update()
    {
    }

    private void PlaySE()
    {
        if (soundManager != null)
        {
            soundManager.PlaySE(SoundManager.SE.ButtonPush);
        }
    }

    /// <summary>
    /// Activates only the given panel and hides the other three, so exactly one page shows when one
    /// of them is passed.
    /// </summary>
    private void SwitchPanel(GameObject showObject)
    {
        tutorial01.SetActive(tutorial01 == showObject);
        tutorial02.SetActive(tutorial02 == showObject);
        tutorial03.SetActive(tutorial03 == showObject);
        tutorial04.SetActive(tutorial04 == showObject);
    }

    public void OnClickBackTitle()
    {
        PlaySE();
        sceneFadeManager.MoveScene(NormalEvent.SceneTitle);
    }

    public void OnClickNextTo1()
    {
        PlaySE();
        SwitchPanel(tutorial01);
    }

    public void OnClickNextTo2()
    {
        PlaySE();
        SwitchPanel(tutorial02);
    }

    public void OnClickNextTo3()
    {
        PlaySE();
        SwitchPanel(tutorial03);
    }

    public void OnClickNextTo4()
    {
        PlaySE();
        SwitchPanel(tutorial04);
    }

    public void OnClickNextToTitle()
    {
        OnClickBackTitle();
    }

    public void OnClickBackTo1()
    {
        PlaySE();
        SwitchPanel(tutorial01);
    }

    public void OnClickBackTo2()
    {
        PlaySE();
        SwitchPanel(tutorial02);
    }

    /// <summary>
    /// Destroys the whole GameObject instead of changing scene, closing the screen in place.
    /// </summary>
    public void OnClickBack()
    {
        PlaySE();
        Destroy(gameObject);
    }
}
