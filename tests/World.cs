/*
 * Drives a fight scene frame by frame for tests. Boot resets the engine and six singleton types by
 * reflection, points persistent data at a save folder, seeds the random generator, boots content
 * and loads the fight scene. Step advances one engine frame and logs new announcer text into
 * CallOuts; Run, RunUntil and ToLewato are built on Step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The example's game world, booted fresh for a test: engine, singletons and save folder.</summary>
public static class World
{
    /// <summary>
    /// Set by Boot to a fresh temp folder unless a folder is passed in; passing SaveDir back to
    /// Boot keeps the same folder.
    /// </summary>
    public static string SaveDir;
    /// <summary>
    /// Announcer texts in the order seen, with back-to-back repeats dropped; cleared on each Boot
    /// before the scene loads.
    /// </summary>
    public static readonly List<string> CallOuts = new List<string>();

    public static void Boot(PlayerMode first = PlayerMode.Ai, Action<SelectionManager> select = null, bool tutorial = false,
        int item1 = 0, int item2 = 1, string saveDir = null, int seed = 1)
    {
        Engine.Reset();
        foreach (var type in new[] { typeof(Database), typeof(SaveManager), typeof(SoundManager), typeof(SelectionManager), typeof(PoolManager), typeof(FightManager) })
        {
            var singleton = typeof(SingletonBase<>).MakeGenericType(type);
            // Nulls the static instance and clears the quit flag of SingletonBase<T> for each
            // listed type.
            singleton.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            singleton.GetField("applicationQuit", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        }
        SaveDir = saveDir ?? Directory.CreateTempSubdirectory("fight").FullName;
        Application.persistentDataPath = SaveDir;
        UnityEngine.Random.InitState(seed);
        Content.tutorial = tutorial;
        Content.Boot(first, item1, item2);
        // Runs after Content.Boot and before the scene loads, so selections are in place for the
        // fight.
        select?.Invoke(SelectionManager.Instance);
        CallOuts.Clear();
        SceneManager.LoadScene(Content.FightSceneName);
        Step();
    }

    public static FightManager Fight => FightManager.Instance;
    public static FightUIManager UI => Object.FindObjectOfType<FightUIManager>();
    public static PlayerInfo Player => Fight.firstPlayer.GetComponent<PlayerInfo>();
    public static AIBrain Bot => Fight.secondPlayer.GetComponent<AIBrain>();
    public static float Distance => Vector3.Distance(Fight.firstPlayer.transform.position, Fight.secondPlayer.transform.position);

    public static void Step()
    {
        Engine.Step();
        var ui = UI;
        // Logs only non-empty text that differs from the last entry: "A","A","B" logs A, B, while
        // "A","B","A" logs all three.
        if (ui != null && ui.announcer.text != "" && (CallOuts.Count == 0 || CallOuts[CallOuts.Count - 1] != ui.announcer.text))
            CallOuts.Add(ui.announcer.text);
    }

    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++) Step();
    }

    public static bool RunUntil(Func<bool> done, int maxFrames = 60 * 120)
    {
        // Checks done before each frame; a false result means maxFrames (7200 by default) passed
        // without done becoming true.
        for (int i = 0; i < maxFrames && !done(); i++) Step();
        return done();
    }

    /// <summary>Boots and runs to the first exchange (Lewato), the intro's call-outs done.</summary>
    public static void ToLewato(PlayerMode first = PlayerMode.Player, Action<SelectionManager> select = null, int item1 = 0, int item2 = 1)
    {
        Boot(first, select, item1: item1, item2: item2);
        RunUntil(() => Fight.firstFightState == WrestlerState.Lewato);
        Step();
    }

    public static void Press(EventTrigger button) => button.Fire(EventTriggerType.PointerDown);
    public static void Release(EventTrigger button) => button.Fire(EventTriggerType.PointerUp);

    /// <summary>Puts the fighters at that distance, the player where the first spot is.</summary>
    public static void Place(float distance)
    {
        // Moves only the second fighter, along x; a negative distance puts it to the first
        // fighter's left.
        Fight.secondPlayer.transform.position = Fight.firstPlayer.transform.position + new Vector3(distance, 0, 0);
    }

    /// <summary>
    /// Looks the method up by name among public and non-public instance methods; an unknown name
    /// leaves GetMethod null, so Invoke throws.
    /// </summary>
    public static object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
}
