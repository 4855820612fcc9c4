using UnityEngine;

/// <summary>
/// The gun: a turret that turns and guns that pitch (GunInputController drives them). While
/// shooting it damages each live plane that the turret is aimed at. Its health and fire power come
/// from the soldier stats HP and PW; SH softens hits.
/// </summary>
public class AntiAirGun : MonoBehaviour {

	public Transform _turret;
	public Transform[] _guns;
	// The guns' pitch limits, in 0 to 360.
	public Vector2 _gunAngle;
	// Degrees a second.
	public float _turretSpeed = 90;
	public float _gunSpeed = 60;
	public bool _shooting;
	public float Health;

	// Planes within this many degrees of the turret's heading are hit.
	private const float aimAngle = 5;
	private float firePower;
	private float softening;
	private bool failed;

	void Start() {
		Health = 100 + 10 * UserDB.Get( "HP" ).value;
		firePower = 200 + 80 * UserDB.Get( "PW" ).value;
		softening = UserDB.Get( "SH" ).value / 20.0f;
	}

	public void Hit( WWWarPlane wp ) {
		if( failed ) return;
		Health -= wp.Damage * ( 1 - softening );
		if( Health > 0 ) return;
		Health = 0;
		failed = true;
		GameScoreManager.Instance.GameFailed();
	}

	/// <summary>
	/// The angle between the turret's heading and the way to the point, on the ground.
	/// </summary>
	private float AngleTo( Vector3 point ) {
		Vector3 heading = _turret.rotation * Vector3.forward;
		Vector3 way = point - _turret.position;
		float angle = ( Mathf.Rad2Deg * ( (float)System.Math.Atan2( way.x, way.z ) - (float)System.Math.Atan2( heading.x, heading.z ) ) ) % 360;
		if( angle < 0 ) angle += 360;
		return angle > 180 ? 360 - angle : angle;
	}

	void Update() {
		if( !_shooting ) return;
		GameScoreManager.Instance.ShootingTime();
		foreach( WWWarPlane plane in GameManager.Instance._enemies ) {
			if( plane.gameObject.activeSelf && AngleTo( plane.transform.position ) < aimAngle ) {
				plane.TakeFire( firePower * Time.deltaTime );
			}
		}
	}
}
