/*
 * Builds a full-screen black Image under this object in Awake and animates its alpha in a
 * coroutine, and MoveScene fades to black before loading the scene. The overlay is active during
 * every fade and stays active while the screen is dark, so it takes taps until a FadeIn finishes.
 * The most recent Awake sets the static instance.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 画面全体のフェードとシーン移動（シーンに1つ）
/// </summary>
public class SceneFadeManager : MonoBehaviour
{
    private static SceneFadeManager instance = null;

    // シーン移動時のフェードアウト時間（秒）
    [SerializeField]
    private float intervalMoveScene = 0.5f;

    // 全画面の黒いパネル（暗い間とフェード中だけアクティブにしてタップを止める）
    private Image imageOverlay = null;

    public static SceneFadeManager GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;

        GameObject obj = new GameObject("FadeOverlay");
        obj.transform.SetParent(transform, false);
        imageOverlay = obj.AddComponent<Image>();
        // Anchors from zero to one with a zero sizeDelta stretch the overlay over its parent's
        // rect, and SetAsLastSibling draws it above earlier siblings.
        imageOverlay.rectTransform.anchorMin = Vector2.zero;
        imageOverlay.rectTransform.anchorMax = Vector2.one;
        imageOverlay.rectTransform.sizeDelta = Vector2.zero;
        imageOverlay.transform.SetAsLastSibling();
        SetAlpha(0f);
        imageOverlay.gameObject.SetActive(false);
    }

    /// <summary>
    /// フェードアウトしてからシーン移動
    /// </summary>
    public void MoveScene(string scene)
    {
        FadeOut(intervalMoveScene, () =>
        {
            SceneManager.LoadScene(scene);
        });
    }

    /// <summary>
    /// 暗くする（終わったらdoneを呼ぶ）
    /// </summary>
    public void FadeOut(float seconds, Action done)
    {
        StartCoroutine(Fade(0f, 1f, seconds, done));
    }

    /// <summary>
    /// 明るくする（終わったらdoneを呼ぶ）
    /// </summary>
    public void FadeIn(float seconds, Action done)
    {
        StartCoroutine(Fade(1f, 0f, seconds, done));
    }

    private IEnumerator Fade(float from, float to, float seconds, Action done)
    {
        imageOverlay.gameObject.SetActive(true);
        for (float time = 0f; time < seconds; time += Time.deltaTime)
        {
            // The fade is linear: fading out over 0.5 s, at 0.25 s alpha is 0 + 1 × 0.25 / 0.5 =
            // 0.5, and when seconds is 0 or less the loop is skipped and alpha jumps straight to
            // the target.
            SetAlpha(from + (to - from) * time / seconds);
            yield return null;
        }
        // The loop ends at the last frame below seconds, so this sets the exact target value.
        SetAlpha(to);
        // 明るくなったらタップを通す
        imageOverlay.gameObject.SetActive(to > 0f);
        // done runs in the same frame the fade finishes, after the overlay state has been set.
        done();
    }

    private void SetAlpha(float alpha)
    {
        imageOverlay.color = new Color(0f, 0f, 0f, alpha);
    }
}
