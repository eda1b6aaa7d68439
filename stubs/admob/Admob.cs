// Stand-in for the admob Unity plugin (not available here): a rewarded video loads on the next frame, and a shown one
// is watched to the end: onAdOpened and onRewardedVideoStarted on the next frame, then after VideoSeconds of game time
// onRewardedVideoCompleted, onRewarded and onAdClosed. Events are delivered by a hidden object's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace admob
{
    public delegate void AdmobEventHandler(string eventName, string msg);

    public class Admob
    {
        public const float VideoSeconds = 1f;
        static Admob instance;
        public static Admob Instance() { return instance ?? (instance = new Admob()); }

        public event AdmobEventHandler rewardedVideoEventHandler;
        public string AppId { get; private set; }
        public bool RewardedVideoLoaded { get; private set; }
        readonly List<KeyValuePair<float, string>> pending = new List<KeyValuePair<float, string>>(); // (seconds left, event)
        AdmobPump pump;

        // Starts the plugin afresh: the handlers and events of an earlier start in this process are dropped
        // (its event object went with the engine's reset); a second call in the same start keeps them.
        public void initSDK(string appId)
        {
            AppId = appId;
            if (pump != null) return;
            rewardedVideoEventHandler = null;
            pending.Clear();
            RewardedVideoLoaded = false;
            Pump();
        }

        public void loadRewardedVideo(string unitId) { Schedule(0, "onAdLoaded"); }

        public void showRewardedVideo()
        {
            if (!RewardedVideoLoaded) { Debug.Log("admob: no rewarded video loaded"); return; }
            RewardedVideoLoaded = false;
            Schedule(0, "onAdOpened");
            Schedule(0, "onRewardedVideoStarted");
            Schedule(VideoSeconds, "onRewardedVideoCompleted");
            Schedule(VideoSeconds, "onRewarded");
            Schedule(VideoSeconds, "onAdClosed");
        }

        void Schedule(float seconds, string eventName)
        {
            pending.Add(new KeyValuePair<float, string>(seconds, eventName));
            Pump();
        }

        // The object whose Update delivers the events; made by the start's first init (or call), so it marks that start.
        void Pump()
        {
            if (pump == null)
            {
                GameObject go = new GameObject("AdmobEvents");
                UnityEngine.Object.DontDestroyOnLoad(go);
                pump = go.AddComponent<AdmobPump>();
            }
        }

        internal void Tick(float dt)
        {
            List<string> due = new List<string>();
            for (int i = 0; i < pending.Count; i++)
            {
                float left = pending[i].Key - dt;
                if (left <= 0) { due.Add(pending[i].Value); pending.RemoveAt(i--); }
                else pending[i] = new KeyValuePair<float, string>(left, pending[i].Value);
            }
            foreach (string e in due)
            {
                if (e == "onAdLoaded") RewardedVideoLoaded = true;
                if (rewardedVideoEventHandler != null) rewardedVideoEventHandler(e, "");
            }
        }
    }

    sealed class AdmobPump : MonoBehaviour
    {
        void Update() { Admob.Instance().Tick(Time.deltaTime); }
    }
}
