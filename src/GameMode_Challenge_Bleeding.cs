/*
 * Starts the bleeding challenge and records its best killCount run and upgrade levels. BeginGame
 * resets and re-initializes the overmap for this mode, spawns an empty node on the challenge map
 * with reinforcements off, hands it and a new MapArmiesFighting to GameHandler, and loads
 * GameScene last so the scene finds them. Score tracks medals and the best run's stats and
 * round-trips them through a 21-byte array; Upgrades supplies each upgrade's unlock medal, effect
 * value and name.
 */
using System.Collections.Generic;

public static class GameMode_Challenge_Bleeding
{
    public static void BeginGame()
    {
        Analytics.CustomEvent("Challenge_Bleeding_Begin");
        Overmap.ResetInit();

        GameSettings.PrepareNewGameUseAll();
        Overmap.Init(GameState.GameMode.Challenge_Bleeding);

        OvermapNode overmapNode = OvermapNode.SpawnOvermapNode(OvermapNode.Type.Empty, OvermapNode.NodeMap.Challenge_Bleeding);
        overmapNode.DisablePlayerReinforcements();
        overmapNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNode, true, 0);
        overmapNode.SetRandomEnvironment();

        GameHandler.overmapNode = overmapNode;
        GameHandler.mapArmiesFighting = new MapArmiesFighting();


        Loader.Load("GameScene");
    }

    public static string GetChallengeName()
    {
        return Localization.GetString(Localization.Key.Challenge_Bleeding);
    }

    public static string GetChallengeDescription()
    {
        // Three localized paragraphs joined with blank lines between them.
        return Localization.GetString(Localization.Key.Challenge_Text_1_Bleeding) + "\n\n" + Localization.GetString(Localization.Key.Challenge_Text_2_Bleeding) + "\n\n" + Localization.GetString(Localization.Key.Challenge_Text_3_Bleeding);
    }


    public static string GetBestString()
    {
        // 0 is the starting value and NewScore only stores a larger count, so 0 means nothing to
        // show; needs Score.instance to be set by a constructor first.
        if (Score.instance.killCount == 0)
        {
            return string.Empty;
        }
        else
        {
            return Localization.GetString(Localization.Key.Best) + ": " + Score.instance.killCount;
        }
    }

    public class Score : ChallengesMode.Score
    {

        /// <summary>
        /// Overwritten by each new Score, so GetBestString reads the latest one.
        /// </summary>
        public static Score instance;

        public int killCount;
        public int refreshCount;
        public int friendlyKills;
        public int healCount;
        public int knightsKilled;

        public Score() : base()
        {
            instance = this;
            challenge = ChallengesMode.Challenge.Bleeding;
            // A fresh record is Unplayed with zero counts until NewScore or Load fills it.
            challengeState = ChallengesMode.ChallengeState.Unplayed;
        }

        /// <summary>
        /// Returns true if the scores was higher than the previous one.
        /// </summary>
        public bool NewScore(
            int killCount, bool bUnlockedBronze, bool bUnlockedSilver, bool bUnlockedGold,
            int refreshCount, int friendlyKills, int healCount, int knightsKilled
        )
        {
            // Checked in ascending order, so gold wins over silver and bronze when more than one
            // is newly reached in the same run. Medal progress is kept even when killCount does
            // not improve.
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

            // Only a strictly higher killCount replaces the record, and the four side stats are
            // replaced with it, so they stay from the same run.
            if (killCount > this.killCount)
            {
                this.killCount = killCount;
                this.refreshCount = refreshCount;
                this.friendlyKills = friendlyKills;
                this.healCount = healCount;
                this.knightsKilled = knightsKilled;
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

            // Byte 0 holds challengeState, then killCount, refreshCount, friendlyKills, healCount
            // and knightsKilled; Load expects them at offsets 1, 5, 9, 13 and 17, so the order
            // must stay matched.
            byteList.Add((byte)challengeState);
            byteList.AddRange(MyUtils.Save_ByteInt(killCount));
            byteList.AddRange(MyUtils.Save_ByteInt(refreshCount));
            byteList.AddRange(MyUtils.Save_ByteInt(friendlyKills));
            byteList.AddRange(MyUtils.Save_ByteInt(healCount));
            byteList.AddRange(MyUtils.Save_ByteInt(knightsKilled));

            return byteList.ToArray();
        }

        public override void Load(byte[] byteArr)
        {
            // challenge is not among the saved bytes, so Load restores it directly.
            challenge = ChallengesMode.Challenge.Bleeding;
            // byteArr must hold 21 bytes: the state byte plus five four-byte ints.
            challengeState = (ChallengesMode.ChallengeState)byteArr[0];
            killCount = MyUtils.Load_ByteInt(byteArr, 1);
            refreshCount = MyUtils.Load_ByteInt(byteArr, 5);
            friendlyKills = MyUtils.Load_ByteInt(byteArr, 9);
            healCount = MyUtils.Load_ByteInt(byteArr, 13);
            knightsKilled = MyUtils.Load_ByteInt(byteArr, 17);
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
            ViewDistance,
            HealAmount,
            RefreshTimer,
            Friendlies,
            PassiveCombo,

        }

        /// <summary>
        /// Unlisted values take the default, which is ViewDistance's Unplayed. Two upgrades open at
        /// Bronze, one at Silver and one at Gold.
        /// </summary>
        public override ChallengesMode.ChallengeState GetUnlockChallengeState(Upgrades.Type type)
        {
            switch (type)
            {
                default:
                case Upgrades.Type.ViewDistance: return ChallengesMode.ChallengeState.Unplayed;
                case Upgrades.Type.HealAmount: return ChallengesMode.ChallengeState.Bronze;
                case Upgrades.Type.RefreshTimer: return ChallengesMode.ChallengeState.Bronze;
                case Upgrades.Type.Friendlies: return ChallengesMode.ChallengeState.Silver;
                case Upgrades.Type.PassiveCombo: return ChallengesMode.ChallengeState.Gold;
            }
        }

        /// <summary>
        /// Every type here is a scalar from GetLevelMinMax; only PassiveCombo passes the larger
        /// bound first (25 then 15), unlike the other four. Unlisted values fall to ViewDistance.
        /// </summary>
        public float GetLevelEffect(Upgrades.Type type)
        {
            int level = levelDic[type];
            switch (type)
            {
                default:
                case Upgrades.Type.ViewDistance: return GetLevelMinMax(90f, 180f, level); //viewDistance
                case Upgrades.Type.HealAmount: return GetLevelMinMax(50, 200, level); //healAmt
                case Upgrades.Type.RefreshTimer: return GetLevelMinMax(4f, 30f, level); //timer
                case Upgrades.Type.PassiveCombo: return GetLevelMinMax(25f, 15f, level); //timer
                case Upgrades.Type.Friendlies: return GetLevelMinMax(2, 12, level); //remaining
            }
        }

        /// <summary>
        /// Default gives ViewDistance's name; HealAmount uses the Combo_Healing key.
        /// </summary>
        public string GetUpgradeName(Upgrades.Type type)
        {
            switch (type)
            {
                default:
                case Upgrades.Type.ViewDistance: return Localization.GetString(Localization.Key.ViewDistance);
                case Upgrades.Type.HealAmount: return Localization.GetString(Localization.Key.Combo_Healing);
                case Upgrades.Type.RefreshTimer: return Localization.GetString(Localization.Key.RefreshTimer);
                case Upgrades.Type.PassiveCombo: return Localization.GetString(Localization.Key.Upgrade_PassiveCombo);
                case Upgrades.Type.Friendlies: return Localization.GetString(Localization.Key.Friendlies);
            }
        }

    } // end class Upgrades
} // end class GameMode_Challenge_Bleeding
