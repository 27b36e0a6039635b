/*
 * Drives the fight scene end to end, one fact per behaviour, through the static helpers of World.
 * Each test first calls Boot, ToLewato or Engine.Reset. It then acts through UI buttons, stats,
 * input or direct calls, advances frames with Step, Run or RunUntil, and asserts on the managers,
 * the UI and the save. Fight, UI, Player and Bot are shared static state that each test reads
 * after its own start. Frame counts are written as multiples of 60 a second, and most RunUntil
 * results are asserted, so a condition that is never reached fails the test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static World;
using Object = UnityEngine.Object;

/// <summary>What the fight scene does, one test each, through the example's scene and content.</summary>
public class FightSceneTests
{
    /// <summary>
    /// Booting for a player gives a fixed start. The first fighter stands at x = -2 and the second
    /// at x = 2, on the layer numbered PlayerNumber.Second. The names of the first two wrestlers
    /// are shown, and the first item slot shows its icon as the button's first child.
    /// </summary>
    [Fact]
    public void StartFight_SpawnsBothWrestlersWithTheirComponentsAndPresetsTheUI()
    {
        Boot(PlayerMode.Player);
        Assert.NotNull(Player.GetComponent<PlayerAttack>());
        Assert.Equal(PlayerNumber.First, Player.playerNumber);
        Assert.NotNull(Fight.secondPlayer.GetComponent<AIState>());
        Assert.Equal(new Vector3(-2, 0, 0), Fight.firstPlayer.transform.position);
        Assert.Equal(new Vector3(2, 0, 0), Fight.secondPlayer.transform.position);
        Assert.Equal((int)PlayerNumber.Second, Fight.secondPlayer.layer);
        Assert.Equal("Berto", UI.firstPlayerName.text);
        Assert.Equal("Dodong", UI.secondPlayerName.text);
        Assert.Equal(2, UI.forwardButton.triggers.Count);
        Assert.Equal("Energy Drink", UI.firstItemButton.transform.GetChild(0).GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void RoundIntro_CallsOutThenStartsTheTimer_AndTimeoutEndsTheRound()
    {
        // With matchTime 3 the timer reads 3 at once and keeps reading it through all three
        // call-outs, so the clock starts only when the first fighter reaches Lewato. 65 frames
        // later, just over a second, it reads 2, and running out ends the round as
        // WinType.Timeout.
        Boot(PlayerMode.Ai, s => s.matchTime = 3);
        Assert.Equal("3", UI.timer.text);
        Assert.True(RunUntil(() => Fight.firstFightState == WrestlerState.Lewato));
        Assert.Equal(new[] { "Round 1", "Ready", "Fight!" }, CallOuts);
        Assert.Equal("3", UI.timer.text);
        Run(65);
        Assert.Equal("2", UI.timer.text);
        Assert.True(RunUntil(() => CallOuts.Contains("Time Out")));
        Assert.Equal(WinType.Timeout, Fight.winType);
    }

    [Fact]
    public void PlayerMovement_ButtonsAndAxisMoveOnTheLane_SpendingStaminaAndRegainingIt()
    {
        // Stamina is compared with 30, the amount the energy drink restores in the item test.
        // Thirty held frames of forward move the fighter more than 0.2 units and spend some
        // stamina, and thirty frames after Release give some back. The z check keeps movement on
        // one lane along x.
        ToLewato();
        float x = Fight.firstPlayer.transform.position.x;
        Press(UI.forwardButton);
        Run(30);
        float forward = Fight.firstPlayer.transform.position.x;
        float stamina = Player.currentStats.stamina;
        Assert.True(forward > x + 0.2f);
        Assert.True(stamina < 30);
        Release(UI.forwardButton);
        Run(30);
        Assert.True(Player.currentStats.stamina > stamina);
        Input.SetAxis("Horizontal", -1);
        Run(30);
        Input.SetAxis("Horizontal", 0);
        Assert.True(Fight.firstPlayer.transform.position.x < forward - 0.2f);
        Assert.Equal(0, Fight.firstPlayer.transform.position.z);
    }

    [Fact]
    public void PlayerAttacks_LightPunchesAlternate_TheDodgeButtonDodges_AndEachMovePaysItsStamina()
    {
        // After each move, 35 frames pass so that move has ended before the next press. The costs
        // traced are 1.1 for a light punch, 3 for the uppercut on the second button and 0.7 for
        // the dodge on the fourth. Consecutive light punches switch from Right to Left.
        ToLewato();
        float stamina = Player.currentStats.stamina;
        Press(UI.firstButton);
        Assert.Equal(stamina - 1.1f, Player.currentStats.stamina, 3);
        Assert.Equal(DirectionType.Right, Player.attackDirection);
        Assert.Equal(WrestlerAction.Attack, Player.currentAction);
        Run(35);
        Press(UI.firstButton);
        Assert.Equal(DirectionType.Left, Player.attackDirection);
        Run(35);
        stamina = Player.currentStats.stamina;
        Press(UI.secondButton);
        Assert.Equal(stamina - 3, Player.currentStats.stamina, 3);
        Assert.True(Fight.firstPlayer.GetComponent<Animator>().GetBool("Uppercut"));
        Run(35);
        stamina = Player.currentStats.stamina;
        Press(UI.fourthButton);
        Assert.Equal((stamina - 0.7f, WrestlerAction.Dodge), (Player.currentStats.stamina, Player.currentAction));
    }

    [Fact]
    public void Hits_NeutralBlocks_AnAttackingOrStunnedFighterTakesDamage_AndZeroHealthIsAKnockout()
    {
        ToLewato(select: s => s.rounds = 1);
        // At 1.4 units the bot is in reach and attacks. The idle player is neutral and blocks,
        // which shows as Dodge with health still at 100.
        Place(1.4f);
        Assert.True(RunUntil(() => Player.currentAction == WrestlerAction.Dodge, 600));
        Assert.Equal(100, Player.currentStats.health);

        // A stunned bot cannot block, so one light punch takes its health from 100 to 92, the 8
        // damage the fist reports in CombatRuleTests.
        Fight.secondPlayer.GetComponent<AIState>().Stun(5);
        Run(40);
        Place(1.4f);
        Press(UI.firstButton);
        Run(5);
        Assert.Equal(92, Bot.currentStats.health);

        Run(40);
        // With health 5, the next 8-damage punch is a knockout. Three frames later time runs at
        // 0.13. With rounds set to 1 the scene then leaves, and one win and one knockout are
        // saved.
        Bot.currentStats.health = 5;
        Press(UI.firstButton);
        Assert.True(RunUntil(() => Bot.dead, 30));
        Assert.Equal(PlayerNumber.First, Fight.winner);
        Assert.Equal(WinType.Knockout, Fight.winType);
        Run(3);
        Assert.Equal(0.13f, Time.timeScale);
        Assert.True(RunUntil(() => CallOuts.Contains("KO")));
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name != Content.FightSceneName, 60 * 30));
        Assert.Equal((1, 1), (SaveManager.Instance.SaveData.progress.wins, SaveManager.Instance.SaveData.progress.knockouts));
    }

    [Fact]
    public void AIOpponent_ClosesInAttacksInBurstsAndBacksOff_ThenGrabsAtLowHealthAndSmashes()
    {
        ToLewato();
        var visited = new HashSet<string>();
        // closest and leastStamina are running minima: Clamp(value, 0, current) keeps the lower of
        // the new value and the current minimum, floored at 0.
        float closest = Distance, leastStamina = Bot.currentStats.stamina;
        for (int i = 0; i < 60 * 12; i++)
        {
            Step();
            visited.Add(Bot.stateMachine.currentStateName);
            closest = Mathf.Clamp(Distance, 0, closest);
            leastStamina = Mathf.Clamp(Bot.currentStats.stamina, 0, leastStamina);
        }
        // Over twelve seconds the bot has to pass through Idle, Chase, Attack and Retreat, come
        // closer than Content.AttackDistance and drop below 28 stamina.
        Assert.Subset(visited, new HashSet<string> { "Idle", "Chase", "Attack", "Retreat" });
        Assert.True(closest < Content.AttackDistance);
        Assert.True(leastStamina < 28);

        // A retreat cut short by a standby leaves no RetreatEnd behind for the next one.
        Assert.True(RunUntil(() => Bot.stateMachine.currentStateName == "Retreat", 60 * 10));
        Fight.secondFightState = WrestlerState.Standby;
        Run(60 * 4);
        Assert.False(Bot.stateMachine.GetBool("RetreatEnd"));
        Fight.secondFightState = WrestlerState.Lewato;

        // At half health the bot starts a grab on its own. The second player's smashes lower the
        // bar by 0.01 each, so two seconds into Smash the bar is below 0.45, down from its start
        // at 0.5.
        Bot.currentStats.health = 50;
        Assert.True(RunUntil(() => Fight.roffoInitiator == PlayerNumber.Second, 60 * 40));
        Assert.True(RunUntil(() => Fight.roffoMode == RoffoMode.Smash && Fight.secondFightState == WrestlerState.Roffo, 60 * 30));
        Run(120);
        Assert.True(UI.resistanceBar.fillAmount < 0.45f);
    }

    [Fact]
    public void GrabContest_StartsWithinReach_PreparePunchesMoveTheBar_AndMashingWinsTheKnockdown()
    {
        ToLewato();
        // 1.6 units is inside the reach of 2 that IsRoffoValid checks. The grab button therefore
        // makes the first player the initiator at once, while the bot waits in Standby until the
        // contest opens with the bar at half.
        Place(1.6f);
        Press(UI.thirdButton);
        Assert.Equal(PlayerNumber.First, Fight.roffoInitiator);
        Assert.Equal(WrestlerState.Roffo, Fight.firstFightState);
        Assert.Equal(WrestlerState.Standby, Fight.secondFightState);
        Assert.True(RunUntil(() => UI.resistanceHolder.activeSelf && Fight.secondFightState == WrestlerState.Roffo, 600));
        Assert.Equal(0.5f, UI.resistanceBar.fillAmount);
        Assert.True(RunUntil(() => Fight.roffoMode == RoffoMode.Smash && Fight.firstFightState == WrestlerState.Roffo, 60 * 20));
        // Forty presses, four frames apart, mash the smash. Each smash by the first player raises
        // the bar by 0.01, enough to outpace the bot and pass 0.6, and the round then ends as the
        // first player's knockdown.
        for (int i = 0; i < 40; i++)
        {
            Press(UI.thirdButton);
            Run(4);
        }
        Assert.True(UI.resistanceBar.fillAmount > 0.6f);
        Assert.True(RunUntil(() => Fight.winType == WinType.Knockdown, 60 * 15));
        Assert.Equal(PlayerNumber.First, Fight.winner);
    }

    [Fact]
    public void Items_OwnedItemsGetIcons_AndUsingOneSpendsItAndTakesEffect()
    {
        // Item ids 0 and 3 fill the two slots. From stamina 4 the first item refills to 30 and
        // leaves a count of 1 in the save, and the second stuns the bot within two frames.
        ToLewato(item1: 0, item2: 3);
        Assert.Equal("Pepper Spray", UI.secondItemButton.transform.GetChild(0).GetComponent<Image>().sprite.name);
        Player.currentStats.stamina = 4;
        Press(UI.firstItemButton);
        Assert.Equal(30, Player.currentStats.stamina);
        Assert.Equal(1, SaveManager.Instance.SaveData.properties.items[0]);
        Press(UI.secondItemButton);
        Run(2);
        Assert.Equal(WrestlerAction.Stunned, Bot.currentAction);
    }

    [Fact]
    public void MatchEnd_SavesTheWinRewardAndUnlock_GoesToTheNextOpponent_AndTheNextRunLoadsIt()
    {
        // The round is a single one of four seconds with the bot at half health, so it ends on
        // time with the player ahead. The scene moves to VersusScreen with the next opponent and
        // the camera's render texture is released. The file on disk already holds the win, 100
        // money and the second wrestler unlocked.
        ToLewato(select: s => { s.rounds = 1; s.matchTime = 4; });
        var renderTexture = Camera.main.targetTexture;
        Bot.currentStats.health = 50;
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name != Content.FightSceneName, 60 * 30));
        Assert.Equal("VersusScreen", SceneManager.GetActiveScene().name);
        Assert.Equal(1, SelectionManager.Instance.opponentIndex);
        Assert.True(renderTexture.released);

        var saved = Serializer.Load<SaveData>(SaveManager.Instance.FileName);
        Assert.Equal(1, saved.progress.wins);
        Assert.Equal(100, saved.properties.money);
        Assert.False(saved.properties.wrestlerData[1].locked);

        // Winning the next match too finishes the run. Money gains a second 100, then 500 for
        // completing and 250 for the streak, and the scene returns to MainMenu. Loading the fight
        // afterwards counts matches from 1 again.
        SceneManager.LoadScene(Content.FightSceneName);
        Step();
        Bot.currentStats.health = 50;
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name != Content.FightSceneName, 60 * 30));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(100 + 100 + 500 + 250, SaveManager.Instance.SaveData.properties.money);
        SceneManager.LoadScene(Content.FightSceneName);
        Step();
        Assert.Equal(1, Fight.matches);

        // Booting from SaveDir reads both wins back from disk.
        Boot(PlayerMode.Player, saveDir: SaveDir);
        Assert.Equal(2, SaveManager.Instance.SaveData.progress.wins);
    }

    [Fact]
    public void Pause_StopsTimerAndMusic_ResumeRestartsThem_QuitGoesToTheMainMenu()
    {
        ToLewato();
        // Pausing pauses the music and holds the timer text over 120 frames. After resuming, 70
        // frames are enough for the text to change and the music plays again.
        UI.Pause(true);
        string timer = UI.timer.text;
        Assert.True(UI.pauseHolder.activeSelf);
        Assert.True(SoundManager.Instance.bgmSource.isPaused);
        Run(120);
        Assert.Equal(timer, UI.timer.text);
        UI.Pause(false);
        Run(70);
        Assert.NotEqual(timer, UI.timer.text);
        Assert.True(SoundManager.Instance.bgmSource.isPlaying);
        UI.Quit();
        Run(2);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Tutorial_ShowsLocalizedStepsOneAtATime_AndSkipEndsIt()
    {
        // While a tutorial step is shown the round waits: 60 frames pass without a call-out. Round
        // 1 follows only after EndTutorial, and reloading the fight scene shows the tutorial
        // again.
        Boot(PlayerMode.Player, tutorial: true);
        Run(2);
        Assert.True(UI.tutorialHolder.activeSelf);
        Assert.Equal("Welcome", UI.tutorialTitle.text);
        UI.NextTutorial();
        Run(2);
        Assert.Equal("Moving", UI.tutorialTitle.text);
        Assert.Equal(Content.Texts[58], UI.tutorialDescription.text);
        Run(60);
        Assert.Empty(CallOuts);
        UI.EndTutorial();
        Assert.False(UI.tutorialHolder.activeSelf);
        Assert.True(RunUntil(() => CallOuts.Contains("Round 1"), 120));
        UI.Quit();
        Run(2);
        SceneManager.LoadScene(Content.FightSceneName);
        Run(2);
        Assert.True(UI.tutorialHolder.activeSelf);
    }

    [Fact]
    public void HUD_BarsFollowTheStats_BloodFrameShowsUnderHalfAndFades_GrabButtonDimsOutOfReach()
    {
        // The grab button image has alpha 0.2 out of reach and 1 at 1.5 units. At health 40 of 100
        // the health bar fills to 0.4 and the blood frame shows at alpha 0.5. With health back at
        // 100, the frame fades below 0.2 within 100 frames.
        ToLewato();
        Assert.Equal(0.2f, UI.thirdButtonImage.color.a);
        Place(1.5f);
        Step();
        Assert.Equal(1f, UI.thirdButtonImage.color.a);
        Player.currentStats.health = 40;
        Step();
        Assert.Equal(0.4f, UI.firstPlayerHealth.fillAmount, 3);
        Assert.Equal(0.5f, UI.bloodFrame.color.a);
        Player.currentStats.health = 100;
        Run(100);
        Assert.True(UI.bloodFrame.color.a < 0.2f);
    }

    [Fact]
    public void CameraAndScreen_CameraFliesInAndFollows_RenderTextureAndEffectsAreSet()
    {
        // After eight seconds the camera's fly-in is over. The focus point is the exact midpoint
        // of the fighters, and the camera sits at height 2 and 6 units behind it.
        Boot(PlayerMode.Player);
        var cam = Camera.main;
        Run(60 * 8);
        var focus = Object.FindObjectOfType<FocusTargetGroup>().transform.position;
        Assert.Equal(Vector3.Lerp(Fight.firstPlayer.transform.position, Fight.secondPlayer.transform.position, 0.5f), focus);
        Assert.Equal(new Vector3(focus.x, 2, -6), cam.transform.position);
        cam.GetComponent<GameCam>().Shake();
        Assert.NotEqual(Vector3.zero, cam.GetComponent<CameraShake>().offset);
        Assert.Equal(1280, cam.targetTexture.width);
        Assert.Equal(1f, Object.FindObjectOfType<FrameResolutionTimer>().scale);
        Assert.Same(cam.targetTexture, Object.FindObjectOfType<RenderCam>().outputTarget.material.GetTexture("_MainTex"));
        Assert.Equal(10f, Object.FindObjectOfType<BackgroundScaler>().transform.localScale.y);
        Assert.NotNull(Object.FindObjectOfType<QualityEffects>());
        Assert.NotEqual(0f, Object.FindObjectOfType<ScrollingTexture>().rend.sharedMaterial.GetTextureOffset("_MainTex").y);
    }

    [Fact]
    public void AnimationEvents_IntroShowsTheMilkUntilTheFight_KnockdownTurnsPhysicsOff()
    {
        // The milk bottle is shown 80 frames into the intro and hidden once the fight starts.
        // Setting Kneel turns the character controller off within 40 frames.
        Boot(PlayerMode.Player);
        var events = Fight.firstPlayer.GetComponent<AnimationEventHandler>();
        Run(80);
        Assert.True(events.bottle.activeSelf);
        RunUntil(() => Fight.firstFightState == WrestlerState.Lewato);
        Assert.False(events.bottle.activeSelf);
        Fight.firstPlayer.GetComponent<Animator>().SetBool("Kneel", true);
        Run(40);
        Assert.False(events.controller.enabled);
    }

    [Fact]
    public void IK_LooksAtTheOpponentsHeadInLewato_AndPinsHandsInAGrab()
    {
        // In Lewato the bot looks at the first fighter's HeadPoint. After a grab at 1.6 units, the
        // bot's left hand is pinned at full weight to the first fighter's LeftHandPoint.
        ToLewato();
        Step();
        var botAnimator = Fight.secondPlayer.GetComponent<Animator>();
        Assert.Equal(SceneUtils.GetTransformByTag(Fight.firstPlayer.transform, "HeadPoint").position, botAnimator.lookAtPosition);
        Assert.True(Fight.firstPlayer.GetComponent<Animator>().lookAtWeight > 0);
        Place(1.6f);
        Press(UI.thirdButton);
        Run(3);
        Assert.Equal(1f, botAnimator.GetIKPositionWeight(AvatarIKGoal.LeftHand));
        Assert.Equal(SceneUtils.GetTransformByTag(Fight.firstPlayer.transform, "LeftHandPoint").position, botAnimator.GetIKPosition(AvatarIKGoal.LeftHand));
    }

    [Fact]
    public void Airplane_FliesItsWaypoints_WaitsAtTheSuspendPoint_AndStartsOver()
    {
        // The plane halts with suspend set at suspendPoint. It then flies on until its index
        // equals waypoints.Count, one past the last waypoint, and starts over at index 0, exactly
        // on the first waypoint.
        Boot(PlayerMode.Player);
        var plane = Object.FindObjectOfType<Airplane>();
        Assert.True(RunUntil(() => plane.suspend, 60 * 20));
        Assert.Equal(plane.suspendPoint, plane.currentWaypoint);
        Assert.True(RunUntil(() => plane.currentWaypoint == plane.waypoints.Count, 60 * 30));
        Assert.True(RunUntil(() => plane.currentWaypoint == 0, 60 * 10));
        Assert.Equal(plane.waypoints[0].position, plane.transform.position);
    }

    [Fact]
    public void Localization_PauseMenuLabelsFillFromTheConfiguredLanguage()
    {
        ToLewato();
        UI.Pause(true);
        Assert.Equal(new[] { "Paused", "Resume", "Quit" }, UI.pauseHolder.GetComponentsInChildren<Text>().Select(t => t.text));
    }

    [Fact]
    public void Database_LooksUpEachKindOfContent()
    {
        // Wrestlers, items, titles, stages, particles and modes are looked up by id, and sounds
        // and background pieces by name. Mode 2 is the one online mode, leaving 0 and 1 as the
        // offline ones.
        Boot();
        var db = Database.Instance;
        Assert.Equal("Dodong", db.GetWrestler(1).Name);
        Assert.Equal(5, db.GetItem(5).ID);
        Assert.NotNull(db.GetTitle(0));
        Assert.NotNull(db.GetStage(0));
        Assert.Equal("Milk", db.GetParticle(4).name);
        Assert.IsType<OnlineMode>(db.GetGameMode(2));
        Assert.Equal(new[] { 0, 1 }, db.GetOfflineGameModes().Select(m => m.ID));
        Assert.Equal("punch", db.GetSoundEffect("punch").name);
        Assert.Equal("Bgm3", db.GetBackgroundPiece("Bgm3").name);
    }

    [Fact]
    public void SaveAndLoad_ProgressPersistsBetweenRuns()
    {
        // The money written by Save is what the next boot from SaveDir loads.
        Boot();
        SaveManager.Instance.SaveData.properties.money = 77;
        SaveManager.Instance.Save();
        Boot(saveDir: SaveDir);
        Assert.Equal(77, SaveManager.Instance.SaveData.properties.money);
    }

    [Fact]
    public void Sound_MusicPlaysAndCallOutsAndClicksPlayTheirEffects()
    {
        // Bgm2 plays from the start. Within 40 frames the intro's call-out plays its effect, and a
        // UI click then plays the click effect last.
        Boot(PlayerMode.Player);
        Assert.Equal("Bgm2", SoundManager.Instance.bgmSource.clip.name);
        Assert.True(SoundManager.Instance.bgmSource.isPlaying);
        Run(40);
        Assert.Equal("daan", SoundManager.Instance.sfxSource.oneShots.Last().name);
        Object.FindObjectOfType<UIClick>().Click();
        Assert.Equal("click", SoundManager.Instance.sfxSource.oneShots.Last().name);
    }

    [Fact]
    public void AnimationTest_KeysSetTheTriggersTheyName()
    {
        // Engine.Reset leaves an empty world holding only this object, so one Engine.Step reads
        // both held keys. Together they set Uppercut, LeftPunch and PunchHitHeavy but not
        // LightPunch.
        Engine.Reset();
        var go = new GameObject("Wrestler");
        var animator = go.AddComponent<Animator>();
        go.AddComponent<AnimationTest>();
        Input.PressKey(KeyCode.N);
        Input.PressKey(KeyCode.X);
        Engine.Step();
        Assert.True(animator.GetBool("Uppercut") && animator.GetBool("LeftPunch") && animator.GetBool("PunchHitHeavy"));
        Assert.False(animator.GetBool("LightPunch"));
    }

    /// <summary>
    /// A temporary singleton whose hooks do nothing, so the test sees only what SingletonTemp
    /// itself does with Instance.
    /// </summary>
    private class TempManager : SingletonTemp<TempManager>
    {
        protected override void UponAwake() { }
        protected override void UponDestroy() { }
    }

    [Fact]
    public void Singletons_SurviveSceneLoadsWithDuplicatesDestroyed_WhileTemporaryOnesDoNot()
    {
        Boot();
        var fight = Fight;
        new GameObject("Temp").AddComponent<TempManager>();
        Assert.NotNull(TempManager.Instance);
        // After the fight scene reloads, the same FightManager is still alive, while the temporary
        // singleton's Instance is gone.
        SceneManager.LoadScene(Content.FightSceneName);
        Run(2);
        Assert.Same(fight, Fight);
        Assert.True(fight);
        Assert.True(TempManager.Instance == null);

        // Later duplicates are destroyed too, and a duplicate doesn't run its own set-up.
        var duplicate = new GameObject("FightManager").AddComponent<FightManager>();
        var save = new GameObject("SaveManager").AddComponent<SaveManager>();
        Run(1);
        // duplicate || save uses the engine Object's truth test, so it is false only when both
        // objects have been destroyed.
        Assert.False(duplicate || save);
        Assert.Null(save.SaveData);
    }
}
