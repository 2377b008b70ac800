/*
 * Starts the provide-support challenge and stores its best minionScore result and upgrade levels.
 * BeginGame follows a fixed order: overmap reset, settings preparation, overmap Init for this
 * mode, creation of an empty reinforcement-free node, publication of that node and a new
 * MapArmiesFighting through GameHandler, and finally the GameScene load. Score keeps medal state
 * plus the best run's counts and serializes them to bytes; Upgrades maps upgrade types to
 * unlocking medals, level effects and names.
 */
using System.Collections.Generic;

public static class GameMode_Challenge_ProvideSupport
{
    public static void BeginGame()
    {
        Analytics.CustomEvent("Challenge_ProvideSupport_Begin");
        Overmap.ResetInit();

        GameSettings.PrepareNewGameUseAll();
        Overmap.Init(GameState.GameMode.Challenge_ProvideSupport);

        // Reinforcements are turned off and a fresh army holder attached before the node is handed
        // to GameHandler.
        OvermapNode overmapNode = OvermapNode.SpawnOvermapNode(OvermapNode.Type.Empty, OvermapNode.NodeMap.Challenge_ProvideSupport);
        overmapNode.DisablePlayerReinforcements();
        overmapNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNode, true, 0);
        overmapNode.SetRandomEnvironment();

        GameHandler.overmapNode = overmapNode;
        GameHandler.mapArmiesFighting = new MapArmiesFighting();


        Loader.Load("GameScene");
    }

    public static string GetChallengeName()
    {
        return Localization.GetString(Localization.Key.Challenge_ProvideSupport);
    }

    public static string GetChallengeDescription()
    {
        // Two localized paragraphs separated by a blank line.
        return Localization.GetString(Localization.Key.Challenge_Text_1_ProvideSupport) + "\n\n" + Localization.GetString(Localization.Key.Challenge_Text_2_ProvideSupport);
    }


    public static string GetBestString()
    {
        // The starting value 0 is never replaced by NewScore with 0, so it means no result;
        // Score.instance must already be constructed.
        if (Score.instance.minionScore == 0)
        {
            return string.Empty;
        }
        else
        {
            return Localization.GetString(Localization.Key.Best) + ": " + Score.instance.minionScore;
        }
    }

    public class Score : ChallengesMode.Score
    {

        /// <summary>
        /// Last constructed Score; read by GetBestString.
        /// </summary>
        public static Score instance;

        public int minionScore;
        public int unitsKilled;
        public int shieldCount;
        public int friendlyKills;
        public int comboKills;

        /// <summary>
        /// A new record starts Unplayed with all counts at 0.
        /// </summary>
        public Score() : base()
        {
            instance = this;
            challenge = ChallengesMode.Challenge.ProvideSupport;
            challengeState = ChallengesMode.ChallengeState.Unplayed;
        }

        /// <summary>
        /// Returns true if the scores was higher than the previous one.
        /// </summary>
        public bool NewScore(
            int minionScore, bool bUnlockedBronze, bool bUnlockedSilver, bool bUnlockedGold,
            int unitsKilled, int shieldCount, int friendlyKills, int comboKills
        )
        {
            // Later checks overwrite earlier ones, so a run newly unlocking bronze and silver at
            // once, neither reached before, ends at Silver. This runs before and apart from the
            // best-score comparison.
            if (bUnlockedBronze && !ReachedBronzeBefore())
            {
                challengeState = ChallengesMode.ChallengeState.Bronze;
            }
            if (bUnlockedSilver && !ReachedSilverBefore())
            {
                challengeState = ChallengesMode.ChallengeState.Silver;
            }
            if (bUnlockedGold && !ReachedGoldBefore())
            {
                challengeState = ChallengesMode.ChallengeState.Gold;
            }

            // Example: stored 40, new 55 replaces all five values and returns true; new 40 or 30
            // leaves them and returns false.
            if (minionScore > this.minionScore)
            {
                this.minionScore = minionScore;
                this.unitsKilled = unitsKilled;
                this.shieldCount = shieldCount;
                this.friendlyKills = friendlyKills;
                this.comboKills = comboKills;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override byte[] Save()
        {
            List<byte> byteList = new List<byte>();

            // challengeState goes first as one byte, so its enum values must fit in 0 to 255; the
            // five ints follow in the order Load reads them, at offsets 1, 5, 9, 13 and 17.
            byteList.Add((byte)challengeState);
            byteList.AddRange(MyUtils.Save_ByteInt(minionScore));
            byteList.AddRange(MyUtils.Save_ByteInt(unitsKilled));
            byteList.AddRange(MyUtils.Save_ByteInt(shieldCount));
            byteList.AddRange(MyUtils.Save_ByteInt(friendlyKills));
            byteList.AddRange(MyUtils.Save_ByteInt(comboKills));

            return byteList.ToArray();
        }

        public override void Load(byte[] byteArr)
        {
            // challenge is not saved, so Load sets it itself.
            challenge = ChallengesMode.Challenge.ProvideSupport;
            // Reads a 21-byte array: one state byte and five four-byte ints.
            challengeState = (ChallengesMode.ChallengeState)byteArr[0];
            minionScore = MyUtils.Load_ByteInt(byteArr, 1);
            unitsKilled = MyUtils.Load_ByteInt(byteArr, 5);
            shieldCount = MyUtils.Load_ByteInt(byteArr, 9);
            friendlyKills = MyUtils.Load_ByteInt(byteArr, 13);
            comboKills = MyUtils.Load_ByteInt(byteArr, 17);
        }

    }

    public class Upgrades : ChallengesMode.PerChallengeUpgrades<Upgrades.Type>
    {

        public static Upgrades instance;

        public Upgrades()
        {
            instance = this;
        }

        public enum Type
        {
            DashTimer,
            Bodyguards,
            ComboShield,
            MovementSpeed,
            ComboPerHit,

        }

        /// <summary>
        /// The default branch is DashTimer's, so unknown values unlock at Unplayed.
        /// </summary>
        public override ChallengesMode.ChallengeState GetUnlockChallengeState(Upgrades.Type type)
        {
            switch (type)
            {
                default:
                case Upgrades.Type.DashTimer: return ChallengesMode.ChallengeState.Unplayed;
                case Upgrades.Type.Bodyguards: return ChallengesMode.ChallengeState.Bronze;
                case Upgrades.Type.ComboShield: return ChallengesMode.ChallengeState.Bronze;
                case Upgrades.Type.MovementSpeed: return ChallengesMode.ChallengeState.Silver;
                case Upgrades.Type.ComboPerHit: return ChallengesMode.ChallengeState.Gold;
            }
        }

        /// <summary>
        /// Here default falls to MovementSpeed, not DashTimer as in the other switches. DashTimer
        /// and ComboPerHit pass the larger bound first (1.8 then 0.8, 30 then 15). ComboShield
        /// returns 0; its values come from GetLevelEffect_Object.
        /// </summary>
        public float GetLevelEffect(Upgrades.Type type)
        {
            int level = levelDic[type];
            switch (type)
            {
                default:
                case Upgrades.Type.MovementSpeed: return GetLevelMinMax(48f, 77f, level);
                case Upgrades.Type.DashTimer: return GetLevelMinMax(1.8f, 0.8f, level);
                case Upgrades.Type.ComboPerHit: return GetLevelMinMax(30, 15, level);
                case Upgrades.Type.Bodyguards: return GetLevelMinMax(3, 8, level);
                case Upgrades.Type.ComboShield: return 0;
            }
        }

        /// <summary>
        /// Only ComboShield is handled, and default joins it, so every type yields the same
        /// two-element array read by position: scale then rotationSpeed.
        /// </summary>
        public object GetLevelEffect_Object(Upgrades.Type type)
        {
            int level = levelDic[type];
            switch (type)
            {
                default:
                case Upgrades.Type.ComboShield:
                    return new float[] {
                        GetLevelMinMax(10f, 20f, level) , //scale 
                        GetLevelMinMax(15f, 45f, level) //rotationSpeed
                    };
            }
        }

        /// <summary>
        /// Bodyguards uses the Friendlies key and ComboPerHit the Upgrade_SpecialsCharge key;
        /// default gives DashTimer's name.
        /// </summary>
        public string GetUpgradeName(Upgrades.Type type)
        {
            switch (type)
            {
                default:
                case Upgrades.Type.DashTimer: return Localization.GetString(Localization.Key.Upgrade_DashRecharge); ;
                case Upgrades.Type.Bodyguards: return Localization.GetString(Localization.Key.Friendlies); ;
                case Upgrades.Type.ComboShield: return Localization.GetString(Localization.Key.Combo_Shield); ;
                case Upgrades.Type.MovementSpeed: return Localization.GetString(Localization.Key.Upgrade_Speed); ;
                case Upgrades.Type.ComboPerHit: return Localization.GetString(Localization.Key.Upgrade_SpecialsCharge); ;
            }
        }
    } // end class Upgrades
} // end class GameMode_Challenge_ProvideSupport
