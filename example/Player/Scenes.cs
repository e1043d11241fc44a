// The host's scenes and prefabs, built in code as the Unity player would load them from the
// build: 0 boot (Launcher), 1 Login, 2 WoWTest. Effects and art are blank placeholders.
using System;
using System.Collections.Generic;
using JalmeDexEngine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Paths under which BuildLogin and BuildBattle are registered.
    /// </summary>
    public const string LoginPath = "Assets/Res/Scene/WoWLogin/Login.unity";
    public const string BattlePath = "Assets/Res/Scene/WoWTest/WoWTest.unity";

    /// <summary>
    /// The last character of each name is a digit that BuildChess reads as the word length.
    /// </summary>
    static readonly string[] ChessCubes = { "enemy1", "enemy2", "enemy3", "enemy4", "ownSide1", "ownSide2", "ownSide3", "ownSide4" };
    /// <summary>
    /// Each cube gets one child per suffix, so the chess prefab has 8 × 4 = 32 sprite children.
    /// </summary>
    static readonly string[] CubeSuffixes = { "", "_empty", "_broken", "_broken_empty" };

    /// <summary>
    /// Built once in Register; Program writes --set values into it and BuildBattle hands its
    /// GameObject to the ChessboxLoader.
    /// </summary>
    public static ChessBox ChessBoxPrefab { get; private set; }

    /// <summary>
    /// Filled by Register; BuildBattle reads its keys, so Register must run before the battle scene
    /// is built.
    /// </summary>
    static Dictionary<string, AnimationReferenceAsset> spineAnimations;

    /// <summary>
    /// Resets the host, then registers the MainModule asset, the spine clips, the ChessBox prefab
    /// and the three scenes, whose builders are passed as callbacks rather than called here. The
    /// scene calls are in the order of the numbers 0, 1 and 2 above.
    /// </summary>
    public static void Register()
    {
        EngineHost.Reset();
        EngineHost.RegisterAsset("MainModule", EngineHost.CreateAsset(() => new GameObject("MainModule", typeof(GameMain))));
        spineAnimations = new Dictionary<string, AnimationReferenceAsset>();
        foreach (string camp in new[] { "up", "down" })
        {
            // Each camp gets idle, hurt, hurt1 and attack clips, keyed like up_idle or
            // down_attack.
            SpineAnimation(camp + "_idle", 1f);
            SpineAnimation(camp + "_hurt", 0.6f);
            SpineAnimation(camp + "_hurt1", 0.6f);
            SpineAnimation(camp + "_attack", 0.8f);
        }
        SpineAnimation("skill1", 1.5f);
        ChessBoxPrefab = EngineHost.CreateAsset(BuildChessBox);
        EngineHost.RegisterScene("Assets/Res/Scene/Boot.unity", () => new GameObject("Launcher", typeof(Launcher)));
        EngineHost.RegisterScene(LoginPath, BuildLogin);
        EngineHost.RegisterScene(BattlePath, BuildBattle);
    }

    /// <summary>
    /// A second call with the same name replaces the stored clip.
    /// </summary>
    static void SpineAnimation(string name, float duration)
    {
        var asset = ScriptableObject.CreateInstance<AnimationReferenceAsset>();
        asset.name = name;
        asset.duration = duration;
        spineAnimations[name] = asset;
    }

    static Sprite Blank(float width, float height)
    {
        // A texture-less sprite of width × height pixels at 100 pixels per unit with a centred
        // pivot: Blank(1080, 1920) is 10.8 × 19.2 units.
        return Sprite.Create(null, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100f);
    }

    static GameObject Effect(string name)
    {
        return new GameObject(name);
    }

    static GameObject Node(string name, Transform parent, Vector3 position, params Type[] components)
    {
        var go = new GameObject(name, components);
        // Parenting keeps local values, so the position set next is relative to the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    static GameObject Ui(string name, Transform parent, Vector3 position, Vector2 size, params Type[] components)
    {
        // RectTransform is always included, which the cast below relies on.
        var types = new List<Type> { typeof(RectTransform) };
        types.AddRange(components);
        GameObject go = Node(name, parent, position, types.ToArray());
        ((RectTransform)go.transform).sizeDelta = size;
        return go;
    }

    static ScreenShakeConfig Shake()
    {
        // One shake setting shared by both skills and the screen-shake death.
        return new ScreenShakeConfig { frequency = 40f, strength = 2f, actionContinueTime = 0.3f };
    }

    static List<ColRushAttackModeWordConfig> Columns(params string[] words)
    {
        var columns = new List<ColRushAttackModeWordConfig>();
        foreach (string word in words) columns.Add(new ColRushAttackModeWordConfig { word = word });
        return columns;
    }

    static ChessBox BuildChessBox()
    {
        // Every effect prefab is a bare named GameObject.
        ChessBox box = new GameObject("ChessBox", typeof(ChessBox)).GetComponent<ChessBox>();
        box.ChessPrefab = BuildChess();
        box.CombatAttackSfxPrefab = Effect("CombatAttackSfx");
        box.CombatHitSfxPrefab = Effect("CombatHitSfx");
        box.BulletPrefab = Effect("Bullet");
        box.ExplodeSfxPrefab = Effect("ExplodeSfx");
        box.GameStartSfxPrefab = Effect("GameStartSfx");
        box.GameWinSfxPrefab = Effect("GameWinSfx");
        box.GameLoseSfxPrefab = Effect("GameLoseSfx");
        box.ChessHitSfxPrefab = Effect("ChessHitSfx");
        box.ScreenBrokenSfxPrefab = Effect("ScreenBrokenSfx");
        box.backgroundAttackSfxPrefab = Effect("BackgroundAttackSfx");
        box.downCampHeadIconSpeakSfxPrefab = Effect("DownSpeakSfx");
        box.upCampHeadIconSpeakSfxPrefab = Effect("UpSpeakSfx");
        box.skill1Config = new SkillConfig { poseSfxPrefab = Effect("Skill1PoseSfx"), SfxPrefab = Effect("Skill1Sfx"), shakeConfig = Shake() };
        // Unlike skill1, the enemy skill sets initCd and cd to 8.
        box.enemySkillConfig = new SkillConfig { poseSfxPrefab = Effect("EnemyPoseSfx"), SfxPrefab = Effect("EnemySfx"), shakeConfig = Shake(), initCd = 8f, cd = 8f };
        box.deadActionConfig = new DeadActionConfig();
        // This shakeConfig is what ChessDeadWithScreenShake hands to CameraShake when a piece dies
        // on screen.
        box.deadActionConfigWithScreenShake = new DeadActionWithScreenShakeConfig { shakeConfig = Shake() };
        // All time curves are the straight line from (0, 0) to (1, 1).
        box.repulseActionConfig = new RepulseActionConfig { repulseActionTimeCurve = AnimationCurve.Linear(0, 0, 1, 1) };
        box.attackActionTimeCurve = AnimationCurve.Linear(0, 0, 1, 1);
        box.moveActionTimeCurve = AnimationCurve.Linear(0, 0, 1, 1);
        box.hurtActionTimeCurve = AnimationCurve.Linear(0, 0, 1, 1);
        var direction = ScriptableObject.CreateInstance<ColRushAttackModeDirectionConfig>();
        direction.a1 = 200f;
        direction.b1 = 250f;
        direction.a3 = 400f;
        direction.b3 = 250f;
        box.colRushAttackModeDirectionConfig = direction;
        // Each camp setting gets four column words, different for each camp.
        foreach (CampSetting setting in box.upCampSetting) setting.colRushAttackModeWord = Columns("关羽张飞刘备", "太史慈公孙瓒", "天选之子关羽", "张飞刘备太史慈");
        foreach (CampSetting setting in box.downCampSetting) setting.colRushAttackModeWord = Columns("刘备关羽张飞", "公孙瓒太史慈", "关羽天选之子", "太史慈张飞刘备");
        return box;
    }

    static GameObject BuildChess()
    {
        GameObject chess = new GameObject("Chess", typeof(ChessEntity));
        foreach (string cube in ChessCubes)
        {
            // For enemy3: length 3, so the sprite is 90 × 3 + 40 = 310 by 150 pixels, 3.1 × 1.5
            // units, and 31 × 15 world units after the ×10 local scale.
            int length = cube[cube.Length - 1] - '0';
            foreach (string suffix in CubeSuffixes)
            {
                GameObject child = Node(cube + suffix, chess.transform, Vector3.zero, typeof(SpriteRenderer));
                child.transform.localScale = 10f * Vector3.one;
                child.GetComponent<SpriteRenderer>().sprite = Blank(90 * length + 40, 150);
                // All variants start hidden.
                child.SetActive(false);
            }
        }
        // Text sits at local z −1, nearer the battle camera at z −100 than the sprites at z 0.
        Node("Text (TMP)", chess.transform, new Vector3(0, 0, -1), typeof(TextMeshPro));
        return chess;
    }

    static void BuildLogin()
    {
        GameObject panel = Ui("LoginPanel", null, Vector3.zero, new Vector2(1080, 1920));
        Ui("Title", panel.transform, new Vector3(0, 50), new Vector2(60, 20), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = "JalmeDex";
        // The loading panel holds three character images and three dots, and starts inactive.
        GameObject loading = Ui("Loading", panel.transform, Vector3.zero, new Vector2(60, 10), typeof(LoadingPanel));
        foreach (string character in new[] { "loading_firstCharacter", "loading_secondCharacter", "loading_thirdCharacter" })
        {
            Ui(character, loading.transform, Vector3.zero, new Vector2(6, 6), typeof(Image)).GetComponent<Image>().sprite = Blank(60, 60);
        }
        for (int i = 0; i < 3; ++i)
        {
            Ui("loading_dot" + i, loading.transform, Vector3.zero, new Vector2(2, 2), typeof(Image)).GetComponent<Image>().sprite = Blank(20, 20);
        }
        loading.SetActive(false);
        // EnterGame and StartBattle carry ActionListener and are names that --at T click can
        // target.
        Ui("EnterGame", panel.transform, new Vector3(0, -20), new Vector2(40, 10), typeof(Image), typeof(ActionListener));
        Ui("Background", panel.transform, new Vector3(0, 0, 10), new Vector2(112, 200), typeof(Image));
        Ui("StartBattle", panel.transform, new Vector3(0, -40), new Vector2(40, 10), typeof(Image), typeof(ActionListener));
        panel.AddComponent<LoginPanel>();
    }

    static void BuildBattle()
    {
        GameObject rig = Node("CameraRig", null, Vector3.zero);
        // The camera sits under CameraRig at z −100; the MainCamera tag lets Camera.main find it.
        GameObject cameraObject = Node("Main Camera", rig.transform, new Vector3(0, 0, -100), typeof(Camera), typeof(Animation), typeof(CameraMove), typeof(BackgroundManager));
        cameraObject.tag = "MainCamera";
        // Orthographic size is half the view height, so the view is 200 units tall, matching the
        // canvas height.
        cameraObject.GetComponent<Camera>().orthographicSize = 100f;
        cameraObject.GetComponent<BackgroundManager>().backgroundPrefab = EngineHost.CreateAsset(() =>
        {
            var background = new GameObject("ScrollBackground", typeof(SpriteRenderer));
            background.GetComponent<SpriteRenderer>().sprite = Blank(1080, 1920);
            return background;
        });
        // Backdrop far behind the board at z 150.
        Node("Background", null, new Vector3(0, 0, 150), typeof(MeshRenderer), typeof(AdjustBackground));

        // 112.5 × 200 keeps the 1080:1920 ratio of 0.5625.
        GameObject canvas = Ui("Canvas", null, Vector3.zero, new Vector2(112.5f, 200f), typeof(Canvas), typeof(GraphicRaycaster), typeof(CanvasRayCastTest));
        HealthBar(canvas.transform, "upHealthBar", 88f, true);
        HealthBar(canvas.transform, "downHealthBar", -88f, false);
        foreach (string camp in new[] { "up", "down" })
        {
            // sign mirrors the up layout for down: up head icon at (−45, 78), down at (−45, −78).
            float sign = camp == "up" ? 1f : -1f;
            Ui(camp + "HeadIcon", canvas.transform, new Vector3(-45, 78 * sign), new Vector2(16, 16), typeof(SkeletonGraphic), typeof(SpineSkeletonGraphicController));
            Ui(camp + "HeadIconMousePosition", canvas.transform, new Vector3(-38, 76 * sign), new Vector2(1, 1));
            Ui(camp + "BackgroundAnimationParent", canvas.transform, new Vector3(0, 60 * sign), new Vector2(1, 1));
        }
        // Links the clips made in Register; a missing key would throw KeyNotFoundException here.
        CanvasSpineAnimationManager spine = canvas.AddComponent<CanvasSpineAnimationManager>();
        spine.upCampHeadIconIdle = spineAnimations["up_idle"];
        spine.upCampHeadIconHurt = spineAnimations["up_hurt"];
        spine.upCampHeadIconHurt1 = spineAnimations["up_hurt1"];
        spine.upCampHeadIconAttack = spineAnimations["up_attack"];
        spine.downCampHeadIconIdle = spineAnimations["down_idle"];
        spine.downCampHeadIconHurt = spineAnimations["down_hurt"];
        spine.downCampHeadIconHurt1 = spineAnimations["down_hurt1"];
        spine.downCampHeadIconAttack = spineAnimations["down_attack"];
        spine.skill1Animation = spineAnimations["skill1"];

        // A second canvas for skill, result and timer UI.
        GameObject top = Ui("CanvasTop", null, Vector3.zero, new Vector2(112.5f, 200f), typeof(Canvas));
        GameObject skillRange = Ui("skillRange", top.transform, new Vector3(40, -70), new Vector2(20, 20));
        GameObject skill1 = Ui("skill1", skillRange.transform, Vector3.zero, new Vector2(16, 16), typeof(Image), typeof(ActionListener), typeof(SkillIcon));
        Ui("coldDownMask", skill1.transform, Vector3.zero, new Vector2(16, 16), typeof(Image));
        Ui("coldDownMaks_middle", skill1.transform, Vector3.zero, new Vector2(16, 16), typeof(Image));
        Ui("coldDownTimeText", skill1.transform, Vector3.zero, new Vector2(16, 16), typeof(TextMeshProUGUI));
        Ui("skill1_spineAnimation", top.transform, Vector3.zero, new Vector2(60, 60), typeof(SkeletonGraphic), typeof(SpineSkeletonGraphicController));
        Ui("skill1SfxParent", top.transform, new Vector3(0, 20), new Vector2(1, 1));
        Ui("upleftIcon", top.transform, new Vector3(-45, 92), new Vector2(10, 10), typeof(Image));
        Ui("losePanel", top.transform, Vector3.zero, new Vector2(112.5f, 200f), typeof(Image), typeof(ActionListener));
        Ui("winPanel", top.transform, Vector3.zero, new Vector2(112.5f, 200f), typeof(Image), typeof(ActionListener));
        Ui("textClickToContinue", top.transform, new Vector3(0, -30), new Vector2(60, 10), typeof(TextMeshProUGUI)).SetActive(false);
        // GameOverPanel is added once its lose and win panels and continue text exist.
        top.AddComponent<GameOverPanel>();
        GameObject remain = Ui("GameRemainTimeIcon", top.transform, new Vector3(40, 92), new Vector2(20, 8), typeof(GameRemainTimeIcon));
        Ui("RemainTime", remain.transform, Vector3.zero, new Vector2(20, 8), typeof(TextMeshProUGUI));

        Node("EventSystem", null, Vector3.zero, typeof(EventSystem));
        // The name ScreenShake must stay as is, since ChessDeadWithScreenShake looks the object up
        // by it; the shake moves the camera rig.
        Node("ScreenShake", null, Vector3.zero, typeof(CameraShake)).GetComponent<CameraShake>().shakeObjects = new List<GameObject> { rig };
        // Passes the prefab made in Register, with any --set changes.
        Node("ChessboxLoader", null, Vector3.zero, typeof(ChessboxLoader)).GetComponent<ChessboxLoader>().ChessboxPrefab = ChessBoxPrefab.gameObject;
        Node("SkillManager", null, Vector3.zero, typeof(SkillManager));
        Node("SecondLight", null, Vector3.zero, typeof(SecondLight));
        Node("ThirdLight", null, Vector3.zero, typeof(ThirdLight));
        Node("ReloadSceneOnKeyDown", null, Vector3.zero, typeof(ReloadSceneOnKeyDown));
    }

    /// <summary>
    /// Builds a bar at canvas height y with an empty track holding three fill images.
    /// </summary>
    static void HealthBar(Transform canvas, string name, float y, bool isEnemy)
    {
        GameObject bar = Ui(name, canvas, new Vector3(0, y), new Vector2(100, 16), typeof(Animation), typeof(HealthBar));
        bar.GetComponent<HealthBar>().isEnemy = isEnemy;
        GameObject empty = Ui("Health_empty", bar.transform, Vector3.zero, new Vector2(100, 16), typeof(Image));
        foreach (string fill in new[] { "Health_full_enemy", "Health_full_ownSide", "Health_interpolation" })
        {
            // Fills take no raycasts, so clicks pass through them.
            Ui(fill, empty.transform, Vector3.zero, new Vector2(100, 16), typeof(Image)).GetComponent<Image>().raycastTarget = false;
        }
    }
}
