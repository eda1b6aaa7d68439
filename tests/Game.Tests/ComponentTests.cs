/*
 * Exercises the game's visual components frame by frame. Put builds an inactive object, adds the
 * listed components and then the one under test, fills the serialized defaults, applies the test's
 * values, and only then activates it, so the component wakes with those values. Each test begins
 * with Engine.Reset, moves time forward with Engine.Frame or Engine.Run, and reads the results
 * from transforms, materials, labels and the scene. Drag moves the held mouse one step per frame,
 * starting from a position the caller has already set. The last test runs scripted sessions
 * through HostRun.InProcess and checks the static state they leave.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The visual components, each group run on the engine stand-in through the game's own code.
public class ComponentTests
{
    // An object as a scene holds it: components, blank fields filled, the scene's values, then woken.
    static T Put<T>(Action<T> set = null, Transform parent = null, params Type[] with) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        // Kept inactive so the components' waking code does not run yet: Unity calls Awake on an
        // inactive object only when it is activated, which here happens after the test's values
        // are in.
        go.SetActive(false);
        go.transform.parent = parent;
        // The extra components go on first, so they are already present when the component under
        // test wakes.
        foreach (var t in with) go.AddComponent(t);
        var c = go.AddComponent<T>();
        // The serialized defaults are filled before 'set' runs, so the test's own values override
        // them.
        Engine.ApplySerializedDefaults(go);
        set?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    // The mouse must already be at 'from', so it does not jump there.
    static void Drag(Vector3 from, Vector3 step, int frames)
    {
        Input.SetMouseButton(0, true);
        // Position i is from + step * i, so the very first frame already moves one step, and the
        // last frame ends at from + step * frames.
        for (int i = 1; i <= frames; i++) { Input.SetMousePosition(from + step * i); Engine.Frame(); }
        Input.SetMouseButton(0, false);
        // This extra frame lets the components see the button released.
        Engine.Frame();
    }

    [Fact]
    public void Animate360OffsetsAreTimeTimesATenthOfEachSpeed()
    {
        Engine.Reset();
        // Only two speeds are given. The MeshRenderer supplies the material whose offsets are
        // read.
        var a = Put<Animate360>(x => { x.texture1Speed = new Vector2(1, 0); x.distortSpeed = new Vector2(0, -3); }, null, typeof(MeshRenderer));
        Engine.Run(61);
        var m = a.GetComponent<Renderer>().material;
        // The offsets were set in the last update, one frame's time before what Time.time reads
        // now. A speed of 1 on x gives 0.1 * t, and -3 on y gives -0.3 * t.
        float t = Time.time - Time.deltaTime;
        Assert.Equal(0.1f * t, m.GetTextureOffset("_Texture1").x, 3);
        Assert.Equal(-0.3f * t, m.GetTextureOffset("_DistortionMap").y, 3);
        // No speed is set for the bump map, so its offset stays at zero.
        Assert.Equal(0f, m.GetTextureOffset("_BumpMap1").x);
    }

    [Fact]
    public void MouseOrbitAndSpinFollowADrag()
    {
        Engine.Reset();
        // The mouse is placed and one frame is run before the drag, so the first step measures 10
        // px rather than a jump from elsewhere.
        Input.SetMousePosition(new Vector3(400, 900, 0));
        Engine.Frame();
        var target = new GameObject("target").transform;
        var orbit = Put<MouseOrbitImproved>(o => o.target = target, null, typeof(Camera));
        // With no target set, the turn is read from the spinner's own transform.
        var spin = Put<SpinWithMouse>(s => s.target = null);
        Drag(new Vector3(400, 900, 0), new Vector3(10, 0, 0), 10);
        // 10 px a frame is 1 on the Mouse X axis: 120 * 5 * 0.02 = 12 degrees a frame around the target.
        Assert.Equal(5f, orbit.transform.position.magnitude, 3);
        // Ten frames of 12 degrees each give 120.
        Assert.Equal(120f, orbit.transform.eulerAngles.y, 1);
        // At 120 degrees and a distance of 5 from the target at the origin, x is -5 * sin(120°) =
        // -4.33.
        Assert.Equal(-4.33f, orbit.transform.position.x, 2);
        // The first held frame only records the point; each later one turns by half the pixels moved.
        Assert.Equal(315f, spin.transform.localEulerAngles.y, 1);
    }

    [Fact]
    public void ITweensReachTheirTargetsAfterTheDelayAndSendTheCompleteEvent()
    {
        Engine.Reset();
        // The position tween waits 0.2 s and then runs for 0.5 s. TweenEvent and ITweenScale ride
        // on the same object.
        var fly = Put<ITweenPosition>(p => { p.delay = 0.2f; p.time = 0.5f; p.targetPosition = new Vector3(100, 50, 0); p.completeEvent = "OnGemMoveEnd"; },
            null, typeof(TweenEvent), typeof(ITweenScale));
        var effect = new GameObject("effect");
        fly.GetComponent<TweenEvent>().effect = effect;
        var scale = fly.GetComponent<ITweenScale>();
        scale.targetScale = new Vector3(2, 2, 2);
        scale.time = 0.3f;
        // Both tweens on the fly are started with ProcessTweenWork. The door gets no such call and
        // is still expected at its target after the run.
        scale.ProcessTweenWork();
        fly.ProcessTweenWork();
        // The rotation tween's targetScale holds the euler angles (0, 90, 0) that the door ends
        // at.
        var door = Put<ITweenRotation>(r => { r.time = 0.5f; r.targetScale = new Vector3(0, 90, 0); });
        Engine.Run(12);
        // After 12 frames the delay still holds the move back, so the object has not left the
        // origin.
        Assert.Equal(Vector3.zero, fly.transform.position);
        // These 60 further frames are enough for every tween to finish.
        Engine.Run(60);
        Assert.Equal(new Vector3(100, 50, 0), fly.transform.position);
        Assert.Equal(new Vector3(2, 2, 2), fly.transform.localScale);
        Assert.Equal(new Vector3(0, 90, 0), door.transform.eulerAngles);
        Assert.False(fly.gameObject.activeSelf);   // TweenEvent.OnGemMoveEnd ended the fly
        // Unity's overloaded == reports a destroyed object as null, so this shows the effect was
        // destroyed when the fly ended.
        Assert.True(effect == null);
    }

    [Fact]
    public void PoolManagerHandsBackAHiddenObjectAndMakesANewOneWhileAllAreShown()
    {
        Engine.Reset();
        new GameObject("StateManager").AddComponent<PoolManager>();
        // One frame runs before PoolManager.Instance is used.
        Engine.Frame();
        var template = new GameObject("itemFly");
        var a = PoolManager.Instance.GetGameObjFromPool(template);
        var b = PoolManager.Instance.GetGameObjFromPool(template);
        // The first object is still shown, so the second request makes a new one.
        Assert.NotSame(a, b);
        a.SetActive(false);
        // Once 'a' is hidden, it is the object handed back for the same template.
        Assert.Same(a, PoolManager.Instance.GetGameObjFromPool(template));
        PoolManager.Instance.Clear();
        // Unity's Destroy takes effect only at the end of the frame, so a frame is run before the
        // null checks.
        Engine.Frame();
        Assert.True(a == null && b == null);
    }

    [Fact]
    public void ParticlesEmitAndEndAndAutoHideHidesThenDestroys()
    {
        Engine.Reset();
        var panel = Put<UIPanel>().transform;
        var ps = Put<UI2DParticleSystem>(p =>
        {
            // One non-looping second at 10 particles a second, each living 0.5 s.
            p.Loop = false; p.Duration = 1f; p.Emitter_Rate = 10; p.Particle_Life_Start_Const = 0.5f; p.Particle_Size_Start_Const = 1;
            // The sprite template draws from the system's own atlas.
            p.SpriteTemplate.atlas = p.Atlas;
            p.SpriteTemplate.spriteName = "star";
        }, panel);
        // By 45 frames the count has settled near 10 * 0.5 = 5, which is why 4 to 6 are accepted.
        Engine.Run(45);
        int alive = ps.GetComponentsInChildren<UI2DParticle>().Length;
        Assert.InRange(alive, 4, 6);   // 10 a second, each living half a second
        // These 60 further frames pass the 1 s duration and the life of the last particles.
        Engine.Run(60);
        Assert.False(ps.IsPlaying);
        Assert.Empty(ps.GetComponentsInChildren<UI2DParticle>());
        Assert.InRange(ps.GetComponentsInChildren<UI2DParticle>(true).Length, alive, alive + 2);   // ended particles are reused

        // The pet equip effect, as UICountryMediator places it: its callback comes when it hides.
        int called = 0;
        var hide = Utility.CreateParticleEffect(ParticleDefine.PETEQUIP_EFFECT, panel, false).GetComponent<AutoHide>();
        // With cbdelay equal to time, the callback and the hiding come together: neither has
        // happened by 55 frames, and both have by 65.
        hide.cbdelay = hide.time;
        hide.callback = () => called++;
        Engine.Run(55);
        Assert.Equal((0, true), (called, hide.gameObject.activeSelf));
        Engine.Run(10);
        Assert.Equal((1, false), (called, hide.gameObject.activeSelf));
        // A few frames after it hides, the effect is destroyed, and the callback is not called
        // again.
        Engine.Run(8);
        Assert.True(hide == null);
        Assert.Equal(1, called);
    }

    [Fact]
    public void PetPlaysItsStateAnimationsAndFadesWithItsPanel()
    {
        Engine.Reset();
        var panel = Put<UIPanel>();
        // A panel depth of 10 puts the panel at 3010, so the pet's materials are expected at 3009.
        panel.depth = 10;
        var bg = Put<UISprite>(null, panel.transform);
        var pet = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Spine/pet_bunny"))).GetComponent<Pet2D>();
        pet.transform.SetParent(panel.transform);
        // The pet's element follows bg, whose panel sets the render queue.
        pet.element.parentWiget = bg;
        // UISpineAlpha links the pet's controller to the panel's alpha.
        var alpha = Put<UISpineAlpha>(s => s.controller = pet.controller, panel.transform);
        Engine.Frame();
        var anim = pet.controller.mAnimation;
        Assert.Equal("idle", anim.AnimationName);
        bool ended = false;
        pet.controller.SetAnimEndCallback(() => ended = true);
        pet.SetAnim(Pet2D_State.Victory);
        Engine.Frame();
        Assert.Equal("happy", anim.AnimationName);
        // Running about five seconds lets the happy animation end, so the pet returns to idle and
        // the end callback fires.
        Engine.Run(5 * 60 + 2);
        Assert.Equal("idle", anim.AnimationName);
        Assert.True(ended);
        panel.alpha = 0.5f;
        Engine.Frame();
        // After one frame, the panel's 0.5 alpha is seen on the skeleton.
        Assert.Equal(0.5f, anim.skeleton.A);
        // UIElement queues the pet's materials just behind its widget's panel (3000 + depth).
        Assert.Equal(3009, pet.controller.render.materials[0].renderQueue);
    }

    [Fact]
    public void NumberScrollCountsTheLabelToTheEndValueThenCallsBack()
    {
        Engine.Reset();
        // NumberScroll needs a UILabel on the same object to write into.
        var n = Put<NumberScroll>(s => s.time = 0.5f, null, typeof(UILabel));
        Engine.Frame();
        bool done = false;
        // Counting from 100 to 300 over 0.5 s: halfway through the time the label is expected near
        // 200.
        n.SetValue(100, 300, () => done = true);
        Engine.Run(15);
        Assert.InRange(int.Parse(n.GetComponent<UILabel>().text), 190, 210);
        Assert.False(done);
        // Past the end, the label shows exactly 300 and the callback has run.
        Engine.Run(20);
        Assert.Equal(("300", true), (n.GetComponent<UILabel>().text, done));
    }

    // Screen adaptation as the start places it: the UI camera's CameraAdapter measures the 1080x1920 screen
    // against its 1920x1080 reference; the town keeps the background camera behind, a level drops it.
    [Fact]
    public void ScreenAdaptationMeasuresTheScreenAndTheBackgroundCameraGoesInALevel()
    {
        // Running in process lets the static fields that the sessions set be read between scripts.
        HostRun.InProcess(run =>
        {
            run("wait 300\nclick btn_en\nwait 300\nclick btn_enter\nwait 600\nclick btn_next\nwait 30\n");
            // (1920 / 1080) / (1080 / 1920) is 1.778 / 0.5625, about 3.16.
            Assert.Equal((1920f / 1080f) / (1080f / 1920f), CameraAdapter.mAdjustor, 3);
            // In town, the background camera keeps depth -1, behind the others.
            Assert.Equal(-1, BgCamera.instance.mCamera.depth);
            run("click btn_random\nwait 30\ntype input_level 4\nclick btn_start\nwait 600\n");
            Assert.NotNull(LevelManager.Instance);
            // Once a level is entered, BgCamera.instance is null.
            Assert.Null(BgCamera.instance);
        });
    }
}
