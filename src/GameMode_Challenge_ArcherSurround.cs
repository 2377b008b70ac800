/*
 * Starts the archer-surround challenge and keeps its best result and upgrade values. BeginGame
 * resets the overmap, builds one empty node with player reinforcements disabled, stores it and a
 * new MapArmiesFighting in GameHandler, then loads GameScene, which reads that state. Score keeps
 * the best arrowsDodged run with its side stats and medal state, written by Save and read by Load
 * in one fixed byte layout. Upgrades gives each upgrade type its unlocking medal, level-scaled
 * effect and localized name.
 */
using System.Collections.Generic;

public static class GameMode_Challenge_ArcherSurround {
    public static void BeginGame() {
        Analytics.CustomEvent("Challenge_ArcherSurround_Begin");
        Overmap.ResetInit();

        GameSettings.PrepareNewGameUseAll();
        Overmap.Init(GameState.GameMode.Challenge_ArcherSurround);

        OvermapNode overmapNode = OvermapNode.SpawnOvermapNode(OvermapNode.Type.Empty, OvermapNode.NodeMap.Challenge_ArcherSurround);
        overmapNode.DisablePlayerReinforcements();
        overmapNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNode, true, 0);
        overmapNode.SetRandomEnvironment();

        // Both GameHandler fields must be set before Loader.Load, because scene objects such as
        // GameSceneOvermapCamera read overmapNode when they wake.
        GameHandler.overmapNode = overmapNode;
        GameHandler.mapArmiesFighting = new MapArmiesFighting();


        Loader.Load("GameScene");
    }

    public static string GetChallengeName() {
        return Localization.GetString(Localization.Key.Challenge_ArcherSurround);
    }

    public static string GetChallengeDescription() {
        return Localization.GetString(Localization.Key.Challenge_Text_1_ArcherSurround);
    }


    public static string GetBestString() {
        // A new Score starts at 0 and NewScore stores only larger values, so 0 means no run has
        // been recorded and no Best line is shown. Score.instance must exist before this is
        // called.
        if (Score.instance.arrowsDodged == 0) {
            return string.Empty;
        } else {
            return Localization.GetString(Localization.Key.Best) + ": " + Score.instance.arrowsDodged;
        }
    }

    public class Score : ChallengesMode.Score {

        /// <summary>
        /// Set by every constructor, so it holds the most recently built Score.
        /// </summary>
        public static Score instance;

        public int arrowsDodged;
        public int boltsFired;
        public int knightsKilled;
        public int shieldsDeployed;
        public int highestHitCounter;

        public Score() : base() {
            instance = this;
            challenge = ChallengesMode.Challenge.ArcherSurround;
            challengeState = ChallengesMode.ChallengeState.Unplayed;
        }

        /// <summary>
        /// Returns true if the scores was higher than the previous one.
        /// </summary>
        public bool NewScore(
            int arrowsDodged, bool bUnlockedBronze, bool bUnlockedSilver, bool bUnlockedGold,
            int boltsFired, int knightsKilled, int shieldsDeployed, int highestHitCounter
        ) {
            // Medals are checked bronze, silver, gold, so if several unlock in one run the last,
            // highest one is the state kept; this happens whether or not the run beats the best
            // count.
            if (bUnlockedBronze && !ReachedBronzeBefore()) {
                challengeState = ChallengesMode.ChallengeState.Bronze;
            }
            if (bUnlockedSilver && !ReachedSilverBefore()) {
                challengeState = ChallengesMode.ChallengeState.Silver;
            }
            if (bUnlockedGold && !ReachedGoldBefore()) {
                challengeState = ChallengesMode.ChallengeState.Gold;
            }

            // Ties lose: with a stored best of 12, a run of 12 returns false and the side stats
            // stay from the earlier run.
            if (arrowsDodged > this.arrowsDodged) {
                this.arrowsDodged = arrowsDodged;
                this.boltsFired = boltsFired;
                this.knightsKilled = knightsKilled;
                this.shieldsDeployed = shieldsDeployed;
                this.highestHitCounter = highestHitCounter;
                return true;
            } else {
                return false;
            }
        }

        public override byte[] Save() {
            List<byte> byteList = new List<byte>();

            // One state byte, then five ints in field order; Load reads them at offsets 1, 5, 9,
            // 13 and 17, so each int is four bytes (21 in all) and any change here must be
            // mirrored there.
            byteList.Add((byte)challengeState);
            byteList.AddRange(MyUtils.Save_ByteInt(arrowsDodged));
            byteList.AddRange(MyUtils.Save_ByteInt(boltsFired));
            byteList.AddRange(MyUtils.Save_ByteInt(knightsKilled));
            byteList.AddRange(MyUtils.Save_ByteInt(shieldsDeployed));
            byteList.AddRange(MyUtils.Save_ByteInt(highestHitCounter));

            return byteList.ToArray();
        }

        public override void Load(byte[] byteArr) {
            // challenge is not in the saved bytes, so it is set again here.
            challenge = ChallengesMode.Challenge.ArcherSurround;
            challengeState = (ChallengesMode.ChallengeState)byteArr[0];
            arrowsDodged = MyUtils.Load_ByteInt(byteArr, 1);
            boltsFired = MyUtils.Load_ByteInt(byteArr, 5);
            knightsKilled = MyUtils.Load_ByteInt(byteArr, 9);
            shieldsDeployed = MyUtils.Load_ByteInt(byteArr, 13);
            highestHitCounter = MyUtils.Load_ByteInt(byteArr, 17);
        }

    }

    public class Upgrades : ChallengesMode.PerChallengeUpgrades<Upgrades.Type> {

        public static Upgrades instance;

        public Upgrades() {
            instance = this;
        }

        public enum Type {
            HealthMax,
            ComboBolt,
            PassiveCombo,
            SpecialsCounterMax,
            ComboShield,
        }

        /// <summary>
        /// The default label shares HealthMax's branch, so unlisted values unlock at Unplayed.
        /// </summary>
        public override ChallengesMode.ChallengeState GetUnlockChallengeState(Upgrades.Type type) {
            switch (type) {
                default:
                case Upgrades.Type.HealthMax: return ChallengesMode.ChallengeState.Unplayed;
                case Upgrades.Type.ComboBolt: return ChallengesMode.ChallengeState.Bronze;
                case Upgrades.Type.PassiveCombo: return ChallengesMode.ChallengeState.Bronze;
                case Upgrades.Type.SpecialsCounterMax: return ChallengesMode.ChallengeState.Silver;
                case Upgrades.Type.ComboShield: return ChallengesMode.ChallengeState.Gold;
            }
        }

        /// <summary>
        /// For PassiveCombo and SpecialsCounterMax the first bound given to GetLevelMinMax is the
        /// larger (20 then 6, 30 then 15), the reverse of HealthMax. ComboShield and ComboBolt
        /// return 0 since their values come from GetLevelEffect_Object.
        /// </summary>
        public float GetLevelEffect(Upgrades.Type type) {
            int level = levelDic[type];
            switch (type) {
                default:
                case Upgrades.Type.HealthMax: return GetLevelMinMax(100, 300, level);
                case Upgrades.Type.PassiveCombo: return GetLevelMinMax(20f, 6f, level);
                case Upgrades.Type.SpecialsCounterMax: return GetLevelMinMax(30, 15, level);
                case Upgrades.Type.ComboShield: return 0;
                case Upgrades.Type.ComboBolt: return 0;
            }
        }

        /// <summary>
        /// Callers read the array by position, as the trailing comments name. Default falls into
        /// ComboShield, so every type but ComboBolt gets the two-element shield array.
        /// </summary>
        public object GetLevelEffect_Object(Upgrades.Type type) {
            int level = levelDic[type];
            switch (type) {
                default:
                case Upgrades.Type.ComboShield:
                    return new float[] {
                        GetLevelMinMax(10f, 20f, level), //scale 
                        GetLevelMinMax(15f, 50f, level), //rotationSpeed
                    };
                case Upgrades.Type.ComboBolt:
                    // Only speed varies with level; scale stays 310, critMove 15 and critChance
                    // 80.
                    return new float[] {
                        300 + 10, //scale
                        GetLevelMinMax(0.8f, 2.5f, level), //speed
                        15, //critMove
                        80, //critChance
                    };
            }
        }

        public string GetUpgradeName(Upgrades.Type type) {
            switch (type) {
                default:
                case Upgrades.Type.HealthMax: return Localization.GetString(Localization.Key.Upgrade_Health);
                case Upgrades.Type.ComboBolt: return Localization.GetString(Localization.Key.Combo_Bolt);
                case Upgrades.Type.PassiveCombo: return Localization.GetString(Localization.Key.Upgrade_PassiveCombo);
                case Upgrades.Type.SpecialsCounterMax: return Localization.GetString(Localization.Key.Upgrade_SpecialsCharge);
                case Upgrades.Type.ComboShield: return Localization.GetString(Localization.Key.Combo_Shield);
            }
        }

    } // end class Upgrades
} // end class GameMode_Challenge_ArcherSurround
