using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The results of the current battle, gathered while it runs and shown by Window_MapResults at its
/// end.
/// </summary>
public static class MapResults {

    public enum Type {
        PlayerKill,
    }

    /// <summary>
    /// The player's level and experience before the battle and what it earned, for the results
    /// window's experience bar.
    /// </summary>
    public class ExperienceAnim {
        public int startLevel;
        public int startLevelExp;
        public int lastLevel;
        public int upgradePoints;
        public int comboPoints;
        public string extraMessage;
    }

    public class HeroStats {
        public Overmap_Hero overmapHero;
        public int kills;
        public int deaths;
    }

    public static bool friendlyWin;
    public static int friendlyKills;
    public static int friendlyDeaths;
    public static int enemyKills;
    public static int enemyDeaths;
    public static int playerKills;
    public static int playerDeaths;
    public static int friendlyArmyStart;
    public static int friendlyArmyEnd;
    public static int enemyArmyStart;
    public static int enemyArmyEnd;
    public static int goldScavengedAmount;
    public static int experienceGained;
    public static ExperienceAnim experienceAnim;
    public static List<HeroStats> heroStatsList;

    public static void Init() {
        throw new System.NotImplementedException();
    }

    public static void AddOvermapHero(Overmap_Hero overmapHero) {
        throw new System.NotImplementedException();
    }

    public static void Trigger(Type type) {
        throw new System.NotImplementedException();
    }

    public static bool IsMapOver() {
        throw new System.NotImplementedException();
    }

    public static void AddGoldScavengedAmount(int amount) {
        goldScavengedAmount += amount;
    }

    public static void SetupLivingAmounts(int friendlyAlive, int enemyAlive) {
        throw new System.NotImplementedException();
    }

    public static void CalculateGoldScavengedPerKill() {
        throw new System.NotImplementedException();
    }

    public static void CalculatePlayerExperience() {
        throw new System.NotImplementedException();
    }

    public static void ShowResults() {
        throw new System.NotImplementedException();
    }
}
