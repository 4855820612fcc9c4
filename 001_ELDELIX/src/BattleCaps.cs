/// <summary>
/// A plane's caps, each a fraction from 0 to 1.
/// </summary>
public class BattleCaps {
	public float level;
	public float hp;
	public float power;
	public float skill;
	public float shield;
}
