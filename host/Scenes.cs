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
        // The tutorial is on, as released (players updating from before it have it skipped: PlayerProxy.CheckVersion).
        var state = New("StateManager", null, typeof(StateManager));
        state.GetComponent<StateManager>().openGuide = true;
        Wake(state);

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
        Wake(New("OutLog", null, typeof(OutLog)));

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
        var pop = New("UIPopCenter", root.transform, typeof(UIPopCenter));
        // Its flying gold and item templates: each flies by its position tween, which ends in Endfly.
        foreach (var name in new[] { "obj_flyGold", "obj_flyitem" })
        {
            var fly = New(name, pop.transform, typeof(UIFlyItem), typeof(TweenScale), typeof(TweenPosition));
            fly.GetComponent<TweenPosition>().duration = 0.5f;
            EventDelegate.Add(fly.GetComponent<TweenPosition>().onFinished, fly.GetComponent<UIFlyItem>().Endfly);
        }
        var total = New("lb_goldTotal", pop.transform, typeof(UILabel), typeof(NumberScroll));
        total.GetComponent<NumberScroll>().time = 0.5f;
        total.SetActive(true);
        // The extra moves of a continue fly (from a frame moved onto the moves counter) to it; the tween ends in OnStepAdd.
        var step = New("obj_stepFly", New("stepFly", pop.transform).transform, typeof(UISprite), typeof(TweenPosition));
        step.GetComponent<TweenPosition>().duration = 0.5f;
        pop.GetComponent<UIPopCenter>().obj_stepFly = step;
        EventDelegate.Add(step.GetComponent<TweenPosition>().onFinished, pop.GetComponent<UIPopCenter>().OnStepAdd);
        step.transform.parent.gameObject.SetActive(true);
        pop.SetActive(true);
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
    // (0 = locked, 1..3 = levels), its ground (a tap target), gold pile and decoration points, set
    // around the planet; the town camera looks at the planet's centre from a far or a near view of
    // each country (a drag turns it about the centre), its move tween ending in OnMoveFinish.
    static void TownMap()
    {
        var map = New("MapManager", null, typeof(MapManager));
        var mm = map.GetComponent<MapManager>();
        var cam = New("ScenseCamera", map.transform, typeof(Camera), typeof(ScenseCamera), typeof(TweenTransform));
        var sc = cam.GetComponent<ScenseCamera>();
        mm.scenseCamera = sc;
        sc.mCamera = cam.GetComponent<Camera>();
        sc.mCamera.orthographic = false;
        sc.farcamheight = 0; sc.fardistance = 40; sc.nearcamheight = 0; sc.neardistance = 25;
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
            mm.maps.Add(m);
            m.upgradeObj = new List<GameObject>();
            for (int k = 0; k <= 3; k++) m.upgradeObj.Add(New("scense" + i + "_" + k, m.transform, typeof(MeshRenderer)));
            m.obj_ground = New("ground" + i, m.transform, typeof(MeshRenderer), typeof(BoxCollider));
            m.obj_ground.transform.position = turn * new Vector3(0f, 0f, -10f);
            // The near view turns about the country's up axis; its decoration and gold pile stand on its ground.
            m.trans_near_axis = New("near_axis" + i, m.transform).transform;
            m.trans_near_axis.position = turn * Vector3.up;
            m.item3Dpoint = New("item3Dpoint" + i, m.transform).transform;
            m.item3Dpoint.position = turn * new Vector3(2f, 0f, -14f);
            m.trans_gold = New("gold" + i, m.transform).transform;
            m.trans_gold.position = turn * new Vector3(-2f, 0f, -14f);
            m.obj_ground.transform.rotation = turn;
            m.obj_ground.GetComponent<BoxCollider>().size = new Vector3(16f, 6f, 6f);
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
        // No decoration stands until the save or the player places one (the filling gave each a blank object).
        foreach (MapData m in mm.maps) { UnityEngine.Object.Destroy(m.obj_item3d); m.obj_item3d = null; }
    }

    // The dungeon's map: its camera only; the panels do the rest.
    static void DungeonMap()
    {
        Wake(New("DungeonCamera", null, typeof(Camera)));
    }

    // The level: AI, and the board's camera with LevelManager, which holds the board's prefabs
    // (Prefabs/Board) and builds the board from the level file in its field (a blank child).
    static void Level()
    {
        Wake(New("AI", null, typeof(AI)));
        var go = New("LevelManager", null, typeof(Camera), typeof(MapCamera), typeof(LevelManager));
        go.tag = "MainCamera";
        var level = New("Level", go.transform);
        var canvas = New("Canvas", level.transform, typeof(Canvas), typeof(UnityEngine.UI.GraphicRaycaster));
        // The level's uGUI menu (its lottery button opens the lottery box).
        Wake(New("UIMenuPlay", canvas.transform, typeof(UIMenuPlay)));
        canvas.SetActive(true);
        var lm = go.GetComponent<LevelManager>();
        lm.Level = level;
        Func<string, GameObject> board = name => Resources.Load<GameObject>("Prefabs/Board/" + name);
        lm.itemPrefab = board("Item");
        lm.squarePrefab = board("Square");
        lm.blockPrefab = board("Block");
        lm.wireBlockPrefab = board("WireBlock");
        lm.wire2BlockPrefab = board("Wire2Block");
        lm.solidBlockPrefab = board("SolidBlock");
        lm.trackPrefab = board("Track");
        lm.trackPrefabUp = board("TrackUp");
        lm.trackPrefabLeft = board("TrackLeft");
        lm.doubleRainbow = board("DoubleRainbow");
        // The statues by their type (1 to 6, sizes 1x2 to 6x3), each the one blank placeholder.
        var statue = board("Statue");
        lm.hiddenObjectPrefab = new[] { statue, statue, statue, statue, statue, statue };
        // The item prefab's sprite of each colour (art is blank here).
        var item = lm.itemPrefab.GetComponent<Item>();
        if (item.items.Length == 0)
        {
            item.items = new Sprite[6];
            for (int i = 0; i < item.items.Length; i++) item.items[i] = new Sprite { name = "item" + i };
        }
        Wake(go);
        // No item is selected until a tap selects one (the filling gave the field a blank object).
        UnityEngine.Object.Destroy(lm.SelectItem);
        lm.SelectItem = null;
    }
}
