// The host's part, as Unity would do it: boots the game's objects, loads the Fight scene, runs the
// player loop one frame at a time, feeds the player's input (commands from standard input) and
// prints what the screen would show. Every figure printed is read off the game's own objects.
//   dotnet run --project examples/FightScene -- ai|player|animtest [--tutorial] [--seed N] [--items A,B]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the game from the command line without Unity. It reads the mode, seed, tutorial flag and
/// items, boots Content, loads the Fight scene and steps Engine one frame at a time. In player mode
/// each line of standard input is one command; after input ends, or from the start in ai mode,
/// frames run until the Fight scene is left or FrameCap is hit. The save's tallies are then
/// printed. ScreenPrinter is called after every frame step and prints only what changed, while
/// animtest steps a lone wrestler once per key line.
/// </summary>
public static class Program
{
    /// <summary>
    /// 60 × 60 × 20 is 72,000 frames, twenty minutes at sixty frames a second.
    /// </summary>
    private const int FrameCap = 60 * 60 * 20;

    public static int Main(string[] args)
    {
        // Any argument not starting with "--" counts, including an option's value such as the N of
        // --seed, so the mode has to come before the options.
        string mode = args.FirstOrDefault(a => !a.StartsWith("--")) ?? "ai";
        int seedAt = Array.IndexOf(args, "--seed");
        // The seed defaults to 1 and is set before animtest as well.
        UnityEngine.Random.InitState(seedAt >= 0 ? int.Parse(args[seedAt + 1]) : 1);
        if (mode == "animtest") return AnimTest();
        if (mode != "ai" && mode != "player")
        {
            Console.Error.WriteLine("usage: FightScene ai|player|animtest [--tutorial] [--seed N] [--items A,B]");
            return 2;
        }

        Content.tutorial = args.Contains("--tutorial");
        int itemsAt = Array.IndexOf(args, "--items");
        // The items default to 0 and 1, and only the first two values are read.
        var items = itemsAt >= 0 ? args[itemsAt + 1].Split(',').Select(int.Parse).ToArray() : new[] { 0, 1 };
        // Boot must come before LoadScene, because it registers the scene builder.
        Content.Boot(mode == "player" ? PlayerMode.Player : PlayerMode.Ai, items[0], items[1]);
        // This also logs the load that ends the fight, after which InFight is false.
        SceneManager.sceneLoaded += s => Console.WriteLine($"[scene] {s.name} loaded");
        var screen = new ScreenPrinter();
        SceneManager.LoadScene(Content.FightSceneName);
        // One frame is stepped so the scene is running before the first command is read.
        Frame(screen);

        if (mode == "player")
        {
            string line;
            // Commands other than wait do not step frames; time moves only through wait.
            while ((line = Console.ReadLine()) != null && InFight())
                Command(line.Trim(), screen);
        }
        // The loop stops on whichever comes first: leaving the Fight scene or reaching FrameCap.
        for (int i = 0; i < FrameCap && InFight(); i++) Frame(screen);

        Console.WriteLine($"[end] scene {SceneManager.GetActiveScene().name} after {Engine.frameCount} frames");
        var progress = SaveManager.Instance.SaveData.progress;
        Console.WriteLine($"[save] wins {progress.wins} losses {progress.losses} draws {progress.draws} knockouts {progress.knockouts}/{progress.knockoutsReceived} " +
            $"knockdowns {progress.knockdowns}/{progress.knockdownsReceived} championships {progress.championshipWins}/{progress.championships} " +
            $"money {SaveManager.Instance.SaveData.properties.money}");
        return 0;
    }

    private static bool InFight() => SceneManager.GetActiveScene().name == Content.FightSceneName;

    /// <summary>
    /// When status is true, the printer writes the status line even within the same second.
    /// </summary>
    private static void Frame(ScreenPrinter screen, bool status = false)
    {
        Engine.Step();
        screen.Print(status);
    }

    /// <summary>
    /// Each entry looks the button up on the FightUIManager it is given, so Command can pass in the
    /// one found in the current scene.
    /// </summary>
    private static readonly Dictionary<string, Func<FightUIManager, EventTrigger>> Buttons = new Dictionary<string, Func<FightUIManager, EventTrigger>>
    {
        ["forward"] = ui => ui.forwardButton, ["back"] = ui => ui.backButton, ["punch"] = ui => ui.firstButton,
        ["uppercut"] = ui => ui.secondButton, ["grab"] = ui => ui.thirdButton, ["dodge"] = ui => ui.fourthButton,
        ["item1"] = ui => ui.firstItemButton, ["item2"] = ui => ui.secondItemButton,
    };

    /// <summary>One command: the touch buttons, the keyboard, the pause menu and tutorial buttons.</summary>
    private static void Command(string line, ScreenPrinter screen)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with "#" are skipped without being echoed.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        Console.WriteLine($"> {line}");
        var ui = UnityEngine.Object.FindObjectOfType<FightUIManager>();
        string arg = words.Length > 1 ? words[1].ToLowerInvariant() : "";
        switch (words[0].ToLowerInvariant())
        {
            case "wait":
                // Waiting for n frames forces the status line on the last one, so "wait 1" always
                // prints a status line. The wait stops early if the fight scene is left.
                for (int i = 0, n = int.Parse(arg); i < n && InFight(); i++) Frame(screen, status: i == n - 1);
                break;
            case "press":
            case "release":
            case "tap":
                if (!Buttons.TryGetValue(arg, out var button)) { Console.WriteLine($"  no button {arg}"); break; }
                // A tap fires both PointerDown and PointerUp with no frame between them; press
                // fires only down and release only up.
                if (words[0] != "release") button(ui).Fire(EventTriggerType.PointerDown);
                if (words[0] != "press") button(ui).Fire(EventTriggerType.PointerUp);
                break;
            case "key":
                // The key name is matched without regard to case.
                Input.PressKey(Enum.Parse<KeyCode>(words[1], true));
                break;
            case "axis":
                // The invariant culture makes "0.5" parse the same in every locale.
                Input.SetAxis("Horizontal", float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "pause":
            case "resume":
                // The pause button is clicked first, then the menu is opened or closed, with true
                // for pause and false for resume.
                UnityEngine.Object.FindObjectOfType<UIClick>().Click();
                ui.Pause(words[0] == "pause");
                break;
            case "quit":
                UnityEngine.Object.FindObjectOfType<UIClick>().Click();
                ui.Quit();
                break;
            case "next":
                ui.NextTutorial();
                break;
            case "skip":
                ui.EndTutorial();
                break;
            default:
                Console.WriteLine($"  unknown command {words[0]}");
                break;
        }
    }

    /// <summary>The animation test scene: a wrestler with AnimationTest, keys from standard input.</summary>
    private static int AnimTest()
    {
        var wrestler = new GameObject("Wrestler");
        wrestler.AddComponent<Animator>().runtimeAnimatorController = Content.BodyController();
        wrestler.AddComponent<AnimationTest>();
        Animator.triggerSet += (animator, trigger) => Console.WriteLine($"  trigger {trigger}");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            Console.WriteLine($"> key {line}");
            // An unknown key is reported, but a frame is still stepped.
            if (Enum.TryParse<KeyCode>(line, true, out var key)) Input.PressKey(key);
            else Console.WriteLine($"  no key {line}");
            Engine.Step();
        }
        return 0;
    }
}

/// <summary>Prints what changed on the screen since the last frame, and a status line each second and after a wait.</summary>
public class ScreenPrinter
{
    /// <summary>
    /// Holds the last value shown for each key, so unchanged values are not printed again.
    /// </summary>
    private readonly Dictionary<string, string> shown = new Dictionary<string, string>();
    /// <summary>
    /// Starting at -1 makes the first call print a status line.
    /// </summary>
    private int lastSecond = -1;

    private void Show(string key, string value, string format)
    {
        if (shown.TryGetValue(key, out var old) && old == value) return;
        shown[key] = value;
        // An empty value is recorded but not printed, so a tutorial or menu that hides and later
        // reappears with the same text is printed again.
        if (!string.IsNullOrEmpty(value)) Console.WriteLine(string.Format(format, value));
    }

    public void Print(bool status = false)
    {
        var ui = UnityEngine.Object.FindObjectOfType<FightUIManager>();
        var fight = FightManager.Instance;
        // Nothing is printed until the UI and both fighters exist.
        if (ui == null || fight == null || !fight.firstPlayer || !fight.secondPlayer) return;
        string at = $"{Time.time,6:F2}s";
        Show("announce", ui.announcer.text, $"[{at}] CALL-OUT: {{0}}");
        Show("tutorial", ui.tutorialHolder.activeSelf ? $"{ui.tutorialTitle.text}: {ui.tutorialDescription.text}" : "", $"[{at}] TUTORIAL {{0}}");
        Show("pause", ui.pauseHolder.activeSelf ? string.Join(" / ", ui.pauseHolder.GetComponentsInChildren<Text>().Select(t => t.text)) : "", $"[{at}] PAUSE MENU {{0}}");
        Show("items", $"{Icon(ui.firstItemButton)} | {Icon(ui.secondItemButton)}", $"[{at}] ITEM BUTTONS {{0}}");
        var music = SoundManager.Instance.bgmSource;
        Show("music", $"{music.clip?.name} {(music.isPlaying ? "playing" : music.isPaused ? "paused" : "stopped")} pitch {music.pitch:F2}", $"[{at}] MUSIC {{0}}");
        Show("aura1", Aura(fight.firstPlayer), $"[{at}] P1 AURA {{0}}");
        Show("aura2", Aura(fight.secondPlayer), $"[{at}] P2 AURA {{0}}");

        int second = (int)Time.time;
        // The status line is printed once per whole second of Time.time, or when status forces it.
        if (second == lastSecond && !status) return;
        lastSecond = second;
        float distance = Vector3.Distance(fight.firstPlayer.transform.position, fight.secondPlayer.transform.position);
        string bar = ui.resistanceHolder.activeSelf ? ui.resistanceBar.fillAmount.ToString("F3") : "-";
        Console.WriteLine($"[{at}] timer {ui.timer.text,2} | P1 {Fighter(fight.firstPlayer, ui.firstPlayerHealth, ui.firstPlayerHealthTrail, ui.firstPlayerStamina, fight.firstFightState)}" +
            $" | P2 {Fighter(fight.secondPlayer, ui.secondPlayerHealth, ui.secondPlayerHealthTrail, ui.secondPlayerStamina, fight.secondFightState)}" +
            $" | dist {distance:F2} | grab bar {bar} | grab button a={ui.thirdButtonImage?.color.a:F1} | blood a={ui.bloodFrame.color.a:F2} | score {fight.firstPlayerPoints}-{fight.secondPlayerPoints}");
    }

    private static string Icon(EventTrigger button)
    {
        // Child 0 is the Icon image added by Content's Button; "(none)" is printed when it is
        // disabled or has no sprite.
        var icon = button.transform.GetChild(0).GetComponent<Image>();
        return icon.enabled && icon.sprite != null ? icon.sprite.name : "(none)";
    }

    private static string Aura(GameObject fighter) =>
        SceneUtils.GetTransformByTag(fighter.transform, "PlayerModel").GetComponent<SkinnedMeshRenderer>().material.GetColor("_RimColor").ToString();

    private static string Fighter(GameObject fighter, Image health, Image trail, Image stamina, WrestlerState state)
    {
        var info = fighter.GetComponent<PlayerInfo>();
        var brain = fighter.GetComponent<AIBrain>();
        // A fighter with PlayerInfo is read from that component; otherwise its values come from
        // AIBrain.
        WrestlerAction action = info ? info.currentAction : brain.currentAction;
        float speed = info ? info.currentStats.speed : brain.currentStats.speed;
        return $"HP {health.fillAmount:F2} (trail {trail.fillAmount:F2}) ST {stamina.fillAmount:F2} {state}/{action} speed {speed:F1}";
    }
}
