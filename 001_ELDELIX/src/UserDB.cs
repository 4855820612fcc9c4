using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ELDELIX;

/// <summary>
/// The player's saved game, kept as XML under Application.persistentDataPath.
/// </summary>
public static class UserDB {

	/// <summary>
	/// What the file holds.
	/// </summary>
	public class SavedGame {
		public UserCapabs caps = new UserCapabs();
		public int coins;
		public int mission;
		public float turretHor;
		public float turretVer;
		public List<LevelAchievement> levelAchievements = new List<LevelAchievement>();
	}

	public const float MaxLevel = 10;
	public const int MaxMissionLevel = 15;
	private const int StartCoins = 1000;
	public static readonly string[] AirForceGrade = {
		"Private", "Corporal", "Sergeant", "Lieutenant", "Captain",
		"Major", "Colonel", "Brigadier", "General", "Marshal" };

	// The stats in the order they are added to caps.
	private static readonly string[] keys = { "LVL", "HP", "PW", "SK", "SH", "SR", "SP", "RC", "ML" };
	private static readonly string[] titles = { "Level", "Health", "Power", "Skill", "Shield",
		"Shooting Rate", "Rotation Speed", "Reload", "Magazine" };
	private static SavedGame saved;

	private static string FileName {
		get { return Path.Combine( Application.persistentDataPath, "userdb.xml" ); }
	}

	/// <summary>
	/// Loads the saved game, or on a first run starts one: LVL 1, the other stats 0, the first
	/// level unlocked and the aim sliders at the middle.
	/// </summary>
	public static void Initialize() {
		saved = XmlHelper.LoadXmlData<SavedGame>( FileName );
		if( saved != null ) return;

		saved = new SavedGame();
		for( int i = 0; i < keys.Length; i++ ) saved.caps.Add( keys[i], titles[i], titles[i] + " of the soldier and the turret" );
		Set( "LVL", 1 );
		saved.coins = StartCoins;
		saved.mission = 0;
		saved.turretHor = 0.5f;
		saved.turretVer = 0.5f;
		saved.levelAchievements.Add( new LevelAchievement( 0 ) );
	}

	public static void Save() {
		XmlHelper.SaveXmlData( FileName, saved );
	}

	public static DataDB Get( string key ) { return saved.caps.Get( System.Array.IndexOf( keys, key ) ); }
	public static void Set( string key, int value ) { saved.caps.Set( System.Array.IndexOf( keys, key ), value ); }

	public static int GetCoins() { return saved.coins; }
	public static void AddCoins( int coins ) { saved.coins += coins; }

	public static int GetMission() { return saved.mission; }
	public static void SetMission( int mission ) { saved.mission = mission; }

	/// <summary>
	/// The planes of the current mission: 5 for the first, 2 more for each later one.
	/// </summary>
	public static int WarPlaneLimitMission() { return 5 + 2 * saved.mission; }

	public static List<LevelAchievement> GetLevelAchievements() { return saved.levelAchievements; }

	/// <summary>
	/// Keeps the better run: more stars, or as many in less time.
	/// </summary>
	public static void SetLevelAchievement( int levelId, int stars, float time ) {
		LevelAchievement achievement = saved.levelAchievements.Find( a => a.levelId == levelId );
		if( achievement == null ) return;
		if( stars > achievement.nbStars || ( stars == achievement.nbStars && ( achievement.time == 0 || time < achievement.time ) ) ) {
			achievement.nbStars = stars;
			achievement.time = time;
		}
	}

	/// <summary>
	/// Unlocks the level after the current mission when that one was the last unlocked.
	/// </summary>
	public static void CreateNextLevelAchievement() {
		List<LevelAchievement> achievements = saved.levelAchievements;
		if( achievements[achievements.Count - 1].levelId == saved.mission && achievements.Count < MaxMissionLevel ) {
			achievements.Add( new LevelAchievement( saved.mission + 1 ) );
		}
	}

	/// <summary>
	/// Raises LVL by one, up to MaxLevel, once the average of HP, PW, SK and SH has passed it, and
	/// gives the new level; else -1.
	/// </summary>
	public static int CheckLevelUp() {
		int level = Get( "LVL" ).value;
		float average = ( Get( "HP" ).value + Get( "PW" ).value + Get( "SK" ).value + Get( "SH" ).value ) / 4.0f;
		if( average <= level || level >= MaxLevel ) return -1;
		Set( "LVL", level + 1 );
		return level + 1;
	}

	public static float GetTurretHor() { return saved.turretHor; }
	public static float GetTurretVer() { return saved.turretVer; }
	public static void SetTurretHor( float value ) { saved.turretHor = value; }
	public static void SetTurretVer( float value ) { saved.turretVer = value; }
}
