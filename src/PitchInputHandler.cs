/*
 * Turns mouse presses on the match pitch into queued match actions and on-pitch highlights. Each
 * frame, Update raycasts under the cursor. A press on a player drives a small phase machine
 * through playerDragLogic, and releasing a dragged outfield player queues a run to the release
 * point. A press on bare pitch queues a run or shows a shot target when the button comes up. The
 * button handlers clamp power to 1, scale it to a 0–100 integer and queue passes, shots and
 * tackles through the PitchActionsHandler found in Start; they attach an ability ID only when that
 * button's ability is ready. A lazily found SeController is shared by these paths for match state,
 * highlights and coordinate conversion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PitchInputHandler : MonoBehaviour {

	public bool inputEnabled = true;
	/// <summary>
	/// Found on the PitchHolder object by whichever method first needs it. SpecialButtonLogic,
	/// ShowPlayerHighlight, HidePlayerHighlight, HidePitchTarget and ResetInputPhase use it without
	/// that lookup, so they rely on an earlier call having filled it.
	/// </summary>
	private SeController seController;

	// Phases of input.
	private const int PHASE_NO_INPUT = 0;
	private const int PHASE_FIRST_PRESSED = 1;
	private const int PHASE_HELD = 2;
	private const int PHASE_BEING_DRAGGED = 3;
	private const int PHASE_RELEASED = 4;

	/// <summary>
	/// Advanced by playerDragLogic by at most one step per held frame; Update sets it back to
	/// PHASE_NO_INPUT on the first frame the button is up.
	/// </summary>
	private int inputPhase = PHASE_NO_INPUT;

	public GameObject playerPreview;

	/// <summary>
	/// Screen position of the press. It is compared with currentMousePos against playerDragDeadzone
	/// to decide when a hold becomes a drag.
	/// </summary>
	private Vector2 originalPressPos;
	/// <summary>
	/// Last sampled cursor position in screen pixels. It is still read after release as the pass
	/// aim point and the run destination.
	/// </summary>
	private Vector2 currentMousePos;
	private float screenWidthScale;
	private float screenHeightScale;

	private bool deselectRequested = false;
	private bool selectRequested = false;
	private bool playerOnBallSelected = false;

	/// <summary>
	/// Set when a press hits only the pitch collider. It is consumed on the next frame with the
	/// button up, which queues a run or shows a shot target.
	/// </summary>
	private bool pitchPressed = false;
	private Vector3 pitchTargetPoint;
	/// <summary>
	/// Records that a target point is shown, so idle frames on defence know to hide it.
	/// </summary>
	private bool usePitchTarget = false;
	/// <summary>
	/// Player under the most recent press, or null after a drag is released.
	/// </summary>
	public PlayerPitchButton currentSelectedPlayer;
	/// <summary>
	/// Set by ShowPlayerHighlight. PassButtonLogic aims a targetted pass at this player, or makes a
	/// quick pass when it is null or is the ball carrier.
	/// </summary>
	public PlayerPitchButton passTargetPlayer;

	/// <summary>
	/// Team keys compared with match.teamInPlay and used to index match.teams; SetUsersTeamType
	/// keeps them in step with the numeric IDs below.
	/// </summary>
	private string userTeam = "home";
	private string opponentTeam = "away";

	/// <summary>
	/// Coroutine state for DoubleClickRunDetection: runFirstClick marks an open 0.2 second window,
	/// and dribbleAbility marks that a second click landed in it.
	/// </summary>
	private bool runFirstClick = false;
	private bool dribbleAbility = false;
	private PitchActionsHandler actions;

	public bool showAbilityGlow = true;
	/// <summary>
	/// Ability last stored by SetupButtonAbility. A handler attaches its ID only when abilityType
	/// matches that handler's button and Ready() is true; otherwise it sends -1.
	/// </summary>
	private PlayerAbility abilitySet = null;
	// ability type
	// 0 none
	// 1 shoot 
	// 2 pass
	// 3 tackle
	private int abilityType = 0;
	public bool abilityBeingPlayed = false;
	public bool subBeingPlayed = false;
	/// <summary>
	/// Chooses how a fresh click is used while abilityBeingPlayed is set: 3 targets a tapped pitch
	/// icon by shirt ID, 1 and 2 send the world hit point, and any other value does nothing.
	/// </summary>
	public int abilityPlayType = 1;

	/// <summary>
	/// While true, Update ignores all pitch input, including the restricted paths used when input
	/// is disabled.
	/// </summary>
	public bool buttonElementBeingDragged = false;

	private int userTeamID = 0;
	private int opponentTeamID = 1;

	/// <summary>
	/// Measured in screen pixels, so at 0.8 a move of a single pixel from the press point already
	/// starts a drag.
	/// </summary>
	public float playerDragDeadzone = 0.8f;

	/// <summary>
	/// These are read only when inputEnabled is false. Selectable lets a press highlight a
	/// teammate; draggable lets a teammate be dragged to queue a run.
	/// </summary>
	public bool onlyPlayersSelectable = false;
	public bool onlyPlayersDraggable = false;

	/// <summary>
	/// Any TeamType other than Home or Away leaves the current keys and IDs unchanged.
	/// </summary>
	public void SetUsersTeamType(TeamType type){
		if(type == TeamType.Home){
			userTeam = "home";
			opponentTeam = "away";
			userTeamID = 0;
			opponentTeamID = 1;
		}else if(type == global::TeamType.Away){
			userTeam = "away";
			opponentTeam = "home";
			userTeamID = 1;
			opponentTeamID = 0;
		}
	}

	/// <summary>
	/// Needs an object named MatchActions carrying a PitchActionsHandler; every handler queues
	/// actions through it.
	/// </summary>
	void Start(){
		actions = GameObject.Find("MatchActions").GetComponent<PitchActionsHandler>();
	}

	/// <summary>
	/// Power above 1 is capped, so 0.456 becomes 46 and 1.7 becomes 100. A pass is queued only
	/// while the user's team has the ball, but the target point is hidden in every case.
	/// </summary>
	public void PassButtonLogic(float power, int abilityRequested=0){

		if(power>1){
			power = 1;
		}

		int p = Mathf.RoundToInt(power*100);

		int abilityPlayed = -1;

		if(abilitySet != null && abilityType == AbilityCatalogue.PASS_BUTTON && abilitySet.Ready()){
			abilityPlayed = abilitySet.GetAbilityID();
		}


		if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
		}
		if(seController.sm.match.teamInPlay == userTeam){
			if(passTargetPlayer != null){	
				// A pass aimed at the ball carrier itself becomes a quick pass. Otherwise the
				// targetted pass aims at the world point of the last sampled cursor position.
				if(passTargetPlayer.playerShirtID == seController.sm.match.playerOnBall){
					actions.AddQuickPass(seController.sm.match.playerOnBall, userTeamID, abilityPlayed, p, abilityRequested);
				}else{
					actions.AddTargettedPass(ConvertMouseToWorld(currentMousePos), seController.sm.match.playerOnBall, passTargetPlayer.playerShirtID, userTeamID, abilityPlayed, p, abilityRequested);
				}
			}else{
				actions.AddQuickPass(seController.sm.match.playerOnBall, userTeamID, abilityPlayed, p, abilityRequested);
			}
		}
		seController.HideTargetPoint();
	}

	/// <summary>
	/// If SeController already has a shot direction set, that direction replaces the argument and
	/// the ability ID sent is 0, not any ready ability.
	/// </summary>
	public void ShootButtonLogic(float power, int direction, int requestAbility = 0){
		
		if(power>1){
			power = 1;
		}

		int p = Mathf.RoundToInt(power*100);

		int abilityPlayed = -1;

		if(abilitySet != null && abilityType == AbilityCatalogue.SHOOT_BUTTON && abilitySet.Ready()){
			abilityPlayed = abilitySet.GetAbilityID();
		}

		if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
		}
		if(seController.sm.match.teamInPlay == userTeam){
			if(seController.shotDirectionSet){
				actions.AddShot(seController.sm.match.playerOnBall, userTeamID, 0, p, seController.shotDirection, requestAbility);
			}else{
				actions.AddShot(seController.sm.match.playerOnBall, userTeamID, abilityPlayed, p, direction, requestAbility);
			}
		}
		seController.HideTargetPoint();
	}

	/// <summary>
	/// Acts only while the opponent has the ball. A positive barOverridingPlayerNum picks the
	/// tackler; otherwise the user's player closest to the ball is used.
	/// </summary>
	public void TackleButtonLogic(int abilityRequested = 0){
		
		int abilityPlayed = -1;

		if(abilitySet != null && abilityType == AbilityCatalogue.TACKLE_BUTTON && abilitySet.Ready()){
			abilityPlayed = abilitySet.GetAbilityID();
		}

		if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
		}
		if(seController.sm.match.teamInPlay == opponentTeam){
			if(seController.barOverridingPlayerNum>0){
				actions.AddTackle(seController.barOverridingPlayerNum, userTeamID, abilityPlayed, abilityRequested);
			}else{
				// The ball position is sampled at the offset between SeController's clock and the
				// match clock. The list holding 1 is passed to getClosestPlayers, and the first
				// entry of its result is taken as the tackler.
				int[] closestPlayer = seController.sm.match.teams[userTeam].getClosestPlayers(seController.sm.match.ball.getPosition(seController.time - seController.sm.match.time), new List<int>(new int[]{1}), null, null);
				actions.AddTackle(closestPlayer[0], userTeamID, abilityPlayed,  abilityRequested);
			}
		}
	}

	/// <summary>
	/// Unlike the other handlers, it does not check which team has the ball, does not look up
	/// seController, and always sends a requested ability of 0.
	/// </summary>
	void SpecialButtonLogic(){
		int abilityPlayed = -1;

		if(abilitySet != null && abilityType == AbilityCatalogue.SPECIAL_BUTTON && abilitySet.Ready()){
			abilityPlayed = abilitySet.GetAbilityID();
		}
				
		if(seController.barOverridingPlayerNum>0){
			actions.AddSpecial(seController.barOverridingPlayerNum, userTeamID, abilityPlayed, 0);
		}else{
			int[] closestPlayer = seController.sm.match.teams[userTeam].getClosestPlayers(seController.sm.match.ball.getPosition(seController.time - seController.sm.match.time), new List<int>(new int[]{1}), null, null);
			actions.AddSpecial(closestPlayer[0], userTeamID, abilityPlayed, 0);
		}
	}

	/// <summary>
	/// Same selection as TackleButtonLogic, but it queues a standing tackle and matches the
	/// standing tackle ability button.
	/// </summary>
	public void StandingTackleButtonLogic(int abilityRequested = 0){
		
		int abilityPlayed = -1;

		if(abilitySet != null && abilityType == AbilityCatalogue.STANDING_TACKLE_BUTTON && abilitySet.Ready()){
			abilityPlayed = abilitySet.GetAbilityID();
		}

		if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
		}
		if(seController.sm.match.teamInPlay == opponentTeam){
			if(seController.barOverridingPlayerNum>0){
				actions.AddStandingTackle(seController.barOverridingPlayerNum, userTeamID, abilityPlayed, abilityRequested);
			}else{
				int[] closestPlayer = seController.sm.match.teams[userTeam].getClosestPlayers(seController.sm.match.ball.getPosition(seController.time - seController.sm.match.time), new List<int>(new int[]{1}), null, null);
				actions.AddStandingTackle(closestPlayer[0], userTeamID, abilityPlayed, abilityRequested);
			}
		}
	}

	/// <summary>
	/// The branches run in order: a fresh press first handles ability and substitution taps, then
	/// the held button drives selection and dragging, then the release of a pitch press, then the
	/// release of a player press. When input is disabled, only the restricted selection and drag
	/// paths run.
	/// </summary>
	void Update(){

		if(inputEnabled){
			if(!buttonElementBeingDragged){
				if(Input.GetMouseButtonDown(0)){ 

					// Both 3D and 2D casts are made at the cursor. The 2D hits find pitch icons
					// and the pitch collider; the 3D hits find a PitchCardController for
					// point-targeted abilities.
					RaycastHit[] rays = Physics.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), transform.forward,100f);
					RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector2.zero);

					if(abilityBeingPlayed){
						switch(abilityPlayType){
						case 3:
							// The first hit that is not the pitch collider is taken as the tapped
							// icon, and its shirt ID goes to the ability controller.
							if(hits.Length>0){
								PitchCardController abilityController = GameObject.Find("PitchRaycastZone").transform.GetComponent<PitchCardController>();
								for(int j = 0; j<hits.Length;j++){
									if(hits[j].transform.name != "PitchCollider"){
										
										SubPitchButton selectedPitchIcon = hits[j].transform.GetComponent<SubPitchButton>();
										abilityController.UseAbility(selectedPitchIcon.playerShirtID);
										break;
									}
								}
							}
							break;


						case 1:
						case 2:
							// Every 3D hit carrying a PitchCardController receives UseAbility with
							// its own hit point.
							for(int i=0;i<rays.Length;i++){ 
								PitchCardController abilityController = rays[i].transform.GetComponent<PitchCardController>();
								bool usingAbility = (abilityController != null);

								if( usingAbility ){
									Vector3 hitPos = rays[i].point;
									if(seController == null){
										seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
									}
									abilityController.UseAbility(hitPos);
								}
							}
							break;
						}
					}else if(subBeingPlayed && hits.Length > 0){
						// The loop stops at the first hit that is not the pitch collider; keeper
						// icons are not used for a substitution.
						for(int j = 0; j<hits.Length;j++){
							if(hits[j].transform.name != "PitchCollider"){
								
								SubPitchButton selectedPitchIcon = hits[j].transform.GetComponent<SubPitchButton>();
								if(!selectedPitchIcon.isKeeper){
									PitchCardController subController = GameObject.Find("PitchRaycastZone").transform.GetComponent<PitchCardController>();
									subController.UseSub(selectedPitchIcon.playerShirtID);
								}
								break;
							}
						}
					}
				} 

				if(Input.GetMouseButton(0)){
					RaycastHit[] rays = Physics.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition),transform.forward,100f);
					RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector2.zero);

					// Selection happens only on the first held frame; later frames go straight to
					// playerDragLogic to advance the phase.
					if(inputPhase == PHASE_NO_INPUT){
						//Raycast here so we only get a single click rather than a press/hold event.
						//If player is on the pitch
						if(hits.Length>0){
							// A press inside HomeMatchSlots selects nothing and starts no pitch
							// press.
							bool inSlotZone = false;
							for(int j = 0; j<hits.Length;j++){
								if(hits[j].transform.name == "HomeMatchSlots"){
									inSlotZone = true;
								}
							}
							//Make sure the user isn't clicking in the match slots
							if(!inSlotZone){
								//If so check each player
								if(hits.Length == 1){	// Only found the pitchCollider.
									// Releasing will then queue a run for the ball carrier or show
									// a shot target.
									pitchPressed = true;
								}else{
									for(int i = 0; i<hits.Length;i++){
										if(hits[i].transform.name != "PitchCollider"){
											if(seController == null){
												seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
											}
											//Check to make sure a player has not been found.
											currentSelectedPlayer = hits[i].transform.GetComponent<PlayerPitchButton>();
											// On attack, touching the ball carrier marks it as
											// selected, while touching another teammate makes them
											// the highlighted pass target. On defence, the touched
											// player becomes the pass target without a solid
											// highlight.
											if(seController.sm.match.teamInPlay == userTeam){
												if(currentSelectedPlayer.playerShirtID == seController.sm.match.playerOnBall){
													playerOnBallSelected = true;
												}else{
													currentMousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
													ShowPlayerHighlight();
													playerOnBallSelected = false;
												}
												// Clears barOverridingPlayerNum, which the tackle
												// and special handlers use in place of the closest
												// player when it is positive.
												seController.barOverridingPlayerNum = 0;
											}else{
												ShowPlayerHighlight(true);
												playerOnBallSelected = false;
											}
											// From no input, this records the press point and
											// moves to the first pressed phase.
											playerDragLogic();
											break;
										}
									}
								}
							}
						}
					}else{
						playerDragLogic();
					}	
				}
				else if(pitchPressed){
					if(seController == null){
						seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
					}

					int abilityPlayed = -1;


					if(seController.sm.match.teamInPlay == userTeam){
						if(abilitySet != null){
							if(abilityType == AbilityCatalogue.DRIBBLE_BUTTON || abilityType == AbilityCatalogue.RUN_BUTTON){
								if(abilitySet.Ready()){
									abilityPlayed = abilitySet.GetAbilityID();
								}
							}
						}
							
						currentMousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

						Vector3 worldMousePos = ConvertMouseToWorld(currentMousePos);
						v3d mousePitchPos = seController.MouseToPitch(new Vector3(worldMousePos.x,worldMousePos.y,0f));

						// These are MouseToPitch coordinates. A release beyond x 51.5 with y
						// strictly between -12 and 12 is in the shot zone: (52, 5) gives direction
						// 1, (52, -5) gives 0, and (52, 15) falls outside and becomes a run.
						float threshold = 51.5f;
						float smallThreshold = 12f;
						bool inShootZone = false;
						int shootDirection = 0;

						if(mousePitchPos.vx>threshold && mousePitchPos.vy<smallThreshold && mousePitchPos.vy>-smallThreshold){
							inShootZone = true;
							if(mousePitchPos.vy>0f){
								shootDirection = 1;
							}
						}
						
						Vector3 pitchPos = ConvertMouseToPitch(currentMousePos);
						// In the shot zone the marker's world position is capped at 53 on each
						// axis, so a release mapped to x 60 is drawn at 53.
						if(inShootZone){
							if(pitchPos.x > 53f){
								pitchPos.x = 53f;
							}
							if(pitchPos.y > 53){
								pitchPos.y = 53;
							}
						}

						// A release in the shot zone queues nothing and only shows the target.
						// Elsewhere the ball carrier is sent on a run to the released point.
						if(inShootZone){
							seController.ShowTargetPoint(pitchPos, 0, shootDirection);
						}else{
							actions.AddRun(worldMousePos, seController.sm.match.playerOnBall, userTeamID, 0);
							seController.ShowTargetPoint(pitchPos, 1);	
						}
						pitchTargetPoint = worldMousePos;

						usePitchTarget = true;
						// Passing false removes the highlight but keeps passTargetPlayer for a
						// later pass.
						HidePlayerHighlight(false);
					}
					pitchPressed = false;
				}else{
					//If user stops pressing before dragging player just set the player to
					//be the default destination player
					if(inputPhase != PHASE_NO_INPUT){

						// Releasing before the drag threshold queues nothing; the selection and
						// highlight made on press remain.
						if(inputPhase == PHASE_FIRST_PRESSED  || inputPhase == PHASE_HELD){
							print ("NON-DRAG RELEASE");
						}		

						// Only a real drag queues a run: an outfield player runs to the last
						// sampled cursor point and their ghost is removed, while a keeper is only
						// deselected.
						if(inputPhase == PHASE_BEING_DRAGGED){
							print ("DRAG RELEASE"); 
							if(seController == null){
								seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
							}

							//set to mouse up position

							if(!currentSelectedPlayer.isKeeper){
								print ("RUN");
								actions.AddRun(ConvertMouseToWorld(currentMousePos), currentSelectedPlayer.playerShirtID, userTeamID, 0);

								if(seController.sm.match.teamInPlay == userTeam){
									ShowPlayerHighlight();
								}else{
									ShowPlayerHighlight(true);
								}

								seController.HidePlayerGhost(currentSelectedPlayer.playerShirtID);
							}
							currentSelectedPlayer = null;
							playerOnBallSelected = false;
						}
						print ("RELEASED");
						inputPhase = PHASE_NO_INPUT;

					}else{
						// Runs on every idle frame. The null checks let it run before the pitch or
						// match exists.
						if(seController == null && GameObject.Find("PitchHolder") != null){
							seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
						}
						if (seController != null && seController.sm != null && seController.sm.match != null && seController.sm.match.teamInPlay != null){
							//Hide the highlight until mouse down again
							if(seController.sm.match.teamInPlay == userTeam){
								// While attacking, a selected ball carrier loses its highlight; on
								// defence, a shown pitch target is hidden instead.
								if(currentSelectedPlayer != null && currentSelectedPlayer.playerShirtID == seController.sm.match.playerOnBall){
									HidePlayerHighlight();
								}
							}else{
								if(usePitchTarget){
									HidePitchTarget();
								}
							}
						}
					}

				}
			}
		}else{

			//only click to get player info if input is not enabled
			if(onlyPlayersSelectable && Input.GetMouseButton(0)){
				// With input disabled, a press can still select a teammate who does not have the
				// ball. That teammate is highlighted and reported to TutorialUI; nothing is queued
				// here.
				RaycastHit[] rays = Physics.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition),transform.forward,100f);
				RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector2.zero);

				//Raycast here so we only get a single click rather than a press/hold event.
				//If player is on the pitch
				if(inputPhase == PHASE_NO_INPUT){
					if(hits.Length>0){
						if(hits.Length == 1){	// Only found the pitchCollider.
							pitchPressed = true;
						}else{
							for(int i = 0; i<hits.Length;i++){
								if(hits[i].transform.name != "PitchCollider"){
									if(seController == null){
										seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
									}
									//Check to make sure a player has not been found.
									currentSelectedPlayer = hits[i].transform.GetComponent<PlayerPitchButton>();

									if(seController.sm.match.teamInPlay == userTeam){
										if(currentSelectedPlayer.playerShirtID != seController.sm.match.playerOnBall){
											currentMousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
											ShowPlayerHighlight();
											playerOnBallSelected = false;

											TutorialUI tui = GameObject.Find("MatchActions").GetComponent<TutorialUI>();
											tui.InformThatPlayerSelected();
										}
										seController.barOverridingPlayerNum = 0;
									}
								}
							}
						}
					}
				}
			}
			// Mirrors the enabled drag path, except that only teammates without the ball start a
			// drag, and release queues a run with no highlight changes.
			if (onlyPlayersDraggable){
				if(Input.GetMouseButton(0)){
					RaycastHit[] rays = Physics.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition),transform.forward,100f);
					RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector2.zero);
					if(inputPhase == PHASE_NO_INPUT){
						//Raycast here so we only get a single click rather than a press/hold event.
						//If player is on the pitch
						if(hits.Length>0){
							if(hits.Length == 1){	// Only found the pitchCollider.
								pitchPressed = true;
							}else{
								for(int i = 0; i<hits.Length;i++){
									if(hits[i].transform.name != "PitchCollider"){
										if(seController == null){
											seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
										}
										//Check to make sure a player has not been found.
										currentSelectedPlayer = hits[i].transform.GetComponent<PlayerPitchButton>();
										if(seController.sm.match.teamInPlay == userTeam){
											if(currentSelectedPlayer.playerShirtID != seController.sm.match.playerOnBall){
												playerDragLogic();
											}
										}
									}
								}
							}
						}
					}else{
						playerDragLogic();
					}	
				}else{
					//If user stops pressing before dragging player just set the player to
					//be the default destination player
					if(inputPhase != PHASE_NO_INPUT){
						
						if(inputPhase == PHASE_BEING_DRAGGED){

							//set to mouse up position
							if(seController == null){
								seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
							}

							if(!currentSelectedPlayer.isKeeper){
								actions.AddRun(ConvertMouseToWorld(currentMousePos), currentSelectedPlayer.playerShirtID, userTeamID, 0);
								seController.HidePlayerGhost(currentSelectedPlayer.playerShirtID);
							}
							currentSelectedPlayer = null;
							playerOnBallSelected = false;
						}

						inputPhase = PHASE_NO_INPUT;
					}
				}
			}
		}
	}

	/// <summary>
	/// Called once per held frame. The first call records the press, later calls switch to dragged
	/// once the cursor is more than playerDragDeadzone from the press point, and while dragged an
	/// outfield player's ghost follows the cursor.
	/// </summary>
	private void playerDragLogic(){
		if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
		}
		
		currentMousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		
		switch(inputPhase){
		case PHASE_NO_INPUT:
			originalPressPos = currentMousePos;
			print ("FIRST CLICK");
			inputPhase = PHASE_FIRST_PRESSED;
			break;
		case PHASE_FIRST_PRESSED:
		case PHASE_HELD:
			float distanceMoved = Vector2.Distance(originalPressPos, currentMousePos);
			if(distanceMoved > playerDragDeadzone){
				print ("DRAG STARTED");
				inputPhase = PHASE_BEING_DRAGGED;
			}else{
				inputPhase = PHASE_HELD;
			}
			break;
		case PHASE_BEING_DRAGGED:
			if(!currentSelectedPlayer.isKeeper){
				// The cursor goes from screen to world to pitch and back to world, using the same
				// 0.93 argument as ConvertMouseToPitch.
				seController.ShowPlayerGhost(currentSelectedPlayer.playerShirtID, seController.pitchToWorld(seController.MouseToPitch(Camera.main.ScreenToWorldPoint(new Vector3(currentMousePos.x, currentMousePos.y,0))),0.93f));
			}
			break;
		default: break;
		}

	}

	private Vector3 ConvertMouseToWorld(Vector2 currentMousePos){
		return Camera.main.ScreenToWorldPoint(new Vector3(currentMousePos.x, currentMousePos.y,0));
	}

	/// <summary>
	/// Round-trips the point through pitch coordinates, so the result is where SeController places
	/// that pitch position rather than the raw cursor point.
	/// </summary>
	private Vector3 ConvertMouseToPitch(Vector2 currentMousePos){
		if(seController == null){
			seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
		}
		return seController.pitchToWorld(seController.MouseToPitch(ConvertMouseToWorld(currentMousePos)),0.93f);
	}

	/// <summary>
	/// Clears the previous highlight, then makes currentSelectedPlayer the pass target. Shirt 0 is
	/// only logged; shirt 1 becomes the target with no highlight and leaves any pitch target shown.
	/// isDashed skips the solid highlight but still hides the pitch target.
	/// </summary>
	private void ShowPlayerHighlight(bool isDashed = false){
		//Clear previous player highlight
		HidePlayerHighlight();
		//Change the new highlight
		if(currentSelectedPlayer.playerShirtID == 0){
			print ("Zero player shirtID detected");
		}else{

			passTargetPlayer = currentSelectedPlayer;

			if(passTargetPlayer.playerShirtID != 1){

				if(!isDashed){
					seController.SetPlayerHighlight(passTargetPlayer.playerShirtID, true);
				}

				HidePitchTarget();
			}
		}
	}

	/// <summary>
	/// Turns off both the highlight and its override. With clearPassTarget false the target is
	/// kept, so a later pass still aims at that player; shirt 1 is left alone because it is never
	/// highlighted.
	/// </summary>
	public void HidePlayerHighlight(bool clearPassTarget = true){
		//Clear previous player highlight
		if(passTargetPlayer != null && passTargetPlayer.playerShirtID != 1){
			seController.SetPlayerHighlight(passTargetPlayer.playerShirtID, false);
			seController.SetPlayerHighlightOverride(passTargetPlayer.playerShirtID, false);
			if(clearPassTarget){
				passTargetPlayer = null;
			}
		}
	}

	private void HidePitchTarget(){
		seController.HideTargetPoint();
		usePitchTarget = false;
	}

	/// <summary>
	/// Each loop pass overwrites abilitySet and abilityType, so the last ability in the array is
	/// the one the handlers check. Each ability whose recharge slot is below 0.01 lights its
	/// button's glow child. With showAbilityGlow false, glows are only hidden and the stored
	/// ability is left as it was.
	/// </summary>
	public void SetupButtonAbility(cPlayer playerObject, PlayerAbility[] buttonAbilities){
		HideButtonAbilities();
		for(int i = 0; i < buttonAbilities.Length; i++){
			if(showAbilityGlow){
				abilitySet = buttonAbilities[i];
				abilityType = AbilityCatalogue.GetAbilityTriggerButton(buttonAbilities[i].GetAbilityID());
				//check to see if the user has at least one point (to save energy)
				if(playerObject.abilitiesRecharge.Length > i && playerObject.abilitiesRecharge[i]<0.01f){
					string triggerButton = string.Empty;
					switch(abilityType){
					case AbilityCatalogue.SHOOT_BUTTON:
						triggerButton = "ShootButton";
						break;
					case AbilityCatalogue.PASS_BUTTON:
						triggerButton = "PassButton";
						break;
					case AbilityCatalogue.TACKLE_BUTTON:
						triggerButton = "TackleButton";
						break;
					case AbilityCatalogue.STANDING_TACKLE_BUTTON:
						triggerButton = "StandingTackleButton";
						break;
					}

					// Glow children sit at index 5 on the pass button, 6 on the shoot button and 3
					// on both tackle buttons, matching HideButtonAbilities. Other trigger types
					// show no glow.
					if(triggerButton != string.Empty){
						if(triggerButton == "PassButton"){
							GameObject.Find(triggerButton).transform.GetChild(5).gameObject.SetActive(true);
						}else if(triggerButton == "ShootButton"){
							GameObject.Find(triggerButton).transform.GetChild(6).gameObject.SetActive(true);
						}else{
							GameObject.Find(triggerButton).transform.GetChild(3).gameObject.SetActive(true);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// After this call, every button handler sends -1 as the played ability.
	/// </summary>
	public void ClearButtonAbility(){
		abilitySet = null;
		abilityType = 0;
		HideButtonAbilities();
	}

	/// <summary>
	/// Needs all four button objects to exist by name; every glow child is hidden whichever ability
	/// is set.
	/// </summary>
	private void HideButtonAbilities(){
		Transform tackleButton = GameObject.Find("TackleButton").transform;
		Transform shootButton = GameObject.Find("ShootButton").transform;
		Transform passButton = GameObject.Find("PassButton").transform;
		Transform standingTackleButton = GameObject.Find("StandingTackleButton").transform;
		tackleButton.GetChild(3).gameObject.SetActive(false);
		standingTackleButton.GetChild(3).gameObject.SetActive(false);
		shootButton.GetChild(6).gameObject.SetActive(false);
		passButton.GetChild(5).gameObject.SetActive(false);
	}

	/// <summary>
	/// The first call opens a 0.2 second window and then queues a run to its own position. A second
	/// call during the window, within 0.04 world units of that point, only makes the run request
	/// ability 1.
	/// </summary>
	IEnumerator DoubleClickRunDetection(Vector3 worldMousePos, int player, int teamID){
		if(!runFirstClick){
			runFirstClick = true;
			originalPress = worldMousePos;
			yield return new WaitForSeconds(0.2f);

			int requestAbility = 0;
			if(dribbleAbility){
				requestAbility = 1;
			}

			actions.AddRun(worldMousePos, player, teamID, requestAbility);

			runFirstClick = false;
			dribbleAbility = false;
		}else{
			if(Vector3.Distance(originalPress, worldMousePos)<0.04f){
				dribbleAbility = true;
			}
		}
	}

	private Vector3 originalPress;

	/// <summary>
	/// Drops any press or drag in progress and removes the selected player's ghost without queuing
	/// a run; currentSelectedPlayer itself is kept.
	/// </summary>
	public void ResetInputPhase(){
		inputPhase = PHASE_NO_INPUT;
		if(currentSelectedPlayer != null)seController.HidePlayerGhost(currentSelectedPlayer.playerShirtID);

	}
}
