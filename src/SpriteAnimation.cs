using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// intervals must have at least as many entries as clip, because StartAnimation reads
/// intervals[currentClip] for each frame.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]//クリップ最初のスプライトを初動させるため追加
public class SpriteAnimation : MonoBehaviour
{
    private bool isInited;
    [SerializeField] private Image animTargetImage;

    public Sprite[] clip;
    public float[] intervals;
    public float interval;

    public bool isLoop;
    public bool destroyOnFinished;

    private int currentClip = 0;
    public bool isBreak;

    public OnFinished onFinished;
    public delegate void OnFinished();

    //初めに為される処理
    void Awake()
    {
        if (destroyOnFinished)
        {//アニメーションが終わったら削除
            // Subscribed only in Awake, so setting destroyOnFinished later has no effect.
            // onFinished also fires after StopAnimation, so a stopped animation is destroyed too.
            onFinished += () => { GameObject.Destroy(this.gameObject); };
        }
    }
    // Use this for initialization
    void Start()
    {
    }
    public IEnumerator StartAnimation()
    {
            if (!isInited)
            {
                isInited = true;
            }

            currentClip = 0;
            isBreak = false;
            ShowAnimationObject();

            while (true)
            {
            if (currentClip < clip.Length)
            {
                // clip[currentClip] is showing (clip[0] from ShowAnimationObject) and stays for its
                // own interval before the next sprite is set.
                yield return new WaitForSeconds(intervals[currentClip]);

            }

            // A stop is seen only after the current wait ends; the flag is cleared here and at the
            // start, so a stop while nothing plays does not end the next playback.
            if (isBreak)
            {
                isBreak = false;
                break;
            }

            currentClip += 1;
            //画像が最後までいったら判定
            if (currentClip >= clip.Length)
            {
                // The last frame has had its interval: a loop goes on with clip[0], otherwise the
                // playback ends.
                if (isLoop)
                {
                    currentClip = 0;
                }
                else
                {
                    break;
                }
            }

            //=====クセ有
            animTargetImage.sprite = clip[currentClip];
            animTargetImage.SetNativeSize();
            //=====クセ有
        }
        if (onFinished != null)
        {
            onFinished();
        }
    }
    public IEnumerator resetMain(float f_time)
    {
        yield return new WaitForSeconds(f_time);
        yield return null;
    }
    public void PlayAnimation()
    {
        StartCoroutine(StartAnimation());
    }

    public void StopAnimation()
    {
        isBreak = true;
    }

    public void ShowAnimationObject()
    {
        animTargetImage.sprite = clip[0];
        animTargetImage.SetNativeSize();
        animTargetImage.gameObject.SetActive(true);
    }
    public void HideAnimationObject()
    {
        animTargetImage.gameObject.SetActive(false);
    }
    public float GetAnimationSecond()
    {
        // Sum of all frame intervals, one pass only. It ignores isLoop and the length of clip.
        float totalInterval = 0;

        foreach(float interval in intervals)
        {
            totalInterval += interval;
        }

        return totalInterval;
    }
}
