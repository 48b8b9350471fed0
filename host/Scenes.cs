// The start plays the engine player's part: the world map, the level scenes and the prefabs are
// built here in code (Unity's scene and prefab files are not part of this source), wired as the
// game's classes read them. Art is a blank placeholder sprite named as the code looks it up.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// LoadScene uses the same names that Setup registers.
    /// </summary>
    public const string WorldMapScene = "WorldMap";
    /// <summary>
    /// Costs, LevelPositions and Specs are indexed in step with Levels, so all four must have the
    /// same length.
    /// </summary>
    public static readonly string[] Levels = { "Level1", "Level2", "Level3" };
    static readonly int[] Costs = { 3, 4, 5 };
    static readonly Vector3[] LevelPositions = { new Vector3(-8, -3, 0), new Vector3(0, 2, 0), new Vector3(8, -2, 0) };
    /// <summary>
    /// MaxFuel also sets how many fuel bar segments BuildWorldMap makes.
    /// </summary>
    public const int MaxFuel = 10;

    /// <summary>A fresh engine with the project's settings, scenes and prefabs; nothing loaded.</summary>
    public static void Setup()
    {
        // The reset comes first so that the layers, prefabs and scenes registered below are the
        // only ones in the engine.
        Engine.Reset();
        // Layers 8 and 9 are the ones UnitPrefab gives to units and BuildLevel gives to terrain
        // boxes.
        Engine.SetLayerName(8, "Units");
        Engine.SetLayerName(9, "Terrain");
        // A C# foreach variable is new on each pass, so each prefab factory builds its own class:
        // Prefabs/UnitTemplates/LIGHT makes a LIGHT unit.
        foreach (UnitClassEnum c in Enum.GetValues(typeof(UnitClassEnum)))
            Engine.RegisterPrefab("Prefabs/UnitTemplates/" + c, () => UnitPrefab(c));
        Engine.RegisterPrefab("Particles/Explosion", () =>
        {
            var g = Obj("Explosion");
            g.AddComponent<SpriteRenderer>().sprite = new Sprite("explosion");
            g.AddComponent<ExplScript>();
            return g;
        });
        Engine.RegisterScene(WorldMapScene, BuildWorldMap);
        // The loop variable is copied into n because a for variable is shared by every lambda.
        // Without the copy, each scene would build with i equal to Levels.Length and index past
        // the arrays.
        for (int i = 0; i < Levels.Length; i++) { int n = i; Engine.RegisterScene(Levels[n], () => BuildLevel(n)); }
        // Specs is made anew, so a test's changes to one run do not carry into the next Setup.
        Specs = DefaultSpecs();
        // Static fields outlive Engine.Reset, so they are put back by hand.
        ResetStatics();
    }

    /// <summary>The statics a new run of the program starts with.</summary>
    static void ResetStatics()
    {
        LevelButton.current = null;
        LevelInfo.currentLevel = null;
        LevelInfo.selectedDifficulty = DifficultyEnum.MEDIUM;
        TutorialWindow.canContinue = false;
        MechanicsScript.Inst = null;
        MechanicsScript.currentUnit = null;
    }

    /// <summary>Starts the game: the world map scene, then its first frame.</summary>
    public static void Start()
    {
        // One frame runs after the load so that the map's components have updated before the first
        // command.
        Setup();
        Engine.LoadScene(WorldMapScene);
        Engine.Frame();
    }

    // ------------------------------------------------------------------ helpers
    static GameObject Obj(string name, Transform parent = null, Vector3? position = null)
    {
        var g = new GameObject(name);
        // Passing false to SetParent makes the localPosition set next relative to the parent.
        if (parent != null) g.transform.SetParent(parent, false);
        if (position is Vector3 p) g.transform.localPosition = p;
        return g;
    }
    static SpriteRenderer SpriteObj(string name, Transform parent, string sprite, Vector3? position = null)
    {
        var r = Obj(name, parent, position).AddComponent<SpriteRenderer>();
        r.sprite = new Sprite(sprite);
        return r;
    }
    static BoxCollider2D Box(GameObject g, float w, float h)
    {
        var b = g.AddComponent<BoxCollider2D>();
        b.size = new Vector2(w, h);
        return b;
    }
    static Text Label(string name, Transform parent, string text = "")
    {
        var t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }
    static Image Img(string name, Transform parent, string sprite)
    {
        var i = Obj(name, parent).AddComponent<Image>();
        i.sprite = new Sprite(sprite);
        return i;
    }
    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        var g = Obj(name, parent);
        // The button's image sprite takes the button's name, the same name that Press looks up.
        g.AddComponent<Image>().sprite = new Sprite(name);
        var b = g.AddComponent<Button>();
        b.onClick.AddListener(onClick);
        return b;
    }
    static LineRenderer Line(string name, Transform parent)
    {
        var g = Obj(name, parent);
        var l = g.AddComponent<LineRenderer>();
        // The line starts disabled, and Look lists only enabled LineRenderers, so it does not show
        // until something enables it.
        l.enabled = false;
        return l;
    }
    static UberLineAnimation UberLine(string name, Transform parent)
    {
        var l = Line(name, parent);
        var a = l.gameObject.AddComponent<UberLineAnimation>();
        a.lRend = l;
        a.step = 8;
        return a;
    }
    /// <summary>The seven marker sprites of PositionMarker and SimplePositionMarker, named after their fields.</summary>
    static void MarkerSprites(MonoBehaviour markers)
    {
        // GetField finds only public fields, so each name plus "Sprite" must be a public field of
        // the passed object. A missing one gives null and throws here.
        foreach (var f in new[] { "normal", "harmsWay", "opportunity", "angle", "speed", "collision", "conditionalColision" })
            markers.GetType().GetField(f + "Sprite").SetValue(markers, new Sprite(f));
    }
    static InputButton MarkerTemplate(Transform parent)
    {
        // The template is built inactive, with a 0.3 by 0.3 collider and an "Arrow" child sprite,
        // so it neither shows nor collides.
        var g = Obj("Marker", parent);
        var b = g.AddComponent<InputButton>();
        b.myCollider = Box(g, 0.3f, 0.3f);
        b.spriteRenderer = SpriteObj("Arrow", g.transform, "marker");
        g.SetActive(false);
        return b;
    }

    // ------------------------------------------------------------------ world map
    static void BuildWorldMap()
    {
        var audio = Obj("AudioManager");
        var am = audio.AddComponent<AudioManager>();
        // Each source on its own child, named after its field with a capital letter.
        AudioSource Src(string name) => Obj(name, audio.transform).AddComponent<AudioSource>();
        // Each source gets its own child object named as passed, which is the name Look prints for
        // it.
        am.shoot = Src("Shoot"); am.explosion = Src("Explosion"); am.hit = Src("Hit"); am.ricochet = Src("Ricochet");
        am.movement = Src("Movement"); am.ram = Src("Ram");
        am.uiArrow = Src("UiArrow"); am.uiLevel = Src("UiLevel"); am.uiPlay = Src("UiPlay"); am.uiCancel = Src("UiCancel");
        // Combat music starts at volume 0 while the world music plays.
        am.worldMusic = Src("WorldMusic"); am.combatMusic = Src("CombatMusic"); am.combatMusic.volume = 0;
        am.worldMusic.Play(); // the map's music plays on awake
        am.randomSounds = new List<AudioSource> { Src("Random1"), Src("Random2"), Src("Random3") };
        am.mixer = new AudioMixer();

        var eventSystem = Obj("EventSystem");

        var worldGo = Obj("WorldMap");
        var map = worldGo.AddComponent<WorldMap>();
        var fuel = worldGo.AddComponent<FuelManager>();
        map.fuelManager = fuel;
        map.guiEventSystem = eventSystem;
        // The value -1 lies outside the level IDs 0 to 2 given to the buttons below.
        map.currentLevelNumber = -1;
        map.completedLevelSprite = new Sprite("completedLevel");
        map.hiddenLevelSprite = new Sprite("hiddenLevel");
        map.discoveredLevelSprite = new Sprite("discoveredLevel");
        map.maskTexture = new Texture2D(256, 256);
        map.smallMaskTexture = new Texture2D(32, 32);
        // All 32×32 = 1024 pixels of the small mask are set to opaque white.
        var reveal = new Color[32 * 32];
        for (int i = 0; i < reveal.Length; i++) reveal[i] = new Color(1, 1, 1, 1);
        map.smallMaskTexture.SetPixels(reveal);
        map.myMat = new Material();
        fuel.maxFuel = MaxFuel;
        fuel.currentFuel = MaxFuel;

        var cameraGo = Obj("WorldCamera", null, new Vector3(0, 0, -9));
        // The tag lets Camera.main, which Look reads, find this camera.
        cameraGo.tag = "MainCamera";
        map.worldCamera = cameraGo.AddComponent<Camera>();
        var touch = cameraGo.AddComponent<TouchCamera>();
        // 40 and 30 match the fog quad's scale below.
        touch.mapX = 40; touch.mapY = 30;

        var mapRoot = Obj("Map");
        // The fog sits at z 1, beyond the levels at z 0, so Look's ray along +z from a level hits
        // it. The MeshCollider gives that ray a hit and a texture coordinate.
        var fog = Obj("Fog", mapRoot.transform, new Vector3(0, 0, 1));
        fog.transform.localScale = new Vector3(40, 30, 1);
        fog.AddComponent<MeshCollider>();
        for (int i = 0; i < Levels.Length; i++)
        {
            var g = Obj(Levels[i], mapRoot.transform, LevelPositions[i]);
            var lb = g.AddComponent<LevelButton>();
            lb.levelButton = g;
            lb.levelName = Levels[i];
            lb.displayLevelName = "Mission " + (i + 1);
            lb.levelID = i;
            lb.cost = Costs[i];
            lb.stars = -1;
            lb.myCollider = Box(g, 1.5f, 1.5f);
            lb.myCollider.enabled = false;
            lb.mySprite = SpriteObj("Sprite", g.transform, "hiddenLevel");
            lb.mySprite.transform.localScale = new Vector3(0.300511f, 0.300511f, 0.300511f);
            for (int d = 0; d < 3; d++)
            {
                // Three inactive dots are placed 1, 2 and 3 units left of their level, under the
                // map root. For Level2 at (0, 2) they sit at (-1, 2), (-2, 2) and (-3, 2).
                var dot = SpriteObj("Dot", mapRoot.transform, "dot", LevelPositions[i] - new Vector3(1 + d, 0, 0)).gameObject;
                dot.SetActive(false);
                lb.dots.Add(dot);
            }
            map.levelButtons.Add(lb);
        }

        var canvas = Obj("Canvas");
        var gui = canvas.AddComponent<MainGUI>();
        gui.feedbackURL = "https://example.com/feedback";
        gui.fuelLabel = Label("FuelLabel", canvas.transform, "FUEL");
        gui.redFuelSegment = new Sprite("redFuelSegment");
        gui.greenFuelSegment = new Sprite("greenFuelSegment");
        var bar = Obj("FuelBar", canvas.transform);
        // One segment per unit of fuel, spaced 10 apart: with MaxFuel 10 they sit at x 0 to 90.
        for (int i = 0; i < MaxFuel; i++)
        {
            var seg = Img("FuelSegment" + i, bar.transform, "fuelSegment");
            seg.transform.localPosition = new Vector3(i * 10, 0, 0);
            gui.fuelSegments.Add(seg);
        }
        gui.fuelFloatingLabel = Label("FuelFloatingLabel", canvas.transform);
        gui.barGlow = Img("BarGlow", canvas.transform, "barGlow");
        // Alpha 0 keeps the glow out of Look's image list until its colour changes.
        gui.barGlow.color = new Color(1, 1, 1, 0);
        Btn("Feedback", canvas.transform, gui.FeedbackButton);
        Btn("RandomFuel", canvas.transform, fuel.RandomFuel);
        Btn("MaxFuel", canvas.transform, fuel.MaxFuel);

        var popup = Obj("LevelPopup", canvas.transform);
        var sel = popup.AddComponent<LevelSelectionGUI>();
        sel.star = new Sprite("star");
        sel.emptyStar = new Sprite("emptyStar");
        sel.levelNameLabel = Label("LevelName", popup.transform);
        sel.levelObjectiveLabel = Label("Objective", popup.transform, "Destroy the enemy squadron");
        sel.fuelCostLabel = Label("FuelCost", popup.transform);
        sel.levelTypeLabel = Label("LevelType", popup.transform, "DOGFIGHT");
        sel.fuelCostBG = Img("FuelCostBG", popup.transform, "fuelCostBG");
        for (int i = 0; i < 3; i++) sel.stars.Add(Img("Star" + i, popup.transform, "emptyStar"));
        sel.levelPreviewImage = Img("Briefing", popup.transform, "briefing");
        sel.briefingsSprite = new List<Sprite>();
        // One briefing sprite per level, named briefing1 to briefing3 in level order.
        for (int i = 0; i < Levels.Length; i++) sel.briefingsSprite.Add(new Sprite("briefing" + (i + 1)));
        sel.normalDiffButton = Btn("Normal", popup.transform, sel.SelectNormalDifficulty);
        sel.hardDiffButton = Btn("Hard", popup.transform, sel.SelectHardDifficulty);
        Btn("Play", popup.transform, sel.Play);
        Btn("Close", popup.transform, sel.ClosePopup);
        popup.SetActive(false);
        gui.levelPopup = sel;

        var noFuel = Obj("NoFuelPopup", canvas.transform);
        var nf = noFuel.AddComponent<NoFuelGUI>();
        nf.noFuelBg = Img("NoFuelBg", noFuel.transform, "noFuelBg");
        nf.noFuelText = Label("NoFuelText", noFuel.transform, "OUT OF FUEL");
        nf.fuelWaitLabel = Label("FuelWait", noFuel.transform);
        Btn("Refill", noFuel.transform, nf.FullRefill);
        Btn("BuyMore", noFuel.transform, nf.BuyMore);
        Btn("Cancel", noFuel.transform, nf.Cancel);
        Btn("WatchVideo", noFuel.transform, nf.WatchVideo);
        noFuel.SetActive(false);
        gui.fuelPopup = nf;

        var free = Obj("FreeFuelPopup", canvas.transform);
        Label("FreeFuelText", free.transform, "FREE FUEL!");
        // Taking the free fuel fills the tank through FuelManager.MaxFuel and then hides the
        // popup.
        Btn("TakeFreeFuel", free.transform, () => { fuel.MaxFuel(); free.SetActive(false); });
        free.SetActive(false);
        gui.freeFuelPopup = free;

        // Only the map root, the camera and the canvas are listed here; the AudioManager,
        // EventSystem and WorldMap objects are not.
        map.worldMapObjects.AddRange(new[] { mapRoot, cameraGo, canvas });
    }

    // ------------------------------------------------------------------ levels
    /// <summary>What a level scene holds; Setup makes them anew, a test may change them before a load.</summary>
    public class LevelSpec
    {
        /// <summary>Per player, its units as (x, y, Vx, Vy).</summary>
        public int[][][] Spawns;
        /// <summary>Terrain boxes as (x, y, width, height).</summary>
        public int[][] Terrain;
        public List<UnitClassEnum> Classes = new List<UnitClassEnum> { UnitClassEnum.LIGHT, UnitClassEnum.HEAVY, UnitClassEnum.BERSERKER };
        public int MaxTurns, Losses1 = 1, Losses2 = 2;
    }
    /// <summary>
    /// Specs is indexed like Levels; BuildLevel reads it each time a level scene is built.
    /// </summary>
    public static LevelSpec[] Specs;

    /// <summary>
    /// In the first level, player one's two units start at (-8, ±2) moving +2 in x, and player
    /// two's are mirrored at x 8 moving -2.
    /// </summary>
    static LevelSpec[] DefaultSpecs() => new[]
    {
        new LevelSpec { MaxTurns = 8, // two players
            Spawns = new[] { new[] { new[] { -8, -2, 2, 0 }, new[] { -8, 2, 2, 0 } }, new[] { new[] { 8, 2, -2, 0 }, new[] { 8, -2, -2, 0 } } },
            Terrain = new[] { new[] { 0, 6, 4, 1 }, new[] { 0, -6, 4, 1 } } },
        new LevelSpec { MaxTurns = 10, // three players
            Spawns = new[] { new[] { new[] { -8, -3, 2, 0 }, new[] { -8, 1, 2, 0 } }, new[] { new[] { 8, 3, -2, 0 }, new[] { 8, -1, -2, 0 } }, new[] { new[] { 0, -9, 0, 2 } } },
            Terrain = new[] { new[] { -2, 5, 3, 2 }, new[] { 3, -5, 2, 2 } } },
        new LevelSpec { MaxTurns = 12, // four players
            Spawns = new[] { new[] { new[] { -9, -3, 2, 0 }, new[] { -9, 1, 2, 0 } }, new[] { new[] { 9, 3, -2, 0 } }, new[] { new[] { 0, -9, 0, 2 } }, new[] { new[] { 1, 9, 0, -2 } } },
            Terrain = new[] { new[] { -4, 4, 2, 2 }, new[] { 4, -4, 2, 2 }, new[] { 0, 0, 1, 1 } } },
    };

    public static void BuildLevel(int level)
    {
        // A level index outside Levels throws IndexOutOfRangeException on these arrays.
        string name = Levels[level];
        LevelSpec spec = Specs[level];

        var camGo = Obj("CombatCamera", null, new Vector3(0, 0, -15));
        camGo.tag = "MainCamera";
        var cam = camGo.AddComponent<Camera>();
        var cb = camGo.AddComponent<CamBehaviour>();
        cb.mapX = 40; cb.mapY = 30;
        camGo.AddComponent<Pan>();
        camGo.AddComponent<Pinch>();

        var mechGo = Obj("MechanicsScript");
        var ms = mechGo.AddComponent<MechanicsScript>();
        ms.myCamera = cam;
        ms.splineHolder = Obj("SplineHolder", mechGo.transform);
        ms.stuffHolder = Obj("StuffHolder", mechGo.transform);
        // The stuff holder starts inactive, so the four targeting cones under it start hidden.
        ms.stuffHolder.SetActive(false);
        ms.mainHolder = Obj("MainHolder", mechGo.transform);
        ms.possibleUnitClasses = new List<UnitClassEnum>(spec.Classes);
        ms.levelInfos = new List<LevelInfo>();
        ms.targetingCones = new List<TargetingConeScript>();
        for (int i = 0; i < 4; i++) ms.targetingCones.Add(Cone(ms.stuffHolder.transform));

        // Each level gets two LevelInfo objects that differ only in difficulty and in the hard
        // extra enemy.
        foreach (var difficulty in new[] { DifficultyEnum.MEDIUM, DifficultyEnum.HARD })
        {
            var info = Obj("LevelInfo" + difficulty).AddComponent<LevelInfo>();
            info.levelName = name;
            info.id = level;
            info.cost = Costs[level];
            info.difficulty = difficulty;
            info.playerIndex = 0;
            info.maxTurns = spec.MaxTurns;
            info.losses1 = spec.Losses1;
            info.losses2 = spec.Losses2;
            info.playerColors = new List<PlayerColorEnum> { PlayerColorEnum.BLUE, PlayerColorEnum.RED, PlayerColorEnum.GREEN, PlayerColorEnum.PURPLE };
            // There are always four spawn lists, and players beyond spec.Spawns.Length get an
            // empty one. The first level has two players, so lists[2] and lists[3] stay empty.
            var lists = new List<PosVect>[4];
            for (int p = 0; p < 4; p++)
            {
                lists[p] = new List<PosVect>();
                if (p < spec.Spawns.Length)
                    foreach (var s in spec.Spawns[p]) lists[p].Add(new PosVect(s[0], s[1], s[2], s[3]));
            }
            // Hard: one more enemy for the second player.
            if (difficulty == DifficultyEnum.HARD && spec.Spawns.Length > 1) lists[1].Add(new PosVect(10, 0, -2, 0));
            info.player1SpawnPoints = lists[0]; info.player2SpawnPoints = lists[1];
            info.player3SpawnPoints = lists[2]; info.player4SpawnPoints = lists[3];
        }

        var posGo = Obj("PosMarker");
        var pm = posGo.AddComponent<PositionMarker>();
        MarkerSprites(pm);
        // At z -11 the magnifier sits between the camera at -15 and the play area at 0. It starts
        // inactive.
        var mag = Obj("Magnifier", posGo.transform, new Vector3(0, 0, -11));
        mag.AddComponent<SpriteRenderer>().sprite = new Sprite("magnifier");
        Box(mag, 2, 2);
        mag.AddComponent<Magnifier>();
        mag.SetActive(false);
        pm.magnifier = mag;
        var lineOwner = Obj("LineOwner", posGo.transform);
        var lo = lineOwner.AddComponent<LineOwnerScript>();
        lo.lineFromCarToCenter = UberLine("CarToCenter", lineOwner.transform);
        lo.lineFromOldToCar = UberLine("OldToCar", lineOwner.transform);
        pm.LineOwner = lineOwner;
        pm.markerTemplate = MarkerTemplate(posGo.transform);

        var sky = Obj("LinesInTheSky");
        sky.AddComponent<LinesInTheSkyPainter>();

        var holder = Obj("ScriptHolder");
        holder.AddComponent<InputManager>();
        holder.AddComponent<TheBrain>();
        var psm = holder.AddComponent<PlanesSpriteManager>();
        // Sprites are added by colour, then by class, each named as the two enum names joined, as
        // in "BLUELIGHT". A sprite's index is its colour's position times the number of classes,
        // plus its class's position.
        foreach (PlayerColorEnum c in Enum.GetValues(typeof(PlayerColorEnum)))
            foreach (UnitClassEnum u in Enum.GetValues(typeof(UnitClassEnum)))
                psm.sprites.Add(new Sprite(c.ToString() + u));

        var summaryGo = Obj("BattleSummary");
        var bs = summaryGo.AddComponent<BattleSummary>();
        var window = Obj("SummaryWindow", summaryGo.transform);
        bs.summaryWindow = window;
        bs.frame = Img("Frame", window.transform, "frame");
        bs.summaryLabel = Label("Summary", window.transform);
        bs.levelNameLabel = Label("LevelName", window.transform);
        bs.stars = new List<Image>();
        for (int i = 0; i < 3; i++) bs.stars.Add(Img("Star" + i, window.transform, "emptyStar"));
        bs.fullStar = new Sprite("fullStar");
        bs.emptyStar = new Sprite("emptyStar");
        bs.retryButton = Btn("Retry", window.transform, bs.Reset);
        Btn("ReturnToMap", window.transform, bs.ReturnToMap);
        window.SetActive(false);
        bs.UndoButton = Btn("Undo", summaryGo.transform, bs.Unod);
        Btn("Retreat", summaryGo.transform, bs.FinishCombat);
        Btn("ForceWin", summaryGo.transform, bs.ForceWin);
        var input = holder.GetComponent<InputManager>();
        // CreateDelegate binds each button to InputManager's TapInput0 to TapInput8 by name. A
        // missing method, or one that does not fit UnityAction, makes it throw ArgumentException.
        for (int i = 0; i < 9; i++)
        {
            var tap = (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), input, "TapInput" + i);
            Btn("Arrow" + i, summaryGo.transform, tap);
        }
        var tutorialGo = Obj("Tutorial", summaryGo.transform, new Vector3(0, 0, -20));
        Box(tutorialGo, 1000, 1000);
        var tw = tutorialGo.AddComponent<TutorialWindow>();
        tw.pages = new List<GameObject>();
        string[] pages = { "Each plane picks one of nine cells around where it is heading.", "Planes fire before and after they move.", "Berserkers ram. Win by being the last side flying." };
        for (int i = 0; i < pages.Length; i++)
        {
            var page = Obj("Page" + (i + 1), tutorialGo.transform);
            Label("Text", page.transform, pages[i]);
            // Only the first page starts active.
            page.SetActive(i == 0);
            tw.pages.Add(page);
        }
        tutorialGo.SetActive(false);
        bs.tutorial = tw;

        int[][] terrain = spec.Terrain;
        for (int i = 0; i < terrain.Length; i++)
        {
            // Each terrain box becomes an object named T1, T2 and so on, at (x, y) on layer 9,
            // with a collider sized from the width and height.
            var t = Obj("T" + (i + 1), null, new Vector3(terrain[i][0], terrain[i][1], 0));
            t.layer = 9;
            Box(t, terrain[i][2], terrain[i][3]);
            t.AddComponent<SpriteRenderer>().sprite = new Sprite("terrain");
        }

        // These fields are set last, once the objects they point to exist.
        ms.ScriptHolder = holder;
        ms.PosMarker = posGo;
        ms.LinesInTheSky = sky;
    }

    static TargetingConeScript Cone(Transform parent)
    {
        var g = Obj("Cone", parent);
        var cone = g.AddComponent<TargetingConeScript>();
        cone.Rend = g.AddComponent<SpriteRenderer>();
        cone.ConeSprites = new[] { new Sprite("cone18"), new Sprite("cone26") };
        return cone;
    }

    // ------------------------------------------------------------------ prefabs
    static GameObject UnitPrefab(UnitClassEnum unitClass)
    {
        var g = Obj(unitClass.ToString());
        g.layer = 8;
        var ud = g.AddComponent<UnitDisplay>();
        var walker = g.AddComponent<SplineWalker>();
        walker.dust = Obj("Dust", g.transform).AddComponent<ParticleSystem>();
        var dust = walker.dust.emission;
        // An EmissionModule is a struct that writes through to its particle system, so setting
        // rate on this local copy stops the dust emitting.
        dust.rate = 0;
        ud.myCollider = Box(g, 0.8f, 0.8f);
        ud.spriteRenderer = g.AddComponent<SpriteRenderer>();
        ud.trail = g.AddComponent<TrailRenderer>();
        ud.myRigidbody = g.AddComponent<Rigidbody2D>();
        ud.myRigidbody.isKinematic = true;
        ud.ricochetParticles = Obj("Ricochet", g.transform).AddComponent<ParticleSystem>();
        var ricochet = ud.ricochetParticles.emission;
        ricochet.rate = 0;
        // LIGHT: one forward gun, HEAVY: the two side guns, BERSERKER: none, as CreateRandomScenario arms them.
        int guns = unitClass == UnitClassEnum.LIGHT ? 1 : unitClass == UnitClassEnum.HEAVY ? 2 : 0;
        for (int i = 0; i < guns; i++)
        {
            var gun = Obj("Gun", g.transform).AddComponent<GunParticleOwnerScript>();
            gun.PS = gun.gameObject.AddComponent<ParticleSystem>();
            ud.weaponObjects.Add(gun);
        }
        // Each unit gets four cones of its own, the same count as the level's shared cones.
        for (int i = 0; i < 4; i++) ud.cones.Add(Cone(g.transform));
        var smGo = Obj("SimpleMarker", g.transform);
        var sm = smGo.AddComponent<SimplePositionMarker>();
        MarkerSprites(sm);
        sm.markerTemplate = MarkerTemplate(smGo.transform);
        sm.lineFromCarToCenter = UberLine("CarToCenter", smGo.transform);
        sm.lineFromOldToCar = UberLine("OldToCar", smGo.transform);
        ud.simpleMarker = sm;
        return g;
    }
}
