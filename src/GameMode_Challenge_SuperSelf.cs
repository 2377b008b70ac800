/*
 * Starts the super-self challenge and keeps its best time and upgrade levels. BeginGame prepares
 * the overmap for this mode, builds one empty node with reinforcements disabled, publishes it and
 * a new MapArmiesFighting through GameHandler, then loads GameScene. Score ranks runs by a float
 * time, higher being better, and saves it together with medal state and five counters; Upgrades
 * maps each upgrade to its unlocking medal, level effect and name. Nested classes expose their
 * latest object through static instance fields.
 */
using System.Collections.Generic;

public class GameMode_Challenge_SuperSelf {

    public static void BeginGame() {
        Analytics.CustomEvent("Challenge_SuperSelf_Begin");
        Overmap.ResetInit();

        GameSettings.PrepareNewGameUseAll();
        Overmap.Init(GameState.GameMode.Challenge_SuperSelf);

        OvermapNode overmapNode = OvermapNode.SpawnOvermapNode(OvermapNode.Type.Empty, OvermapNode.NodeMap.Challenge_SuperSelf);
        overmapNode.DisablePlayerReinforcements();
        overmapNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNode, true, 0);
        overmapNode.SetRandomEnvironment();

        GameHandler.overmapNode = overmapNode;
        GameHandler.mapArmiesFighting = new MapArmiesFighting();


        Loader.Load("GameScene");
    }

    public static string GetChallengeName() {
        return Localization.GetString(Localization.Key.Combo_SuperSelf);
    }

    public static string GetChallengeDescription() {
        // Three localized paragraphs joined by blank lines.
        return Localization.GetString(Localization.Key.Challenge_Text_1_SuperSelf) + "\n\n" + Localization.GetString(Localization.Key.Challenge_Text_2_SuperSelf) + "\n\n" + Localization.GetString(Localization.Key.Challenge_Text_3_SuperSelf);
    }


    public static string GetBestString() {
        // time starts at 0 and only a larger time is stored, so 0 means no run yet; otherwise the
        // best is formatted with MyUtils.GetTimeHMS.
        if (Score.instance.time == 0) {
            return string.Empty;
        } else {
            return Localization.GetString(Localization.Key.Best) + ": " + MyUtils.GetTimeHMS(GameMode_Challenge_SuperSelf.Score.instance.time, false, true, true, true);
        }
    }

    public class Score : ChallengesMode.Score {

        /// <summary>
        /// Replaced by each new Score; GetBestString reads it.
        /// </summary>
        public static Score instance;

        /// <summary>
        /// Ranking value: NewScore keeps the larger time; the int fields below come from the same
        /// run.
        /// </summary>
        public float time;
        public int unitsKilled;
        public int superSelfCount;
        public int highestHitCounterTotal;
        public int pickupsGrabbed;
        public int arrowsDodged;

        /// <summary>
        /// A fresh record is Unplayed with time 0 until NewScore or Load changes it.
        /// </summary>
        public Score() : base() {
            instance = this;
            challenge = ChallengesMode.Challenge.SuperSelf;
            challengeState = ChallengesMode.ChallengeState.Unplayed;
        }

        /// <summary>
        /// Returns true if the scores was higher than the previous one.
        /// </summary>
        public bool NewScore(
            float time, bool bUnlockedBronze, bool bUnlockedSilver, bool bUnlockedGold,
            int unitsKilled, int superSelfCount, int highestHitCounterTotal, int pickupsGrabbed, int arrowsDodged
        ) {
            // Medal checks go bronze, silver, gold, so the highest newly reached medal is the one
            // left in challengeState, whatever the time.
            if (bUnlockedBronze && !ReachedBronzeBefore()) {
                challengeState = ChallengesMode.ChallengeState.Bronze;
            }
            if (bUnlockedSilver && !ReachedSilverBefore()) {
                challengeState = ChallengesMode.ChallengeState.Silver;
            }
            if (bUnlockedGold && !ReachedGoldBefore()) {
                challengeState = ChallengesMode.ChallengeState.Gold;
            }

            // A strictly larger time wins: stored 95.5, new 95.5 returns false and the six stored
            // values stay.
            if (time > this.time) {
                this.time = time;
                this.unitsKilled = unitsKilled;
                this.superSelfCount = superSelfCount;
                this.highestHitCounterTotal = highestHitCounterTotal;
                this.pickupsGrabbed = pickupsGrabbed;
                this.arrowsDodged = arrowsDodged;
                return true;
            } else {
                return false;
            }
        }

        public override byte[] Save() {
            List<byte> byteList = new List<byte>();

            byteList.Add((byte)challengeState);
            // time is written with factor 1000 and read with the same factor in Load; the two must
            // match. Layout: state byte, time at 1, then five ints at 5, 9, 13, 17 and 21, 25
            // bytes in all.
            byteList.AddRange(MyUtils.Save_ByteFloat(time, 1000));
            byteList.AddRange(MyUtils.Save_ByteInt(unitsKilled));
            byteList.AddRange(MyUtils.Save_ByteInt(superSelfCount));
            byteList.AddRange(MyUtils.Save_ByteInt(highestHitCounterTotal));
            byteList.AddRange(MyUtils.Save_ByteInt(pickupsGrabbed));
            byteList.AddRange(MyUtils.Save_ByteInt(arrowsDodged));

            return byteList.ToArray();
        }

        public override void Load(byte[] byteArr) {
            // challenge is not part of the bytes and is restored here.
            challenge = ChallengesMode.Challenge.SuperSelf;
            challengeState = (ChallengesMode.ChallengeState)byteArr[0];
            time = MyUtils.Load_ByteFloat(byteArr, 1, 1000);
            unitsKilled = MyUtils.Load_ByteInt(byteArr, 5);
            superSelfCount = MyUtils.Load_ByteInt(byteArr, 9);
            highestHitCounterTotal = MyUtils.Load_ByteInt(byteArr, 13);
            pickupsGrabbed = MyUtils.Load_ByteInt(byteArr, 17);
            // arrowsDodged is the sixth value, so byteArr must be at least 25 bytes long.
            arrowsDodged = MyUtils.Load_ByteInt(byteArr, 21);
        }

    }

    public class Upgrades : ChallengesMode.PerChallengeUpgrades<Upgrades.Type> {

        public static Upgrades instance;

        /// <summary>
        /// Calls the base constructor, then makes this the shared instance.
        /// </summary>
        public Upgrades() : base() {
            instance = this;
        }

        public enum Type {
            HealthMax,
            MovementSpeed,
            DashTimer,
            SuperSelfTimer,
            ComboPerPickup,
        }

        /// <summary>
        /// Default joins HealthMax, unlocked at Unplayed; two upgrades open at Bronze, one at
        /// Silver, one at Gold.
        /// </summary>
        public override ChallengesMode.ChallengeState GetUnlockChallengeState(Upgrades.Type type) {
            switch (type) {
                default:
                case Upgrades.Type.HealthMax: return ChallengesMode.ChallengeState.Unplayed;
                case Upgrades.Type.MovementSpeed: return ChallengesMode.ChallengeState.Bronze;
                case Upgrades.Type.DashTimer: return ChallengesMode.ChallengeState.Bronze;
                case Upgrades.Type.SuperSelfTimer: return ChallengesMode.ChallengeState.Silver;
                case Upgrades.Type.ComboPerPickup: return ChallengesMode.ChallengeState.Gold;
            }
        }

        /// <summary>
        /// Default falls to MovementSpeed, whereas the unlock switch defaults to HealthMax.
        /// DashTimer is the only type whose first bound is the larger (1.8 then 0.8).
        /// </summary>
        public float GetLevelEffect(Upgrades.Type type) {
            int level = levelDic[type];
            switch (type) {
                default:
                case Upgrades.Type.MovementSpeed: return GetLevelMinMax(48f, 77f, level);
                case Upgrades.Type.DashTimer: return GetLevelMinMax(1.8f, 0.8f, level);
                case Upgrades.Type.SuperSelfTimer: return GetLevelMinMax(6f, 12f, level);
                case Upgrades.Type.HealthMax: return GetLevelMinMax(60, 200, level);
                case Upgrades.Type.ComboPerPickup: return GetLevelMinMax(8, 11, level);
            }
        }

        /// <summary>
        /// Default gives MovementSpeed's name; ComboPerPickup uses the ComboPerPowerup key.
        /// </summary>
        public string GetUpgradeName(Upgrades.Type type) {
            switch (type) {
                default:
                case Upgrades.Type.MovementSpeed: return Localization.GetString(Localization.Key.Upgrade_Speed);
                case Upgrades.Type.DashTimer: return Localization.GetString(Localization.Key.Upgrade_DashRecharge);
                case Upgrades.Type.SuperSelfTimer: return Localization.GetString(Localization.Key.SuperSelfTimer);
                case Upgrades.Type.HealthMax: return Localization.GetString(Localization.Key.Upgrade_Health);
                case Upgrades.Type.ComboPerPickup: return Localization.GetString(Localization.Key.ComboPerPowerup);
            }
        }
    } // end class Upgrades
} // end class GameMode_Challenge_SuperSelf
