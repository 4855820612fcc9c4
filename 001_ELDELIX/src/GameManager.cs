/*
 * Spawns enemy planes from a fixed pool in _enemies and shows a blood overlay when the player is
 * hit. Update activates pool entries in array order. It sends one every _spawnRate seconds while
 * fewer than _maxEnemies are live, until warplaneLimitMission have been sent. Each plane gets
 * stats derived from the player level and the current mission, both read from UserDB once in
 * Start.
 */
using UnityEngine;

public class GameManager : MonoBehaviour 
{
	public static GameManager Instance = null;
	public Transform target;
	public int iii;

	public Transform warPlanePrefab;
	public Transform enemiesParent;
	public WWWarPlane[] _enemies;

	public float _spawnRadius = 100;
	public float _spawnRate = 10;
	public int _maxEnemies = 10;
	private float _spawnRateCount = 0;
	private int _enemyCount = 0;
	private int _allEnemyCount = 0;
	private int currentMission;
	private int warplaneLimitMission;

	public AntiAirGun antiAirGun;
	public TweenAlpha uiHitBloodScreen;

	/// <summary>
	/// Nothing in this class lowers the live count. Setting it below _maxEnemies lets Update spawn
	/// again.
	/// </summary>
	public int EnemyCount
	{
		get { return _enemyCount; }
		set { _enemyCount = value; }
	}

	public void ScreenBloodFinish() 
	{
		uiHitBloodScreen.gameObject.SetActive(false);
	}

	void PlayerHit( WWWarPlane wp )
	{
		antiAirGun.Hit( wp );
		// A hit while the overlay is showing does not restart the tween. Once ScreenBloodFinish
		// turns the overlay off, the next hit plays it again.
		if( uiHitBloodScreen.gameObject.activeSelf) return;

		uiHitBloodScreen.gameObject.SetActive( true );
		uiHitBloodScreen.ResetToBeginning();
		uiHitBloodScreen.PlayForward();
	}


	void Start () 
	{
		Instance = this;
		// Overrides the inspector values: one plane every 5 seconds, 100 units out, at most 4
		// alive.
		_spawnRate = 5;
		_spawnRadius = 100;
		_maxEnemies = 4;
		currentMission = UserDB.GetMission();
		warplaneLimitMission = UserDB.WarPlaneLimitMission();
		Debug.Log ("Start GameController " + _enemyCount +" " + _maxEnemies );
	}

	void Update () 
	{
		if( _allEnemyCount >= warplaneLimitMission ) return;
		if (_enemyCount < _maxEnemies) 
		{
			// The timer advances only while below the live cap, so once space frees up, the next
			// spawn waits a full _spawnRate.
			_spawnRateCount += Time.deltaTime;
			
			if (_spawnRateCount >= _spawnRate) 
			{
				_spawnRateCount = 0;
				Transform enemy = _enemies[_allEnemyCount].transform;
				WWWarPlane wp = _enemies[_allEnemyCount];
				enemy.gameObject.SetActive( true );
				// Puts the plane 20 units up, turns it to a random heading, pushes it 100 units
				// outward, and raises it to 30 units. It then faces a point 10 units above this
				// object, so it flies in slightly downward.
				enemy.position = transform.position + Vector3.up * 20;
				
				enemy.localEulerAngles = Vector3.up * Random.value * 360;
				enemy.Translate(Vector3.forward * _spawnRadius, Space.Self);
				enemy.position += Vector3.up * 10;
				enemy.LookAt(transform.position + Vector3.up * 10);


				wp.target = antiAirGun.transform; 
				// Four types in rotation. Each type puts userLevel in one stat (type 0 puts
				// mission in hp instead) and missionRate in the others.
				int enemType = _allEnemyCount %4;
				BattleCaps newCaps = new BattleCaps();
				float userLevel = UserDB.Get("LVL").value / UserDB.MaxLevel;
				float levelRate = 1f / UserDB.MaxLevel;
				// Example with MaxLevel 10 and mission 5: levelRate is 0.1, mission is 0.1 +
				// 20/10/10 = 0.3, and missionRate is 0.3 - 0.1 = 0.2.
				float mission = Mathf.Clamp01( levelRate + ( currentMission + 15 ) / 10f / UserDB.MaxLevel );
				float missionRate = mission > levelRate ? (mission - levelRate) : levelRate;
				newCaps.level = userLevel;
				if( enemType == 0 ) 
				{
					newCaps.hp = mission;
					newCaps.power = missionRate;
					newCaps.skill = missionRate;
					newCaps.shield = missionRate;
				}
				if( enemType == 1 ) 
				{
					newCaps.hp = missionRate;
					newCaps.power = userLevel;
					newCaps.skill = missionRate;
					newCaps.shield = missionRate;
				}
				if( enemType == 2 ) 
				{
					newCaps.hp = missionRate;
					newCaps.power = missionRate;
					newCaps.skill = userLevel;
					newCaps.shield = missionRate;
				}
				if( enemType == 3 ) 
				{
					newCaps.hp = missionRate;
					newCaps.power = missionRate;
					newCaps.skill = missionRate;
					newCaps.shield = userLevel;
				}
				wp.ConfigPlane( newCaps );

				_enemyCount++;
				_allEnemyCount++;
				Debug.Log ("GameController Instantiate Enemy " + _enemyCount );
			}
		}
	}

}
