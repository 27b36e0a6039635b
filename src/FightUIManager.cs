/*
 * Runs the fight screen's HUD: health, stamina and trail bars, the blood frame, the round timer,
 * the announcer, the resistance bar, the pause panel and the tutorial panel. PresetInfo has to run
 * once FightManager holds both fighters. It stores each side as a PlayerInfo or an AIBrain, wires
 * the touch buttons for a human first side, and Update then reads those stats every frame. The
 * round timer ticks through InvokeRepeating and, at zero, RoundTimeout picks a loser by health or
 * by the resistance bar and hands it to FightManager. Flags tie the parts together: announcing
 * blocks Pause, resisting freezes the bars, and timeout carries a timed-out round into
 * FinishAnnounce.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FightUIManager : MonoBehaviour
{
    #region ALL UI OBJECTS

    [Header("Display Objects")]
    public GameObject firstPlayerHolder;
    public GameObject secondPlayerHolder;
 
    public Image firstPlayerHealth;
    /// <summary>
    /// Lags behind the main bar. HealthbarTrail shrinks it toward the main bar's fill one second
    /// after a hit is reported.
    /// </summary>
    public Image firstPlayerHealthTrail;

    public Image firstPlayerStamina;

    public Text firstPlayerName;

    public Image secondPlayerHealth;
    public Image secondPlayerHealthTrail;
    public Image secondPlayerStamina;

    public Text secondPlayerName;

    public GameObject resistanceHolder;
    public Image resistanceBar;
    /// <summary>
    /// Set by StartResistance. While it is true, Update only keeps the third button opaque and
    /// skips every bar update.
    /// </summary>
    public bool resisting;

    public GameObject tutorialHolder;
    public Text tutorialDescription;
    public Text tutorialTitle;
    /// <summary>
    /// Set by NextTutorial and cleared by StartTutorial after each page, so each press advances one
    /// page.
    /// </summary>
    public bool nextTutorial;
    public bool tutorialOngoing;

    [Header("Interaction Buttons")]
    public EventTrigger backButton;
    public EventTrigger forwardButton;
    public EventTrigger firstButton;
    public EventTrigger secondButton;
    public EventTrigger thirdButton;
    public EventTrigger fourthButton;
    public EventTrigger fifthButton;
    public EventTrigger firstItemButton;
    public EventTrigger secondItemButton;
    /// <summary>
    /// Assigned in Start. Update changes its alpha to show whether the third button's move is
    /// available.
    /// </summary>
    public Image thirdButtonImage;

    [Header("Announcer")]
    public Animator announcerAnimator;
    public Image announcerOverlay;
    public Text announcer;
    /// <summary>
    /// True from Announce until AnnounceEnd runs one clip length later. Pause is ignored while it
    /// is set.
    /// </summary>
    public bool announcing;

    [Header("Round Timer")]
    public Text timer;
    /// <summary>
    /// Seconds left in the round. TimerCountdown lowers it by one per tick.
    /// </summary>
    public float time;
    public bool timerStart;
    /// <summary>
    /// Set by RoundTimeout for a timed-out fight. FinishAnnounce reads it, shows the timeout
    /// announcement and clears it.
    /// </summary>
    public bool timeout;

    [Header("Countdown")]
    public bool countingDown;

    [Header("BloodFrame")]
    public Image bloodFrame;

    [Header("PauseMenu")]
    public GameObject pauseHolder;
    #endregion

    #region ALL MANAGER REFERENCES
    /// <summary>
    /// Holds either a PlayerInfo or an AIBrain. Every reader tests which one with an `as` cast
    /// before using it.
    /// </summary>
    public Object firstPlayerInfoScript;
    public Object secondPlayerInfoScript;

    /// <summary>
    /// These three delegate shapes adapt the movement, attack and item methods to the parameterless
    /// EventTrigger callbacks built below.
    /// </summary>
    public delegate void MoveButtonDelegate(bool move);
    public delegate void ActionButtonDelegate();
    public delegate void ItemButtonDelegate(int id);

    /// <summary>
    /// Guards against starting a second FadeBlood repeat while one is already running.
    /// </summary>
    private bool crossfadingBlood;

    public GameCam camScript;
    #endregion

    #region CUSTOM PROPERTIES
    /// <summary>
    /// Length in seconds of the animator's current state on layer 0. It is read when called and
    /// used both to end `announcing` and to space the announcement coroutines.
    /// </summary>
    public float CurrentClipTime
    {
        get
        {
            return announcerAnimator.GetCurrentAnimatorStateInfo(0).length;
        }
    }

    public string RoundName
    {
        // Round counter as text, shown after the localized round label in GetRoundName.
        get { return SingletonBase<FightManager>.Instance.rounds.ToString(); }
    }
    #endregion

    #region UNITY METHODS
    private void Awake()
    {
        // Found in Awake so camScript exists before any Announce calls AnnounceZoom on it.
        camScript = FindObjectOfType<GameCam>();
    }
    private void Start()
    {
        firstPlayerName.text = SingletonBase<SelectionManager>.Instance.GetPlayer().Name;
        secondPlayerName.text = SingletonBase<SelectionManager>.Instance.GetOpponent().Name;

        // "f0" shows no decimals, so a maximum of 90.4 is displayed as "90".
        timer.text = SingletonBase<FightManager>.Instance.maxMatchTime.ToString("f0");

        // GetComponentsInChildren also returns an Image on the button itself, listed first. Index
        // 1 therefore takes the next Image in the hierarchy, which is the icon whose alpha Update
        // changes.
        thirdButtonImage = thirdButton.GetComponentsInChildren<Image>()[1];
    }

    public void PresetInfo()
    {
        // Unity's bool conversion of a component counts a missing one as false. PlayerInfo is
        // preferred, and AIBrain is taken only when PlayerInfo is absent.
        firstPlayerInfoScript = (SingletonBase<FightManager>.Instance.firstPlayer.GetComponent<PlayerInfo>())
            ? (Object)SingletonBase<FightManager>.Instance.firstPlayer.GetComponent<PlayerInfo>()
            : (Object)SingletonBase<FightManager>.Instance.firstPlayer.GetComponent<AIBrain>();

        secondPlayerInfoScript = (SingletonBase<FightManager>.Instance.secondPlayer.GetComponent<PlayerInfo>())
            ? (Object)SingletonBase<FightManager>.Instance.secondPlayer.GetComponent<PlayerInfo>()
            : (Object)SingletonBase<FightManager>.Instance.secondPlayer.GetComponent<AIBrain>();

        // Runs after both fields are set, because InitControls reads firstPlayerInfoScript.
        InitControls();
    }
    /// <summary>
    /// Wires the on-screen buttons only when the first side is a PlayerInfo. An AI first side gets
    /// no listeners, and the second side is never wired. Movement and attacks are each wired only
    /// if their component exists.
    /// </summary>
    private void InitControls()
    {
        if ((firstPlayerInfoScript as PlayerInfo) != null)
        {
            PlayerInfo playerInfo = firstPlayerInfoScript as PlayerInfo;

            //Assigning Player Movements
            if (playerInfo.GetComponent<PlayerMove>())
            {
                PlayerMove moveCode = playerInfo.GetComponent<PlayerMove>();
                // One delegate serves both events: press passes true and release passes false, so
                // the fighter moves only while the button is held.
                MoveButtonDelegate moveMethod = new MoveButtonDelegate(moveCode.MoveForward);

                AddMoveButtonListener(forwardButton, EventTriggerType.PointerDown, moveMethod, true);
                AddMoveButtonListener(forwardButton, EventTriggerType.PointerUp, moveMethod, false);

                moveMethod = new MoveButtonDelegate(moveCode.MoveBackward);

                AddMoveButtonListener(backButton, EventTriggerType.PointerDown, moveMethod, true);
                AddMoveButtonListener(backButton, EventTriggerType.PointerUp, moveMethod, false);
            }

            if (playerInfo.GetComponent<PlayerAttack>())
            {
                PlayerAttack attackCode = playerInfo.GetComponent<PlayerAttack>();

                // Fetched without a check, unlike PlayerMove and PlayerAttack. The item delegate
                // below is built from it directly.
                PlayerItems itemCode = playerInfo.GetComponent<PlayerItems>();

                ActionButtonDelegate actionMethod = new ActionButtonDelegate(attackCode.LightPunch);

                AddActionButtonListener(firstButton, EventTriggerType.PointerDown, actionMethod);

                actionMethod = new ActionButtonDelegate(attackCode.UppercutPunch);

                AddActionButtonListener(secondButton, EventTriggerType.PointerDown, actionMethod);

                actionMethod = new ActionButtonDelegate(attackCode.RoffoStance);

                AddActionButtonListener(thirdButton, EventTriggerType.PointerDown, actionMethod);

                actionMethod = new ActionButtonDelegate(attackCode.Dodge);

                AddActionButtonListener(fourthButton, EventTriggerType.PointerDown, actionMethod);

                ItemButtonDelegate itemMethod = new ItemButtonDelegate(itemCode.UseItem);
                Sprite firstSprite = null;
                Sprite secondSprite = null;

                // The sprite is assigned inside the condition so it can be reused for the icon
                // below. A slot without a sprite gets no listener.
                if ((firstSprite = SingletonBase<SaveManager>.Instance.SaveData.properties.GetItemSprite(SingletonBase<SelectionManager>.Instance.PlayerFirstItem)) != null)
                {
                    AddItemButtonListener(firstItemButton, EventTriggerType.PointerDown, itemMethod, SingletonBase<SelectionManager>.Instance.PlayerFirstItem);
                }

                // When both slots hold the same id, for example 3 and 3, only the first button is
                // wired. secondSprite stays null, so the second icon is hidden.
                if (SingletonBase<SelectionManager>.Instance.PlayerFirstItem != SingletonBase<SelectionManager>.Instance.PlayerSecondItem)
                {
                    if ((secondSprite = SingletonBase<SaveManager>.Instance.SaveData.properties.GetItemSprite(SingletonBase<SelectionManager>.Instance.PlayerSecondItem)) != null)
                    {
                        AddItemButtonListener(secondItemButton, EventTriggerType.PointerDown, itemMethod, SingletonBase<SelectionManager>.Instance.PlayerSecondItem);
                    }
                }

                // Icons are assigned even when null. The next two lines then disable any null icon
                // so no empty image is drawn.
                firstItemButton.transform.GetChild(0).GetComponent<Image>().sprite = firstSprite;
                secondItemButton.transform.GetChild(0).GetComponent<Image>().sprite = secondSprite;

                if (firstSprite == null) { firstItemButton.transform.GetChild(0).GetComponent<Image>().enabled = false; }
                if (secondSprite == null) { secondItemButton.transform.GetChild(0).GetComponent<Image>().enabled = false; }
            }
        }
    }

    /// <summary>
    /// Each of the three Add*Listener helpers appends a new Entry. Calling one twice on the same
    /// trigger and event adds a second entry, and the action then fires twice.
    /// </summary>
    private void AddMoveButtonListener(EventTrigger trigger, EventTriggerType triggerType, MoveButtonDelegate moveDelegate, bool move)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();

        entry.eventID = triggerType;
        // The lambda captures the delegate and the bool and ignores the event data. Each entry
        // therefore always passes the value it was created with.
        entry.callback.AddListener((BaseEventData) => { moveDelegate(move); });

        trigger.triggers.Add(entry);
    }
    private void AddActionButtonListener(EventTrigger trigger, EventTriggerType triggerType, ActionButtonDelegate actionDelegate)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();

        entry.eventID = triggerType;
        entry.callback.AddListener((BaseEventData) => { actionDelegate(); });

        trigger.triggers.Add(entry);
    }
    private void AddItemButtonListener(EventTrigger trigger, EventTriggerType triggerType, ItemButtonDelegate itemDelegate, int id)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();

        entry.eventID = triggerType;
        // id is captured per entry, so each item button always uses the item id it was wired with.
        entry.callback.AddListener((BaseEventData) => { itemDelegate(id); });

        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// Refreshes the item icons after the selection changes, showing only those that have a sprite.
    /// </summary>
    public void UpdateItemButtons()
    {
        Sprite firstSprite = null;
        Sprite secondSprite = null;


        // Only the icons change here. Listeners added by InitControls are left as they were, and
        // both slots are looked up even when their ids match.
        firstItemButton.transform.GetChild(0).GetComponent<Image>().sprite = firstSprite = SingletonBase<SaveManager>.Instance.SaveData.properties.GetItemSprite(SingletonBase<SelectionManager>.Instance.PlayerFirstItem);
        secondItemButton.transform.GetChild(0).GetComponent<Image>().sprite = secondSprite = SingletonBase<SaveManager>.Instance.SaveData.properties.GetItemSprite(SingletonBase<SelectionManager>.Instance.PlayerSecondItem);

        firstItemButton.transform.GetChild(0).GetComponent<Image>().enabled = firstSprite != null;
        secondItemButton.transform.GetChild(0).GetComponent<Image>().enabled = secondSprite != null;
    }

    /// <summary>
    /// During resistance, Update returns right after forcing the third button opaque. Both players'
    /// bars therefore stay frozen at their last values until resisting is cleared.
    /// </summary>
    private void Update()
    {
        if (resisting)
        {
            if (thirdButtonImage.color.a != 1)
            {
                Color thirdButtonColor = thirdButtonImage.color;
                thirdButtonColor.a = 1;
                thirdButtonImage.color = thirdButtonColor;
            }

            return;
        }

        if ((firstPlayerInfoScript as PlayerInfo) != null)
        {
            PlayerInfo playerInfo = firstPlayerInfoScript as PlayerInfo;


            // Fraction of current to maximum health. It fills the bar and also drives the blood
            // frame below.
            float health = playerInfo.currentStats.health / playerInfo.wrestlerData.Stats.health;
            firstPlayerHealth.fillAmount = health;
            firstPlayerStamina.fillAmount = playerInfo.currentStats.stamina / playerInfo.wrestlerData.Stats.stamina;

            // Only a human first side gets the blood frame. Below 0.1 the alpha is 1, and from 0.1
            // up to 0.5 it is 0.5. For example, 0.3 gives 0.5 and 0.05 gives 1.
            if (health < 0.5f)
            {
                float alpha = 0f;

                if (health < 0.1f) alpha = 1f;
                else if (health < 0.5f) alpha = .5f;
    
                // Runs every frame while health is low, so it overrides FadeBlood's fading. The
                // fade only shows once health is back at 0.5 or more.
                Color bloodFrameColor = bloodFrame.color;
                bloodFrameColor.a = alpha;
                bloodFrame.color = bloodFrameColor;

                if (!crossfadingBlood)
                {
                    crossfadingBlood = true;
                    // Repeats every interval equal to the frame time at the moment it starts,
                    // first firing one second later.
                    InvokeRepeating("FadeBlood", 1f, Time.deltaTime);
                }
            }

            // The third button is drawn at alpha 1 when IsRoffoValid passes and at 0.2 otherwise.
            // The check uses world distance between this fighter and its opponent.
            if (IsRoffoValid(playerInfo.currentStats.stamina, Vector3.Distance(playerInfo.transform.position, playerInfo.opponent.transform.position)))
            {
                if (thirdButtonImage.color.a != 1)
                {
                    Color thirdButtonColor = thirdButtonImage.color;
                    thirdButtonColor.a = 1;
                    thirdButtonImage.color = thirdButtonColor;
                }
            }
            else
            {
                if (thirdButtonImage.color.a != 0.2f)
                {
                    Color thirdButtonColor = thirdButtonImage.color;
                    thirdButtonColor.a = 0.2f;
                    thirdButtonImage.color = thirdButtonColor;
                }
            }
        }

        // An AI side only updates its bars. It gets no blood frame and no button dimming.
        if ((firstPlayerInfoScript as AIBrain) != null)
        {
            AIBrain aiBrain = firstPlayerInfoScript as AIBrain;

            firstPlayerHealth.fillAmount = aiBrain.currentStats.health / aiBrain.wrestlerData.Stats.health;
            firstPlayerStamina.fillAmount = aiBrain.currentStats.stamina / aiBrain.wrestlerData.Stats.stamina;
        }

        // The second side's bars follow the same health and stamina ratios as the first side's.
        if ((secondPlayerInfoScript as PlayerInfo) != null)
        {
            PlayerInfo playerInfo = secondPlayerInfoScript as PlayerInfo;


            secondPlayerHealth.fillAmount = playerInfo.currentStats.health / playerInfo.wrestlerData.Stats.health;
            secondPlayerStamina.fillAmount = playerInfo.currentStats.stamina / playerInfo.wrestlerData.Stats.stamina;
        }

        if ((secondPlayerInfoScript as AIBrain) != null)
        {
            AIBrain aiBrain = secondPlayerInfoScript as AIBrain;

            secondPlayerHealth.fillAmount = aiBrain.currentStats.health / aiBrain.wrestlerData.Stats.health;
            secondPlayerStamina.fillAmount = aiBrain.currentStats.stamina / aiBrain.wrestlerData.Stats.stamina;
        }
    }

    /// <summary>
    /// Lowers alpha by the frame time on each call, so a fully opaque frame fades in about a
    /// second. At zero or below it cancels the repeat and clears the flag, letting Update start a
    /// new fade later.
    /// </summary>
    private void FadeBlood()
    {
        Color bloodFrameColor = bloodFrame.color;

        if (bloodFrameColor.a <= 0f)
        {
            CancelInvoke("FadeBlood");
            crossfadingBlood = false;
            return;
        }

        bloodFrameColor.a -= Time.deltaTime;
        bloodFrame.color = bloodFrameColor;
    }

    public bool IsRoffoValid(float stamina, float distance)
    {
        // All three must hold: FightManager has not locked the move, distance is at most
        // minRoffoDistance, and stamina is at least 5. For example, stamina 5 at exactly the
        // minimum distance passes, but stamina 4.9 fails.
        return !SingletonBase<FightManager>.Instance.IsRoffoLocked() && distance <= SingletonBase<FightManager>.Instance.minRoffoDistance && stamina >= 5f;
    }

    #region TIMER
    #region ROOT
    public void StartTimer(float time)
    {
        // Cancelling first means repeated starts never stack two countdowns.
        StopTimer();

        this.time = time;
        timer.text = time.ToString("f0");

        timerStart = true;

        // The first tick comes one second after the start, then one tick per second.
        InvokeRepeating("TimerCountdown", 1f, 1f);
    }
    /// <summary>
    /// For example, a start of 3 shows 2, then 1, then 0, and on the third tick stops the timer and
    /// calls RoundTimeout. A start of 2.5 goes 1.5, 0.5, then -0.5, which is reset to 0 on the
    /// third tick.
    /// </summary>
    private void TimerCountdown()
    {
        time--;
        timer.text = time.ToString("f0");

        if (time <= 0)
        {
            time = 0;
            timer.text = time.ToString("f0");

            timerStart = false;

            StopTimer();
            RoundTimeout();
        }
    }
    public void StopTimer()
    {
        CancelInvoke("TimerCountdown");
    }

    /// <summary>
    /// What a timeout means depends on FightManager's priority state: a normal fight ends on
    /// health, and the special states end their phase.
    /// </summary>
    private void RoundTimeout()
    {
        WrestlerState wrestlerState = SingletonBase<FightManager>.Instance.GetPriorityFightState();

        if (wrestlerState == WrestlerState.Lewato)
        {
            // The loser starts as None, and equal health leaves it there.
            PlayerNumber loser = PlayerNumber.None;
            float firstPlayerHealth = 0f;
            float secondPlayerHealth = 0f;

            // Either side may be a human or an AI, so health is read from whichever component is
            // present. A side with neither keeps 0.
            if ((firstPlayerInfoScript as PlayerInfo) != null)
            {
                PlayerInfo playerInfo = firstPlayerInfoScript as PlayerInfo;
                firstPlayerHealth = playerInfo.currentStats.health;
            }

            else if ((firstPlayerInfoScript as AIBrain) != null)
            {
                AIBrain aiBrain = firstPlayerInfoScript as AIBrain;
                firstPlayerHealth = aiBrain.currentStats.health;
            }

            if ((secondPlayerInfoScript as PlayerInfo) != null)
            {
                PlayerInfo playerInfo = secondPlayerInfoScript as PlayerInfo;
                secondPlayerHealth = playerInfo.currentStats.health;
            }

            else if ((secondPlayerInfoScript as AIBrain) != null)
            {
                AIBrain aiBrain = secondPlayerInfoScript as AIBrain;
                secondPlayerHealth = aiBrain.currentStats.health;
            }

            // Raw health values are compared, not ratios. For example, 40 against 60 makes the
            // first side the loser whatever their maximums are.
            if (firstPlayerHealth > secondPlayerHealth)
            {
                loser = PlayerNumber.Second;
            }

            else  if (firstPlayerHealth < secondPlayerHealth)
            {
                loser = PlayerNumber.First;
            }

            // Set before EndRound so FinishAnnounce starts with the timeout announcement.
            timeout = true;

            SingletonBase<FightManager>.Instance.EndRound(loser, WinType.Timeout);
        }


        else if (wrestlerState == WrestlerState.Roffo)
        {
            RoffoMode roffoMode = SingletonBase<FightManager>.Instance.roffoMode;

            if (roffoMode == RoffoMode.Prepare)
            {
                // The prepare phase ends with no loser chosen.
                SingletonBase<FightManager>.Instance.EndRoffoPrepare();
            }

            else if (roffoMode == RoffoMode.Smash)
            {
                PlayerNumber loser = PlayerNumber.None;

                // The bar starts at 0.5 in StartResistance. An exact 0.5 at timeout leaves the
                // loser at None.
                if (resistanceBar.fillAmount > 0.5f)
                {
                    loser = PlayerNumber.Second;
                }

                else  if (resistanceBar.fillAmount < 0.5f)
                {
                    loser = PlayerNumber.First;
                }

                // A loser of None is passed as is.
                SingletonBase<FightManager>.Instance.EndRoffoSmash(loser);
            }
        }
    }
    #endregion
    #endregion

    #region COUNTDOWN
    /// <summary>
    /// The Countdown loop sees the cleared flag only at its next check, after its current wait.
    /// </summary>
    public void StopCountdown()
    {
        if (countingDown)
        {
            countingDown = false;
        }
    }
    #endregion

    #region ROFFO
    /// <summary>
    /// Adds value to the bar, then clamps to 0.4–0.6 when clamped is true, or to 0–1 otherwise. For
    /// example, 0.58 plus 0.05 becomes 0.6 when clamped and stays 0.63 when not.
    /// </summary>
    public void SetResistance(float value, bool clamped)
    {
        resistanceBar.fillAmount += value;

        if (clamped)
        {
            if (resistanceBar.fillAmount > .6f)
            {
                resistanceBar.fillAmount = .6f;
            }

            else if (resistanceBar.fillAmount < .4f)
            {
                resistanceBar.fillAmount = .4f;
            }
        }
        
        else
        {
            resistanceBar.fillAmount = Mathf.Clamp(resistanceBar.fillAmount, 0f, 1f);
        }
    }
    #endregion

    /// <summary>
    /// The target is the main bar's fill at the moment of the call. The coroutine runs on
    /// mainScript, so it stops if that script's object is disabled or destroyed.
    /// </summary>
    public void TrailPlayerHealth(PlayerNumber playerNumber, MonoBehaviour mainScript)
    {
        if (playerNumber == PlayerNumber.First)
        {
            mainScript.StartCoroutine(HealthbarTrail(firstPlayerHealth.fillAmount, firstPlayerHealthTrail));
        }

        else if (playerNumber == PlayerNumber.Second)
        {
            mainScript.StartCoroutine(HealthbarTrail(secondPlayerHealth.fillAmount, secondPlayerHealthTrail));
        }
    }

    #region PAUSE METHODS
    public void Pause(bool pause)
    {
        // Ignored while an announcement plays or once FightManager has a winner, so neither the
        // panel nor FightManager's pause changes then.
        if (announcing || SingletonBase<FightManager>.Instance.winner != PlayerNumber.None) return;

        SingletonBase<FightManager>.Instance.Pause(pause);

        if (pause)
        {
            pauseHolder.SetActive(true);
        }
        else
        {
            pauseHolder.SetActive(false);
        }
    }

    public void Quit()
    {
        // Unpauses through FightManager before asking it to quit.
        SingletonBase<FightManager>.Instance.Pause(false);
        SingletonBase<FightManager>.Instance.Quit();
    }
    #endregion
    #endregion

    #region PUBLIC ANNOUNCER METHODS
    /// <summary>
    /// ResetTrigger clears any pending Pop, so one new Pop is queued. The clip length is read at
    /// this moment to schedule AnnounceEnd.
    /// </summary>
    private void Announce(string text)
    {
        announcer.text = text;
        announcerAnimator.ResetTrigger("Pop");
        announcerAnimator.SetTrigger("Pop");

        announcing = true;
        Invoke("AnnounceEnd", CurrentClipTime);

        camScript.AnnounceZoom();
    }

    private void Announce(string text, Color color)
    {
        // Only the overlay's RGB changes, and its current alpha is kept.
        announcerOverlay.color = new Color(color.r, color.g, color.b, announcerOverlay.color.a);
        Announce(text);
    }

    private void AnnounceEnd()
    {
        announcing = false;
    }
    #endregion

    #region STRING HELPER METHODS
    private string GetLocalizedText(int id)
    {
        // Looks up a localized string by id in the language stored in the save data's config.
        LanguageType language = SingletonBase<SaveManager>.Instance.SaveData.config.language;

        return SingletonBase<Database>.Instance.localizedObject.GetLocalText(id).GetText(language);
    }
    private string GetRoundName()
    {
        // The final round has its own label. Other rounds show a label followed by the round
        // number.
        if (SingletonBase<FightManager>.Instance.IsFinalRound())
        {
            return GetLocalizedText(38);
        }

        return $"{GetLocalizedText(37)} {RoundName}";
    }
    /// <summary>
    /// Returns the result text and sets its color through the out parameter. Player mode and
    /// PlayerAndBot mode use different texts. Any other mode, or a winner of None without a draw,
    /// gives an empty string in black.
    /// </summary>
    private string GetWinnerName(out Color color)
    {
        PlayerMode players = SingletonBase<FightManager>.Instance.firstPlayerMode;
        PlayerNumber playerWinner = SingletonBase<FightManager>.Instance.winner;
        bool isDraw = SingletonBase<FightManager>.Instance.draw;

        if (players == PlayerMode.Player)
        {
            if (isDraw)
            {
                color = ColorUtils.HexToColor("#0d49a3");
                return GetLocalizedText(39);
            }

            if (playerWinner == PlayerNumber.First)
            {
                color = ColorUtils.HexToColor("#29a329");
                return GetLocalizedText(40); 
            }

            else if (playerWinner == PlayerNumber.Second)
            {
                color = ColorUtils.HexToColor("#AE0000FF");
                return GetLocalizedText(41);
            }
        }

        else if (players == PlayerMode.PlayerAndBot)
        {
            // Set up front so both winner branches share it. A draw overrides it.
            color = ColorUtils.HexToColor("#29a329");

            if (isDraw)
            {
                color = ColorUtils.HexToColor("#0d49a3");
                return "Draw";
            }

            if (playerWinner == PlayerNumber.First)
            {
                return GetLocalizedText(42);
            }
            else if (playerWinner == PlayerNumber.Second)
            {
                return GetLocalizedText(43);
            }
        }

        color = Color.black;
        return string.Empty;
    }

    #endregion

    #region BUTTON HANDLING METHODS
    /// <summary>
    /// Each phase method shows or hides the movement buttons and the first three action buttons.
    /// The fourth and fifth buttons and the item buttons are never touched.
    /// </summary>
    public void PreparePhase()
    {
        forwardButton.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
        firstButton.gameObject.SetActive(true);
        secondButton.gameObject.SetActive(false);
        thirdButton.gameObject.SetActive(false);
    }
    public void GrabPhase()
    {
        forwardButton.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
        firstButton.gameObject.SetActive(false);
        secondButton.gameObject.SetActive(false);
        thirdButton.gameObject.SetActive(true);
    }

    public void CancelGrabPhase()
    {
        forwardButton.gameObject.SetActive(true);
        backButton.gameObject.SetActive(true);
        firstButton.gameObject.SetActive(true);
        secondButton.gameObject.SetActive(true);
        thirdButton.gameObject.SetActive(true);
    }

    public void SmashPhase()
    {
        forwardButton.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
        firstButton.gameObject.SetActive(false);
        secondButton.gameObject.SetActive(false);
        thirdButton.gameObject.SetActive(true);
    }

    public void EndSmashPhase()
    {
        // Triggers "End" on the Animator of the resistance holder.
        resistanceHolder.GetComponent<Animator>().SetTrigger("End");
    }
    #endregion

    #region TUTORIAL METHODS
    public void NextTutorial()
    {
        nextTutorial = true;
    }
    public void EndTutorial()
    {
        // Stops the coroutine that FightManager stored in tutorialCoroutine. The tutorial must
        // have been started through FightManager and kept there for this call to end it.
        SingletonBase<FightManager>.Instance.StopCoroutine(SingletonBase<FightManager>.Instance.tutorialCoroutine);
        tutorialDescription.text = tutorialTitle.text = string.Empty;
        tutorialHolder.SetActive(false);

        tutorialOngoing = false;
    }
    #endregion

    #region COROUTINES

    #region ANNOUNCER COROUTINES
    /// <summary>
    /// Shows three announcements, each followed by a wait of one clip length. WaitForSeconds uses
    /// scaled time, so a time scale of 0 holds this sequence.
    /// </summary>
    public IEnumerator PrepareAnnounce()
    {
        yield return new WaitForSeconds(.5f);

        Announce(GetRoundName());
        SingletonBase<SoundManager>.Instance.PlaySFX("daan");

        yield return new WaitForSeconds(CurrentClipTime);

        Announce(GetLocalizedText(44));
        SingletonBase<SoundManager>.Instance.PlaySFX("daan");

        yield return new WaitForSeconds(CurrentClipTime);

        Announce(GetLocalizedText(45), ColorUtils.HexToColor("#AE0000FF"));
        SingletonBase<SoundManager>.Instance.PlaySFX("punch");

        yield return new WaitForSeconds(CurrentClipTime);
    }

    /// <summary>
    /// Same three-step pattern as PrepareAnnounce, with no initial delay and a black overlay for
    /// the first two steps.
    /// </summary>
    public IEnumerator PrepareRoffoAnnounce()
    {
        Announce(GetLocalizedText(46), Color.black);
        SingletonBase<SoundManager>.Instance.PlaySFX("daan");

        yield return new WaitForSeconds(CurrentClipTime);

        Announce(GetLocalizedText(44), Color.black);
        SingletonBase<SoundManager>.Instance.PlaySFX("daan");

        yield return new WaitForSeconds(CurrentClipTime);

        Announce(GetLocalizedText(45), ColorUtils.HexToColor("#AE0000FF"));
        SingletonBase<SoundManager>.Instance.PlaySFX("fight");

        yield return new WaitForSeconds(CurrentClipTime);
    }

    public IEnumerator SmashRoffoAnnounce()
    {
        Announce(GetLocalizedText(48), Color.black);
        SingletonBase<SoundManager>.Instance.PlaySFX("daan");

        yield return new WaitForSeconds(CurrentClipTime);

        Announce(GetLocalizedText(44), Color.black);
        SingletonBase<SoundManager>.Instance.PlaySFX("daan");

        yield return new WaitForSeconds(CurrentClipTime);

        Announce(GetLocalizedText(47), ColorUtils.HexToColor("#AE0000FF"));
        SingletonBase<SoundManager>.Instance.PlaySFX("punch");

        yield return new WaitForSeconds(CurrentClipTime);
    }

    /// <summary>
    /// Uses realtime waits, so the results still play while the time scale is 0. The order is:
    /// timeout text if flagged, then a KO or knockdown announcement, then the winner.
    /// </summary>
    public IEnumerator FinishAnnounce()
    {
        if (timeout)
        {
            Announce(GetLocalizedText(49));
            SingletonBase<SoundManager>.Instance.PlaySFX("punch");

            yield return new WaitForSecondsRealtime(CurrentClipTime + 1f);

            timeout = false;
        }

        WinType winType = SingletonBase<FightManager>.Instance.winType;

        if (winType == WinType.Knockout)
        {
            Announce("KO", ColorUtils.HexToColor("#AE0000FF"));

            yield return new WaitForSecondsRealtime(CurrentClipTime + 4f);
        }

        else if (winType == WinType.Knockdown)
        {
            yield return new WaitForSecondsRealtime(.8f);

            Announce("Daan", ColorUtils.HexToColor("#AE0000FF"));

            yield return new WaitForSecondsRealtime(CurrentClipTime + 4f);
        }

        Color resultColor;
        Announce(GetWinnerName(out resultColor), resultColor);

        yield return new WaitForSecondsRealtime(CurrentClipTime);
    }
    #endregion
    /// <summary>
    /// Counts down before announcing, so a count of 3 shows 2, 1 and 0, each held for one clip
    /// length. StopCountdown ends it early at the next pass.
    /// </summary>
    public IEnumerator Countdown(int count)
    {
        countingDown = true;
        bool counting = false;
        int countdown = count;

        do
        {
            if (!countingDown) break;

            if (counting) { continue; }

            counting = true;

            countdown--;
            Announce(countdown.ToString());
            SingletonBase<SoundManager>.Instance.PlaySFX("daan");

            yield return new WaitForSeconds(CurrentClipTime);

            counting = false;
        }
        while (countdown != 0);
    }

    /// <summary>
    /// Waits one second, then lowers the bar by a 25th of the starting gap per step. For example,
    /// 0.8 toward 0.5 steps by 0.012 about 25 times. A wait of 0.003 seconds resumes no more than
    /// once per frame, and a zero gap ends after one pass.
    /// </summary>
    private IEnumerator HealthbarTrail(float fillAmount, Image bar)
    {
        yield return new WaitForSeconds(1f);

        float gap = bar.fillAmount - fillAmount;

        do
        {
            bar.fillAmount -= gap / 25f;
            yield return new WaitForSeconds(.003f);
        }

        while (bar.fillAmount > fillAmount);
    }

    /// <summary>
    /// Centers the bar at 0.5, swaps both players' HUDs for the resistance panel and sets
    /// resisting, then yields one frame.
    /// </summary>
    public IEnumerator StartResistance()
    {
        resistanceBar.fillAmount = 0.5f;

        firstPlayerHolder.SetActive(false);
        secondPlayerHolder.SetActive(false);

        resistanceHolder.SetActive(true);
        resisting = true;

        yield return null;
    }

    /// <summary>
    /// Shows pages from two parallel arrays of localized ids, titles[i] paired with descs[i]. The
    /// loop runs descs.Length times, so titles must be at least as long.
    /// </summary>
    public IEnumerator StartTutorial()
    {
        tutorialOngoing = true;

        tutorialHolder.SetActive(true);

        int[] titles = 
        {
            50,

            51,
            51,
            51,
            51,

            52,

            53,
            53,
            53,
            53,
            53,

            54,
            54,

            55,
            55,

            56,
            56
        };

        int[] descs = 
        {
            57,

            58,
            59,
            60,
            61,

            62,

            63,
            64,
            65,
            66,
            67,

            68,
            69,

            70,
            71,

            72,
            73
        };

        // The language is read once, so a language change during the tutorial does not apply until
        // it restarts.
        LanguageType language = SingletonBase<SaveManager>.Instance.SaveData.config.language;

        for (int i = 0; i < descs.Length; i++)
        {
            tutorialTitle.text = SingletonBase<Database>.Instance.localizedObject.GetLocalText(titles[i]).GetText(language);
            tutorialDescription.text = SingletonBase<Database>.Instance.localizedObject.GetLocalText(descs[i]).GetText(language);

            while (!nextTutorial) yield return null;

            // Cleared so the next page waits for a fresh press. A press made before a page appears
            // still advances that page at once.
            nextTutorial = false;

            Debug.Log($"TUTORIAL #{i + 1}");
        }

        // Clears the panel the same way EndTutorial does when the pages run out.
        tutorialDescription.text = tutorialTitle.text = string.Empty;
        tutorialHolder.SetActive(false);

        tutorialOngoing = false;
    }
    #endregion
}
