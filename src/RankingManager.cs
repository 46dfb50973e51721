/*
 * Keeps one RankingManager across scenes: a later copy destroys its own GameObject in Awake, while
 * the first one signs in the local user through Unity's Social API. Each score goes to the board
 * ID stored at its Type's index.
 */
using UnityEngine;

/// <summary>
/// ランキング（リーダーボード）への送信と表示（シーンをまたいで1つ）
/// </summary>
public class RankingManager : MonoBehaviour
{
    public enum Type
    {
        Stage8Score,
        Stage11Score,
    }

    // Typeごとのリーダーボード
    private static readonly string[] listBoardId = { "Stage8Score", "Stage11Score" };

    private static RankingManager instance = null;

    /// <summary>
    /// ログインに成功したらtrue
    /// </summary>
    public bool IsInitialized { get; private set; }

    public static RankingManager GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        Social.localUser.Authenticate((bool success) =>
        {
            // IsInitialized stays false until the sign-in callback reports success.
            IsInitialized = success;
        });
    }

    public void ShowLeaderBoard()
    {
        Social.ShowLeaderboardUI();
    }

    public void SendScore(Type type, int score)
    {
        // listBoardId must stay in the same order as Type, because the enum value is used as the
        // array index.
        Social.ReportScore(score, listBoardId[(int)type], (bool success) =>
        {
            Debug.Log("SendScore:" + type + "," + score + "," + success);
        });
    }
}
