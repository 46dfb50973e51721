/*
 * Shows a two-button dialog with texts from StringData. Choosing Button1 sets a stored flag and
 * opens a URL, and once the flag is set the dialog is no longer shown. The flag lives under one
 * key in PreviewLabs.PlayerPrefs, copied in from Unity's PlayerPrefs on the first read.
 */
using UnityEngine;

public class ReviewManager : MonoBehaviour
{
    private const string KEY_REVIEW_IS_REVIEWD = "ReviewManager.IsReviewed";
    
    void Start()
    {
    }

    void Update()
    {
    }

    static UIDialog.OnCallbackDialog kk;
    /// <summary>
    /// Every result plays the button sound, but only Button1 sets the flag, so Button2 or Cancel
    /// leave the dialog to appear on the next call.
    /// </summary>
    public static void ShowReview(GameObject parent)
    {
        if (IsReviewed())
        {
            Debug.Log("Player already reviewed.");
            return;
        }

        UIDialog.Show(
            0,
            parent,
            StringData.Get(Str.RM_MSG_REVIEW),
            StringData.Get(Str.RM_BUTTON_REVIEW),
            StringData.Get(Str.RM_BUTTON_CANCEL),
            (dialogId, result) =>
            {
                SoundManager.GetInstance().PlaySE(SoundManager.SE.ButtonPush);
                switch (result)
                {
                    case UIDialog.Result.Button1:
                        ShowReviewPage();
                        break;
                    case UIDialog.Result.Button2:
                        // No Operation
                        break;
                    case UIDialog.Result.Cancel:
                        // No Operation
                        break;
                }
            }
        );
    }

    private static void ShowReviewPage()
    {
        SetReviewed(true);
        string reviewUrl = "market://details?id=com.braritor.darkblood";
        Application.OpenURL(reviewUrl);
    }

    private static bool IsReviewed()
    {
        // When the PreviewLabs store lacks the key, the value is read from Unity's PlayerPrefs (0
        // if absent) and copied over; later calls read only the PreviewLabs store.
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_REVIEW_IS_REVIEWD))
        {
            // 初回はPlayerPrefsから読み込むために設定
            var isReviewed = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_REVIEW_IS_REVIEWD, 0));
            SetReviewed(isReviewed);
            return isReviewed;
        }

        return Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_REVIEW_IS_REVIEWD, 0));
    }

    private static void SetReviewed(bool isReviewed)
    {
        PreviewLabs.PlayerPrefs.SetInt(KEY_REVIEW_IS_REVIEWD, Lib.GetIntValueByBool(isReviewed));
    }
}
