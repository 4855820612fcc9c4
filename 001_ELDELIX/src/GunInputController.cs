/*
 * Turns joystick input, or the arrow keys when running in the macOS editor, into turret yaw and
 * gun elevation on the AntiAirGun on the same object. It also sets the gun's firing flag from the
 * right mouse button or from Shoot and ShootRelease. Joystick events only store moveDirection;
 * Update applies it every frame, with x turning the turret and z tilting each gun within
 * _gunAngle.
 */
using UnityEngine;

public class GunInputController : MonoBehaviour 
{
	public Vector3 moveDirection = Vector3.zero;

	public float localEulerAnglesY;
	private Vector2 _mousePos;
	private float horizontalSensitive;
	private float verticalSensitive;
	private bool _mouseShooting;

	private AntiAirGun antiAirGun;
	
	#region Event Subscriptions
	
	void OnEnable()
	{
		// Paired with removal in OnDisable and OnDestroy. Removing a handler that is already gone
		// does nothing for C# events.
		EasyJoystick.On_JoystickMove += On_JoystickMove;
		EasyJoystick.On_JoystickMoveEnd += On_JoystickMoveEnd;
	}
	
	
	void OnDisable(){
		EasyJoystick.On_JoystickMove -= On_JoystickMove;
		EasyJoystick.On_JoystickMoveEnd -= On_JoystickMoveEnd;
	}
	
	
	void OnDestroy()
	{
		EasyJoystick.On_JoystickMove -= On_JoystickMove;
		EasyJoystick.On_JoystickMoveEnd -= On_JoystickMoveEnd;
	}
	
	#endregion
	
	
		
	void On_JoystickMove( MovingJoystick move )
	{
		float angle = move.Axis2Angle( true );
		// Rotates forward by the stick angle and scales it by how far the stick is pushed, so a
		// half push gives a length of 0.5.
		moveDirection = Quaternion.Euler( new Vector3(0,angle,0) ) * Vector3.forward * move.joystickValue.magnitude;
	}
	
	void On_JoystickMoveEnd( MovingJoystick move )
	{
		moveDirection = Vector3.zero;
		
	}
	
	void Shoot()
	{
		antiAirGun._shooting = true;
	}
	void ShootRelease()
	{
		antiAirGun._shooting = false;
	}

	void Start () 
	{
		antiAirGun = GetComponent<AntiAirGun>();
		// Turning speeds are the gun's own speeds multiplied by the player's stored sensitivity
		// settings.
		horizontalSensitive = antiAirGun._turretSpeed * UserDB.GetTurretHor();
		verticalSensitive = antiAirGun._gunSpeed * UserDB.GetTurretVer();
	}
	

	void Update () 
	{
		if( Application.platform == RuntimePlatform.OSXEditor )
		{
			// Keys replace joystick input here, and opposite arrows cancel each other out.
			moveDirection = Vector3.zero;
			if( Input.GetKey( KeyCode.RightArrow ))
			{
				moveDirection += Vector3.right;
			}
			if( Input.GetKey( KeyCode.LeftArrow ))
			{
				moveDirection += Vector3.left;
			}
			if( Input.GetKey( KeyCode.UpArrow ))
			{
				moveDirection += Vector3.forward;
			}
			if( Input.GetKey( KeyCode.DownArrow ))
			{
				moveDirection += Vector3.back;
			}
			
		}
		// The Vector3-to-Vector2 conversion copies x and y. The next lines replace y with z, the
		// stick's forward axis.
		_mousePos = moveDirection;
		_mousePos.x = moveDirection.x;
		_mousePos.y = moveDirection.z;
		_mousePos.x = Mathf.Clamp( _mousePos.x, -1, 1 );
		_mousePos.y = Mathf.Clamp( _mousePos.y, -1, 1 );

		// Scaled by deltaTime, so horizontalSensitive and verticalSensitive are in degrees per second.
		antiAirGun._turret.localEulerAngles += Vector3.up * _mousePos.x * horizontalSensitive * Time.deltaTime;
		
		foreach( Transform gun in antiAirGun._guns )
		{
			float guny = gun.localEulerAngles.y + _mousePos.y * verticalSensitive * Time.deltaTime;
			// Clamps the new y angle to the range in _gunAngle, then adds only the difference so
			// the gun's other angles stay unchanged.
			guny = Mathf.Clamp( guny, antiAirGun._gunAngle.x , antiAirGun._gunAngle.y);
			
			gun.localEulerAngles += Vector3.up * ( guny - gun.localEulerAngles.y);
		}


		// Right mouse button fires while held. Its release stops only the fire it started, so the
		// Shoot button's fire goes on until ShootRelease.
		if( Input.GetMouseButton(1) )
		{
			antiAirGun._shooting = _mouseShooting = true;
		}
		else
		{
			if( _mouseShooting ) antiAirGun._shooting = _mouseShooting = false;
		}
	}
}
