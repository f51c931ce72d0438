/*
 * Turns player input into action messages sent through PlayerIOMultiplayer. Each Add method finds
 * the SeController on first use and, where a screen point is given, converts it to pitch
 * coordinates and mirrors it for the away side. It then calls SendActionMessage with the action
 * code, player, power, x, y, an extra integer and requestAbility. The local queue is changed only
 * through AddActionToQueue, RemoveAction and ClearActions, and the last two also hide player
 * ghosts. Start has to run before any Add call, because it sets playerIO.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayerIOClient;

public class PitchActionsHandler : MonoBehaviour {

	/// <summary>
	/// These codes are sent as the first argument of SendActionMessage.
	/// </summary>
	public const int ACTION_PASS = 1, ACTION_RUN = 2, ACTION_MARK = 3, ACTION_QUICK_PASS = 4, ACTION_SHOOT = 5, ACTION_TACKLE = 6, ACTION_SPECIAL = 7, ACTION_STANDING_TACKLE = 8;
    /// <summary>
    /// Returned by reference from GetActionQueue, so callers can change it directly.
    /// </summary>
    List<PitchAction> actionQueue = new List<PitchAction>();
    List<PitchAction> actionArchive= new List<PitchAction>();
    SeController seController;
    PlayerIOMultiplayer playerIO; 

    // Use this for initialization
    void Start () {
		
        // Looked up by object name; if "Multiplayer" is missing, this throws.
        playerIO = GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>();
	}
    
    public List<PitchAction> GetActionQueue()
    {
        return actionQueue;
    }

    public List<PitchAction> GetActionArchive()
    {
        return actionArchive;
    }
    
    public void AddActionToQueue(PitchAction newAction)
    {
        actionQueue.Add(newAction);
    }

    public void AddRun(Vector2 endPoint, int player, int team, int requestAbility = 0)
    {
       
       // Found on first use and then cached; every method in this class repeats the same check.
       if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
       }
       
       PitchAction action = new PitchAction();

		// Turns the screen point into pitch coordinates.
		v3d endPos = seController.MouseToPitch(new Vector3(endPoint.x, endPoint.y, 0));
		
		if(!seController.IsHome)//flip direction for away team
		{
			// Negating both axes mirrors the point through the pitch origin: (10, -3) becomes
			// (-10, 3) for the away side.
			endPos.vx *= -1;
			endPos.vy *= -1;
		}
		
        // A run sends power 0 and an extra value of 0.
        playerIO.SendActionMessage(PitchActionsHandler.ACTION_RUN, player, 0, endPos.vx, endPos.vy, 0, requestAbility);
 
    }

    public void AddPass(Vector2 endPoint, int player, int team, int abilityID, int power = 0, int requestAbility = 0)
    {
        
       if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
       }
       
       PitchAction action = new PitchAction();

		v3d endPos = seController.MouseToPitch(new Vector3(endPoint.x, endPoint.y, 0));
		
		
		if(!seController.IsHome)//flip direction for away team
		{
			endPos.vx *= -1;
			endPos.vy *= -1;
		}
		
        // An untargeted pass sends 0 in the extra slot; AddTargettedPass sends the receiver there.
        playerIO.SendActionMessage(PitchActionsHandler.ACTION_PASS, player, power, endPos.vx, endPos.vy, 0, requestAbility);
      
    }

    public void AddTargettedPass(Vector2 endPoint, int player, int passReceiver, int team, int abilityID, int power = 0, int requestAbility = 0)
    {
        
       if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
       }
       
       PitchAction action = new PitchAction();

		v3d endPos = seController.MouseToPitch(new Vector3(endPoint.x, endPoint.y, 0));
		
		if(!seController.IsHome)//flip direction for away team
		{
			endPos.vx *= -1;
			endPos.vy *= -1;
		}
		
        // Same as AddPass, except passReceiver fills the extra slot.
        playerIO.SendActionMessage(PitchActionsHandler.ACTION_PASS, player, power, endPos.vx, endPos.vy, passReceiver, requestAbility);
      
    }

    public void AddQuickPass(int player, int team, int abilityID, int power = 0, int requestAbility = 0)
    {
       
       if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
       }
       
       PitchAction action = new PitchAction();
        
        // A quick pass has no target point, so x and y are 0.
        playerIO.SendActionMessage(PitchActionsHandler.ACTION_QUICK_PASS, player, power, 0, 0, 0, requestAbility);

    }

    public void AddShot(int player, int team, int abilityID = 0, int power = 0, int direction = 0, int requestAbility = 0)
    {
        
       
        if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
       }
       
       PitchAction action = new PitchAction();
       
        // For a shot, the extra slot carries the direction.
        playerIO.SendActionMessage(PitchActionsHandler.ACTION_SHOOT, player,power, 0f,0f,direction, requestAbility);
    }

    public void AddTackle(int player, int team, int abilityID, int requestAbility = 0)
    {
        
       if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
       }
       
       PitchAction action = new PitchAction();
       
        // Code 6 is a sliding tackle; AddStandingTackle sends code 8.
        playerIO.SendActionMessage(PitchActionsHandler.ACTION_TACKLE, player, 0, 0f, 0f, 0, requestAbility);//6
    }

    public void AddStandingTackle(int player, int team, int abilityID, int requestAbility = 0)
    {
       
       if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
       }
       
       PitchAction action = new PitchAction();
        
        playerIO.SendActionMessage(PitchActionsHandler.ACTION_STANDING_TACKLE, player, 0, 0, 0, 0, requestAbility);//8
      
    }

    public void AddSpecial(int player, int team, int abilityID, int requestAbility = 0)
    {
        
       if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
       }
       
       PitchAction action = new PitchAction();
 
        // Only the code, player and requestAbility are sent; team and abilityID are not part of
        // the message.
        playerIO.SendActionMessage(PitchActionsHandler.ACTION_SPECIAL, player, 0, 0f, 0f, 0, requestAbility);
        
    }

    public void ClearActions()
    {
        // Clears the local queue, then removes every ghost from the pitch view.
        actionQueue.Clear();

        if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
		}
		
		seController.ClearAllGhosts();
		
        
    }//EOM

    public void RemoveAction(PitchAction actionBeingRemoved)
    {
        
        // PitchAction does not override Equals, so only that exact object is removed. If it is not
        // in the queue, the list stays the same, but the ghost is still hidden.
        actionQueue.Remove(actionBeingRemoved);
        
        if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
		}
		
		seController.HidePlayerGhost(actionBeingRemoved.playerID);
    }//EOMm

    void QueueAction(PitchAction action)
    {
        GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        GameObject localPlayer = GameObject.Find("NetworkedPlayer(Clone)"+gameManager.gameData.clubData.clubID);
        
    }//EOM


}//EOF
