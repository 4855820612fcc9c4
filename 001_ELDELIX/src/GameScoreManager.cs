/*
 * Keeps score for one mission. Update adds up play time, each ShootingTime call adds the frame
 * time to shooting time, and PlaneDestroyed counts kills. The kill that reaches the plane limit
 * hides the HUD, shows the result panel, grades stars by the share of time spent shooting, and
 * records coins and the mission result in UserDB. GameFailed shows the failure panel instead.
 * Reload and MainMenu save UserDB before changing scene; FailedMainMenu does not. Ads are shown
 * through the ad SDK at its default location.
 */
using UnityEngine;
using ChartboostSDK;

public class GameScoreManager : MonoBehaviour {

	public static GameScoreManager Instance = null;
	/// <summary>
	/// Static, so the count survives scene reloads.
	/// </summary>
	private static int videoAdsCounter= 0;

	public void ShowAds()
	{
		Chartboost.showInterstitial( CBLocation.Default );
		Debug.Log ("Show Adsssss");
	}

	public void ShowMoreApps()
	{
		Chartboost.showMoreApps( CBLocation.Default );
		Debug.Log ("Show Adsssss");
	}

	[SerializeField]
	private UILabel levelUpLabel;
	[SerializeField]
	private UILabel coinsLabel;
	[SerializeField]
	private UILabel hudPlaneDestroyed;
	[SerializeField]
	private UILabel planeDestroyed;
	[SerializeField]
	private UILabel labelGameTime;
	[SerializeField]
	private UILabel failedPlaneDestroyed;
	[SerializeField]
	private UILabel failedLabelGameTime;
	[SerializeField]
	private UISprite[] stars;
	[SerializeField]
	private GameObject resultPanel;
	[SerializeField]
	private GameObject failedResultPanel;

	[SerializeField]
	private GameObject easyController;
	[SerializeField]
	private GameObject topleftScore;
	[SerializeField]
	private AntiAirGun antiAirGun;
	private int currentMission;
	private int warplaneLimitMission;
	private int destroyed;

	public float gameTime;
	public float shootingTime;

	public void Reload()
	{
		UserDB.Save();
		Application.LoadLevel("game");
	}
	public void MainMenu()
	{
		UserDB.CreateNextLevelAchievement();
		UserDB.Save();
		Application.LoadLevel("menu");
	}
	public void FailedMainMenu()
	{
		Application.LoadLevel("menu");
	}

	public void ShootingTime()
	{
		shootingTime += Time.deltaTime;
	}

	public void PlaneDestroyed()
	{
		destroyed ++;
		hudPlaneDestroyed.text = destroyed.ToString() + "/" + warplaneLimitMission.ToString();
		// Compared with ==, so the result runs only once, on the exact kill that reaches the
		// limit.
		if( destroyed == warplaneLimitMission)
		{
			float rate = shootingTime / gameTime;
			int starCounter = 0;
			int coins = 10;
			topleftScore.SetActive( false );
			easyController.SetActive( false );
			resultPanel.SetActive( true );
			planeDestroyed.text = destroyed.ToString() + "/" + warplaneLimitMission.ToString();
			labelGameTime.text = TimeToString( gameTime );
			// Example: 60 s played with 0.6 s of shooting gives a rate of 0.01, three stars, and
			// 10 + 30 = 40 coins before bonuses. The stars array needs at least three entries.
			if( rate < 0.015f ) starCounter = 3;
			else if( rate < 0.05f ) starCounter = 2;
			else if( rate < 0.25f ) starCounter = 1;
			else starCounter = 0;
			coins += starCounter * 10;
			for( int i = 0; i < starCounter; i++) stars[i].gameObject.SetActive( true );

			// Any result other than -1 adds 50 coins times the returned level.
			int newLevel = UserDB.CheckLevelUp();
			if( newLevel != -1 )
			{
				levelUpLabel.gameObject.SetActive(true);
				coins += newLevel * 50;
			}
			// The health bonus is truncated to int: health 100 on mission 3 adds 150 coins.
			coins += (int) (0.5f * antiAirGun.Health * currentMission);
			coinsLabel.text = coins.ToString();
			UserDB.AddCoins( coins );
			UserDB.SetLevelAchievement( currentMission, starCounter, gameTime );

		}
	}

	public void GameFailed()
	{
		topleftScore.SetActive( false );
		easyController.SetActive( false );
		failedResultPanel.SetActive( true );
		failedPlaneDestroyed.text = destroyed.ToString() + "/" + warplaneLimitMission.ToString();
		failedLabelGameTime.text = TimeToString( gameTime );
	}

	private string TimeToString( float time )
	{
		// Example: 125.7 s gives 2 minutes and 5 seconds, shown as 02:05.
		int minutes = (int)(time / 60);
		int seconds = (int)( time - minutes * 60 );
		return minutes.ToString("00") + ":" + seconds.ToString("00");
	}

	void FinishVideo( bool ad_show )
	{
		videoAdsCounter += 1;
	}
	void Start () {
		Instance = this;
		destroyed = 0;
		currentMission = UserDB.GetMission();
		warplaneLimitMission = UserDB.WarPlaneLimitMission();
		hudPlaneDestroyed.text = destroyed.ToString() + "/" + warplaneLimitMission.ToString();
		levelUpLabel.gameObject.SetActive(false);
	}
	

	void Update ()
	{
		gameTime += Time.deltaTime;
	}
}
