/*
 * Runs a two-wrestler fight through its rounds and matches. Init spawns both wrestler prefabs at
 * the scene's spots and gives each one player or AI components aimed at its opponent. StartFight
 * then resets state and starts the announce coroutines, which switch both fight states to Lewato
 * and start the timer. EndRound picks a winner, or a draw when two round ends come close together,
 * and WaitKO then scores the round. FinishFight saves progress and either reloads the scene for
 * the next round, loads the versus screen, or returns to the main menu. The grab phase passes
 * through PrepareRoffo, FinalRoffo and EndRoffoSmash, with firstFightState, secondFightState and
 * roffoMode as the shared state that the public getters expose.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FightManager : Singleton<FightManager>
{
    /// <summary>
    /// ResetValues sets these to Idle, PrepareFight to Lewato, the grab coroutines switch them
    /// between Standby and Roffo, and WaitKO sets Extras once a round is scored.
    /// </summary>
    public WrestlerState firstFightState;
    public WrestlerState secondFightState;
    /// <summary>
    /// Moves from Charge to Prepare (PrepareRoffo) to Smash (FinalRoffo), and RoffoSmash acts only
    /// in Smash.
    /// </summary>
    public RoffoMode roffoMode;
    public float roffoCharge;
    /// <summary>
    /// PlayerNumber.Draw here means no grab is in progress, and InitiateRoffo starts a grab only in
    /// that case.
    /// </summary>
    public PlayerNumber roffoInitiator;
    public GameObject firstPlayer;
    public GameObject secondPlayer;
    /// <summary>
    /// Draw means the round has no winner yet or ended in a draw, and several methods check it to
    /// stop acting once a round is decided.
    /// </summary>
    public PlayerNumber winner;
    public PlayerNumber finalWinner;
    public WinType winType;
    public int firstPlayerPoints;
    public int secondPlayerPoints;
    public PlayerMode firstPlayerMode;
    public PlayerMode secondPlayerMode;
    public int maxMatches;
    public int matches;
    public int maxRounds;
    public int rounds;
    public int timeLeft;
    public bool countingDown;
    public bool continueFight;
    public float maxMatchTime;
    /// <summary>
    /// Time.time of the first EndRound call in this round, or 0 when the round has not ended yet.
    /// </summary>
    public float koTime;
    /// <summary>
    /// True while WaitKO runs, so a second EndRound in the same round does not score the round
    /// twice.
    /// </summary>
    private bool koTimeLock;
    /// <summary>
    /// Counts cancelled grabs in this round and shortens the restarted timer in PrepareRoffo.
    /// </summary>
    public int grabCancels;
    public bool cancelGrab;
    public WrestlerStats maxStats;
    public bool draw;
    public bool streak;
    /// <summary>
    /// Set to 1 or 2 by EndRoffoSmash from the resistance bar.
    /// </summary>
    public int knockdownType;
    /// <summary>
    /// 1 or 2, picked at random when a round first ends.
    /// </summary>
    public int danceType;
    /// <summary>
    /// False means the next StartFight does a full reset and runs the prelude, while true keeps the
    /// scores for another round of the same match.
    /// </summary>
    public bool initialized;
    public bool isTutorial;

    public Transform firstPlayerSpot;
    public Transform secondPlayerSpot;

    public FightUIManager uiScript;
    public FightReferencer referencerScript;
    public GameCam camScript;

    /// <summary>
    /// Passed to the UI countdown that gives a player who lost or drew a match the choice to
    /// continue.
    /// </summary>
    public int maxCountdown = 9;
    public float maxSecondMatchTime = 10;
    public float maxThirdMatchTime = 10;
    /// <summary>
    /// Serves two purposes: the window in which a second round end turns into a draw, and WaitKO's
    /// real-time wait before scoring.
    /// </summary>
    public float minKoTime = 1;
    public float minRoffoDistance = 2;
    /// <summary>
    /// InitiateRoffo ignores grabs once the UI timer value is at or below this.
    /// </summary>
    public float minRoffoLockTime = 3;
    public float minRoffoExitTime = 0.8f;

    /// <summary>
    /// Kept so WaitKO can stop a grab phase that is still running when the round ends.
    /// </summary>
    public IEnumerator roffoCoroutine;
    public IEnumerator tutorialCoroutine;
    
    protected override void UponAwake() {}
    protected override void UponDestroy() {}

    // Script Initialization
    public void Init(int maxRounds, int maxMatches, float maxMatchTime, Wrestler firstWrestlerData, PlayerMode firstPlayerMode, Wrestler secondWrestlerData, PlayerMode secondPlayerMode)
    {
        this.maxRounds = maxRounds;
        this.maxMatches = maxMatches;
        this.maxMatchTime = maxMatchTime;
        this.firstPlayerMode = firstPlayerMode;
        this.secondPlayerMode = secondPlayerMode;
        // matches survives scene reloads, so it is only set to 1 on the first fight of a campaign,
        // when it is still zero. That fight also starts the undefeated streak.
        streak = matches == 0 || streak;
        matches = matches == 0 ? 1 : matches;

        // References are looked up on every Init because ResetReferences clears the spots before
        // each scene load.
        referencerScript = FindObjectOfType<FightReferencer>();
        firstPlayerSpot = referencerScript.firstPlayerSpot;
        secondPlayerSpot = referencerScript.secondPlayerSpot;
        camScript = FindObjectOfType<GameCam>();
        uiScript = FindObjectOfType<FightUIManager>();

        firstPlayer = Instantiate(firstWrestlerData.Prefab, firstPlayerSpot.position, firstPlayerSpot.rotation);
        secondPlayer = Instantiate(secondWrestlerData.Prefab, secondPlayerSpot.position, secondPlayerSpot.rotation);
        // Both prefabs must exist before AddComponents runs, since each wrestler's IK and info are
        // given the other GameObject.
        AddComponents(firstPlayer, secondPlayer, firstWrestlerData, PlayerNumber.First, firstPlayerMode);
        AddComponents(secondPlayer, firstPlayer, secondWrestlerData, PlayerNumber.Second, secondPlayerMode);
    }

    /// <summary>
    /// A Player gets input, state, attack, hit, item and IK components, while an AI gets AIBrain,
    /// AIState and IK. Any other mode adds nothing. In both cases the IK targets are the opponent's
    /// hand and head points, found by tag.
    /// </summary>
    private void AddComponents(GameObject go, GameObject opponentGo, Wrestler wrestlerData, PlayerNumber number, PlayerMode playerMode)
    {
        if (playerMode == PlayerMode.Player)
        {
            var playerInfo = go.AddComponent<PlayerInfo>();
            playerInfo.Init(wrestlerData, number, opponentGo);
            go.AddComponent<PlayerMove>();
            go.AddComponent<PlayerState>();
            go.AddComponent<PlayerAttack>();
            go.AddComponent<PlayerHit>();
            go.AddComponent<PlayerItems>();
            var playerIk = go.AddComponent<PlayerIK>();
            playerIk.Init(
                SceneUtils.GetTransformByTag(opponentGo.transform, "LeftHandPoint"),
                SceneUtils.GetTransformByTag(opponentGo.transform, "RightHandPoint"),
                SceneUtils.GetTransformByTag(opponentGo.transform, "HeadPoint"));
            go.AddComponent<AnimationEventHandler>();
        }
        else if (playerMode == PlayerMode.Ai)
        {
            var brain = go.AddComponent<AIBrain>();
            go.AddComponent<AIState>();
            brain.Init(wrestlerData, number, opponentGo);
            var aiIk = go.AddComponent<AIIK>();
            aiIk.Init(
                SceneUtils.GetTransformByTag(opponentGo.transform, "LeftHandPoint"),
                SceneUtils.GetTransformByTag(opponentGo.transform, "RightHandPoint"),
                SceneUtils.GetTransformByTag(opponentGo.transform, "HeadPoint"));
            go.AddComponent<AnimationEventHandler>();
        }
    }

    // Public Initialization
    public void StartFight()
    {
        // Init runs on every call. initialized then chooses between a full reset with the prelude
        // (a new match) and a partial reset that keeps rounds and points (the next round after
        // ReloadScene(false), which leaves initialized true).
        Init(SelectionManager.Instance.GetRounds(), SelectionManager.Instance.GetMatches(), SelectionManager.Instance.GetMatchTime(),
            SelectionManager.Instance.GetPlayer(), SelectionManager.Instance.PlayerWrestlerMode,
            SelectionManager.Instance.GetOpponent(), SelectionManager.Instance.OpponentWrestlerMode);
        if (initialized)
        {
            ResetValues(false);
            StartCoroutine(PrepareFight());
        } else
        {
            ResetValues(true);
            StartCoroutine(PreludeFight());
            initialized = true;
        }
    }

    // Match Management
    private void SetWinner(PlayerNumber loser)
    {
        // Obtain winner from first player if he is the loser...
        // otherwise it's the second player.
        winner = loser == PlayerNumber.First ? PlayerNumber.Second : PlayerNumber.First;
    }

    /// <summary>
    /// The delay runs in scaled time and the slow part in real time, so the slowdown does not
    /// stretch itself. For example, SlowMotion(0.01, 0.13, 3.2) lasts 3.2 real seconds, during
    /// which only about 0.42 seconds of game time pass, and then time scale and sound pitch return
    /// to 1.
    /// </summary>
    private IEnumerator SlowMotion(float delay, float value, float duration)
    {
        yield return new WaitForSeconds(delay);
        Time.timeScale = value;
        SingletonBase<SoundManager>.Instance.ChangePitch(value);

        yield return new WaitForSecondsRealtime(duration);
        Time.timeScale = 1;
        SingletonBase<SoundManager>.Instance.ChangePitch(1);
    }

    public void KnockdownSlowMotion()
    {
        // Runs only for a knockdown that has a winner, not after a draw.
        if (winner != PlayerNumber.Draw && winType == WinType.Knockdown)
        {
            camScript.Zoom();
            StartCoroutine(SlowMotion(0.009f, 0.03f, 1.6f));
        }
    }

    /// <summary>
    /// The first call in a round stamps koTime and the winner. A later call within minKoTime turns
    /// the round into a draw: with minKoTime 1, calls at t=10.0 and t=10.6 give 0.6 &lt;= 1, so the
    /// result is a draw. Later calls outside that window keep the first winner. Only the first
    /// call, while koTimeLock is false, starts WaitKO.
    /// </summary>
    public void EndRound(PlayerNumber loser, WinType winType)
    {
        this.winType = winType;
        if (winType == WinType.Knockout)
        {
            camScript.Zoom();
            StartCoroutine(SlowMotion(0.01f, 0.13f, 3.2f));
        }

        if (koTime == 0)
        {
            koTime = Time.time;
            SetWinner(loser);
            // The integer Random.Range excludes its upper bound, so this gives 0 or 1, and adding
            // 1 yields 1 or 2.
            danceType = Random.Range(0, 2) + 1;
        }
        else if (Time.time - koTime <= minKoTime)
        {
            winner = PlayerNumber.Draw;
            draw = true;
        }

        uiScript.StopTimer();
        if (!koTimeLock)
        {
            StartCoroutine(WaitKO());
        }
    }

    /// <summary>
    /// A draw gives both sides a point, and both totals are capped at maxRounds. With maxRounds 2
    /// and a 1–1 score, a drawn round makes it 2–2, which SetFinalWinner reports as a drawn match.
    /// </summary>
    private void UpdateEndRound()
    {
        rounds++;
        if (winner == PlayerNumber.First)
        {
            firstPlayerPoints++;
        }
        else if (winner == PlayerNumber.Second)
        {
            secondPlayerPoints++;
        }
        else
        {
            firstPlayerPoints++;
            secondPlayerPoints++;
        }

        firstPlayerPoints = firstPlayerPoints > maxRounds ? maxRounds : firstPlayerPoints;
        secondPlayerPoints = secondPlayerPoints > maxRounds ? maxRounds : secondPlayerPoints;
    }

    /// <summary>
    /// True when the score is tied one point short of maxRounds, e.g. 2–2 with maxRounds 3.
    /// </summary>
    public bool IsFinalRound()
    {
        return firstPlayerPoints == secondPlayerPoints && firstPlayerPoints == maxRounds - 1;
    }

    public void ContinueFight()
    {
        // Takes effect only while the loss countdown runs and only once, and FinishFight reads
        // continueFight after the countdown.
        if (countingDown && !continueFight)
        {
            continueFight = true;
            uiScript.StopCountdown();
        }
    }

    /// <summary>
    /// Returns the grab initiator's state, and the first player's state when no grab is in
    /// progress.
    /// </summary>
    public WrestlerState GetPriorityFightState()
    {
        if (roffoInitiator != PlayerNumber.Draw)
        {
            if (roffoInitiator == PlayerNumber.First)
            {
                return firstFightState;
            }
            else if (roffoInitiator == PlayerNumber.Second)
            {
                return secondFightState;
            }
        }
        
        return firstFightState;
    }

    public WrestlerState GetFightState(PlayerNumber number)
    {
        if (number == PlayerNumber.First)
        {
            return firstFightState;
        } else if (number == PlayerNumber.Second)
        {
            return secondFightState;
        }

        // Any other number, such as Draw, yields Idle.
        return WrestlerState.Idle;
    }

    public void CancelGrab()
    {
        cancelGrab = true;
    }
    
    public bool IsRoffoLocked()
    {
        return uiScript.time <= minRoffoLockTime;
    }

    /// <summary>
    /// Does nothing late in the timer or while a grab already exists, because a new grab needs
    /// roffoInitiator to still be Draw.
    /// </summary>
    public void InitiateRoffo(PlayerNumber initiator)
    {
        if (IsRoffoLocked())
        {
            return;
        }
        
        if (roffoInitiator == PlayerNumber.Draw)
        {
            roffoCoroutine = PrepareRoffo(initiator);
            StartCoroutine(roffoCoroutine);
        }
    }

    public void RoffoHit(float damage, PlayerNumber receiver)
    {
        // The hit is clamped to 0.005–0.01, and its sign is negative when the first player takes
        // it. For example, a damage of 0.2 received by First becomes -0.01.
        damage = Mathf.Clamp(damage, 0.005f, 0.01f);
        damage = receiver == PlayerNumber.First ? -damage : damage;
        uiScript.SetResistance(damage, true);
    }

    public void RoffoSmash(PlayerNumber attacker)
    {
        // Acts only in the Smash phase and only while the round is undecided.
        if (roffoMode != RoffoMode.Smash || winner != PlayerNumber.Draw)
        {
            return;
        }
        
        if (attacker == PlayerNumber.First) // Player 1
        {
            // Same sign convention as RoffoHit: positive when the first player attacks, negative
            // when the second does.
            uiScript.SetResistance(0.01f, false);
        } else if (attacker == PlayerNumber.Second) // Player 2
        {
            uiScript.SetResistance(-0.01f, false);
        }

        camScript.Zoom();
    }

    public void EndRoffoPrepare()
    {
        StartCoroutine(FinalRoffo());
    }

    public void Pause(bool pause)
    {
        // Time scale 0 halts scaled waits and Time.time, but waits that use WaitForSecondsRealtime
        // keep running.
        if (pause) // Pause
        {
            Time.timeScale = 0;
            SingletonBase<SoundManager>.Instance.PauseBGM(true);
        }
        else // Resume
        {
            Time.timeScale = 1;
            SingletonBase<SoundManager>.Instance.PauseBGM(false);
        }
    }

    public void Quit()
    {
        // The round state is reset and all coroutines stopped before EndFight, so EndFight sees
        // finalWinner as Draw.
        ResetValues(true);
        ResetReferences();
        SelectionManager.instance.ResetValues();
        EndFight();
    }

    /// <summary>
    /// The same-direction rule sets knockdownType to 2 when the bar is high and the first player
    /// wins, or low and the second wins. With a fill of 0.85 and First winning the result is 2.
    /// With 0.5 it is 1. EndRound is then reached with koTime still 0 for this round, so it sets
    /// the winner again and starts WaitKO.
    /// </summary>
    public void EndRoffoSmash(PlayerNumber loser)
    {
        uiScript.EndSmashPhase();
        SetWinner(loser);
        var resistance = uiScript.resistanceBar.fillAmount;
        if ((resistance >= 0.8 && winner == PlayerNumber.First) || (resistance <= 0.3 && winner == PlayerNumber.Second))
        {
            knockdownType = 2;
        }
        else
        {
            knockdownType = 1;
        }
        EndRound(loser, WinType.Knockdown);
    }

    // Battle Handling
    private void UpdateEndMatch()
    {
        // Capped at maxMatches, and the selection moves on to the next opponent.
        matches++;
        matches = matches > maxMatches ? maxMatches : matches;
        SelectionManager.Instance.NextOpponent();
    }

    /// <summary>
    /// Returns true when a side has reached maxRounds, meaning the match is over, with a draw when
    /// both have. Otherwise finalWinner stays Draw and the result is false.
    /// </summary>
    private bool SetFinalWinner()
    {
        if (firstPlayerPoints == maxRounds && secondPlayerPoints == maxRounds)
        {
            draw = true;
            finalWinner = PlayerNumber.Draw;
            return true;
        }

        if (firstPlayerPoints == maxRounds)
        {
            finalWinner = PlayerNumber.First;
            return true;
        }

        if (secondPlayerPoints == maxRounds)
        {
            finalWinner = PlayerNumber.Second;
            return true;
        }

        finalWinner = PlayerNumber.Draw;
        return false;
    }

    // Save and Database Handling
    private void EndFight()
    {
        // Update Championships
        if (SelectionManager.Instance.GetGameMode().HasChampionship && firstPlayerMode == PlayerMode.Player)
        {
            SaveManager.Instance.SaveData.progress.championships++;
            if (finalWinner == PlayerNumber.First)
            {
                SaveManager.Instance.SaveData.progress.championshipWins++;
            }
            SaveManager.Instance.Save();
        }

        // Resets the match and campaign state before the main menu loads.
        ResetValues(true);
        ResetReferences();
        // The next fight starts a new campaign: its first match, with the full prelude.
        matches = 0;
        initialized = false;
        SoundManager.Instance.PlayBGM("Bgm3");
        SelectionManager.Instance.ResetValues();
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// nextMatch goes to the versus screen, while false reloads the current fight scene for another
    /// round.
    /// </summary>
    private void ReloadScene(bool nextMatch)
    {
        ResetReferences();
        if (nextMatch)
        {
            SceneManager.LoadScene("VersusScreen");
        }
        else
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
        
    }

    private void SaveRoundResults()
    {
        // Stats are kept only when the first player is human. In a draw, only a knockout counts,
        // and it counts both as dealt and as received.
        if (firstPlayerMode == PlayerMode.Player)
        {
            if (draw)
            {
                if (winType == WinType.Knockout)
                {
                    SaveManager.Instance.SaveData.progress.knockouts++;
                    SaveManager.Instance.SaveData.progress.knockoutsReceived++;
                }
            }
            else if (winner == PlayerNumber.First)
            {
                if (winType == WinType.Knockdown)
                {
                    SaveManager.Instance.SaveData.progress.knockdowns++;
                }
                else if (winType == WinType.Knockout)
                {
                    SaveManager.Instance.SaveData.progress.knockouts++;
                }
            }
            else if (winner == PlayerNumber.Second)
            {
                if (winType == WinType.Knockdown)
                {
                    SaveManager.Instance.SaveData.progress.knockdownsReceived++;
                }
                else if (winType == WinType.Knockout)
                {
                    SaveManager.Instance.SaveData.progress.knockoutsReceived++;
                }
            }
        }
    }

    private void SaveMatchResults()
    {
        // Results are recorded only for a human first player, but the save call below runs in
        // every case.
        if (firstPlayerMode == PlayerMode.Player)
        {
            if (finalWinner == PlayerNumber.Draw)
            {
                // A draw or a loss ends the undefeated streak that Init starts with each campaign.
                streak = false;
                SaveManager.Instance.SaveData.progress.draws++;
            }
            else if (finalWinner == PlayerNumber.First)
            {
                SaveManager.Instance.SaveData.progress.wins++;

                var reward = SelectionManager.Instance.GetGameMode().ModeRewards.matchReward;
                // matches is compared before UpdateEndMatch increments it, so this is true for the
                // last match of the mode. Reward is then matchReward plus completionReward, plus
                // streakReward if no match was lost or drawn.
                if (matches == maxMatches) // Reward extra for completing the mode entirely
                {
                    reward += SelectionManager.Instance.GetGameMode().ModeRewards.completionReward;
                    if (streak) // Reward extra for keeping the undefeated streak
                    {
                        reward += SelectionManager.Instance.GetGameMode().ModeRewards.streakReward;
                    }
                }

                // In story mode, beating a locked opponent unlocks it both on the loaded wrestler
                // and in the saved wrestler data.
                if (SelectionManager.Instance.IsStoryMode() && SelectionManager.Instance.GetOpponent().SaveData.locked)
                {
                    var opponent = SelectionManager.Instance.GetOpponent();
                    opponent.SaveData.locked = false;
                    SaveManager.Instance.SaveData.properties.wrestlerData[opponent.ID].locked = false;
                }
                SaveManager.Instance.SaveData.properties.money += reward;
            }
            else if (finalWinner == PlayerNumber.Second)
            {
                streak = false;
                SaveManager.Instance.SaveData.progress.losses++;
            }
        }

        SaveManager.Instance.Save();
    }

    // Pre-Fight Handlers
    private void ResetValues(bool startup)
    {
        // Per-round state is always reset. startup also clears match-level scores and the
        // countdown flags. matches, streak and initialized are left untouched.
        firstFightState = WrestlerState.Idle;
        secondFightState = WrestlerState.Idle;
        roffoMode = RoffoMode.Charge;
        koTime = 0;
        winner = PlayerNumber.Draw;
        winType = WinType.Draw;
        roffoInitiator = PlayerNumber.Draw;
        draw = false;
        koTimeLock = false;
        danceType = 1;
        knockdownType = 1;
        cancelGrab = false;
        grabCancels = 0;
        roffoCoroutine = null;
        if (startup)
        {
            rounds = 1;
            firstPlayerPoints = 0;
            secondPlayerPoints = 0;
            finalWinner = PlayerNumber.Draw;
            countingDown = false;
            continueFight = false;
        }
    }

    private void ResetReferences()
    {
        firstPlayer = null;
        secondPlayer = null;
        firstPlayerSpot = null;
        secondPlayerSpot = null;
        
        // Releases the main camera's render texture, if it has one, before the scene changes.
        if (Camera.main.targetTexture)
        {
            Camera.main.targetTexture.Release();
        }

        // Stops this object's and the UI's coroutines so no fight coroutine keeps running into the
        // next scene.
        StopAllCoroutines();
        uiScript.StopAllCoroutines();
    }

    private IEnumerator PreludeFight()
    {
        // The tutorial plays only when isTutorial is set and this is the first round of the first
        // match, and the fight waits until it ends.
        if (isTutorial && (matches == 1 && rounds == 1))
        {
            tutorialCoroutine = uiScript.StartTutorial();
            StartCoroutine(tutorialCoroutine);
            yield return new WaitUntil(() => !uiScript.tutorialOngoing);
        }

        yield return StartCoroutine(PrepareFight());
    }

    private IEnumerator PrepareFight()
    {
        // The SotiMew animator flag is held only during the first round's announce and cleared
        // afterwards, when DestroyMilk is called on both wrestlers.
        if (rounds == 1) // First Round
        {
            firstPlayer.GetComponent<Animator>().SetBool("SotiMew", true);
            secondPlayer.GetComponent<Animator>().SetBool("SotiMew", true);
        }

        yield return StartCoroutine(uiScript.PrepareAnnounce());
        
        if (rounds == 1) // First Round
        {
            firstPlayer.GetComponent<Animator>().SetBool("SotiMew", false);
            secondPlayer.GetComponent<Animator>().SetBool("SotiMew", false);
            firstPlayer.GetComponent<AnimationEventHandler>().DestroyMilk();
            secondPlayer.GetComponent<AnimationEventHandler>().DestroyMilk();
        }

        // End Announce
        firstFightState = WrestlerState.Lewato;
        secondFightState = WrestlerState.Lewato;
        // The round starts only once the fight states switch to Lewato and the timer starts after
        // the announce.
        uiScript.StartTimer(maxMatchTime);
    }

    // Fight Handlers
    private IEnumerator WaitKO()
    {
        // Clears UI coroutines and any running grab phase, then waits in real time so knockout
        // slow motion does not delay scoring. During this wait a second EndRound can still turn
        // the round into a draw.
        koTimeLock = true;
        uiScript.StopAllCoroutines();
        if (roffoCoroutine != null)
        {
            StopCoroutine(roffoCoroutine);
        }

        yield return new WaitForSecondsRealtime(minKoTime);

        firstFightState = WrestlerState.Extras;
        secondFightState = WrestlerState.Extras;
        UpdateEndRound();
        var matchEnded = SetFinalWinner();
        // Read before UpdateEndMatch increments matches, so it is true during the mode's last
        // match.
        var allMatchesEnded = matches == maxMatches;
        StartCoroutine(FinishFight(matchEnded, allMatchesEnded));
        // The lock is released only after FinishFight has been started.
        koTimeLock = false;
    }

    private IEnumerator PrepareRoffo(PlayerNumber initiator)
    {
        // Each check of winner inside this coroutine ends the grab if the round was decided
        // meanwhile.
        if (winner != PlayerNumber.Draw)
        {
            yield break;
        }

        firstFightState = WrestlerState.Standby;
        secondFightState = WrestlerState.Standby;
        if (initiator == PlayerNumber.First) // Grab Player 1
        {
            firstFightState = WrestlerState.Roffo;
        } else if (initiator == PlayerNumber.Second) // Grab Player 2
        {
            secondFightState = WrestlerState.Roffo;
        }

        roffoMode = RoffoMode.Prepare;
        roffoInitiator = initiator;
        uiScript.StopTimer();
        uiScript.GrabPhase();

        // Check Cancel
        var startTime = Time.time;
        // A grab by the first player can be cancelled for 0.3 s, one by the second player for
        // minRoffoExitTime. The initiator keeps the grab if no cancel arrives inside this window.
        float cancelTime = initiator == PlayerNumber.First ? 0.3f : minRoffoExitTime;
        
        while (true)
        {
            if (winner != PlayerNumber.Draw) // Someone won the round
            {
                yield break;
            }

            if (Time.time - startTime > cancelTime)
            {
                break;
            }

            if (cancelGrab)
            {
                cancelGrab = false;
                // The first cancel counts 2 and each later one counts 1, so the timer restarts at
                // maxMatchTime / grabCancels² clamped to 3–1000. With maxMatchTime 60, that gives
                // 15, then about 6.67, then 3.75, then 2.4 raised to 3.
                grabCancels += grabCancels == 0 ? 2 : 1;

                firstFightState = WrestlerState.Lewato;
                secondFightState = WrestlerState.Lewato;
                roffoMode = RoffoMode.Charge;
                roffoInitiator = PlayerNumber.Draw;
                uiScript.CancelGrabPhase();
                uiScript.StartTimer(Mathf.Clamp(maxMatchTime / (grabCancels * grabCancels), 3, 1000));
                yield break;
            }

            yield return null;
        }
        
        // Once the cancel window passes, both wrestlers flash to Roffo for 0.06 s, stand by during
        // the announce, then return to Roffo with the second timer. FinalRoffo is reached only
        // through EndRoffoPrepare.
        yield return StartCoroutine(uiScript.StartResistance());
        uiScript.PreparePhase();
        roffoMode = RoffoMode.Prepare;

        firstFightState = WrestlerState.Roffo;
        secondFightState = WrestlerState.Roffo;
        yield return new WaitForSeconds(0.06f);

        firstFightState = WrestlerState.Standby;
        secondFightState = WrestlerState.Standby;
        yield return StartCoroutine(uiScript.PrepareRoffoAnnounce());
        
        firstFightState = WrestlerState.Roffo;
        secondFightState = WrestlerState.Roffo;

        uiScript.StartTimer(maxSecondMatchTime);
    }

    private IEnumerator FinalRoffo()
    {
        // The smash announce runs with both wrestlers on Standby, then RoffoSmash becomes active
        // under the third timer.
        uiScript.SmashPhase();
        // Wait Announce
        firstFightState = WrestlerState.Standby;
        secondFightState = WrestlerState.Standby;
        yield return StartCoroutine(uiScript.SmashRoffoAnnounce());

        firstFightState = WrestlerState.Roffo;
        secondFightState = WrestlerState.Roffo;
        roffoMode = RoffoMode.Smash;
        uiScript.StartTimer(maxThirdMatchTime);
    }

    private IEnumerator FinishFight(bool matchEnd, bool fightEnd)
    {
        yield return StartCoroutine(uiScript.FinishAnnounce());

        // matchEnd means a side reached maxRounds, and the match's result is saved with this round's
        // stats. Otherwise only this round's stats are saved and the same scene reloads for the next
        // round.
        if (matchEnd) // Campaign Active
        {
            SaveRoundResults();
            SaveMatchResults();
            bool matchWin = finalWinner == PlayerNumber.First;

            // Loser Choice
            if (!matchWin)
            {
                countingDown = true;
                yield return StartCoroutine(uiScript.Countdown(maxCountdown));
                countingDown = false;
                if (continueFight)
                {
                    initialized = false;
                    continueFight = false;
                    ReloadScene(true);
                }
                else if (!continueFight)
                {
                    EndFight(); // End Battle
                }
            }
            else
            {
                // A won match advances matches and the opponent, then either goes to the next
                // match or, after the mode's last match, ends the campaign.
                initialized = false;
                UpdateEndMatch();
                if (!fightEnd) // Match Active
                {
                    ReloadScene(true);
                }
                else // End Campaign
                {
                    EndFight(); // End Battle
                }
            }
        }
        else // No Campaign
        {
            SaveRoundResults();
            ReloadScene(false);
        }
    }
}
