/*
 * Runs three timed Twitch chat events during a battle: a screamer prompt, a reinforcements vote
 * and a meteor shower vote. Init schedules each one on an unscaled FunctionTimer with a random
 * delay. When a vote timer fires, the matching setup method subscribes to TwitchIrc_Single's vote
 * events and to the per-frame Dont_Destroy_Creator.updateFunc, then opens a 25 second voting
 * window. The matching update method counts that window down and applies the winning side. The two
 * votes share the active flags, so only one vote runs at a time. The screamer instead waits for a
 * chat command and then spawns a Screamer that flies across the camera view.
 */
using UnityEngine;

public static class GameHandler_Twitch {

    /// <summary>
    /// Reinforcements vote state: the seconds left in the window, the window length used to draw
    /// the progress fraction, the help and hurt tallies, and whether the vote is open.
    /// </summary>
    private static float twitchReinforcements_timer = 0;
    private static float twitchReinforcements_timerMax;
    private static int twitchReinforcements_VoteHelp;
    private static int twitchReinforcements_VoteHurt;
    private static bool twitchReinforcements_Active;

    /// <summary>
    /// Meteor shower vote state, mirroring the reinforcements fields.
    /// </summary>
    private static float twitchMeteorShower_timer;
    private static float twitchMeteorShower_timerMax;
    private static int twitchMeteorShower_VoteHelp;
    private static int twitchMeteorShower_VoteHurt;
    private static bool twitchMeteorShower_Active;

    public static void Init() {
        // Random Screamer Timer
        float screamerTimer = Random.Range(20f, 600f - GameState.session_Twitch_LastScreamer * 200);
        // The upper bound shrinks by 200 for each point of session_Twitch_LastScreamer. At 2 the
        // range is 20 to 200, and at 3 or more the bound falls to 0 or below. The clamp keeps the
        // delay at 20 seconds or more whatever the roll.
        if (screamerTimer < 20f) {
            screamerTimer = 20f;
        }
        Debug.Log("Twitch: Screamer Timer: " + screamerTimer + "; " + GameState.session_Twitch_LastScreamer);
        FunctionTimer.NewFunc(SetupScreamer, screamerTimer, "ScreamerTimer", isUnscaledTime:true);
        
        // Random Reinforcements Timer
        float twitchReinforcementsTimer = Random.Range(20f, 600f - GameState.session_Twitch_LastReinforcements * 100);
        // Same idea with a step of 100: LastReinforcements = 1 gives 20 to 500 seconds.
        if (twitchReinforcementsTimer < 20f) {
            twitchReinforcementsTimer = 20f;
        }
        Debug.Log("Twitch: Reinforcements Timer: " + twitchReinforcementsTimer + "; " + GameState.session_Twitch_LastReinforcements);
        FunctionTimer.NewFunc(Twitch_SetupReinforcements, twitchReinforcementsTimer, "Twitch_ReinforcementsTimer", isUnscaledTime:true);

        // Random Meteor Shower Timer
        twitchReinforcementsTimer = Random.Range(20f, 800f - GameState.session_Twitch_LastMeteorShower * 100);
        // This reuses the reinforcements variable for the meteor delay, which starts from an 800
        // second ceiling.
        if (twitchReinforcementsTimer < 20f) {
            twitchReinforcementsTimer = 20f;
        }
        Debug.Log("Twitch: Meteor Shower Timer: " + twitchReinforcementsTimer + "; " + GameState.session_Twitch_LastMeteorShower);
        FunctionTimer.NewFunc(Twitch_SetupMeteorShower, twitchReinforcementsTimer, "Twitch_MeteorShowerTimer", isUnscaledTime:true);
    }

    /// <summary>
    /// Unsubscribes every handler and clears both active flags. Unlike Twitch_StopPendingTimers, it
    /// neither stops the named FunctionTimers nor hides the vote window.
    /// </summary>
    public static void OnDestroy() {
        TwitchIrc_Single.onScreamer -= OnScreamer;
        TwitchIrc_Single.onVoteHelp -= OnVoteHelp_Reinforcements;
        TwitchIrc_Single.onVoteHurt -= OnVoteHurt_Reinforcements;
        Dont_Destroy_Creator.updateFunc -= Twitch_Reinforcements_Update;

        TwitchIrc_Single.onVoteHelp -= OnVoteHelp_MeteorShower;
        TwitchIrc_Single.onVoteHurt -= OnVoteHurt_MeteorShower;
        Dont_Destroy_Creator.updateFunc -= Twitch_MeteorShower_Update;
        twitchReinforcements_Active = false;
        twitchMeteorShower_Active = false;
    }

    /// <summary>
    /// Both vote setups check this flag, which keeps the two voting windows from overlapping.
    /// </summary>
    private static bool IsAnotherTwitchEventActive() {
        return twitchReinforcements_Active || twitchMeteorShower_Active;
    }

    /// <summary>
    /// Stops the three timers by name and unsubscribes both votes. It also clears the flags, so a
    /// vote cut off mid-window is dropped without applying any result.
    /// </summary>
    public static void Twitch_StopPendingTimers() {
        FunctionTimer.StopTimer("ScreamerTimer");

        FunctionTimer.StopTimer("Twitch_ReinforcementsTimer");
        TwitchIrc_Single.onVoteHelp -= OnVoteHelp_Reinforcements;
        TwitchIrc_Single.onVoteHurt -= OnVoteHurt_Reinforcements;
        Dont_Destroy_Creator.updateFunc -= Twitch_Reinforcements_Update;
        Window_TwitchVotes.Hide();

        FunctionTimer.StopTimer("Twitch_MeteorShowerTimer");
        TwitchIrc_Single.onVoteHelp -= OnVoteHelp_MeteorShower;
        TwitchIrc_Single.onVoteHurt -= OnVoteHurt_MeteorShower;
        Dont_Destroy_Creator.updateFunc -= Twitch_MeteorShower_Update;
        Window_TwitchVotes.Hide();
        twitchReinforcements_Active = false;
        twitchMeteorShower_Active = false;
    }

    private static void Twitch_SetupReinforcements() {
        // If the other vote is open, this retries in 120 seconds under the same timer name, so
        // Twitch_StopPendingTimers can still cancel the retry.
        if (IsAnotherTwitchEventActive()) {
            FunctionTimer.NewFunc(Twitch_SetupReinforcements, 120f, "Twitch_ReinforcementsTimer", isUnscaledTime:true);
            return;
        }
        // Removing each handler before adding it keeps it from being registered twice if setup
        // runs again.
        TwitchIrc_Single.onVoteHelp -= OnVoteHelp_Reinforcements;
        TwitchIrc_Single.onVoteHelp += OnVoteHelp_Reinforcements;
        TwitchIrc_Single.onVoteHurt -= OnVoteHurt_Reinforcements;
        TwitchIrc_Single.onVoteHurt += OnVoteHurt_Reinforcements;
        Dont_Destroy_Creator.updateFunc -= Twitch_Reinforcements_Update;
        Dont_Destroy_Creator.updateFunc += Twitch_Reinforcements_Update;
        // Window length in unscaled seconds. The timer starts full, so the first frame shows a
        // fraction of 1.
        twitchReinforcements_timerMax = 25f;
        twitchReinforcements_timer = twitchReinforcements_timerMax;
        twitchReinforcements_VoteHelp = 0;
        twitchReinforcements_VoteHurt = 0;
        twitchReinforcements_Active = true;
        Window_TwitchVotes.Show("Reinforcements", "!help", "!hurt", (twitchReinforcements_timer / twitchReinforcements_timerMax), twitchReinforcements_VoteHelp, twitchReinforcements_VoteHurt);
    }
    private static void Twitch_Reinforcements_Update() {
        // Unscaled time keeps the countdown running when the game's time scale is slowed or
        // paused.
        twitchReinforcements_timer -= Time.unscaledDeltaTime;
        if (twitchReinforcements_timer <= 0f) {
            // Unsubscribing first stops late votes from changing the tallies after the result is
            // decided.
            TwitchIrc_Single.onVoteHelp -= OnVoteHelp_Reinforcements;
            TwitchIrc_Single.onVoteHurt -= OnVoteHurt_Reinforcements;
            Dont_Destroy_Creator.updateFunc -= Twitch_Reinforcements_Update;
            // Finish
            int playerArmy = GameHandler.mapArmiesFighting.GetSoldierAmount(false) + GameHandler.GetAliveUnitCount(false);
            int enemyArmy = GameHandler.mapArmiesFighting.GetSoldierAmount(true) + GameHandler.GetAliveUnitCount(true);

            // A tie counts as help, including 0 to 0 when nobody voted.
            if (twitchReinforcements_VoteHelp >= twitchReinforcements_VoteHurt) {
                // Spawn Reinforcements FRIENDLIES
                Debug.Log("Twitch: Spawning Reinforcements, Help");
                // Help adds 60% of the enemy total, clamped to between 20 and 80. For example, 50
                // soldiers plus 20 alive units gives 70, then 70 × 0.6 = 42. An enemy total of 200
                // gives 120, which is clamped to 80.
                int reinforcementsAmount = Mathf.RoundToInt(enemyArmy * 0.6f);
                if (reinforcementsAmount < 20) {
                    reinforcementsAmount = 20;
                }
                if (reinforcementsAmount > 80) {
                    reinforcementsAmount = 80;
                }
                Window_Info.SetMessageText(Localization.GetString(Localization.Key.FriendliesReinforcedWith, reinforcementsAmount+""), false, false);
                GameHandler.mapArmiesFighting.AddArmySoldierAmount(false, reinforcementsAmount);
            } else {
                // Spawn Reinforcements ENEMIES
                Debug.Log("Twitch: Spawning Reinforcements, Hurt");
                // Hurt gives the enemy 66% of the player total with the same clamp: 30 × 0.66 =
                // 19.8, which rounds to 20.
                int reinforcementsAmount = Mathf.RoundToInt(playerArmy * 0.66f);
                if (reinforcementsAmount < 20) {
                    reinforcementsAmount = 20;
                }
                if (reinforcementsAmount > 80) {
                    reinforcementsAmount = 80;
                }
                Window_Info.SetMessageText(Localization.GetString(Localization.Key.EnemiesReinforcedWith, reinforcementsAmount+""), false, true);
                GameHandler.mapArmiesFighting.AddArmySoldierAmount(true, reinforcementsAmount);
            }

            twitchReinforcements_Active = false;
            // Resetting this counter gives the longest possible delay the next time Init rolls the
            // reinforcements timer.
            GameState.session_Twitch_LastReinforcements = 0;
            Window_TwitchVotes.Hide();
        } else {
            // Redrawn every frame with the remaining fraction and the current tallies.
            Window_TwitchVotes.Show("Reinforcements", "!help", "!hurt", (twitchReinforcements_timer / twitchReinforcements_timerMax), twitchReinforcements_VoteHelp, twitchReinforcements_VoteHurt);
        }
    }
    private static void OnVoteHelp_Reinforcements(TwitchIrc.TwitchTags twitchTags) {
        int amount = 1;
        int size = 22;
        // A special chatter's vote counts 2 and shows in a larger popup, size 30 instead of 22.
        if (twitchTags.IsSpecial()) {
            amount += 1;
            size = 30;
        }

        // Help popups are blue and hurt popups are red.
        Window_TwitchVotes.SpawnPopup("+" + amount + " " + twitchTags.GetUseableName(), MyUtils.GetColor255(51, 179, 255), size);
        twitchReinforcements_VoteHelp += amount;
    }
    private static void OnVoteHurt_Reinforcements(TwitchIrc.TwitchTags twitchTags) {
        int amount = 1;
        int size = 22;
        if (twitchTags.IsSpecial()) {
            amount += 1;
            size = 30;
        }

        Window_TwitchVotes.SpawnPopup("+" + amount + " " + twitchTags.GetUseableName(), MyUtils.GetColor255(255, 54, 54), size);
        twitchReinforcements_VoteHurt += amount;
    }

    private static void Twitch_SetupMeteorShower() {
        // Same retry rule as the reinforcements setup: wait 120 seconds while the other vote is
        // open.
        if (IsAnotherTwitchEventActive()) {
            FunctionTimer.NewFunc(Twitch_SetupMeteorShower, 120f, "Twitch_MeteorShowerTimer", isUnscaledTime:true);
            return;
        }
        TwitchIrc_Single.onVoteHelp -= OnVoteHelp_MeteorShower;
        TwitchIrc_Single.onVoteHelp += OnVoteHelp_MeteorShower;
        TwitchIrc_Single.onVoteHurt -= OnVoteHurt_MeteorShower;
        TwitchIrc_Single.onVoteHurt += OnVoteHurt_MeteorShower;
        Dont_Destroy_Creator.updateFunc -= Twitch_MeteorShower_Update;
        Dont_Destroy_Creator.updateFunc += Twitch_MeteorShower_Update;
        twitchMeteorShower_timerMax = 25f;
        twitchMeteorShower_timer = twitchMeteorShower_timerMax;
        twitchMeteorShower_VoteHelp = 0;
        twitchMeteorShower_VoteHurt = 0;
        twitchMeteorShower_Active = true;
        Window_TwitchVotes.Show("Meteor Shower", "!help", "!hurt", (twitchMeteorShower_timer / twitchMeteorShower_timerMax), twitchMeteorShower_VoteHelp, twitchMeteorShower_VoteHurt);
    }
    private static void Twitch_MeteorShower_Update() {
        twitchMeteorShower_timer -= Time.unscaledDeltaTime;
        if (twitchMeteorShower_timer <= 0f) {
            TwitchIrc_Single.onVoteHelp -= OnVoteHelp_MeteorShower;
            TwitchIrc_Single.onVoteHurt -= OnVoteHurt_MeteorShower;
            Dont_Destroy_Creator.updateFunc -= Twitch_MeteorShower_Update;
            // Finish
            int playerArmy = GameHandler.mapArmiesFighting.GetSoldierAmount(false) + GameHandler.GetAliveUnitCount(false);
            int enemyArmy = GameHandler.mapArmiesFighting.GetSoldierAmount(true) + GameHandler.GetAliveUnitCount(true);
            // Ties favour help. The side picked is passed to Twitch_MeteorShower as true for help
            // and false for hurt.
            if (twitchMeteorShower_VoteHelp >= twitchMeteorShower_VoteHurt) {
                // Spawn MeteorShower FRIENDLIES
                Debug.Log("Twitch: Spawning MeteorShower, Help");
                new Twitch_MeteorShower(true);
            } else {
                // Spawn MeteorShower ENEMIES
                Debug.Log("Twitch: Spawning MeteorShower, Hurt");
                new Twitch_MeteorShower(false);
            }

            twitchMeteorShower_Active = false;
            // Resetting the counter restarts the meteor delay from its longest range the next time
            // Init runs.
            GameState.session_Twitch_LastMeteorShower = 0;
            Window_TwitchVotes.Hide();
        } else {
            Window_TwitchVotes.Show("Meteor Shower", "!help", "!hurt", (twitchMeteorShower_timer / twitchMeteorShower_timerMax), twitchMeteorShower_VoteHelp, twitchMeteorShower_VoteHurt);
        }
    }
    /// <summary>
    /// Same weighting and colours as the reinforcements votes, but these add to the meteor tallies.
    /// </summary>
    private static void OnVoteHelp_MeteorShower(TwitchIrc.TwitchTags twitchTags) {
        int amount = 1;
        int size = 22;
        if (twitchTags.IsSpecial()) {
            amount += 1;
            size = 30;
        }

        Window_TwitchVotes.SpawnPopup("+" + amount + " " + twitchTags.GetUseableName(), MyUtils.GetColor255(51, 179, 255), size);
        twitchMeteorShower_VoteHelp += amount;
    }
    private static void OnVoteHurt_MeteorShower(TwitchIrc.TwitchTags twitchTags) {
        int amount = 1;
        int size = 22;
        if (twitchTags.IsSpecial()) {
            amount += 1;
            size = 30;
        }

        Window_TwitchVotes.SpawnPopup("+" + amount + " " + twitchTags.GetUseableName(), MyUtils.GetColor255(255, 54, 54), size);
        twitchMeteorShower_VoteHurt += amount;
    }

    private static void OnScreamer(TwitchIrc.TwitchTags twitchTags) {
        // The handler unsubscribes itself before spawning, so only the first matching chat message
        // spawns a screamer.
        TwitchIrc_Single.onScreamer -= OnScreamer;
        Window_TwitchScreamer.Hide();
        SpawnScreamer(twitchTags.GetUseableName());
    }
    /// <summary>
    /// Subscribes and asks TwitchIrc_Single to choose a random screamer number. The prompt shown is
    /// "!screamer" with that number appended.
    /// </summary>
    private static void SetupScreamer() {
        TwitchIrc_Single.onScreamer -= OnScreamer;
        TwitchIrc_Single.onScreamer += OnScreamer;
        TwitchIrc_Single.SetupScreamer();
        int randomScreamer = TwitchIrc_Single.GetScreamerRandom();

        Window_TwitchScreamer.Show("!screamer"+randomScreamer);
    }

    private static void SpawnScreamer(string text) {
        Debug.Log("Spawning Screamer!");
        // Resetting this counter gives the longest possible delay the next time Init rolls the
        // screamer timer.
        GameState.session_Twitch_LastScreamer = 0;
        // Spawn Screamer!!
        Material screamerSpriteSheet;

        Unit.Type[] screamerTypes = new Unit.Type[] { Unit.Type.Minion, Unit.Type.Shielder, Unit.Type.Arrow };
        // Unity's integer Random.Range excludes its maximum, so each of the three types has an
        // equal chance. The default label only keeps the compiler satisfied that the variable is
        // assigned.
        switch (screamerTypes[UnityEngine.Random.Range(0, screamerTypes.Length)]) {
            default:
            case Unit.Type.Minion: screamerSpriteSheet = SpriteHolder.instance.m_EnemyMinionSpriteSheet; break;
            case Unit.Type.Shielder: screamerSpriteSheet = SpriteHolder.instance.m_EnemyShielderSpriteSheet; break;
            case Unit.Type.Arrow: screamerSpriteSheet = SpriteHolder.instance.m_EnemyArrowSpriteSheet; break;
        }

        Vector3 startPos, direction;
        Camera camera = Camera.main;
        Transform cameraTransform = camera.transform;
        Vector3 cameraPos = cameraTransform.position;
        // The view's half-width in world units, found as orthographic half-height times aspect
        // ratio.
        float cameraHorizontalDist = camera.orthographicSize * camera.aspect;
        // Picks one of four diagonal paths with equal chance. Each starts 20 units beyond the top
        // or bottom edge of the view, on one side of the centre. It aims at a point 20 units past
        // the opposite edge, on the other side. The normalized difference between the two points
        // becomes a unit direction.
        switch (Random.Range(0, 4)) {
            default:
            // Case 0 goes from the bottom-left to the top-right. Each horizontal offset is rolled
            // on its own, from 0 up to half the view width.
            case 0: startPos = new Vector3(cameraPos.x - UnityEngine.Random.Range(0f, cameraHorizontalDist), cameraPos.y - camera.orthographicSize - 20f); Vector3 pEnd = new Vector3(cameraPos.x + UnityEngine.Random.Range(0f, cameraHorizontalDist), cameraPos.y + camera.orthographicSize + 20f); direction = (pEnd - startPos); direction.Normalize(); break;
            case 1: startPos = new Vector3(cameraPos.x + UnityEngine.Random.Range(0f, cameraHorizontalDist), cameraPos.y - camera.orthographicSize - 20f); Vector3 pEnd1 = new Vector3(cameraPos.x - UnityEngine.Random.Range(0f, cameraHorizontalDist), cameraPos.y + camera.orthographicSize + 20f); direction = (pEnd1 - startPos); direction.Normalize(); break;
            case 2: startPos = new Vector3(cameraPos.x - UnityEngine.Random.Range(0f, cameraHorizontalDist), cameraPos.y + camera.orthographicSize + 20f); Vector3 pEnd2 = new Vector3(cameraPos.x + UnityEngine.Random.Range(0f, cameraHorizontalDist), cameraPos.y - camera.orthographicSize - 20f); direction = (pEnd2 - startPos); direction.Normalize(); break;
            case 3: startPos = new Vector3(cameraPos.x + UnityEngine.Random.Range(0f, cameraHorizontalDist), cameraPos.y + camera.orthographicSize + 20f); Vector3 pEnd3 = new Vector3(cameraPos.x - UnityEngine.Random.Range(0f, cameraHorizontalDist), cameraPos.y - camera.orthographicSize - 20f); direction = (pEnd3 - startPos); direction.Normalize(); break;
        }
        
        var t = GameObject.Instantiate(SpriteHolder.instance.t_pfScreamer);
        GameObject screamerGO = t.gameObject;
        screamerGO.transform.position = startPos;
        // An integer from 0 to 2 is passed as Setup's first argument. The chatter's display name
        // becomes the screamer's text.
        screamerGO.GetComponent<Screamer>().Setup(UnityEngine.Random.Range(0, 3), direction, screamerSpriteSheet, text);
        screamerGO.SetActive(true);
    }
}
