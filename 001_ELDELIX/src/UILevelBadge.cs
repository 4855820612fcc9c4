using UnityEngine;

/// <summary>
/// One badge of the level selection: the level's number, its stars and the lock. A click on an
/// unlocked badge raises OnLevelChoose.
/// </summary>
public class UILevelBadge : MonoBehaviour {

	[SerializeField]
	private UILabel levelLabel;
	[SerializeField]
	private UISprite[] stars;
	[SerializeField]
	private GameObject lockSprite;

	public System.Action<int> OnLevelChoose;

	private int levelId;
	private bool locked;

	public void ConfigBadge( int levelId, int nbStars, bool locked ) {
		this.levelId = levelId;
		this.locked = locked;
		levelLabel.text = ( levelId + 1 ).ToString();
		for( int i = 0; i < stars.Length; i++ ) stars[i].gameObject.SetActive( i < nbStars );
		lockSprite.SetActive( locked );
	}

	void OnClick() {
		if( !locked && OnLevelChoose != null ) OnLevelChoose( levelId );
	}
}
