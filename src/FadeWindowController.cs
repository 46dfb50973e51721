using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

/// <summary>
/// Fades a black full-screen image in or out in fixed time steps driven by coroutines.
/// </summary>
public class FadeWindowController : MonoBehaviour
{

    public delegate void OnCallback();

    Image imageBG = null;   //背景

    [SerializeField]
    private float intervalTick = 0.025f; //フェードアニメーションの更新間隔

    private const float intervalDefaultFade = 0.50f;   //フェードアニメーションに掛ける時間

    // Use this for initialization
    void Awake()
    {
        imageBG = gameObject.GetComponent<Image>();
    }

    private void Start()
    {
    }

    public static FadeWindowController GetInstance()
    {
        GameObject gameObj = GameObject.Find("CanvasGame/FadeWindow");
        if (gameObj != null)
        {
            return gameObj.GetComponent<FadeWindowController>();
        }
        return null;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /*
     * フェードのアルファ値を設定
     * alpha: アルファ値（透明は0、黒は1）
     */
    private void SetFadeAlpha(float alpha)
    {
        imageBG.color = new Color(0.0f, 0.0f, 0.0f, alpha);
    }

    /*
     * フェードを表示
     * percent: Alphaの最大値
     * interval: フェードインに掛ける時間（秒）
     */
    public void FadeOut( float percent, float interval )
    {
        gameObject.SetActive(true);
        StartCoroutine(StartFadeOut(percent, interval));
    }

    IEnumerator StartFadeOut(float percent, float interval)
    {
        SetFadeAlpha(0.0f);
        gameObject.SetActive(true);
        // Steps are interval divided by tick, e.g. 0.5 s at 0.025 s gives 20 steps; an interval
        // shorter than one tick gives 0 steps and a division by zero.
        var count = (int)(interval / intervalTick);
        float step = percent / count;
        for (int i = 0; i < count; ++i)
        {
            // Alpha climbs from 0 and the loop stops one step short of percent, e.g. 0.7 over 20
            // steps ends at 0.665, so percent is set after it.
            SetFadeAlpha(step * i);
            yield return new WaitForSeconds(intervalTick);
        }
        SetFadeAlpha(percent);
    }

    public void Hide( float interval = intervalDefaultFade )
    {
        FadeIn(interval);
    }

    /*
     * フェードを消す
     * interval: フェードインに掛ける時間（秒）
     */
    public void FadeIn(float interval, OnCallback callback = null)
    {
        StartCoroutine(StartFadeIn(interval, callback));
    }

    IEnumerator StartFadeIn(float interval, OnCallback callback)
    {
        // Fades from the current alpha, so a fade-out that reached 0.7 fades down from there.
        float alpha = imageBG.color.a;

        gameObject.SetActive(true);

        var count = (int)(interval / intervalTick);

        float step = alpha / count;

        for (int i = 0; i < count; ++i)
        {
            SetFadeAlpha(Mathf.Max(0.0f, alpha - (step * i)));
            yield return new WaitForSeconds(intervalTick);
        }
        // Forces full transparency since the loop ends one step above zero; the object stays
        // active.
        SetFadeAlpha(0.0f);
        if (callback != null)
        {
            callback();
        }
    }
}
