/*
 * Pins the single rules under the fight scene by calling manager, UI, data, combat and item
 * members directly after booting. Tests often set fields such as winner, roffoMode or the bar fill
 * by hand and invoke non-public methods by name through Call. Each class covers one area: round
 * and match scoring, the fight UI's timer and bar, content and save data, hits and attacks, items,
 * and screen settings. Expected values are worked numbers from the game's tuning, such as 1.1
 * stamina per light punch or 0.01 of the bar per smash.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static World;
using Object = UnityEngine.Object;

/// <summary>The rules, branches and error paths that the fight scene rests on.</summary>
public class FightManagerRuleTests
{
    [Fact]
    public void EndRound_ASecondEndWithinMinKoTimeIsADraw_LaterOnesKeepTheWinner()
    {
        ToLewato();
        Fight.EndRound(PlayerNumber.Second, WinType.Knockout);
        Assert.Equal(PlayerNumber.First, Fight.winner);
        // Both ends are reported without a frame between them, so the second falls inside the
        // minimum knockout time and turns the round into a draw.
        Fight.EndRound(PlayerNumber.First, WinType.Knockout);
        Assert.Equal(PlayerNumber.Draw, Fight.winner);
        Assert.True(Fight.draw);

        ToLewato();
        Fight.EndRound(PlayerNumber.Second, WinType.Timeout);
        // Moving koTime two seconds back puts the second end outside that window, and the first
        // winner stands.
        Fight.koTime = Time.time - 2;
        Fight.EndRound(PlayerNumber.First, WinType.Timeout);
        Assert.Equal(PlayerNumber.First, Fight.winner);
    }

    [Fact]
    public void RoundPoints_DrawsScoreBothCappedAtMaxRounds_AndDecideTheMatch()
    {
        ToLewato();
        // With maxRounds 2 and one point each, the next point decides the match, so this is the
        // final round.
        Fight.maxRounds = 2;
        Fight.firstPlayerPoints = Fight.secondPlayerPoints = 1;
        Assert.True(Fight.IsFinalRound());
        Fight.winner = PlayerNumber.Draw;
        // A drawn round scores for both players but points stop at maxRounds: two calls give 2 and
        // 2, not 3 and 3, while the round number still rises with each call.
        Call(Fight, "UpdateEndRound");
        Call(Fight, "UpdateEndRound");
        Assert.Equal((2, 2, 3), (Fight.firstPlayerPoints, Fight.secondPlayerPoints, Fight.rounds));
        Assert.False(Fight.IsFinalRound());
        // SetFinalWinner returns true once someone has reached maxRounds. 2 to 2 is a draw, 2 to 1
        // goes to the first player, 0 to 1 has no winner yet (false), and 0 to 2 goes to the
        // second player.
        Assert.True((bool)Call(Fight, "SetFinalWinner"));
        Assert.Equal(PlayerNumber.Draw, Fight.finalWinner);
        Assert.True(Fight.draw);

        Fight.secondPlayerPoints = 1;
        Assert.True((bool)Call(Fight, "SetFinalWinner"));
        Assert.Equal(PlayerNumber.First, Fight.finalWinner);
        Fight.firstPlayerPoints = 0;
        Assert.False((bool)Call(Fight, "SetFinalWinner"));
        Fight.secondPlayerPoints = 2;
        Assert.True((bool)Call(Fight, "SetFinalWinner"));
        Assert.Equal(PlayerNumber.Second, Fight.finalWinner);
    }

    [Fact]
    public void FightStates_TheGrabInitiatorsStateHasPriority_AndUnknownNumbersReadIdle()
    {
        ToLewato();
        Fight.secondFightState = WrestlerState.Roffo;
        // With no initiator, the first player's Lewato is returned even though the second is in
        // Roffo. Once the second initiates, its Roffo takes priority. PlayerNumber.None has no
        // state and reads as Idle.
        Assert.Equal(WrestlerState.Lewato, Fight.GetPriorityFightState());
        Fight.roffoInitiator = PlayerNumber.Second;
        Assert.Equal(WrestlerState.Roffo, Fight.GetPriorityFightState());
        Assert.Equal(WrestlerState.Idle, Fight.GetFightState(PlayerNumber.None));
    }

    [Fact]
    public void InitiateRoffo_IsRefusedInTheLastSecondsAndWhileAnotherGrabIsOn()
    {
        ToLewato();
        // A grab is refused with 3 seconds left, the same lock IsRoffoValid applies. While one
        // grab is on, a second initiator is ignored.
        UI.time = 3;
        Fight.InitiateRoffo(PlayerNumber.First);
        Assert.Equal(PlayerNumber.None, Fight.roffoInitiator);
        UI.time = 30;
        Fight.InitiateRoffo(PlayerNumber.First);
        Fight.InitiateRoffo(PlayerNumber.Second);
        Assert.Equal(PlayerNumber.First, Fight.roffoInitiator);
    }

    [Fact]
    public void RoffoHitAndSmash_HitsAreClampedAndSignedByReceiver_SmashesCountOnlyInAnUndecidedSmash()
    {
        ToLewato();
        var bar = UI.resistanceBar;
        bar.fillAmount = 0.5f;
        // Grab hits move the bar by a clamped step whose sign depends on who receives. 100 damage
        // adds only 0.01 when the second player is hit, and 0 damage still takes 0.005 off when
        // the first player is.
        Fight.RoffoHit(100, PlayerNumber.Second);
        Assert.Equal(0.51f, bar.fillAmount, 4);
        Fight.RoffoHit(0, PlayerNumber.First);
        Assert.Equal(0.505f, bar.fillAmount, 4);

        // Smashes count only in Smash mode and before a winner. In Prepare the bar stays at 0.505;
        // the second player's smash then drops it 0.01 to 0.495, and once a winner is set it stays
        // there.
        Fight.roffoMode = RoffoMode.Prepare;
        Fight.RoffoSmash(PlayerNumber.First);
        Assert.Equal(0.505f, bar.fillAmount, 4);
        Fight.roffoMode = RoffoMode.Smash;
        Fight.RoffoSmash(PlayerNumber.Second);
        Assert.Equal(0.495f, bar.fillAmount, 4);
        Fight.winner = PlayerNumber.First;
        Fight.RoffoSmash(PlayerNumber.Second);
        Assert.Equal(0.495f, bar.fillAmount, 4);
    }

    [Fact]
    public void CancelledGrabs_RestartTheTimerAtMatchTimeOverCancelsSquared_WithAFloorOfThree()
    {
        ToLewato();
        // The expected values are 60/2², 60/3² and 60/4², then 3, because 60/5² = 2.4 is below the
        // floor.
        foreach (var expected in new[] { 15f, 60f / 9, 3.75f, 3f })
        {
            Fight.InitiateRoffo(PlayerNumber.First);
            Fight.CancelGrab();
            Run(2);
            Assert.Equal(expected, UI.time, 3);
            Assert.Equal(PlayerNumber.None, Fight.roffoInitiator);
        }
        // With 3 seconds left, the next grab is refused as in the last-seconds rule.
        Fight.InitiateRoffo(PlayerNumber.First);
        Assert.Equal(PlayerNumber.None, Fight.roffoInitiator);
    }

    [Fact]
    public void SaveResults_CountRoundsAndMatches_AndPayCompletionAndStreakOnTheLastMatch()
    {
        ToLewato();
        var progress = SaveManager.Instance.SaveData.progress;
        Fight.winner = PlayerNumber.First;
        Fight.winType = WinType.Knockdown;
        // Three round results in a row, the last of them marked as a draw, add up to 1 knockdown,
        // 1 knockout and 2 knockouts received.
        Call(Fight, "SaveRoundResults");
        Fight.winner = PlayerNumber.Second;
        Fight.winType = WinType.Knockout;
        Call(Fight, "SaveRoundResults");
        Fight.draw = true;
        Call(Fight, "SaveRoundResults");
        Assert.Equal((1, 1, 2), (progress.knockdowns, progress.knockouts, progress.knockoutsReceived));

        // With draw still set, the match result is counted as a draw.
        Call(Fight, "SaveMatchResults");
        Assert.Equal(1, progress.draws);
        // A drawn last round that brings the first player to the round limit wins the match.
        Fight.finalWinner = PlayerNumber.First;
        Fight.matches = Fight.maxMatches;
        Fight.streak = true;
        // The win reward of 100, 500 for the completed run and 250 for the streak land together,
        // and the second wrestler is unlocked.
        Call(Fight, "SaveMatchResults");
        Assert.Equal(100 + 500 + 250, SaveManager.Instance.SaveData.properties.money);
        Assert.False(SaveManager.Instance.SaveData.properties.wrestlerData[1].locked);
        Fight.finalWinner = PlayerNumber.Second;
        // Across the three calls, one draw, one win and one loss are counted.
        Call(Fight, "SaveMatchResults");
        Assert.Equal((1, 1), (progress.wins, progress.losses));
    }

    [Fact]
    public void LostMatch_CountdownIsContinuedByAnyKeyIntoARematch()
    {
        ToLewato(select: s => { s.rounds = 1; s.matchTime = 4; });
        // At half health the player loses the four-second round on time, and the continue
        // countdown starts. A key pressed 70 frames in, after the 8, stops it before 0 and leads
        // to a rematch on VersusScreen with the loss saved.
        Player.currentStats.health = 50;
        Assert.True(RunUntil(() => Fight.countingDown, 60 * 20));
        Run(70);
        Input.PressKey(KeyCode.Space);
        Assert.True(RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != Content.FightSceneName, 60 * 5));
        Assert.Equal("VersusScreen", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(1, SaveManager.Instance.SaveData.progress.losses);
        Assert.Contains("8", CallOuts);
        Assert.DoesNotContain("0", CallOuts);
    }
}

public class FightUIRuleTests
{
    [Fact]
    public void SetResistance_AddsToTheBar_ClampedToTheMiddleOrToTheWholeBar()
    {
        ToLewato();
        // Clamped additions stay between 0.4 and 0.6: 0.58 + 0.05 stops at 0.6 and 0.42 - 0.05 at
        // 0.4. The unclamped 0.5 then goes from 0.4 to 0.9.
        UI.resistanceBar.fillAmount = 0.58f;
        UI.SetResistance(0.05f, true);
        Assert.Equal(0.6f, UI.resistanceBar.fillAmount, 4);
        UI.resistanceBar.fillAmount = 0.42f;
        UI.SetResistance(-0.05f, true);
        Assert.Equal(0.4f, UI.resistanceBar.fillAmount, 4);
        UI.SetResistance(0.5f, false);
        Assert.Equal(0.9f, UI.resistanceBar.fillAmount, 4);
    }

    [Fact]
    public void RoundTimeout_EndsLewatoOnHealth_PrepareGoesToSmash_SmashIsDecidedByTheBar()
    {
        ToLewato();
        // In Lewato a timeout is decided on health: 50 against 80 gives the round to the second
        // player, and the timeout flag is set.
        Player.currentStats.health = 50;
        Bot.currentStats.health = 80;
        Call(UI, "RoundTimeout");
        Assert.Equal(PlayerNumber.Second, Fight.winner);
        Assert.True(UI.timeout);

        ToLewato();
        // A timeout in Prepare does not end the round. The initiator drops to Standby and the grab
        // moves on to Smash.
        Fight.roffoInitiator = PlayerNumber.First;
        Fight.firstFightState = WrestlerState.Roffo;
        Fight.roffoMode = RoffoMode.Prepare;
        Call(UI, "RoundTimeout");
        Assert.Equal(WrestlerState.Standby, Fight.firstFightState);
        Assert.True(RunUntil(() => Fight.roffoMode == RoffoMode.Smash, 300));

        // In Smash the bar decides: at 0.85 the first player wins by knockdown, recorded as
        // knockdown type 2.
        UI.resistanceBar.fillAmount = 0.85f;
        Call(UI, "RoundTimeout");
        Assert.Equal((PlayerNumber.First, WinType.Knockdown, 2), (Fight.winner, Fight.winType, Fight.knockdownType));
    }

    [Fact]
    public void Countdown_CallsOutEachNumberBelowTheCount_UntilStopped()
    {
        ToLewato();
        // Countdown(n) calls out each number from n - 1 down to 0, about one a second. Stopped
        // after 70 frames, the countdown from 5 has only called 4 and 3.
        CallOuts.Clear();
        UI.StartCoroutine(UI.Countdown(3));
        Run(200);
        Assert.Equal(new[] { "2", "1", "0" }, CallOuts);
        CallOuts.Clear();
        UI.StartCoroutine(UI.Countdown(5));
        Run(70);
        UI.StopCountdown();
        Run(200);
        Assert.Equal(new[] { "4", "3" }, CallOuts);
    }

    [Fact]
    public void IsRoffoValid_NeedsReachFiveStaminaAndAnUnlockedTimer()
    {
        ToLewato();
        // The first argument is stamina and the second distance. 5 and 2 pass, while 4.9 stamina
        // or 2.1 distance fail. With 3 seconds left the check fails even with both in range.
        UI.time = 30;
        Assert.True(UI.IsRoffoValid(5, 2));
        Assert.False(UI.IsRoffoValid(4.9f, 2));
        Assert.False(UI.IsRoffoValid(5, 2.1f));
        UI.time = 3;
        Assert.False(UI.IsRoffoValid(5, 2));
    }

    [Fact]
    public void WinnerName_DependsOnTheModeTheWinnerAndADraw()
    {
        ToLewato();
        // Sets mode, winner and draw, then invokes the non-public GetWinnerName through reflection
        // with a null argument.
        string Name(PlayerMode mode, PlayerNumber winner, bool draw)
        {
            Fight.firstPlayerMode = mode;
            Fight.winner = winner;
            Fight.draw = draw;
            return (string)typeof(FightUIManager).GetMethod("GetWinnerName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(UI, new object[] { null });
        }
        // Against the bot the player sees Draw, You Win or You Lose. With two players the second's
        // win reads P2 Wins, and in AI mode the name is empty.
        Assert.Equal("Draw", Name(PlayerMode.Player, PlayerNumber.Draw, true));
        Assert.Equal("You Win", Name(PlayerMode.Player, PlayerNumber.First, false));
        Assert.Equal("You Lose", Name(PlayerMode.Player, PlayerNumber.Second, false));
        Assert.Equal("Draw", Name(PlayerMode.PlayerAndBot, PlayerNumber.Draw, true));
        Assert.Equal("P2 Wins", Name(PlayerMode.PlayerAndBot, PlayerNumber.Second, false));
        Assert.Equal("", Name(PlayerMode.Ai, PlayerNumber.First, false));
    }
}

public class DataRuleTests
{
    [Fact]
    public void Database_IdsAtOrPastTheCountAreNotFound_AndNoModesGiveNull()
    {
        Boot();
        var db = Database.Instance;
        // Lookups past the end of the content give null rather than throwing: there are three
        // wrestlers, six items and five particles. An empty mode list gives null, not an empty
        // sequence.
        Assert.Null(db.GetWrestler(3));
        Assert.Null(db.GetItem(6));
        Assert.Null(db.GetParticle(5));
        Assert.Equal(new[] { 2 }, db.GetOnlineGameModes().Select(m => m.ID));
        db.gameModes.Clear();
        Assert.Null(db.GetOfflineGameModes());
        Assert.Null(db.GetOnlineGameModes());
    }

    [Fact]
    public void LocalizedString_GivesTheTextOfTheLanguage_OrEmpty()
    {
        var text = new LocalizedString { values = new System.Collections.Generic.List<LocalizedText> { new LocalizedText { text = "Laban", language = LanguageType.Filipino } } };
        Assert.Equal("Laban", text.GetText(LanguageType.Filipino));
        // A language with no entry gives the empty string.
        Assert.Equal("", text.GetText(LanguageType.English));
    }

    [Fact]
    public void Serializer_RoundTripsTheSave_AndACorruptFileLoadsAsNull()
    {
        // A fresh temp directory keeps this file apart from the game's save.
        string file = Path.Combine(Directory.CreateTempSubdirectory("fight").FullName, "save.dat");
        var data = new SaveData();
        data.progress.wins = 3;
        data.properties.items[2] = 4;
        Serializer.Save(file, data);
        var loaded = Serializer.Load<SaveData>(file);
        Assert.Equal((3, 4), (loaded.progress.wins, loaded.properties.items[2]));
        // Unreadable text and a missing file both load as null.
        File.WriteAllText(file, "not a save");
        Assert.Null(Serializer.Load<SaveData>(file));
        Assert.Null(Serializer.Load<SaveData>(file + ".missing"));
    }

    [Fact]
    public void OwnedItems_GiveAnIconOnlyWhileOwned_AndUsingOneSpendsIt()
    {
        Boot();
        var properties = new SaveProperties();
        // With one Garlic owned, its icon shows and using it succeeds once. The icon then
        // disappears, a second use fails, and an id past the six items fails as well.
        properties.items[4] = 1;
        Assert.Equal("Garlic", properties.GetItemSprite(4).name);
        Assert.True(properties.UseItem(4));
        Assert.Null(properties.GetItemSprite(4));
        Assert.False(properties.UseItem(4));
        Assert.False(properties.UseItem(9));
    }
}

public class CombatRuleTests
{
    [Fact]
    public void HitboxAndAttackPoint_AnAttackingFistHitsOnce_ThenIsLockedOutForTheAttack()
    {
        ToLewato();
        // Placed 5 apart, the fighters are out of reach, so the hits counted come from the direct
        // OnTriggerStay calls. Stunning the bot keeps it from blocking.
        Place(5);
        var fist = Fight.firstPlayer.GetComponentInChildren<AttackPoint>();
        var hitbox = Fight.secondPlayer.GetComponentsInChildren<Hitbox>().First(h => h.hitboxType == HitboxType.High);
        Assert.False(fist.IsAttacking());
        Fight.secondPlayer.GetComponent<AIState>().Stun(5);
        Step();
        Press(UI.firstButton);
        Assert.True(fist.IsAttacking() && fist.HitMatch(HitboxType.High) && !fist.HitMatch(HitboxType.Middle));
        Assert.Equal((8f, 0.5f), (fist.AttackDamage(), fist.AttackDuration()));
        // Two trigger stays during one punch deal its 8 damage only once. After 35 frames a new
        // punch can hit again, taking health to 84.
        Call(hitbox, "OnTriggerStay", fist.GetComponent<Collider>());
        Call(hitbox, "OnTriggerStay", fist.GetComponent<Collider>());
        Assert.Equal(92, Bot.currentStats.health);
        Run(35);
        Press(UI.firstButton);
        Call(hitbox, "OnTriggerStay", fist.GetComponent<Collider>());
        Assert.Equal(84, Bot.currentStats.health);

        // The bot's fist hits for 9. An AttackPoint on an object with no fighter is never
        // attacking and has zero duration.
        var botFist = Fight.secondPlayer.GetComponentInChildren<AttackPoint>();
        Assert.Equal(9f, botFist.AttackDamage());
        var loose = new GameObject("Loose").AddComponent<AttackPoint>();
        Assert.Equal((false, 0f), (loose.IsAttacking(), loose.AttackDuration()));
    }

    [Fact]
    public void PlayerAttack_RefusesWithoutStaminaOnceDecidedOrInStandby_AndTheGrabButtonCancelsOrSmashes()
    {
        ToLewato();
        var attack = Fight.firstPlayer.GetComponent<PlayerAttack>();
        // At 1 stamina the 1.1 light punch is refused. Standby, Roffo for the uppercut, and a
        // decided winner refuse too, so stamina stays at 30 and the direction stays Left.
        Player.currentStats.stamina = 1;
        attack.LightPunch();
        Assert.Equal((1f, DirectionType.Left), (Player.currentStats.stamina, Player.attackDirection));
        Player.currentStats.stamina = 30;
        Player.currentState = WrestlerState.Standby;
        attack.LightPunch();
        Player.currentState = WrestlerState.Roffo;
        attack.UppercutPunch();
        Player.currentState = WrestlerState.Lewato;
        Fight.winner = PlayerNumber.Second;
        attack.LightPunch();
        Assert.Equal(30, Player.currentStats.stamina);
        Fight.winner = PlayerNumber.None;
        // The dodge costs 0.7, leaving 29.3. The light punch then costs 1.1, and the uppercut
        // pressed straight after is refused, leaving 28.2.
        attack.Dodge();
        Assert.Equal((29.3f, WrestlerAction.Dodge), (Player.currentStats.stamina, Player.currentAction));
        attack.LightPunch();
        attack.UppercutPunch();
        Assert.Equal(28.2f, Player.currentStats.stamina, 3);

        // Within reach, the grab button during the bot's grab sets cancelGrab. In the player's own
        // Smash it adds 0.01 to the bar, but from 3 units away it does nothing.
        Place(1.6f);
        Fight.roffoInitiator = PlayerNumber.Second;
        Fight.secondFightState = WrestlerState.Roffo;
        attack.RoffoStance();
        Assert.True(Fight.cancelGrab);
        Player.currentState = WrestlerState.Roffo;
        Fight.roffoMode = RoffoMode.Smash;
        UI.resistanceBar.fillAmount = 0.5f;
        attack.RoffoStance();
        Assert.Equal(0.51f, UI.resistanceBar.fillAmount, 4);
        Place(3);
        attack.RoffoStance();
        Assert.Equal(0.51f, UI.resistanceBar.fillAmount, 4);
    }

    [Fact]
    public void PlayerHit_BlocksWhenNeutral_IgnoresADodge_TakesDamageWhileAttacking_AndPushesTheBarInAGrab()
    {
        ToLewato();
        var hit = Fight.firstPlayer.GetComponent<PlayerHit>();
        // A neutral fighter blocks, shown as Dodge at full health, and a second hit during that
        // dodge is ignored. Only while attacking does the hit cost its 12 health.
        hit.GetHit(12, Vector3.zero, HitboxType.High);
        Assert.Equal((100f, WrestlerAction.Dodge), (Player.currentStats.health, Player.currentAction));
        hit.GetHit(12, Vector3.zero, HitboxType.High);
        Player.currentAction = WrestlerAction.Attack;
        hit.GetHit(12, Vector3.zero, HitboxType.High);
        Assert.Equal(88, Player.currentStats.health);
        Run(20);

        Player.currentState = WrestlerState.Roffo;
        Fight.roffoMode = RoffoMode.Prepare;
        UI.resistanceBar.fillAmount = 0.5f;
        Player.currentAction = WrestlerAction.Neutral;
        // In a Prepare grab, a hit on the first player moves the bar 0.01 down. Once the fighter
        // is dead, a hit leaves the bar alone.
        hit.GetHit(12, Vector3.zero, HitboxType.Middle);
        Assert.Equal(0.49f, UI.resistanceBar.fillAmount, 4);
        Player.dead = true;
        hit.GetHit(12, Vector3.zero, HitboxType.Middle);
        Assert.Equal(0.49f, UI.resistanceBar.fillAmount, 4);
    }

    [Fact]
    public void HitState_BlocksWhenNeutral_TakesDamageWhileAttacking_AndZeroHealthEndsTheRound()
    {
        ToLewato();
        // The bot's hit state keeps the same rules: neutral blocks into Dodge. A stunned bot with
        // 10 health hit for 12 dies, and the round ends as a knockout for the first player.
        var hit = Bot.stateMachine.GetBehaviour<HitState>();
        Bot.currentAction = WrestlerAction.Neutral;
        hit.GetHit(12, Vector3.zero, HitboxType.High);
        Assert.Equal((100f, WrestlerAction.Dodge), (Bot.currentStats.health, Bot.currentAction));
        Bot.currentAction = WrestlerAction.Stunned;
        Bot.currentStats.health = 10;
        hit.GetHit(12, Vector3.zero, HitboxType.High);
        Assert.True(Bot.dead);
        Assert.Equal((PlayerNumber.First, WinType.Knockout), (Fight.winner, Fight.winType));
    }

    [Fact]
    public void IdleState_CancelsAPendingGrabAtTheRateOfItsIntellect()
    {
        ToLewato();
        var idle = Bot.stateMachine.GetBehaviour<IdleState>();
        Fight.roffoInitiator = PlayerNumber.First;
        Fight.firstFightState = WrestlerState.Roffo;
        Bot.currentState = WrestlerState.Standby;
        // Counts over 2000 entries into Idle how often the bot cancels the first player's grab.
        // The ranges sit around 0.1 for Dumb and 0.7 for Smart. They span about four standard
        // deviations either side of a 2000-draw rate (about 0.007 and 0.010), so chance alone
        // rarely fails the test.
        float Rate(IntellectType intellect)
        {
            Bot.currentAIStats.intellectType = intellect;
            int cancels = 0;
            for (int i = 0; i < 2000; i++)
            {
                Fight.cancelGrab = false;
                idle.OnStateEnter(Bot.stateMachine, default, 0);
                cancels += Fight.cancelGrab ? 1 : 0;
            }
            return cancels / 2000f;
        }
        Assert.InRange(Rate(IntellectType.Dumb), 0.07f, 0.13f);
        Assert.InRange(Rate(IntellectType.Smart), 0.66f, 0.74f);
    }
}

public class ItemRuleTests
{
    /// <summary>
    /// Gives the player one of each of the six items in a freshly reached fight and returns the
    /// first fighter's PlayerItems.
    /// </summary>
    private static PlayerItems Items()
    {
        ToLewato();
        for (int id = 0; id < 6; id++) SaveManager.Instance.SaveData.properties.items[id] = 1;
        return Fight.firstPlayer.GetComponent<PlayerItems>();
    }

    [Fact]
    public void GradualHealth_HealsEachTickForTheDuration()
    {
        var items = Items();
        Player.currentStats.health = 50;
        // Item 1 heals 5 at once, from 50 to 55, and 150 frames later health has reached 70.
        items.UseItem(1);
        Assert.Equal(55, Player.currentStats.health);
        Run(150);
        Assert.Equal(70, Player.currentStats.health);
    }

    [Fact]
    public void EnemyDebuffs_SlowTheChaseThenRestoreIt_AndParalysisStuns()
    {
        var items = Items();
        var chase = Bot.stateMachine.GetBehaviour<ChaseState>();
        // Item 2 halves the chase speed from 0.9 to 0.45 for about five seconds. Item 3 stuns the
        // bot, which drops the speed to 0.
        items.UseItem(2);
        Assert.Equal(0.45f, chase.Speed, 3);
        Run(60 * 5 + 5);
        Assert.Equal(0.9f, chase.Speed, 3);
        items.UseItem(3);
        Run(2);
        Assert.Equal((WrestlerAction.Stunned, 0f), (Bot.currentAction, chase.Speed));

        // Overlapping slows and stuns each give back only what they took.
        SaveManager.Instance.SaveData.properties.items[2] = SaveManager.Instance.SaveData.properties.items[3] = 2;
        Run(60 * 4);
        items.UseItem(2);
        Run(60);
        items.UseItem(2);
        items.UseItem(3);
        Run(60);
        items.UseItem(3);
        Run(60 * 6);
        Assert.Equal(0.9f, chase.Speed, 3);
    }

    [Fact]
    public void PersonalBuffs_PowerIsCappedAtBase_AndInvisibilityHidesThePlayerFromTheAI()
    {
        var items = Items();
        var attack = Fight.firstPlayer.GetComponent<PlayerAttack>();
        // Item 4 raises attack damage but never above its base of 8.
        items.UseItem(4);
        Assert.Equal(8, attack.AttackDamage);
        Run(60 * 5 + 5);
        // Overlapping buffs each take off only the power they added.
        SaveManager.Instance.SaveData.properties.items[4] = 2;
        // From damage 2, two overlapping buffs together reach the cap of 8. When both have run
        // out, damage is back at 2.
        attack.AttackDamage = 2;
        items.UseItem(4);
        Run(60);
        items.UseItem(4);
        Assert.Equal(8, attack.AttackDamage);
        Run(60 * 5 + 5);
        Assert.Equal(2, attack.AttackDamage);
        // Item 5 hides the player from the bot's AI for about five seconds.
        items.UseItem(5);
        Assert.True(Fight.secondPlayer.GetComponent<AIState>().invisibleTarget);
        Run(60 * 5 + 5);
        Assert.False(Fight.secondPlayer.GetComponent<AIState>().invisibleTarget);
    }

    [Fact]
    public void AnItemUsedOutsideTheExchange_IsKeptWithoutEffect()
    {
        var items = Items();
        // In Standby the energy drink neither restores stamina nor is spent.
        Player.currentStats.stamina = 4;
        Player.currentState = WrestlerState.Standby;
        items.UseItem(0);
        Assert.Equal(4, Player.currentStats.stamina);
        Assert.Equal(1, SaveManager.Instance.SaveData.properties.items[0]);
    }
}

public class ScreenRuleTests
{
    /// <summary>
    /// Runs once per row: each configured resolution gives the render texture width listed beside
    /// it.
    /// </summary>
    [Theory]
    [InlineData(ResolutionType.Native, 1280)]
    [InlineData(ResolutionType.x2Downscale, 1024)]
    [InlineData(ResolutionType.x3Downscale, 768)]
    public void RenderResolution_FollowsTheConfiguredSetting(ResolutionType resolution, int width)
    {
        Boot(PlayerMode.Player, s => SaveManager.Instance.SaveData.config.resolution = resolution);
        Assert.Equal(width, Camera.main.targetTexture.width);
    }

    [Fact]
    public void QualityEffects_AreOffOutsideTheirQualityLevels_AndScrollingWrapsItsOffset()
    {
        // Quality level 0 at boot removes QualityEffects, and raising the level afterwards does
        // not bring them back.
        QualitySettings.SetQualityLevel(0);
        Boot(PlayerMode.Player);
        QualitySettings.SetQualityLevel(2);
        Assert.Null(Object.FindObjectOfType<QualityEffects>());
        var material = Object.FindObjectOfType<ScrollingTexture>().rend.sharedMaterial;
        // An offset pushed to -1.48 reads 1.32 two frames later, having wrapped.
        material.SetTextureOffset("_MainTex", new Vector2(0, -1.48f));
        Run(2);
        Assert.Equal(1.32f, material.GetTextureOffset("_MainTex").y, 3);
    }

    [Fact]
    public void LocalizedUI_SetOtherFillsTheOtherLabel()
    {
        Boot(PlayerMode.Player);
        var other = new GameObject("Other").AddComponent<UnityEngine.UI.Text>();
        var label = new GameObject("Label").AddComponent<LocalizedUI>();
        // With OtherText, SetOther writes the localized text of id 49 into the other object's
        // Text, here Time Out.
        label.id = 49;
        label.type = LocalizedUI.LocalUIType.OtherText;
        label.other = other.gameObject;
        label.SetOther();
        Assert.Equal("Time Out", other.text);
    }
}
