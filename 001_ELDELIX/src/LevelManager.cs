/*
 * Shows mission badges one page at a time on the level selection panel. Each page holds
 * MaxMissionLevel - 3 badges. OnEnable opens the page holding the current mission, and NextPage
 * and PreviousPage move by one page when there is one. All three refill the badges from the
 * achievements list; slots past the end of the list get zero stars and the flag set. Choosing a
 * badge stores the mission and switches to the mission panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour {

	[SerializeField]
	private GameObject missionPanel;
	[SerializeField]
	private UILabel currentMissionLabel;
	[SerializeField]
	private List<UILevelBadge> levelBadges;

	private int currentMission;
	private List<LevelAchievement> levelAchievements;
	private int pageFirstIndex = 0;

	public void NextPage()
	{
		int pageCapacity = UserDB.MaxMissionLevel - 3;
		int nextPageBeginIndex = pageFirstIndex + pageCapacity;
		Debug.Log("pageFirstIndex " + pageFirstIndex );
		Debug.Log("nextPageBegin " + nextPageBeginIndex );

		// When the next page would start past the list, it stays on the current page but still
		// refreshes the badges.
		if( nextPageBeginIndex < levelAchievements.Count)
		{
			pageFirstIndex = nextPageBeginIndex;
		}

		// levelBadges must hold at least pageCapacity entries.
		for( int badgeIndex = 0; badgeIndex < pageCapacity; badgeIndex ++ )
		{
			int levelIndex = pageFirstIndex + badgeIndex;
			if( levelIndex < levelAchievements.Count ) 
				levelBadges[badgeIndex].ConfigBadge(levelIndex, levelAchievements[levelIndex].nbStars, false );
			else
				levelBadges[badgeIndex].ConfigBadge(levelIndex, 0, true );
		}
	}

	public void PreviousPage()
	{
		int pageCapacity = UserDB.MaxMissionLevel - 3;
		int previousPageBeginIndex = pageFirstIndex - pageCapacity;
		Debug.Log("pageFirstIndex " + pageFirstIndex );
		Debug.Log("previousPageBegin " + previousPageBeginIndex );

		if( previousPageBeginIndex >= 0)
		{
			pageFirstIndex = previousPageBeginIndex;
		}


		for( int badgeIndex = 0; badgeIndex < pageCapacity; badgeIndex ++ )
		{
			int levelIndex = pageFirstIndex + badgeIndex;
			if( levelIndex < levelAchievements.Count ) 
				levelBadges[badgeIndex].ConfigBadge(levelIndex, levelAchievements[levelIndex].nbStars, false );
			else
				levelBadges[badgeIndex].ConfigBadge(levelIndex, 0, true );
		}
	}

	public void LevelSelected( int levelId )
	{
		UserDB.SetMission( levelId );
		missionPanel.SetActive( true );
		gameObject.SetActive( false );
		currentMissionLabel.text = "x " + UserDB.WarPlaneLimitMission().ToString();
	}

	void OnEnable()
	{
		int pageCapacity = UserDB.MaxMissionLevel - 3;
		currentMission = UserDB.GetMission();
		
		levelAchievements = UserDB.GetLevelAchievements();

		for( int levelIndex = 0 ; levelIndex < levelAchievements.Count ; levelIndex++ )
		{
			if( levelAchievements[levelIndex].levelId == currentMission )
			{
				// Integer division rounds down to the start of the page: a capacity of 6 and an
				// index of 8 give 6. If no entry matches, pageFirstIndex keeps its previous value.
				pageFirstIndex = pageCapacity * ( levelIndex / pageCapacity );
				break;
			}
		}

		for( int badgeIndex = 0; badgeIndex < pageCapacity; badgeIndex ++ )
		{
			int levelIndex = pageFirstIndex + badgeIndex;
			if( levelIndex < levelAchievements.Count ) 
				levelBadges[badgeIndex].ConfigBadge(levelIndex, levelAchievements[levelIndex].nbStars, false );
			else
				levelBadges[badgeIndex].ConfigBadge(levelIndex, 0, true );
		}
	}

	void Start () {
		for( int badgeIndex = 0; badgeIndex < levelBadges.Count; badgeIndex ++ )
		{
			// Every badge in the list is wired, including any beyond pageCapacity.
			levelBadges[badgeIndex].OnLevelChoose += LevelSelected;
		}
	}

	void Update () {
	
	}
}
