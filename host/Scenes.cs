// The game's scenes, built as the Unity scenes held them: plain objects carrying the game's own
// components, the fields the scene set, and every other serialized field filled blank (as Unity fills
// a scene's lists and references). An object is built inactive and woken once it is complete.
using System;
using System.Collections.Generic;
using UnityEngine;

static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Splash", Splash);
        Engine.RegisterScene("Town", Town);
        Engine.RegisterScene("loading", Loading);
        Engine.RegisterScene("as", TownMap);
        Engine.RegisterScene("dlc01", DungeonMap);
        Engine.RegisterScene("game", Level);
    }

    static GameObject New(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.parent = parent;
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    static GameObject Wake(GameObject go)
    {
        Engine.ApplySerializedDefaults(go);
        go.SetActive(true);
        return go;
    }

    static Animation Clip(GameObject go, string name, float length, string eventAtEnd)
    {
        var anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
        anim.playAutomatically = false;
        var clip = new AnimationClip { name = name, length = length };
        if (eventAtEnd != null) clip.AddEvent(new AnimationEvent { functionName = eventAtEnd, time = length });
        anim.AddClip(clip, name);
        anim.clip = clip;
        return anim;
    }

    // The first scene: the splash animation, then the Town scene; the language setting lives from here on.
    static void Splash()
    {
        var loc = New("LocalizationManager", null, typeof(LocalizationManager));
        loc.GetComponent<LocalizationManager>().systemLanguage = SystemLanguage.Unknown;
        Wake(loc);
        var splash = New("Splash", null, typeof(Splash));
        splash.GetComponent<Splash>().anim = Clip(splash, "splash", 1f, null);
        Wake(splash);
    }

    static void Town()
    {
        Wake(New("StateManager", null, typeof(StateManager)));

        var audio = New("AudioManager", null, typeof(AudioManager), typeof(AudioSource));
        var am = audio.GetComponent<AudioManager>();
        am.mBgAudio = audio.GetComponent<AudioSource>();
        am.mBgAudio.loop = true;
        am.mAudioPrefab = New("GameAudioSingle", audio.transform, typeof(AudioSource), typeof(GameAudioSingle));
        am.mAudioLoop = New("GameAudioLoop", audio.transform, typeof(AudioSource), typeof(GameAudioLoop));
        Wake(audio);

        var iap = New("IAPManager", null, typeof(IAPManager));
        iap.GetComponent<IAPManager>().bOpenIAP = true;
        Wake(iap);
        Wake(New("AdvertiseManager", null, typeof(AdvertiseManager)));
        Wake(New("AnalyticsManager", null, typeof(AnalyticsManager)));
        Wake(New("JPushManager", null, typeof(JPushManager)));
        Wake(New("ShareManager", null, typeof(ShareManager), typeof(FBManager)));

        // The background camera: the same object the Background prefab gives when the town rebuilds it.
        var bg = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Background"));
        bg.name = "Background";

        // The NGUI root: the panel manager, its camera, the start panel (shown by PushStart) and the pop layer.
        var root = New("UIRoot", null, typeof(UIRoot), typeof(UIPanel), typeof(UIPanelManager));
        var pm = root.GetComponent<UIPanelManager>();
        var cam = New("Camera", root.transform, typeof(Camera), typeof(UICamera), typeof(CameraAdapter));
        pm.uicamera = cam.GetComponent<Camera>();
        cam.SetActive(true);
        var entry = New("UIEntry", root.transform, typeof(UIPanel), typeof(UIEntry));
        pm.ui_start = entry.GetComponent<UIEntry>();
        New("UIPopCenter", root.transform, typeof(UIPopCenter)).SetActive(true);
        Wake(root);
    }

    // The loading screen: the clouds come in (their clip ends in AnimFinished), go out on Close.
    static void Loading()
    {
        var go = New("UILoading", null, typeof(UILoading));
        go.GetComponent<UILoading>().anim = Clip(go, "cloud", 0.5f, "AnimFinished");
        Wake(go);
    }

    // The town's planet: one map per country of the scene data, each with its upgrade stages
    // (0 = locked, 1..3 = levels) and its ground; the town camera with a far and a near view of each
    // country around the planet, its move tween ending in OnMoveFinish.
    static void TownMap()
    {
        var map = New("MapManager", null, typeof(MapManager));
        var mm = map.GetComponent<MapManager>();
        var cam = New("ScenseCamera", map.transform, typeof(Camera), typeof(ScenseCamera), typeof(TweenTransform));
        var sc = cam.GetComponent<ScenseCamera>();
        mm.scenseCamera = sc;
        sc.mCamera = cam.GetComponent<Camera>();
        sc.mCamera.orthographic = false;
        sc.farcamheight = 20; sc.fardistance = 40; sc.nearcamheight = 8; sc.neardistance = 18;
        sc.target = New("planet", map.transform).transform;
        sc.trans_movefrom = New("movefrom", map.transform).transform;
        sc.scenseDefaultCamera = new List<Transform>();
        sc.scenseFarCamera = new List<Transform>();
        var tw = cam.GetComponent<TweenTransform>();
        tw.duration = 0.5f;
        EventDelegate.Add(tw.onFinished, sc.OnMoveFinish);
        mm.maps = new List<MapData>();
        int n = ProxyManager.scenesTemplateProxy.GetDataCount();
        for (int i = 1; i <= n; i++)
        {
            var turn = Quaternion.Euler(0f, 360f * (i - 1) / n, 0f);
            var m = New("map" + i, map.transform, typeof(MapData)).GetComponent<MapData>();
            m.scenseId = i;
            m.upgradeObj = new List<GameObject>();
            for (int k = 0; k <= 3; k++) m.upgradeObj.Add(New("scense" + i + "_" + k, m.transform, typeof(MeshRenderer)));
            m.obj_ground = New("ground" + i, m.transform, typeof(MeshRenderer), typeof(BoxCollider));
            m.obj_ground.transform.position = turn * new Vector3(0f, 0f, -10f);
            m.obj_ground.GetComponent<BoxCollider>().size = new Vector3(6f, 6f, 6f);
            foreach (Transform t in m.transform) t.gameObject.SetActive(true);
            m.gameObject.SetActive(true);
            var far = New("far" + i, map.transform).transform;
            far.position = turn * new Vector3(0f, sc.farcamheight, -sc.fardistance);
            far.rotation = turn;
            sc.scenseFarCamera.Add(far);
            var near = New("near" + i, map.transform).transform;
            near.position = turn * new Vector3(0f, sc.nearcamheight, -sc.neardistance);
            near.rotation = turn;
            sc.scenseDefaultCamera.Add(near);
        }
        foreach (Transform t in map.transform) t.gameObject.SetActive(true);
        Wake(map);
    }

    // The dungeon's map: its camera only; the panels do the rest.
    static void DungeonMap()
    {
        Wake(New("DungeonCamera", null, typeof(Camera)));
    }

    // The level: the board's camera with LevelManager; the board itself is built by a later issue.
    static void Level()
    {
        var go = New("LevelManager", null, typeof(Camera), typeof(LevelManager));
        go.tag = "MainCamera";
        var level = New("Level", go.transform);
        New("Canvas", level.transform, typeof(Canvas), typeof(UnityEngine.UI.GraphicRaycaster)).SetActive(true);
        go.GetComponent<LevelManager>().Level = level;
        Wake(go);
    }
}
