// Stand-in for the ad service behind GameAdManager (rewarded video): the player "watches" the video for one
// virtual second, then exactly one callback runs; it succeeds unless a test asked the next video to fail.
using System;
using System.Collections;
using UnityEngine;

namespace com.norriria.gameworks
{
    /// <summary>
    /// Shows rewarded videos; the wait runs as a coroutine on a hidden object kept across scenes.
    /// </summary>
    public class GameAdManager
    {
        private const float VideoSeconds = 1f;

        private static GameAdManager instance;
        private static bool failNext;

        private Runner runner;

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
            if (runner == null)
            {
                var obj = new GameObject("GameAdManager");
                UnityEngine.Object.DontDestroyOnLoad(obj);
                runner = obj.AddComponent<Runner>();
            }
            runner.StartCoroutine(Play(success ? onSuccess : onFail));
        }

        private IEnumerator Play(Action callback)
        {
            yield return new WaitForSeconds(VideoSeconds);
            callback();
        }

        /// <summary>
        /// Hidden behaviour that runs the video's wait.
        /// </summary>
        private class Runner : MonoBehaviour
        {
        }
    }
}
