/// <summary>
/// One keyed stat of the player: a short key, a long title, a description and its value.
/// </summary>
public class DataDB {
	public string shortText;
	public string longText;
	public string description;
	public int value;

	public DataDB() {}
	public DataDB(string sText, string lText, string desc) {
		shortText = sText;
		longText = lText;
		description = desc;
	}
}
