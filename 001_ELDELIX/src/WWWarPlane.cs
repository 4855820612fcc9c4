using UnityEngine;

/// <summary>
/// A plane of GameManager's pool. Once placed and configured it shows on the radar, holds its
/// place and attacks its target now and then, until the gun's fire has taken its hit points.
/// </summary>
public class WWWarPlane : MonoBehaviour, IRadarTarget {

	public Transform target;

	private float hitPoints;
	private float shield;
	private float attackInterval;
	private float attackCount;

	public float Damage { get; private set; }

	public Transform TargetTransform { get { return transform; } }

	/// <summary>
	/// hp sets the hit points, power the damage, skill how often it attacks, shield how much of
	/// the gun's fire it shrugs off.
	/// </summary>
	public void ConfigPlane( BattleCaps caps ) {
		hitPoints = 10 + 90 * caps.hp;
		Damage = 5 + 20 * caps.power;
		attackInterval = 5 - 3 * caps.skill;
		shield = 0.5f * caps.shield;
		attackCount = 0;
		RadarSystem.Instance.RegisterTarget( this );
	}

	public void TakeFire( float damage ) {
		if( hitPoints <= 0 ) return;
		hitPoints -= damage * ( 1 - shield );
		if( hitPoints > 0 ) return;

		RadarSystem.Instance.UnRegisterTarget( this );
		GameManager.Instance.EnemyCount--;
		GameScoreManager.Instance.PlaneDestroyed();
		gameObject.SetActive( false );
	}

	void Update() {
		attackCount += Time.deltaTime;
		if( attackCount < attackInterval ) return;
		attackCount = 0;
		GameManager.Instance.gameObject.SendMessage( "PlayerHit", this );
	}
}
