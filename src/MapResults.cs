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

    // Gold scavenged for every enemy soldier killed; experience for every soldier the player's
    // side killed, again for each the player killed, and for a won battle
    private const int GOLD_PER_KILL = 1;
    private const int EXPERIENCE_PER_KILL = 1;
    private const int EXPERIENCE_PER_PLAYER_KILL = 1;
    private const int EXPERIENCE_WIN = 25;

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

    private static bool mapOver;

    public static void Init() {
        mapOver = false;
        friendlyWin = false;
        friendlyKills = 0;
        friendlyDeaths = 0;
        enemyKills = 0;
        enemyDeaths = 0;
        playerKills = 0;
        playerDeaths = 0;
        friendlyArmyStart = GameHandler.mapArmiesFighting.GetSoldierAmount(false);
        enemyArmyStart = GameHandler.mapArmiesFighting.GetSoldierAmount(true);
        friendlyArmyEnd = friendlyArmyStart;
        enemyArmyEnd = enemyArmyStart;
        goldScavengedAmount = 0;
        experienceGained = 0;
        experienceAnim = null;
        heroStatsList = new List<HeroStats>();
    }

    public static void AddOvermapHero(Overmap_Hero overmapHero) {
        HeroStats heroStats = new HeroStats();
        heroStats.overmapHero = overmapHero;
        heroStatsList.Add(heroStats);
    }

    public static void Trigger(Type type) {
        switch (type) {
            case Type.PlayerKill:
                playerKills++;
                break;
        }
    }

    public static bool IsMapOver() {
        return mapOver;
    }

    public static void AddGoldScavengedAmount(int amount) {
        goldScavengedAmount += amount;
    }

    // The armies after the battle: their reserves and the soldiers still standing
    public static void SetupLivingAmounts(int friendlyAlive, int enemyAlive) {
        friendlyArmyEnd = GameHandler.mapArmiesFighting.GetSoldierAmount(false) + friendlyAlive;
        enemyArmyEnd = GameHandler.mapArmiesFighting.GetSoldierAmount(true) + enemyAlive;
    }

    public static void CalculateGoldScavengedPerKill() {
        int gold = friendlyKills * GOLD_PER_KILL;
        GameState.AddGold(gold);
        AddGoldScavengedAmount(gold);
    }

    /// <summary>
    /// Gives the player (and the friendly knights) the battle's experience, keeping where the
    /// player stood before for the results window.
    /// </summary>
    public static void CalculatePlayerExperience() {
        PlayerInfo playerInfo = GameState.playerInfo;
        experienceGained = friendlyKills * EXPERIENCE_PER_KILL + playerKills * EXPERIENCE_PER_PLAYER_KILL + (friendlyWin ? EXPERIENCE_WIN : 0);

        experienceAnim = new ExperienceAnim();
        experienceAnim.startLevel = playerInfo.level;
        experienceAnim.startLevelExp = playerInfo.experience;
        int upgradePointsBefore = playerInfo.upgradePoints;
        int comboPointsBefore = GameState.comboInfo.comboPoints;

        playerInfo.AddExperience(experienceGained, false);
        Hero_Info.AddExperienceToFriendlyHeroes(experienceGained);

        experienceAnim.lastLevel = playerInfo.level;
        experienceAnim.upgradePoints = playerInfo.upgradePoints - upgradePointsBefore;
        experienceAnim.comboPoints = GameState.comboInfo.comboPoints - comboPointsBefore;
        experienceAnim.extraMessage = string.Empty;
    }

    public static void ShowResults() {
        mapOver = true;
        Window_MapResults.Show();
    }
}
