/// <summary>
/// Snapshot of ball movement, carrier team key, player number and carried heights.
/// </summary>
public class cBallState
{

    public p3dState movement;
    public string team; public int playerNum;


    public float zpos0; public float zpos1;

    public cBallState() {}
}
