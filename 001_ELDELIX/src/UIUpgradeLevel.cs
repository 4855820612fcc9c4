using UnityEngine;

/// <summary>
/// One stat row of the settings: its title, the saved level, the pending one, and up and down
/// buttons that raise OnUpClick and OnDownClick.
/// </summary>
public class UIUpgradeLevel : MonoBehaviour {

	[SerializeField]
	private UILabel title;
	[SerializeField]
	private UISprite level;
	[SerializeField]
	private UISprite levelBack;

	public System.Action OnUpClick;
	public System.Action OnDownClick;

	public void SetTitle( string text ) { title.text = text; }

	/// <summary>
	/// The saved level; nothing is pending yet.
	/// </summary>
	public void SetLevel( float fraction ) {
		level.fillAmount = fraction;
		levelBack.fillAmount = fraction;
	}

	public void SetLevelBack( float fraction ) { levelBack.fillAmount = fraction; }

	void OnUpButton() { if( OnUpClick != null ) OnUpClick(); }
	void OnDownButton() { if( OnDownClick != null ) OnDownClick(); }
}
