// Stand-in for the ad service behind GameAdManager (rewarded video): the player "watches" the video for one
// virtual second, then exactly one callback runs; it succeeds unless a test asked the next video to fail. While it
// plays, the video fills the screen (a full-screen Image named "AdVideo"), so nothing under it takes a tap.
using System;
using System.Collections;
using UnityEngine;

namespace com.norriria.gameworks
{
    /// <summary>
    /// Shows rewarded videos; the wait runs as a coroutine on the video's own screen object, kept across scenes.
    /// </summary>
    public class GameAdManager
    {
        private const float VideoSeconds = 1f;

        private static GameAdManager instance;
        private static bool failNext;

        public static GameAdManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameAdManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// For tests only: the next video (one) fails. Nothing in the game or the host calls it.
        /// </summary>
        public static void FailNextVideoForTest()
        {
            failNext = true;
        }

        /// <summary>
        /// Plays the video, then calls onSuccess, or onFail if a test asked for a failure.
        /// </summary>
        public void ShowVideo(Action onSuccess, Action onFail)
        {
            bool success = !failNext;
            failNext = false;
            Debug.Log("GameAdManager: showing rewarded video");
            EngineHost.Out.WriteLine("Ad: video");
            var screen = new GameObject("AdVideo");
            UnityEngine.Object.DontDestroyOnLoad(screen);
            screen.AddComponent<UnityEngine.UI.Image>();
            screen.AddComponent<Runner>().StartCoroutine(Play(screen, success ? onSuccess : onFail));
        }

        private IEnumerator Play(GameObject screen, Action callback)
        {
            yield return new WaitForSeconds(VideoSeconds);
            UnityEngine.Object.Destroy(screen);
            callback();
        }

        /// <summary>
        /// Behaviour that runs the video's wait.
        /// </summary>
        private class Runner : MonoBehaviour
        {
        }
    }
}
