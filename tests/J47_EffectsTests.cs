using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Water;
using Xunit;

public class J47_EffectsTests : GameTest
{
    static T Prop<T>(string name, float x = 0f, float y = 0f, float z = 0f) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, z);
        return go.AddComponent<T>();
    }

    // A renderer with a material of its own.
    static MeshRenderer Painted(string name)
    {
        // A new object at (x, y, z) carrying a new component T.
        MeshRenderer r = Prop<MeshRenderer>(name);
        // The material is set on sharedMaterial, so the test reads the very values the effect
        // writes.
        r.sharedMaterial = new Material();
        return r;
    }

    /// <summary>
    /// Allows an error of 0.001 per distance.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual); }

    [Fact]
    public void J47_LevelEffects_DriveTheirTransformsAndMaterials()
    {
        StartLevel();
        EngineHost.RunFrame();
        Transform head = Global.global.game.skater.animatedCharacter.bodyHead.transform;
        Camera camera = Prop<Camera>("Main Camera");
        // Tagged as the main camera, the one the beam is compared with.
        camera.tag = "MainCamera";
        camera.transform.rotation = Quaternion.Euler(20f, 30f, 0f);
        FlagWave flag = Prop<FlagWave>("Flag");
        MeshRenderer surface = Painted("Water");
        Material water = surface.sharedMaterial;
        water.SetVector("WaveSpeed", new Vector4(1f, 2f, -1f, 0f));
        water.SetFloat("_WaveScale", 0.5f);
        // The water reads WaveSpeed and _WaveScale from its material.
        surface.gameObject.AddComponent<WaterBasic>();
        MeshRenderer banner = Painted("Banner");
        AdvertBanner advert = banner.gameObject.AddComponent<AdvertBanner>();
        // A 2 x 2 banner gives four parts at texture offsets in steps of 0.5.
        advert.rows = advert.columns = 2;
        MeshRenderer fire = Painted("GhostFire");
        fire.gameObject.AddComponent<GhostFire>().ghostHead = head;
        LandingBeamBillboard beam = Prop<LandingBeamBillboard>("LandingBeam");
        SpriteShadow car = Prop<SpriteShadow>("Car", 3f, 5f, 4f);
        car.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
        car.spriteShadow = new GameObject("Shadow").transform;
        GameObject crates = new GameObject("Crates");
        // Inactive while its list is set, so the enabler picks from these five crates when it is
        // switched on.
        crates.SetActive(false);
        RandomObjectEnabler enabler = crates.AddComponent<RandomObjectEnabler>();
        enabler.gameObjects = Enumerable.Range(0, 5).Select(i => new GameObject("Crate" + i)).ToArray();
        enabler.minAmount = 2;
        enabler.maxAmount = 3;
        crates.SetActive(true);
        // Between minAmount and maxAmount of the five crates are on.
        Assert.InRange(enabler.gameObjects.Count(g => g.activeSelf), 2, 3);

        List<float> flagAngles = new List<float>();
        for (int i = 0; i < 40; i++)
        {
            EngineHost.RunFrame();
            flagAngles.Add(flag.transform.localRotation.eulerAngles.z);
        }
        // The flag rolls between 0 and 2 degrees; the water's waves move with the time; the fire plays its 4 x 4
        // sheet at 10 fps above the rider's head; the beam faces as the camera; the shadow lies flat under the car.
        Assert.All(flagAngles, z => Assert.InRange(z, 0f, 2.001f));
        // A spread above 1.9 in 40 frames shows the flag swings nearly through its 2 degrees.
        Assert.True(flagAngles.Max() - flagAngles.Min() > 1.9f);
        // Offset = WaveSpeed × time / 20 × scale, each part wrapped to [0, 1); at 8 s: 0.2, so
        // (0.2, 0.4, 0.8, 0).
        Vector4 wave = new Vector4(1f, 2f, -1f, 0f) * (Time.time / 20f * 0.5f);
        Assert.Equal(new Vector4(Mathf.Repeat(wave.x, 1f), Mathf.Repeat(wave.y, 1f), Mathf.Repeat(wave.z, 1f), 0f), water.GetVector("_WaveOffset"));
        // A 4 x 4 sheet makes each cell a quarter of the texture.
        Assert.Equal(new Vector2(0.25f, 0.25f), fire.material.GetTextureScale("_MainTex"));
        // The column is the frame at 10 fps modulo 4; at 1.37 s the frame is 13, column 1, offset
        // 0.25; the row offset stays 0.75.
        Assert.Equal(new Vector2((int)(Time.time * 10) % 4 * 0.25f, 0.75f), fire.material.GetTextureOffset("_MainTex"));
        // Half a unit above the head along its up direction.
        Near(head.position + head.up * 0.5f, fire.transform.position);
        Near(camera.transform.forward, beam.transform.forward);
        // Under the car's x and z, at height 0.1.
        Near(new Vector3(3f, 0.1f, 4f), car.spriteShadow.position);
        // Tilted 90 degrees about x to lie flat, keeping the car's 30 degree heading.
        Near(new Vector3(90f, 30f, 0f), car.spriteShadow.rotation.eulerAngles);

        // The banner shows its four parts in turn, one every three seconds.
        Assert.Equal(Vector2.zero, banner.sharedMaterial.mainTextureOffset);
        // The parts go along the row first: after 3 s (0.5, 0), after 9 s (0.5, 0.5).
        EngineHost.RunFor(3f);
        Assert.Equal(new Vector2(0.5f, 0f), banner.sharedMaterial.mainTextureOffset);
        EngineHost.RunFor(6f);
        Assert.Equal(new Vector2(0.5f, 0.5f), banner.sharedMaterial.mainTextureOffset);

        // The flag waves on while the game is paused.
        Game.SetPause(true);
        // The flag keeps moving although the game is paused.
        float before = flag.transform.localRotation.eulerAngles.z;
        EngineHost.RunFrames(5);
        Assert.NotEqual(before, flag.transform.localRotation.eulerAngles.z);
        Game.SetPause(false);
        Assert.Empty(errors);
    }

    [Fact]
    public void J47_WaterAndSkidMarks_SplashOnceAndTrailThenGo()
    {
        StartLevel();
        // A pool (trigger) with its splash prefab, and a crate sinking into it at 2.5 m/s.
        GameObject splashPrefab = EngineHost.CreatePrefab("WaterSplash");
        WaterParticle prefab = splashPrefab.AddComponent<WaterParticle>();
        prefab.audioSplash = splashPrefab.AddComponent<AudioSource>();
        prefab.particleSplashBig = splashPrefab.AddComponent<ParticleSystem>();
        // A 10 x 1 x 10 trigger centred at x 150, so its top is at y 0.5.
        BoxCollider pool = Prop<BoxCollider>("Water", 150f);
        pool.size = new Vector3(10f, 1f, 10f);
        pool.isTrigger = true;
        Water water = pool.gameObject.AddComponent<Water>();
        water.prefabWaterEffect = prefab;
        water.waterAudioClip = AudioClip.Create("Splash", 44100, 1, 44100, false);
        // The crate's unit box starts 0.7 above ground and sinks without gravity into the pool.
        Rigidbody crate = Prop<Rigidbody>("Crate", 152f, 1.2f, 1f);
        crate.gameObject.AddComponent<BoxCollider>();
        crate.useGravity = false;
        crate.velocity = new Vector3(0f, -2.5f, 0f);
        RunUntil(() => Object.FindObjectOfType<WaterParticle>() != null, 60);
        WaterParticle splash = Object.FindObjectOfType<WaterParticle>();
        // The splash appears at the crate's x and z, at the pool's centre height 0.
        Near(new Vector3(152f, 0f, 1f), splash.transform.position);
        Assert.Same(water.waterAudioClip, splash.audioSplash.clip);
        Assert.True(splash.audioSplash.isPlaying);
        // Volume = 0.25 + 2.45 / 4.95 × 0.75 ≈ 0.621.
        Assert.Equal(0.25f + 2.45f / 4.95f * 0.75f, splash.audioSplash.volume, 3);
        // A second crate within 1.5 s makes no splash; the splash is gone after 2.5 s.
        Prop<BoxCollider>("Crate2", 148f).gameObject.AddComponent<Rigidbody>().useGravity = false;
        // A second crate, placed inside the pool, arrives within 1.5 s of the first splash.
        EngineHost.RunFor(1f);
        Assert.Single(Object.FindObjectsOfType<WaterParticle>());
        // 2.6 s in all passes the splash's 2.5 s life.
        EngineHost.RunFor(1.6f);
        Assert.Null(Object.FindObjectOfType<WaterParticle>());

        // A wheel's skid mark: a trail left in the world that follows the wheel while it skids, then fades for 3 s.
        SkidMark skid = Prop<SkidMark>("SkidL", 5f);
        skid.trailrenderSkidMarkPrefab = EngineHost.CreatePrefab("SkidTrail").AddComponent<TrailRenderer>();
        // The trail appears on the next frame, in the world rather than under the wheel.
        skid.shouldMark = true;
        EngineHost.RunFrame();
        TrailRenderer trail = skid.trailrenderSkidMarkCurrent;
        Assert.True(trail.transform.parent == null && trail.time == 3f);
        skid.transform.position = new Vector3(6f, 0f, 5f);
        EngineHost.RunFrame();
        Near(skid.transform.position, trail.transform.position);
        skid.shouldMark = false;
        // Turning shouldMark off lets go of the trail at once.
        Assert.Null(skid.trailrenderSkidMarkCurrent);
        // The trail lasts its 3 s: it is there at 2.9 s and gone at 3.1 s.
        EngineHost.RunFor(2.9f);
        Assert.True(trail != null);
        EngineHost.RunFor(0.2f);
        Assert.True(trail == null);
        Assert.Empty(errors);
    }

    [Fact]
    public void J47_MenuEffects_BackgroundSlidingTextGlitterAndFlags()
    {
        MenuMain main = StartGame();
        // The menu background (the scene's colours and an inlay): blurred behind the other menus, normal behind the main menu.
        Background background = Find<Background>();
        background.colorNormal = Color.white;
        background.colorBlurred = Color.grey;
        Image inlay = new GameObject("Inlay").AddComponent<Image>();
        background.backgroundInlays = new[] { inlay };
        main.OnPlayClicked();
        MenuGameMode modes = RunUntilOpen<MenuGameMode>();
        // 1.1 s lets the colours finish their fade.
        EngineHost.RunFor(1.1f);
        Assert.Equal(new[] { Color.grey, Color.grey }, new[] { background.background.color, inlay.color });
        // Going back to the main menu turns the inlay on again.
        background.ShowInlay(false);
        modes.OnBackClicked();
        RunUntilOpen<MenuMain>();
        EngineHost.RunFor(1.1f);
        Assert.Equal(new[] { Color.white, Color.white }, new[] { background.background.color, inlay.color });
        Assert.True(inlay.gameObject.activeSelf);

        // A sliding text (a text wider than its view) passes once every 5 s, then starts over.
        ScrollRect ticker = Prop<ScrollRect>("Ticker");
        ticker.content = Prop<Text>("Text").rectTransform;
        ticker.content.SetParent(ticker.transform, false);
        ticker.content.sizeDelta = new Vector2(500f, 100f);
        ticker.horizontalNormalizedPosition = 0f;
        ticker.gameObject.AddComponent<SlidingText>();
        EngineHost.RunFor(1f);
        // One pass takes 5 s, so after 1 s the position is about 0.2.
        Assert.InRange(ticker.horizontalNormalizedPosition, 0.18f, 0.22f);
        EngineHost.RunFor(4.2f);
        // At 5.2 s the pass has started over near 0.
        Assert.InRange(ticker.horizontalNormalizedPosition, 0f, 0.1f);

        // Glitter falls from the top of its 400 x 300 area in one of three colours, and is put away below it.
        GameObject glitter = EngineHost.CreatePrefab("Glitter");
        glitter.AddComponent<RectTransform>();
        glitter.AddComponent<Image>();
        glitter.AddComponent<Glitter>();
        RectTransform sky = (RectTransform)new GameObject("GlitterSky", typeof(RectTransform)).transform;
        sky.sizeDelta = new Vector2(400f, 300f);
        sky.gameObject.AddComponent<GlitterManager>().prefabGlitter = glitter;
        EngineHost.RunFrames(30);
        // 50 pieces of glitter within 30 frames.
        Assert.Equal(50, sky.childCount);
        Glitter[] falling = sky.GetComponentsInChildren<Glitter>();
        Color[] colours = { new Color32(255, 0, 0, 222), new Color32(50, 50, 255, 222), new Color32(255, 255, 255, 222) };
        Assert.All(falling, g => Assert.Contains(g.GetComponent<Image>().color, colours));
        Glitter one = falling[0];
        float top = one.transform.position.y;
        EngineHost.RunFrames(10);
        Assert.True(one.transform.position.y < top);
        // A piece below the area is switched off and kept, not destroyed.
        RunUntil(() => !one.gameObject.activeSelf, 600);

        // Country flags by code, whatever the case.
        Sprite de = new Sprite { name = "de" };
        // Flags are found by sprite name; "DE" finds "de", and "fr" has no sprite.
        Profile.countryFlags.countryFlags = new[] { new Sprite { name = "us" }, de };
        Assert.Same(de, Profile.countryFlags.GetFlagForCountryCode("DE"));
        Assert.Null(Profile.countryFlags.GetFlagForCountryCode("fr"));
        Assert.Empty(errors);
    }

    [Fact]
    public void J47_AnimatedCharacter_RagdollOnACrashAnimatedAgainAndRecoloured()
    {
        Game game = StartLevel();
        Global.global.hud.menuPrepare.OnPlayClicked();
        RunUntil(() => game.start == 1);
        GameEngineAnimatedCharacter rider = game.skater.animatedCharacter;
        Rigidbody[] bodies = rider.ragdollBodyParts;
        // 11 ragdoll parts, kinematic with colliders off while animated.
        Assert.True(rider.isAnimated && rider.parentAnimator.enabled && bodies.Count(b => b != null) == 11);
        Assert.All(bodies, b => Assert.True(b.isKinematic && !b.GetComponent<Collider>().enabled));
        game.skater.doFaint(false);
        // Fainting throws the pelvis up at 30 or more.
        Assert.True(rider.isRagdoll && !rider.parentAnimator.enabled && rider.bodyPelvis.velocity.y >= 30f);
        Assert.All(bodies, b => Assert.True(!b.isKinematic && b.GetComponent<Collider>().enabled));
        // One more frame after the crash ends lets the ragdoll be put back.
        RunUntil(() => !game.skater.HasCrashed(), 400);
        EngineHost.RunFrame();
        Assert.True(!rider.isRagdoll && rider.isAnimated && rider.parentAnimator.enabled);
        Assert.All(bodies, b => Assert.True(b.isKinematic && !b.GetComponent<Collider>().enabled && b.velocity == Vector3.zero));

        // The colorizer moves a part's UVs to the chosen colour row (of a copy of the mesh) and paints that row.
        SkinnedMeshRenderer skin = Prop<SkinnedMeshRenderer>("RiderMesh");
        Mesh mesh = new Mesh { vertices = new Vector3[3] };
        List<Vector2> uvs = new List<Vector2> { new Vector2(0.1f, 0.9f), new Vector2(0.3f, 0.9f), new Vector2(0.3f, 0.5f) };
        mesh.SetUVs(0, uvs);
        skin.sharedMesh = mesh;
        Texture2D texture = new Texture2D(10, 10);
        skin.sharedMaterial = new Material { mainTexture = texture };
        GameEngineAnimatedCharacterMeshUVColorizer colorizer = skin.gameObject.AddComponent<GameEngineAnimatedCharacterMeshUVColorizer>();
        colorizer.meshRenderer = skin;
        colorizer.parts = new[] { "Shirt", "Pants", "Shoes" };
        int pants = colorizer.GetPartIndex("Pants");
        colorizer.Colorize(pants, 2);
        colorizer.Colorize(pants, 7);   // no such colour: nothing changes
        List<Vector2> now = new List<Vector2>();
        skin.sharedMesh.GetUVs(0, now);
        // The colorizer works on a copy, so the shared mesh keeps its UVs.
        Assert.NotSame(mesh, skin.sharedMesh);
        Near(uvs[0], now[0]);
        // Only the middle UV moves, from v 0.9 to 1.5, a shift of 0.6; the others keep their
        // values.
        Near(new Vector2(0.3f, 1.5f), now[1]);
        Near(uvs[2], now[2]);
        colorizer.ModifyColor(pants, 2, Color.red);
        // The row for colour 2 is painted at pixels (2, 4) and (3, 5) of the 10 x 10 texture; (1,
        // 4) and (2, 6) stay unpainted.
        Assert.Equal(new[] { Color.red, Color.red }, new[] { texture.GetPixel(2, 4), texture.GetPixel(3, 5) });
        Assert.DoesNotContain(Color.red, new[] { texture.GetPixel(1, 4), texture.GetPixel(2, 6) });
        Assert.Empty(errors);
    }
}
