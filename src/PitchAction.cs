/// <summary>
/// Plain record of one pitch action; the ability defaults to -1 and the numeric fields to 0.
/// </summary>
public class PitchAction
{
    public bool played = false;
    public int actionType;
    public int timestamp;
    public int playerID;
    public int teamID;
    public int power = 0;
	public float targetLocationX = 0;
	public float targetLocationY = 0;
    public int targetPlayerShirtID = 0;
    public int abilityID = -1;
}
