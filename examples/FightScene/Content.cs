// The host's part: what the Unity editor would hold for the fight scene. The objects kept across
// scenes (Database with its content, SaveManager, SoundManager, SelectionManager, PoolManager), the
// placeholder wrestler prefab, the animator controllers and the Fight scene itself, built as Unity
// loads a scene: each object inactive, its fields set, then activated. Art and sound are blank
// placeholders that carry only a name.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds in code the game's persistent managers, its content assets and the Fight scene, so the
/// game's own scripts run without editor data. Boot first makes the hidden "Assets" holder, because
/// the prefab and particles built later are parented under it. It then creates each manager
/// inactive, sets its fields and activates it, in a fixed order: the Database is filled before it
/// wakes, and SaveManager exists before the item grant reads SaveManager.Instance. BuildFightScene
/// does not run at boot; Boot registers it with SceneManager, which calls it when the Fight scene
/// is loaded.
/// </summary>
public static class Content
{
    /// <summary>
    /// Boot registers the scene under this name and index, and Program compares the active scene's
    /// name with it to tell whether the fight is still running.
    /// </summary>
    public const string FightSceneName = "Fight";
    public const int FightSceneIndex = 2;
    /// <summary>Below this distance the AI attacks; the prefab's fists reach the other fighter there.</summary>
    public const float AttackDistance = 1.5f;

    /// <summary>
    /// Read only when BuildFightScene runs, into FightManager.isTutorial, so it must be set before
    /// the scene is loaded; Program sets it before Boot.
    /// </summary>
    public static bool tutorial;
    /// <summary>
    /// Stays inactive for the whole run, so every object parented under it, such as the wrestler
    /// prefab and the particles, is inactive in the hierarchy and keeps its scripts from waking.
    /// FillDatabase and WrestlerPrefab both need it, so it is made before anything else.
    /// </summary>
    private static GameObject assets;

    /// <summary>
    /// The boot objects, with the selection: story mode, the player (Player or Ai) against a ladder
    /// of two AI opponents, two owned items chosen.
    /// </summary>
    public static void Boot(PlayerMode firstMode, int firstItem = 0, int secondItem = 1)
    {
        assets = new GameObject("Assets");
        // Deactivated before anything is parented under it, so no child is ever active in the
        // hierarchy, even briefly.
        assets.SetActive(false);
        Object.DontDestroyOnLoad(assets);

        // The Database is filled while its object is still inactive, so its scripts wake with the
        // wrestlers, items and texts already in place.
        var database = Inactive("Database").AddComponent<Database>();
        FillDatabase(database);
        Activate(database);
        // SaveManager must be active before the grant below, which reads SaveManager.Instance.
        Activate(Inactive("SaveManager").AddComponent<SaveManager>());
        // The shop is outside this code: a save that never had the chosen items is given two each.
        foreach (var id in new[] { firstItem, secondItem })
            if (!SaveManager.Instance.SaveData.properties.items.ContainsKey(id))
                SaveManager.Instance.SaveData.properties.items[id] = 2;

        // Both sources sit on the same object; ScreenPrinter reads bgmSource to print what music
        // is playing.
        var sound = Inactive("SoundManager").AddComponent<SoundManager>();
        sound.bgmSource = sound.gameObject.AddComponent<AudioSource>();
        sound.sfxSource = sound.gameObject.AddComponent<AudioSource>();
        Activate(sound);

        var selection = Inactive("SelectionManager").AddComponent<SelectionManager>();
        // Mode ID 0 is the Story asset made in FillDatabase; player 0 is Berto, the only wrestler
        // left unlocked.
        selection.gameModeId = 0;
        selection.storyModeId = 0;
        selection.playerId = 0;
        // Wrestler IDs equal their place in the names list, so the ladder is Dodong, then Carding.
        selection.opponentIds = new List<int> { 1, 2 };
        selection.PlayerWrestlerMode = firstMode;
        selection.OpponentWrestlerMode = PlayerMode.Ai;
        selection.PlayerFirstItem = firstItem;
        selection.PlayerSecondItem = secondItem;
        Activate(selection);

        // BuildFightScene is passed as a callback, so the scene is built only when SceneManager
        // loads it by this name.
        Activate(Inactive("PoolManager").AddComponent<PoolManager>());
        SceneManager.RegisterScene(FightSceneName, FightSceneIndex, BuildFightScene);
    }

    /// <summary>
    /// The object is deactivated before it is parented, so it stays inactive even under an active
    /// parent until Activate or SetActive is called. A null parent leaves it at the scene root, and
    /// the tag defaults to "Untagged" unless a caller such as the camera passes another.
    /// </summary>
    private static GameObject Inactive(string name, Transform parent = null, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// Activates the whole GameObject that carries the component, not just the component.
    /// </summary>
    private static void Activate(Component c) => c.gameObject.SetActive(true);

    /// <summary>
    /// Makes an in-memory ScriptableObject named after the content it stands for, in place of an
    /// editor asset.
    /// </summary>
    private static T Asset<T>(string name) where T : ScriptableObject, new()
    {
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    /// <summary>
    /// One body controller, one decision controller and one prefab are shared by all three
    /// wrestlers; only ID, name, power and lock state differ between them.
    /// </summary>
    private static void FillDatabase(Database db)
    {
        var body = BodyController();
        var decision = DecisionController();
        var prefab = WrestlerPrefab(body);
        var names = new[] { "Berto", "Dodong", "Carding" };
        db.wrestlers = names.Select((n, i) =>
        {
            var w = Asset<Wrestler>(n);
            w.ID = i;
            w.Name = n;
            w.Prefab = prefab;
            // Power is 8 plus the index, so Berto has 8, Dodong 9 and Carding 10; every other stat
            // is the same for all three.
            w.Stats = new WrestlerStats { health = 100, power = 8 + i, speed = 0.9f, stamina = 30 };
            // Every difficulty uses the same decision controller; only the intellect type and the
            // smash rate change, from 0.6 on Easy down to 0.25 on Hard.
            w.AIStats = new List<WrestlerAIStats>
            {
                AIStats(DifficultyMode.Easy, IntellectType.Dumb, decision, 0.6f),
                AIStats(DifficultyMode.Normal, IntellectType.Average, decision, 0.4f),
                AIStats(DifficultyMode.Hard, IntellectType.Smart, decision, 0.25f),
            };
            w.SaveData = new WrestlerSaveData { locked = i > 0 };
            return w;
        }).ToList();

        // Each item's ID equals its place in this list, so the numbers given to --items pick both
        // the list entry and the ID.
        db.items = new List<Item>
        {
            ItemOf(0, "Energy Drink", EffectDuration.Instant, EffectType.Restore, StatType.Stamina, TargetType.Personal, 0, 0),
            ItemOf(1, "Balut", EffectDuration.Gradual, EffectType.Restore, StatType.Health, TargetType.Personal, 5, 4),
            ItemOf(2, "Banana Peel", EffectDuration.Reset, EffectType.Debuff, StatType.Speed, TargetType.Enemy, 0.5f, 5),
            ItemOf(3, "Pepper Spray", EffectDuration.Reset, EffectType.Activate, StatType.Paralysis, TargetType.Enemy, 0, 3),
            ItemOf(4, "Garlic", EffectDuration.Reset, EffectType.Buff, StatType.Power, TargetType.Personal, 0.5f, 5),
            ItemOf(5, "Smoke Bomb", EffectDuration.Reset, EffectType.Activate, StatType.Visibility, TargetType.Personal, 0, 5),
        };

        // Story is the only mode with a championship and with completion and streak rewards;
        // Arcade and Ranked set only a match reward.
        var story = Asset<OfflineMode>("Story");
        story.ID = 0;
        story.HasChampionship = true;
        story.ModeRewards = new ModeRewards { matchReward = 100, completionReward = 500, streakReward = 250 };
        var arcade = Asset<OfflineMode>("Arcade");
        arcade.ID = 1;
        arcade.ModeRewards = new ModeRewards { matchReward = 50 };
        var online = Asset<OnlineMode>("Ranked");
        online.ID = 2;
        online.ModeRewards = new ModeRewards { matchReward = 75 };
        // The list order is Ranked, Arcade, Story, so the IDs run 2, 1, 0 and no mode's ID matches
        // its list position; Story, ID 0, is at index 2.
        db.gameModes = new List<GameMode> { online, arcade, story };

        var stage = Asset<Stage>("Barangay Court");
        db.stages = new List<Stage> { stage };
        var title = Asset<Title>("Champion");
        db.titles = new List<Title> { title };

        // Each particle is created inactive under the holder and then activated; because the
        // holder stays inactive, the particles remain inactive in the hierarchy.
        db.particles = new[] { "Block", "Hit", "Dust", "Sweat", "Milk" }.Select(n => Inactive(n, assets.transform)).ToList();
        foreach (var p in db.particles) p.SetActive(true);
        // The clips carry only a name, so the music that ScreenPrinter reports is identified by
        // these names.
        db.soundEffects = new[] { "daan", "punch", "fight", "click" }.Select(n => new AudioClip { name = n }).ToList();
        db.backgroundPieces = new[] { "Bgm2", "Bgm3" }.Select(n => new AudioClip { name = n }).ToList();
        db.localizedObject = Asset<LocalizedObject>("English");
        // Each entry of Texts becomes one localized item with a single English text under its key.
        // For example, pause-menu id 75 resolves to "Resume".
        db.localizedObject.items = Texts.Select(t => new LocalizedItem
        {
            id = t.Key,
            text = new LocalizedString { values = new List<LocalizedText> { new LocalizedText { text = t.Value, language = LanguageType.English } } }
        }).ToList();
    }

    /// <summary>
    /// The smash-rate range runs from half the given rate up to the full rate. For example, Hard's
    /// 0.25 gives 0.125 to 0.25. The idle, burst and tolerance values are the same at every
    /// difficulty.
    /// </summary>
    private static WrestlerAIStats AIStats(DifficultyMode difficulty, IntellectType intellect, RuntimeAnimatorController controller, float smashRate) =>
        new WrestlerAIStats
        {
            difficultyMode = difficulty,
            controller = controller,
            intellectType = intellect,
            minIdleTime = 0.3f,
            maxIdleTime = 1f,
            minRoffoIdleTime = 0.2f,
            maxRoffoIdleTime = 0.6f,
            minSmashRate = smashRate / 2,
            maxSmashRate = smashRate,
            minAttackBurst = 2,
            maxAttackBurst = 5,
            minRoffoTolerance = 0.75f,
        };

    /// <summary>
    /// The icon sprite takes the item's name, which is what ScreenPrinter prints for the item
    /// buttons.
    /// </summary>
    private static Item ItemOf(int id, string name, EffectDuration duration, EffectType effect, StatType stat, TargetType target, float amount, float time)
    {
        var item = Asset<Item>(name);
        item.ID = id;
        item.Icon = new Sprite { name = name };
        item.EffectStats = new EffectStats { durationType = duration, effect = effect, targetStat = stat, target = target, amount = amount, durationTime = time };
        return item;
    }

    /// <summary>
    /// Keys 37 to 76 are the ids FillDatabase loads into the localized object; the pause menu uses
    /// 74 to 76.
    /// </summary>
    public static readonly Dictionary<int, string> Texts = new Dictionary<int, string>
    {
        [37] = "Round", [38] = "Final Round", [39] = "Draw", [40] = "You Win", [41] = "You Lose",
        [42] = "P1 Wins", [43] = "P2 Wins", [44] = "Ready", [45] = "Fight!", [46] = "Grab!",
        [47] = "Smash!", [48] = "Hold On", [49] = "Time Out",
        [50] = "Welcome", [51] = "Moving", [52] = "Stamina", [53] = "Attacking", [54] = "Defending",
        [55] = "The Grab", [56] = "Items",
        [57] = "Knock your opponent down to win the round.",
        [58] = "Hold the forward button to step in.", [59] = "Hold the back button to step away.",
        [60] = "Moving spends stamina.", [61] = "Standing still gets it back.",
        [62] = "Every move needs stamina: watch the yellow bar.",
        [63] = "Punch to throw a light punch.", [64] = "Light punches alternate left and right.",
        [65] = "Uppercut hits harder and costs more.", [66] = "You are hurt only while you attack.",
        [67] = "A knockout ends the round at once.",
        [68] = "Standing still blocks every punch.", [69] = "Wait for your opponent to swing, then hit back.",
        [70] = "Close in and press grab to start a grab.", [71] = "Press grab while grabbed to break free; then mash grab to smash.",
        [72] = "Items are used with their buttons.", [73] = "Each one is spent when used. Good luck!",
        [74] = "Paused", [75] = "Resume", [76] = "Quit",
    };

    // Animator controllers (the editor's assets)
    public static RuntimeAnimatorController BodyController()
    {
        // Idle and Intro swap on the SotiMew bool in both directions. Kneel, from any state, leads
        // to Knockdown, which fires its UseParticle and TogglePhysics events on the way.
        var c = new RuntimeAnimatorController { name = "Body", ikPass = true };
        var idle = c.AddState("Idle", 0.5f);
        var intro = c.AddState("Intro", 3f);
        intro.loop = false;
        intro.AddEvent(1f, "ToggleMilk");
        var knockdown = c.AddState("Knockdown", 2f);
        knockdown.loop = false;
        knockdown.AddEvent(0.2f, "UseParticle", 2);
        knockdown.AddEvent(0.5f, "TogglePhysics");
        idle.AddTransition(intro).AddCondition(AnimatorConditionMode.If, 0, "SotiMew");
        intro.AddTransition(idle).AddCondition(AnimatorConditionMode.IfNot, 0, "SotiMew");
        var down = c.AddAnyStateTransition(knockdown).AddCondition(AnimatorConditionMode.If, 0, "Kneel");
        // Without this, a Kneel that stays set would restart Knockdown from the any-state
        // transition every time it is checked.
        down.canTransitionToSelf = false;
        return c;
    }

    public static RuntimeAnimatorController AnnouncerController()
    {
        // The Pop trigger restarts the pop from any state, and Pop then returns to Idle with no
        // condition.
        var c = new RuntimeAnimatorController { name = "Announcer" };
        var idle = c.AddState("Idle", 1f);
        var pop = c.AddState("Pop", 1f);
        c.AddAnyStateTransition(pop).AddCondition(AnimatorConditionMode.If, 0, "Pop");
        pop.AddTransition(idle, 1f);
        return c;
    }

    public static RuntimeAnimatorController ResistanceController()
    {
        var c = new RuntimeAnimatorController { name = "Resistance" };
        // Shown is the first state added; End can be reached from any state, once, when End is
        // set.
        c.AddState("Shown", 1f);
        var end = c.AddState("End", 1f);
        c.AddAnyStateTransition(end).AddCondition(AnimatorConditionMode.If, 0, "End").canTransitionToSelf = false;
        return c;
    }

    /// <summary>The AI's decision state machine, shared by every difficulty's stats.</summary>
    public static RuntimeAnimatorController DecisionController()
    {
        // Each state carries a new behaviour instance. Hit has no outgoing transition of its own
        // and is left only through the Standby any-state transition.
        var c = new RuntimeAnimatorController { name = "AIDecision" };
        var idle = c.AddState("Idle", 0.25f, ScriptableObject.CreateInstance<IdleState>());
        var chase = c.AddState("Chase", 1f, ScriptableObject.CreateInstance<ChaseState>());
        var attack = c.AddState("Attack", 1f, ScriptableObject.CreateInstance<AttackState>());
        var retreat = c.AddState("Retreat", 1f, ScriptableObject.CreateInstance<RetreatState>());
        c.AddState("Hit", 1f, ScriptableObject.CreateInstance<HitState>());
        const AnimatorConditionMode If = AnimatorConditionMode.If, IfNot = AnimatorConditionMode.IfNot, Less = AnimatorConditionMode.Less;

        // Standby sends the machine back to Idle from any state; turning off self-transition keeps
        // Idle from being re-entered over and over while Standby stays set.
        c.AddAnyStateTransition(idle).AddCondition(If, 0, "Standby").canTransitionToSelf = false;
        // Idle goes to Attack in three cases. The first is a neutral, non-idle, non-standby
        // fighter outside the grab (Roffo) within attack range. The second is a grab being
        // prepared. The third is a grab smash, which needs no other condition.
        idle.AddTransition(attack).AddCondition(IfNot, 0, "Idle").AddCondition(If, 0, "Neutral").AddCondition(IfNot, 0, "Standby")
            .AddCondition(IfNot, 0, "Roffo").AddCondition(Less, AttackDistance, "TargetDistance");
        idle.AddTransition(attack).AddCondition(If, 0, "Roffo").AddCondition(If, 0, "RoffoPrepare").AddCondition(IfNot, 0, "Idle");
        idle.AddTransition(attack).AddCondition(If, 0, "Roffo").AddCondition(If, 0, "RoffoSmash");
        // Chase uses Greater against a bound just below AttackDistance, so the two ranges meet
        // with no gap. At a distance of exactly 1.5, Less 1.5 fails while Greater 1.4999 holds,
        // and the fighter chases.
        idle.AddTransition(chase).AddCondition(IfNot, 0, "Idle").AddCondition(If, 0, "Neutral").AddCondition(If, 0, "HasStamina")
            .AddCondition(IfNot, 0, "Roffo").AddCondition(IfNot, 0, "Standby").AddCondition(AnimatorConditionMode.Greater, AttackDistance - 0.0001f, "TargetDistance");
        // When no other transition fires, Idle re-enters itself with no condition.
        idle.AddTransition(idle, 1f);
        // Chasing stops either by reaching attack range or by running out of stamina, which
        // returns to Idle.
        chase.AddTransition(attack).AddCondition(Less, AttackDistance, "TargetDistance");
        chase.AddTransition(idle).AddCondition(IfNot, 0, "HasStamina");
        // AttackState starts the next punch in the frame the last one ends, before AIState.Update can
        // publish Neutral, so the burst's end is read from AttackBurst alone, once the first punch
        // of the burst (half a second) has published its count.
        attack.AddTransition(retreat, 0.9f).AddCondition(Less, 1, "AttackBurst").AddCondition(IfNot, 0, "Roffo");
        attack.AddTransition(idle, 0.9f).AddCondition(Less, 1, "AttackBurst").AddCondition(If, 0, "RoffoPrepare");
        // Retreat lasts until RetreatEnd is set.
        retreat.AddTransition(idle).AddCondition(If, 0, "RetreatEnd");
        return c;
    }

    /// <summary>
    /// The placeholder wrestler: fists one reach ahead and hitboxes that a fist reaches from up to
    /// about 2.1 (High) and 1.35 (Middle) away, so punches land at the attack distance and in a grab.
    /// </summary>
    public static GameObject WrestlerPrefab(RuntimeAnimatorController body)
    {
        // The root is parented under the inactive holder, so the prefab itself never runs its
        // scripts and serves only as a template.
        var root = new GameObject("Wrestler") { tag = "Player" };
        root.transform.SetParent(assets.transform);
        root.AddComponent<Animator>().runtimeAnimatorController = body;
        var controller = root.AddComponent<CharacterController>();
        controller.center = new Vector3(0, 1, 0);
        var near = root.AddComponent<SphereCollider>();
        near.isTrigger = true;
        near.center = new Vector3(0, 1, 0);
        // This near trigger reaches 1.2 around the body's centre height.
        near.radius = 1.2f;

        var model = Child(root, "Model", "PlayerModel", 0, 1, 0);
        model.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material { name = "Skin" };
        // ScreenPrinter's aura line reads this _RimColor from the Model child, found by its
        // PlayerModel tag; it starts black.
        model.GetComponent<SkinnedMeshRenderer>().sharedMaterial.SetColor("_RimColor", Color.black);
        Child(root, "Top", "Top", 0, 2, 0);
        // The bottle starts hidden.
        Child(root, "Bottle", "Bottle", 0.3f, 1.8f, 0.3f).SetActive(false);
        Child(root, "LeftHandPoint", "LeftHandPoint", -0.3f, 1.3f, 0.3f);
        Child(root, "RightHandPoint", "RightHandPoint", 0.3f, 1.3f, 0.3f);
        Child(root, "HeadPoint", "HeadPoint", 0, 1.8f, 0);
        // The fists sit 0.2 to each side, at height 1.5 and 0.7 ahead, each with a 0.4 trigger.
        // Against the High hitbox, with radius 1 at the same height, the spheres overlap while the
        // 0.2 sideways offset and the forward gap stay within the combined 1.4. That gives a
        // forward gap of about 1.39, plus the 0.7 fist offset, or 2.1. The Middle box, 0.6 lower
        // with radius 0.5, works out to about 1.35 the same way.
        foreach (var x in new[] { -0.2f, 0.2f })
        {
            var fist = Child(root, x < 0 ? "LeftFist" : "RightFist", "AttackPoint", x, 1.5f, 0.7f);
            fist.AddComponent<AttackPoint>();
            Trigger(fist, 0.4f);
        }
        var high = Child(root, "HighHitbox", "Untagged", 0, 1.5f, 0);
        high.AddComponent<Hitbox>().hitboxType = HitboxType.High;
        Trigger(high, 1f);
        var middle = Child(root, "MiddleHitbox", "Untagged", 0, 0.9f, 0);
        middle.AddComponent<Hitbox>().hitboxType = HitboxType.Middle;
        Trigger(middle, 0.5f);
        return root;
    }

    private static GameObject Child(GameObject parent, string name, string tag, float x, float y, float z)
    {
        // The local position is set after parenting, so the coordinates are relative to the
        // parent.
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    private static void Trigger(GameObject go, float radius)
    {
        // The sphere is centred on the object and is only a trigger, so it reports overlaps
        // without blocking movement.
        var c = go.AddComponent<SphereCollider>();
        c.isTrigger = true;
        c.radius = radius;
    }

    // The Fight scene
    public static void BuildFightScene()
    {
        // Objects on the layer numbered by PlayerNumber.First ignore each other, and likewise for
        // Second; the two layers still collide with each other.
        Physics.IgnoreLayerCollision((int)PlayerNumber.First, (int)PlayerNumber.First);
        Physics.IgnoreLayerCollision((int)PlayerNumber.Second, (int)PlayerNumber.Second);

        var fightManager = Inactive("FightManager").AddComponent<FightManager>();
        fightManager.isTutorial = tutorial;

        var canvas = Inactive("Canvas");
        // FightStarter and FightUIManager share the canvas object, so they wake together when it
        // is activated.
        canvas.AddComponent<FightStarter>();
        var ui = canvas.AddComponent<FightUIManager>();
        // Each Holder call fills that player's health, trail, stamina and name fields through its
        // out parameters.
        ui.firstPlayerHolder = Holder(canvas, "P1", out ui.firstPlayerHealth, out ui.firstPlayerHealthTrail, out ui.firstPlayerStamina, out ui.firstPlayerName);
        ui.secondPlayerHolder = Holder(canvas, "P2", out ui.secondPlayerHealth, out ui.secondPlayerHealthTrail, out ui.secondPlayerStamina, out ui.secondPlayerName);
        // The resistance, tutorial and pause holders are made inactive and are not in the
        // activation list below, so they stay hidden when the canvas activates. ScreenPrinter
        // shows them only while activeSelf is true.
        ui.resistanceHolder = Inactive("Resistance", canvas.transform);
        ui.resistanceHolder.SetActive(false);
        ui.resistanceHolder.AddComponent<Animator>().runtimeAnimatorController = ResistanceController();
        ui.resistanceBar = UI<Image>(ui.resistanceHolder, "Bar");
        ui.tutorialHolder = Inactive("Tutorial", canvas.transform);
        ui.tutorialTitle = UI<Text>(ui.tutorialHolder, "Title");
        ui.tutorialDescription = UI<Text>(ui.tutorialHolder, "Description");
        ui.backButton = Button(canvas, "Back");
        ui.forwardButton = Button(canvas, "Forward");
        ui.firstButton = Button(canvas, "Punch");
        ui.secondButton = Button(canvas, "Uppercut");
        // Grab and the two item buttons get an Icon child, which ScreenPrinter reads as child 0.
        ui.thirdButton = Button(canvas, "Grab", true);
        ui.fourthButton = Button(canvas, "Dodge");
        ui.firstItemButton = Button(canvas, "Item1", true);
        ui.secondItemButton = Button(canvas, "Item2", true);
        var announcer = UI<Text>(canvas, "Announcer");
        ui.announcer = announcer;
        ui.announcerAnimator = announcer.gameObject.AddComponent<Animator>();
        ui.announcerAnimator.runtimeAnimatorController = AnnouncerController();
        ui.announcerOverlay = UI<Image>(canvas, "AnnouncerOverlay");
        ui.timer = UI<Text>(canvas, "Timer");
        ui.bloodFrame = UI<Image>(canvas, "BloodFrame");
        // The blood frame starts fully transparent; ScreenPrinter prints its alpha.
        ui.bloodFrame.color = new Color(1, 0, 0, 0);
        // Program's pause, resume and quit commands click this button, found with
        // FindObjectOfType.
        UI<UIClick>(canvas, "PauseButton");
        ui.pauseHolder = Inactive("PauseMenu", canvas.transform);
        // Each pause-menu label gets its text through localization, with ids 74 to 76 giving
        // "Paused", "Resume" and "Quit".
        foreach (var (label, id) in new[] { ("Title", 74), ("Resume", 75), ("Quit", 76) })
        {
            var localized = UI<Text>(ui.pauseHolder, label).gameObject.AddComponent<LocalizedUI>();
            localized.id = id;
            localized.type = LocalizedUI.LocalUIType.Text;
        }

        var camera = Inactive("Main Camera", null, "MainCamera");
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 6, -12);
        var cam = camera.AddComponent<GameCam>();
        camera.AddComponent<CameraShake>();
        camera.AddComponent<Animator>();
        cam.initialSpeed = 2;
        cam.focusSpeed = 3;
        // The camera starts at (0, 6, -12), and its initial point is at (0, 2, -6).
        cam.initialPoint = Inactive("CameraPoint").transform;
        cam.initialPoint.position = new Vector3(0, 2, -6);

        var referencer = Inactive("FightReferencer").AddComponent<FightReferencer>();
        // The spots are 4 apart on x, more than AttackDistance, and are turned 90 and -90 degrees
        // about y so that they face each other.
        referencer.firstPlayerSpot = Child(referencer.gameObject, "FirstSpot", "Untagged", -2, 0, 0).transform;
        referencer.firstPlayerSpot.rotation = Quaternion.Euler(0, 90, 0);
        referencer.secondPlayerSpot = Child(referencer.gameObject, "SecondSpot", "Untagged", 2, 0, 0).transform;
        referencer.secondPlayerSpot.rotation = Quaternion.Euler(0, -90, 0);

        var focus = Inactive("FocusTargetGroup").AddComponent<FocusTargetGroup>();
        // The camera's focus point is the target group's transform.
        cam.focusPoint = focus.transform;

        var renderCam = Inactive("RenderCam");
        var render = renderCam.AddComponent<RenderCam>();
        // The timer is given the RenderCam script; the RenderCam draws onto the quad's renderer,
        // which is scaled against the output camera.
        renderCam.AddComponent<FrameResolutionTimer>().renderScript = render;
        var outputCamera = Inactive("OutputCamera").AddComponent<Camera>();
        var quad = Inactive("OutputQuad");
        render.outputTarget = quad.AddComponent<MeshRenderer>();
        render.outputTarget.sharedMaterial = new Material { name = "Output" };
        quad.AddComponent<BackgroundScaler>().camera = outputCamera;

        var rain = Inactive("Rain").AddComponent<QualityEffects>();
        // Its only quality setting is "High".
        rain.qualitySettings = new[] { "High" };
        var clouds = Inactive("Clouds");
        clouds.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Clouds" };
        clouds.AddComponent<ScrollingTexture>();

        var plane = Inactive("Airplane").AddComponent<Airplane>();
        plane.speed = 6;
        plane.turnSpeed = 2;
        plane.awayTime = 5;
        plane.waitTime = 2;
        plane.suspendPoint = 3;
        // The plane starts at x = -30, at the same height and depth as its waypoints, and carries
        // its own 0.5 trigger.
        Trigger(plane.gameObject, 0.5f);
        plane.transform.position = new Vector3(-30, 12, 20);
        plane.waypoints = new List<Transform>();
        // The five waypoints are tagged Waypoint and sit at the scene root, not under the plane,
        // each with a 0.5 trigger, from x = -20 to x = 30.
        foreach (var x in new[] { -20f, -18f, -17f, 0f, 30f })
        {
            var point = Inactive("Waypoint", null, "Waypoint");
            point.transform.position = new Vector3(x, 12, 20);
            Trigger(point, 0.5f);
            plane.waypoints.Add(point.transform);
        }

        // Unity has every object of a loaded scene active before the first Awake; the camera comes
        // first here so the scripts that look it up in Awake find it.
        camera.SetActive(true);
        // Children that were not deactivated on their own, such as the spots and most canvas
        // elements, become active with their parent here.
        foreach (var go in new GameObject[] { cam.initialPoint.gameObject, fightManager.gameObject, canvas, referencer.gameObject, focus.gameObject,
            outputCamera.gameObject, quad, renderCam, rain.gameObject, clouds, plane.gameObject })
            go.SetActive(true);
        // The waypoints are activated last, after the plane that holds their list.
        foreach (var point in plane.waypoints) point.gameObject.SetActive(true);
    }

    /// <summary>
    /// Adds the component on a new child at the parent's origin, so UI elements all sit at that
    /// point.
    /// </summary>
    private static T UI<T>(GameObject parent, string name) where T : Component, new() =>
        Child(parent, name, "Untagged", 0, 0, 0).AddComponent<T>();

    /// <summary>
    /// The four children are created in a fixed order, and the holder itself is returned for the
    /// player holder field.
    /// </summary>
    private static GameObject Holder(GameObject canvas, string name, out Image health, out Image trail, out Image stamina, out Text label)
    {
        var holder = Child(canvas, name, "Untagged", 0, 0, 0);
        health = UI<Image>(holder, "Health");
        trail = UI<Image>(holder, "HealthTrail");
        stamina = UI<Image>(holder, "Stamina");
        label = UI<Text>(holder, "Name");
        return holder;
    }

    /// <summary>
    /// The returned EventTrigger is what Program fires PointerDown and PointerUp on. When an icon
    /// is asked for, it is the button's first child.
    /// </summary>
    private static EventTrigger Button(GameObject canvas, string name, bool icon = false)
    {
        var button = Child(canvas, name, "Untagged", 0, 0, 0);
        button.AddComponent<Image>();
        if (icon) UI<Image>(button, "Icon");
        return button.AddComponent<EventTrigger>();
    }
}
