/// <summary>
/// An unlocked level: levelId is the mission index, 0 for the first level.
/// </summary>
public class LevelAchievement {
	public int levelId;
	public int nbStars;
	public float time;

	public LevelAchievement() {}
	public LevelAchievement(int id) { levelId = id; }
}
