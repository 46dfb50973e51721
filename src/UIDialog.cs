/*
 * Builds a modal dialog entirely in code: a half-transparent full-screen panel under the given
 * parent, a message Text and up to two Buttons. A click deactivates and destroys the dialog, then
 * passes dialogId and the chosen Result to the callback. Cancel is never produced here.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// メッセージと1～2個のボタンを出すダイアログ（押すと閉じてコールバック）
/// </summary>
public class UIDialog : MonoBehaviour
{
    public enum Result
    {
        Button1,
        Button2,
        Cancel,
    }

    public delegate void OnCallbackDialog(int dialogId, UIDialog.Result result);

    private int dialogId;
    private OnCallbackDialog callback;

    /// <summary>
    /// ダイアログを表示（ラベルが空のボタンは出さない）
    /// </summary>
    public static void Show(int dialogId, GameObject parent, string message, string button1Label, string button2Label, OnCallbackDialog callback)
    {
        // 全画面のパネルで下の入力を止める
        GameObject obj = new GameObject("UIDialog");
        obj.transform.SetParent(parent.transform, false);
        // As the last sibling, and as a raycast-target Image, the panel draws over earlier
        // siblings and takes their clicks.
        obj.transform.SetAsLastSibling();
        Image panel = obj.AddComponent<Image>();
        panel.color = new Color(0f, 0f, 0f, 0.5f);
        panel.rectTransform.anchorMin = Vector2.zero;
        panel.rectTransform.anchorMax = Vector2.one;
        panel.rectTransform.sizeDelta = Vector2.zero;

        UIDialog dialog = obj.AddComponent<UIDialog>();
        dialog.dialogId = dialogId;
        dialog.callback = callback;

        CreateText("Message", obj.transform, message);
        dialog.CreateButton("Button1", button1Label, Result.Button1);
        dialog.CreateButton("Button2", button2Label, Result.Button2);
    }

    private static Text CreateText(string name, Transform parent, string str)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent, false);
        Text text = obj.AddComponent<Text>();
        text.text = str;
        return text;
    }

    private void CreateButton(string name, string label, Result result)
    {
        // A null or empty label creates no button; for example, an empty button2Label gives a
        // one-button dialog.
        if (string.IsNullOrEmpty(label))
        {
            return;
        }
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(transform, false);
        obj.AddComponent<Image>();
        UnityEngine.UI.Button button = obj.AddComponent<UnityEngine.UI.Button>();
        // Each lambda captures its own result value, so the two buttons report different results.
        button.onClick.AddListener(() => OnClickButton(result));
        CreateText("Text", obj.transform, label);
    }

    private void OnClickButton(Result result)
    {
        gameObject.SetActive(false);
        // Destroy takes effect at the end of the frame, so the callback below still runs on this
        // component, while SetActive(false) hides the dialog at once.
        Destroy(gameObject);
        callback(dialogId, result);
    }
}
