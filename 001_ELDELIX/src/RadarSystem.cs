/*
 * Draws radar blips for registered targets. RegisterTarget and UnRegisterTarget keep radarTargets
 * and uiRadarTargets in step, so index i in one list matches index i in the other. Update turns
 * the radar face against the center's heading and moves each blip to the target's position
 * relative to radarCenter, scaled into UI units.
 */
using UnityEngine;
using System.Collections.Generic;

public class RadarSystem : MonoBehaviour {

	public static RadarSystem Instance = null;

	[SerializeField]
	private float range;
	[SerializeField]
	private Transform radarCenter;
	[SerializeField]
	private UISprite radarView;
	[SerializeField]
	private GameObject uiRadarTargetPrefab;

	private List<IRadarTarget> radarTargets = new List<IRadarTarget>();
	private List<UISprite> uiRadarTargets = new List<UISprite>();

	private float uiScaleFactor = 1;

	public void RegisterTarget( IRadarTarget target ) {

		GameObject uiRadarTarget = (GameObject) GameObject.Instantiate( uiRadarTargetPrefab );
		// New blips start at the radar center until Update moves them.
		uiRadarTarget.transform.parent = transform;
		uiRadarTarget.transform.localPosition = Vector3.zero;
		uiRadarTarget.transform.localRotation = Quaternion.identity;
		uiRadarTarget.transform.localScale = Vector3.one;
		uiRadarTarget.SetActive( true );
		
		uiRadarTargets.Add( uiRadarTarget.GetComponent<UISprite>() );

		radarTargets.Add( target );
	}

	public void UnRegisterTarget( IRadarTarget target ) {

		int pos = radarTargets.IndexOf( target );
		GameObject.Destroy( uiRadarTargets[ pos ].gameObject );
		uiRadarTargets.RemoveAt( pos );
		radarTargets.Remove( target );
	}
	
	void Start()
	{
		Instance = this;

		// Maps range onto 50 UI units: a range of 200 gives 0.25, so a target 100 away sits 25
		// units out.
		uiScaleFactor = 50.0f / range;
	}

	void Update() {


		radarView.transform.localRotation = Quaternion.AngleAxis( -radarCenter.transform.eulerAngles.y, Vector3.forward );

		for( int i = 0; i < radarTargets.Count; i++ ) {

			Vector3 radarTarget = radarCenter.InverseTransformPoint( radarTargets[i].TargetTransform.position );
			// Local y becomes leftward screen x, and local z becomes screen up.
			radarTarget = radarTarget.y * Vector3.right * -1 + radarTarget.z * Vector3.up;
		
			float distance = radarTarget.magnitude;
			
			// Targets beyond range keep their last blip position.
			if( distance < range ) {
				uiRadarTargets[ i ].transform.localPosition = radarTarget * uiScaleFactor;
			}



		}

	}

}
