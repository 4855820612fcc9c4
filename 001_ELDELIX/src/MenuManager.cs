/*
 * Switches the menu between its main, settings, level selection and mission panels, each call
 * turning one panel on and another off, and loads the game scene. Start calls UserDB.Initialize
 * before reading the mission and its plane limit.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour 
{
	[SerializeField]
	private GameObject mainPanel;
	[SerializeField]
	private GameObject levelSelectionPanel;
	[SerializeField]
	private GameObject missionPanel;
	[SerializeField]
	private GameObject settingsPanel;
	[SerializeField]
	private UILabel currentMissionLabel;

	private int currentMission;
	private int warplaneLimitMission;

	public void GotoSettingsScreen()
	{
		settingsPanel.SetActive( true );
		mainPanel.SetActive( false );
	}
	public void GotoMenuFromSettingsScreen()
	{
		mainPanel.SetActive( true );
		settingsPanel.SetActive( false );
	}

	public void GotoLevelSelection()
	{
		levelSelectionPanel.SetActive( true ); 
		mainPanel.SetActive( false );
	}
	public void CancelLevelSelection()
	{
		levelSelectionPanel.SetActive( false ); 
		mainPanel.SetActive( true );
	}
	public void Play()
	{
		missionPanel.SetActive( true );
		mainPanel.SetActive( false );
		// The label reads "x " followed by the plane count for the stored mission.
		currentMissionLabel.text = "x " + UserDB.WarPlaneLimitMission().ToString();
	}
	public void ShowGames() {
		// Hands a fixed URL to the platform to open outside the game.
		Application.OpenURL ("https://play.google.com/store/apps/developer?id=ExampleStudio");
	}
	public void GotBackToMainMenu()
	{
		missionPanel.SetActive( false );
		mainPanel.SetActive( true );
	}
	public void GotToGame()
	{
		Application.LoadLevel("game");
	}

	void Start () 
	{	
		// Must come before the two UserDB reads below.
		UserDB.Initialize();
		currentMission= UserDB.GetMission();
		warplaneLimitMission = UserDB.WarPlaneLimitMission();
	}

	void Update () 
	{
	
	}
}
