/*
 * Simulates one footballer in the match engine: it holds skill slots, a movement run, form and
 * card modifiers, and decides and carries out on-ball actions, returning a cPlayResult to the
 * engine. orchestrate first settles a pending foul, then selectAction gathers scored candidates
 * from the get*Score helpers, which share a one-element highScore array, and dispatches the chosen
 * code to an executor such as pass, longBall, dribble, shoot or holdBall. Executors kick
 * match.ball through calcKick, calcKickFromAngle or calcFreeBall and predict who reaches it with
 * the interceptPoint family and team.checkInterception. Runs follow a per-state cycle:
 * prepareNextState clears playerMoved, and setRun then accepts only one run until it is cleared
 * again.
 */
using System.Collections.Generic;

public class cPlayer {
    /// <summary>
    /// Copied into and out of cPlayerState by saveState and loadState; nothing else in this class
    /// reads it.
    /// </summary>
    public cPlayerInput playerInput;
    /// <summary>
    /// Set by setFrozen and cleared by decFrozen or clearIndependent once frozenRefCount reaches
    /// zero.
    /// </summary>
    public bool frozen;
    /// <summary>
    /// Counts setFrozen calls not yet matched by decFrozen, so nested freezes lift only after the
    /// last release.
    /// </summary>
    public int frozenRefCount;
    /// <summary>
    /// Independent players are skipped by interceptFreeBallNew, keep or stop their run in
    /// prepareNextState instead of getting a fresh one, and in selectAction just touch the ball on
    /// at its current velocity.
    /// </summary>
    public bool independent;
    /// <summary>
    /// Only read while independent is true; prepareNextState treats value 0 and SLIDING specially.
    /// </summary>
    public indyTypes indyType;
    /// <summary>
    /// While set, selectAction offers no pass, long-ball, standoff or space-ball candidates,
    /// dribble runs at double speed, and the tackle contests in dribble, perfectPass and
    /// interceptFreeBallNew change when only one side has it.
    /// </summary>
    public bool notackle;
    /// <summary>
    /// Reference count for notackle, raised by setNotackle and lowered by decNotackle.
    /// </summary>
    public int notackleRefCount;
    public bool onPitch;
    /// <summary>
    /// Accumulated load feeding calcFreshness, which caps it at 1 and zeroes it for teamPos 1.
    /// </summary>
    public float workDone;
    /// <summary>
    /// Last heading in radians, reused by getRotation when the velocity has a zero x or y
    /// component.
    /// </summary>
    public float lastRot;
    public SeFixtureInfo.SeFixtureInfoTeamData teamInfo;
    public cTeam team;
    /// <summary>
    /// playerNum identifies the player in team.players and in result records; teamPos is the
    /// formation slot, and slot 1 is the one handled as goalkeeper by the teamPos == 1 checks in
    /// this class.
    /// </summary>
    public int playerNum;
    public int teamPos;
    public float deadTime;
    /// <summary>
    /// The run describing this player's motion from the start of the current state; getPosition and
    /// getVelocity sample it with a time offset.
    /// </summary>
    public cRun run;
    /// <summary>
    /// Previous run kept by setRun so removeRun can put it back.
    /// </summary>
    public cRun oldRun;
    public bool runFromFormation;
    /// <summary>
    /// Position and velocity at the start of the current state; move plans every new run from
    /// these, not from the live run.
    /// </summary>
    public v3d startPosition;
    public v3d startVelocity;
    /// <summary>
    /// Gate for setRun: once a run is set in a state, later setRun and move calls are ignored until
    /// prepareNextState, loadState, initState or removeRun clears it.
    /// </summary>
    public bool playerMoved;
    /// <summary>
    /// Speeds come from cMatchSetup.movements; walkRange and jogRange hold the gaps between walk
    /// and jog and between jog and sprint.
    /// </summary>
    public float walkSpeed;
    public float jogSpeed;
    public float sprintSpeed;
    public float walkRange;
    public float jogRange;
    /// <summary>
    /// Match time at initState; getForm blends form in from this moment.
    /// </summary>
    public float startTime;
    /// <summary>
    /// Flat form adjustment from updateFormAddons, added after the blend and before clamping to
    /// 3..10.
    /// </summary>
    public float formAddons;
    /// <summary>
    /// Set by move when a run asks for more than maxSpeed, as requested speed over maxSpeed times
    /// 5; updateWorkdone zeroes it.
    /// </summary>
    public float effort;
    /// <summary>
    /// Action code of the last choice made by orchestrate.
    /// </summary>
    public float currentAction;
    public SeFixtureInfo.SePlayerInfo playerSetup;
    public bool justSubbed;
    public cSoccerEngine soccerEngine;
    public UnityEngine.GameObject currentObject;
    /// <summary>
    /// Timed effects whose data[2] counts down in updateCards; expiry releases the card slot
    /// matched to the effect's ID.
    /// </summary>
    public List<cTeamCard> cardList = new List<cTeamCard>();
    /// <summary>
    /// Rebuilt on every updateCardAttributes call; keys are attribute slots and values multiply
    /// fAttributes.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, float> cardScales;
    /// <summary>
    /// Set by initState to formationPosition - 1; zero selects the goalkeeper skill set for slots
    /// 10..16.
    /// </summary>
    public int posType = 1;
    public float[] abilitiesRecharge = new float[1];
    public int[] abilitiesPercentage = new int[1];
    /// <summary>
    /// Form priors: 1.5 successes in 2.5 tries give a ratio of 0.6, which getForm maps to 6, the
    /// same as its neutral value, so early events move form gently.
    /// </summary>
    public float formSuccess = 1.5f;
    public float formTries = 2.5f;

    /// <summary>
    /// fAttributes holds the skewed base skills; currentAttributes is what the simulation reads and
    /// may be rescaled by card effects. Both have 29 slots laid out as in initState.
    /// </summary>
    public float[] fAttributes = new float[29];
    public float[] currentAttributes = new float[29];
    /// <summary>
    /// Stamina state in 0..1 derived from workDone; getFitness reports it as a percentage.
    /// </summary>
    public float freshness = 1f;
    /// <summary>
    /// Eleven modifier slots: the code reads scale from slots 0 and 4 to 9, add from slots 3, 4 and
    /// 5, and calls remove when timed effects expire or single-use slots are spent in
    /// selectShotAim.
    /// </summary>
    public cCard[] cards = new cCard[11];
    public string foot = "b";
    public float rechargeSpeed = 20f;
    /// <summary>
    /// Distance score tables for getBestPassScore, one per passing style: even positions hold
    /// rising distances in metres and odd positions the value beside each, looked up with
    /// cGameutil.scoreFromArray on the pass length.
    /// </summary>
    public float[] passDistShort = {0f, -1f, 3f, 0f, 10f, 1f, 15f, 1f, 25f, 0f, 100f, 0f};
    public float[] passDistMixed = {0f, -1f, 3f, 0f, 10f, 1f, 20f, 1f, 30f, 0f, 100f, 0f};
    public float[] passDistDirect = {0f, -1f, 5f, 0f, 15f, 1f, 40f, 1f, 100f, 0f};
    /// <summary>
    /// Width tables looked up with the receiver's y position normalised to 0..1 across the pitch;
    /// getBestPassScore picks one by attacking style and weights it by 30.
    /// </summary>
    public float[] passSideBothFlanks = {0f, 1f, 0.25f, 0.5f, 0.35f, 0f, 0.65f, 0f, 0.75f, 0.5f, 100f, 1f};
    public float[] passSideMiddle = {0f, 0f, 0.25f, 0f, 0.35f, 1f, 0.65f, 1f, 0.75f, 0f, 100f, 0f};
    public float[] passSideRightFlank = {0f, 0f, 0.6f, 0f, 0.7f, 1f, 100f, 1f};
    public float[] passSideLeftFlank = {0f, 1f, 0.3f, 1f, 0.4f, 0f, 100f, 0f};
    /// <summary>
    /// Weighting by the ball's x position normalised to 0..1 along the pitch in the frame from
    /// v3d.pitchPos; the upfield value multiplies metres gained, the downfield value metres lost.
    /// </summary>
    public float[] upfieldShort = {0f, 2f, 0.25f, 1f, 1f, 1f};
    public float[] downfieldShort = {0f, -2f, 0.35f, 0f, 0.8f, 0f, 1f, -1f};
    public float[] upfieldMixed = {0f, 2f, 0.25f, 1f, 1f, 1f};
    public float[] downfieldMixed = {0f, -0.5f, 0.2f, 1f, 0.35f, 0f, 0.8f, -2f, 1f, -2f};
    /// <summary>
    /// Distance score table for getBackPassScore, in the same layout as the pass tables.
    /// </summary>
    float[] backpassDist = {0f, -1f, 5f, 0f, 10f, 1f, 100f, 1f};
    List<float> shotDist = new List<float> {0f, 1f, 18f, 0.2f, 28f, 0f};

    /// <summary>
    /// Builds a player bound to one slot of teamInfo; both attribute arrays stay zero until
    /// initState runs, so speed and acceleration read zero skills before then.
    /// </summary>
    public cPlayer(cTeam team, SeFixtureInfo.SeFixtureInfoTeamData teamInfo, int playerNum, cSoccerEngine soccerEngine)
    {
        this.soccerEngine = soccerEngine;
        this.freshness = 1f;
        this.workDone = 0f;
        this.teamInfo = teamInfo;
        // teamInfo.players must hold an entry at playerNum.
        this.playerSetup = this.teamInfo.players[playerNum];

        this.team = team;
        this.playerNum = playerNum;
        // The formation slot starts equal to the player number and is later reassigned by
        // setTeamPos or prepareNextState.
        this.teamPos = playerNum;

        this.deadTime = 0f;
        // A stationary run at the origin so position queries work before the first move.
        this.run = new cRun(new v3d(0f, 0f, 0f), new v3d(0f, 0f, 0f), 0f, null);
        this.oldRun = null;
        this.runFromFormation = false;
        this.startPosition = new v3d(0f, 0f, 0f);
        this.playerMoved = false;

        this.walkSpeed = cMatchSetup.movements["walk"];
        this.jogSpeed = cMatchSetup.movements["jog"];
        this.sprintSpeed = cMatchSetup.movements["sprint"];
        // For example, walk 2, jog 4 and sprint 8 give walkRange 2 and jogRange 4.
        this.walkRange = this.jogSpeed - this.walkSpeed;
        this.jogRange = this.sprintSpeed - this.jogSpeed;

        this.startTime = 0f;
        this.formSuccess = 1.5f;
        this.formTries = 2.5f;
        this.formAddons = 0f;

        this.effort = 0f;

        // Allocates every card slot so scale and add can be read without null checks.
        for (int i = 0; i < 11; i++) {
            this.cards[i] = new cCard();
        }
    }

    /// <summary>
    /// Prepares the player for a new period: clears movement, restarts form timing at the current
    /// match time and rebuilds both attribute arrays from playerSetup.
    /// </summary>
    public void initState()
    {
        this.run = new cRun(new v3d(0f, 0f, 0f), new v3d(0f, 0f, 0f), 0f, null);
        this.startPosition = new v3d(0f, 0f, 0f);
        this.startVelocity = new v3d(0f, 0f, 0f);
        this.playerMoved = false;
        this.startTime = this.soccerEngine.match.time;
        // formationPosition 1 gives posType 0, which selects the goalkeeper skills below.
        this.posType = this.playerSetup.formationPosition - 1;

        // Slots not filled below keep 0.2: slot 28 for everyone and slots 17..27 for goalkeepers.
        for (int i = 0; i < 29; i++) {
            this.fAttributes[i] = 0.2f;
        }

        this.freshness = 1f;

        // Slots 0..9 are shared by all players; each raw rating goes through skillSkew.
        this.fAttributes[0] = this.skillSkew(this.playerSetup.aggression);
        this.fAttributes[1] = this.skillSkew(this.playerSetup.composure);
        this.fAttributes[2] = this.skillSkew(this.playerSetup.concentration);
        this.fAttributes[3] = this.skillSkew(this.playerSetup.determination);
        this.fAttributes[4] = this.skillSkew(this.playerSetup.pace);
        this.fAttributes[5] = this.skillSkew(this.playerSetup.strength);
        this.fAttributes[6] = this.skillSkew(this.playerSetup.aerialAbility);
        this.fAttributes[7] = this.skillSkew(this.playerSetup.flair);
        this.fAttributes[8] = this.skillSkew(this.playerSetup.leadership);
        this.fAttributes[9] = this.skillSkew(this.playerSetup.longThrows);

        // Slots 10..16 mean different skills outfield and in goal, so code reading them must know
        // which set applies; slot 13 is creativity outfield and oneOnOnes in goal. The choice here
        // follows posType, while keeper checks elsewhere in this class test teamPos == 1.
        if (this.posType > 0) {
            this.fAttributes[10] = this.skillSkew(this.playerSetup.marking);
            this.fAttributes[11] = this.skillSkew(this.playerSetup.tackling);
            this.fAttributes[12] = this.skillSkew(this.playerSetup.positioning);
            this.fAttributes[13] = this.skillSkew(this.playerSetup.creativity);
            this.fAttributes[14] = this.skillSkew(this.playerSetup.movement);
            this.fAttributes[15] = this.skillSkew(this.playerSetup.finishing);
            this.fAttributes[16] = this.skillSkew(this.playerSetup.dribbling);
            this.fAttributes[17] = this.skillSkew(this.playerSetup.longshots);
            this.fAttributes[18] = this.skillSkew(this.playerSetup.crossing);
            this.fAttributes[19] = this.skillSkew(this.playerSetup.control);
            this.fAttributes[20] = this.skillSkew(this.playerSetup.longPassing);
            this.fAttributes[21] = this.skillSkew(this.playerSetup.passing);
            this.fAttributes[22] = this.skillSkew(this.playerSetup.corners);
            this.fAttributes[23] = this.skillSkew(this.playerSetup.freekicks);
            this.fAttributes[24] = this.skillSkew(this.playerSetup.penalties);
            this.fAttributes[25] = this.skillSkew(this.playerSetup.stamina);
            this.fAttributes[26] = this.skillSkew(this.playerSetup.volleying);
            this.fAttributes[27] = this.skillSkew(this.playerSetup.workrate);
        } else {
            this.fAttributes[10] = this.skillSkew(this.playerSetup.commandOfArea);
            this.fAttributes[11] = this.skillSkew(this.playerSetup.distribution);
            this.fAttributes[12] = this.skillSkew(this.playerSetup.handling);
            this.fAttributes[13] = this.skillSkew(this.playerSetup.oneOnOnes);
            this.fAttributes[14] = this.skillSkew(this.playerSetup.shotStopping);
            this.fAttributes[15] = this.skillSkew(this.playerSetup.positioning);
            this.fAttributes[16] = this.skillSkew(this.playerSetup.savingPenalties);
        }

        // currentAttributes starts as an exact copy; updateCardAttributes later rescales selected
        // slots from fAttributes.
        for (int i = 0; i < 29; i++) {
            this.currentAttributes[i] = this.fAttributes[i];
        }
    }

    /// <summary>
    /// Maps a 0..20 rating to a convex 0..1 value: 20 gives 1, 10 gives 0.5^1.5 ≈ 0.354 and 5 gives
    /// 0.125. Ratings above 20 give values above 1.
    /// </summary>
    public float skillSkew(float attr)
    {
        return UnityEngine.Mathf.Pow(attr * 0.05f, 1.5f);
    }

    /// <summary>
    /// Counts down each active card's remaining time (data[2]) by dt. When it expires, the card's
    /// effect is reverted through the slot it modified.
    /// </summary>
    public void updateCards(float dt)
    {
        cMatch match = this.soccerEngine.match;
        int i = 0;
        List<cTeamCard> used = new List<cTeamCard>();

        // i advances only when the current entry stays, because RemoveAt shifts the next entry
        // into position i.
        while (i < this.cardList.Count) {
            cTeamCard ability = this.cardList[i];

            ability.data[2] -= dt;

            // Expired IDs release these slots: 1, 4, 14, 19, 20 and 25 free slot 4; 10, 17, 22 and
            // 23 free slot 5; 5, 6 and 24 free slot 8; 8, 12 and 15 free slot 9; 0, 3, 7, 9, 11
            // and 13 free slots 0 and 10; 18 and 26 free slot 0. Any other ID leaves the list
            // without touching a slot.
            if (ability.data[2] <= 0f) {
                if (ability.ID == 1) {
                    this.cards[4].remove();
                } else if (ability.ID == 14) {
                    this.cards[4].remove();
                } else if (ability.ID == 19) {
                    this.cards[4].remove();
                } else if (ability.ID == 4) {
                    this.cards[4].remove();
                } else if (ability.ID == 25) {
                    this.cards[4].remove();
                } else if (ability.ID == 20) {
                    this.cards[4].remove();
                } else if (ability.ID == 22) {
                    this.cards[5].remove();
                } else if (ability.ID == 10) {
                    this.cards[5].remove();
                } else if (ability.ID == 23) {
                    this.cards[5].remove();
                } else if (ability.ID == 17) {
                    this.cards[5].remove();
                } else if (ability.ID == 24) {
                    this.cards[8].remove();
                } else if (ability.ID == 6) {
                    this.cards[8].remove();
                } else if (ability.ID == 5) {
                    this.cards[8].remove();
                } else if (ability.ID == 13) {
                    this.cards[0].remove();
                    this.cards[10].remove();
                } else if (ability.ID == 7) {
                    this.cards[0].remove();
                    this.cards[10].remove();
                } else if (ability.ID == 0) {
                    this.cards[0].remove();
                    this.cards[10].remove();
                } else if (ability.ID == 15) {
                    this.cards[9].remove();
                } else if (ability.ID == 8) {
                    this.cards[9].remove();
                } else if (12 == ability.ID) {
                    this.cards[9].remove();
                } else if (ability.ID == 3) {
                    this.cards[0].remove();
                    this.cards[10].remove();
                } else if (ability.ID == 9) {
                    this.cards[0].remove();
                    this.cards[10].remove();
                } else if (ability.ID == 11) {
                    this.cards[0].remove();
                    this.cards[10].remove();
                } else if (ability.ID == 26) {
                    this.cards[0].remove();
                } else if (ability.ID == 18) {
                    this.cards[0].remove();
                }

                used.Add(this.cardList[i]);
                this.cardList.RemoveAt(i);
            } else {
                i++;
            }
        }
    }

    /// <summary>
    /// Applies team-wide card scales: each key is an attribute slot, and currentAttributes at that
    /// slot becomes fAttributes at that slot times the value, so a base pace of 0.5 with scale 1.2
    /// becomes 0.6. Slots without an entry are not touched, and a null teamChanges changes nothing.
    /// </summary>
    public void updateCardAttributes(System.Collections.Generic.Dictionary<int, float> teamChanges, List<cTeamCard> removed = null)
    {
        string position = "outfield";

        if (this.teamPos == 1) {
            position = "gk";
        }

        // A fresh dictionary per call, so cardScales holds only the scales passed this time.
        this.cardScales = new System.Collections.Generic.Dictionary<int, float>();

        if (teamChanges != null) {
            foreach (var change in teamChanges) {
                this.cardScales[change.Key] = change.Value;
            }
        }

        // Keys must lie in 0..28 or the array access throws.
        foreach (var attrKeyVal in this.cardScales) {
            int attr = attrKeyVal.Key;
            this.currentAttributes[attr] = this.fAttributes[attr] * this.cardScales[attr];
        }
    }

    /// <summary>
    /// Classifies the player for form tracking: 1 for teamPos 1, 2 when the formation slot's x is
    /// below 20, 3 below 80, otherwise 4; a slot at x 50 gives 3. updateForm counts only events
    /// whose type matches this result.
    /// </summary>
    public int getPlayerType() {
        float num1 = this.team.formationMetres[this.teamPos].x;
        int num2 = 4;

        if (this.teamPos == 1) {
            num2 = 1;
        } else if (num1 < 20f) {
            num2 = 2;
        } else if (num1 < 80f) {
            num2 = 3;
        }
        
        return num2;
    }

    /// <summary>
    /// Form on a 3..10 scale: the success ratio times 10 is blended in from a neutral 6 over the
    /// first 3000 seconds after startTime, since the weight grows by 0.02 per 60 seconds;
    /// formAddons is then added and the result clamped.
    /// </summary>
    public float getForm(float time) {
        float num1 = 6f;

        // With zero tries the neutral 6 is kept.
        if (this.formTries > 0f) {
            // Example: 8 successes in 10 tries give 8; at 1500 seconds the weight is 0.5, so form
            // is 6 + 2 × 0.5 = 7 before addons.
            float num2 = this.formSuccess / this.formTries * 10f;
            float num3 = UnityEngine.Mathf.Min((time - this.startTime) * 0.02f / 60f, 1f);
            num1 = 6f + (num2 - 6f) * num3;
        }
        
        num1 = UnityEngine.Mathf.Max(UnityEngine.Mathf.Min(num1 + this.formAddons, 10f), 3f);
        return num1;
    }

    /// <summary>
    /// An event counts toward form only when type matches getPlayerType: shoot passes 4, pass and
    /// longBall pass 3, dribble interceptions 2 and keeper catches and parries 1, so each kind of
    /// event shapes form of one role.
    /// </summary>
    public void updateForm(int type, bool success) {
        int num = this.getPlayerType();
        
        if (num == type) {
            ++this.formTries;
            
            if (success) {
                ++this.formSuccess;
            }
        }
    }

    public int getPlayerNum() {
        return this.playerNum;
    }

    /// <summary>
    /// Type 1 always adds 1; types 2, 3 and 4 subtract 1, 1 and 2 only when rand.Float() exceeds
    /// 0.8, 0.5 and 0.9 respectively. Other types change nothing.
    /// </summary>
    public void updateFormAddons(int type) {
        if (type == 1) {
            ++this.formAddons;
        } else if (type == 2) {
            if (this.soccerEngine.rand.Float() > 0.8f) {
                --this.formAddons;
            }
        } else if (type == 3) {
            if (this.soccerEngine.rand.Float() > 0.5f) {
                --this.formAddons;
            }
        } else if (type == 4 && this.soccerEngine.rand.Float() > 0.9f) {
            this.formAddons -= 2f;
        }
    }

    /// <summary>
    /// Scans idxList positions 0..first and returns the first position i whose ball sample
    /// posList[idxList[i]] the player can reach by time idxList[i] × timeStep, using the
    /// accelerate-to-top-speed model of interceptPoint. The result is a list position, not a sample
    /// index. When no sample qualifies it returns the negated horizontal distance to the last
    /// checked sample. A speed of 0 means use maxSpeed.
    /// </summary>
    public float interceptPointList(List<int> idxList, v3d[] posList, int first, float timeStep, float tolerance, float speed = 0f) {
        float accel = this.maxAccel();
        v3d pos0 = this.getPosition(0f);
        v3d vel0 = cRun.vel(this.run, 0f);
        float dist0 = 0f;
        float maxSpeed = speed;

        if (maxSpeed == 0f) {
            maxSpeed = this.maxSpeed();
        }

        for (int i = 0; i <= first; i++) {
            int idx = idxList[i];
            v3d s = v3d.sub(posList[idx], pos0, true);
            // Only horizontal distance counts; ball height is ignored.
            s.vz = 0.0f;
            dist0 = v3d.length(s);
            
            // Standing on the sample counts as reaching it at once.
            if (dist0 == 0f) {
                return i;
            }

            float time = idx * timeStep;
            
            // Cheap reject: if even a flying start at top speed cannot cover the gap by then, the
            // kinematics are skipped.
            if (maxSpeed * time >= dist0) {
                float dist1 = 0f;
                float dist2 = 0f;
                // The current velocity component toward the target, in m/s.
                float closingSpeed = v3d.dot(s, vel0) / dist0;
                
                if (closingSpeed > maxSpeed) {
                    closingSpeed = maxSpeed;
                }

                // t is how long it takes to accelerate from the closing speed to top speed.
                // Example: accel 8, maxSpeed 9 and closing speed 1 give t = 1 s; for a 2 s sample
                // dist2 = 1 + 4 + 9 = 14 m, five while accelerating and nine at top speed.
                float t = (maxSpeed - closingSpeed) / accel;
                
                if (t >= time) {
                    dist2 = closingSpeed * time + 0.5f * accel * time * time;
                } else {
                    dist2 = closingSpeed * t + 0.5f * accel * t * t + (time - t) * (closingSpeed + accel * t);
                }

                // Tolerance grows with the sample index, so later samples are accepted more
                // loosely.
                if (dist2 + tolerance * idx > dist0) {
                    // dist1 is the signed travel when braking at full deceleration from the
                    // closing speed; it is computed only for a player moving away.
                    if (closingSpeed < 0f) {
                        t = (maxSpeed + closingSpeed) / accel;
                        
                        if (t >= time) {
                            dist1 = closingSpeed * time - 0.5f * accel * time * time;
                        } else {
                            dist1 = closingSpeed * t - 0.5f * accel * t * t + (time - t) * (closingSpeed - accel * t);
                        }
                    }

                    if (dist0 > dist1) {
                        return i;
                    }
                }
            }
        }

        return -dist0;
    }

    /// <summary>
    /// Tests the player's existing run without replanning it: the first sample in idxList positions
    /// 0..first where the run passes within tolerance of the ball yields a result with engineState
    /// 16, action 4 and this player on the ball at that time. Returns null when no sample is that
    /// close; speed is not read.
    /// </summary>
    public cPlayResult sliderInterceptPointList(List<int> idxList, v3d[] posList, int first, float timeStep, float tolerance, float speed = 0f) {
        for (int i = 0; i <= first; i++) {
            int idx = idxList[i];
            float time = idx * timeStep;
            v3d pos0 = this.getPosition(time);
            float dist = v3d.dist(pos0, posList[idx]);
            
            if (dist < tolerance) {
                cPlayResult res = new cPlayResult();
                res.t = time;
                res.engineState = 16;
                res.engineStateInfo = null;
                res.teamInPlay = this.team.homeAway;
                res.action = 4;
                res.playerOnBall = this.playerNum;
                return res;
            }
        }

        return null;
    }

    /// <summary>
    /// Decides whether the player can be at ballPos at time t. dist2 is the furthest reachable
    /// distance along the line to the ball, accelerating at maxAccel up to maxSpeed from the
    /// current closing speed; dist1, for a player already closing, is the shortest travel when
    /// braking hard. The point counts when it lies between them, give or take tolerance.
    /// </summary>
    public bool interceptPoint(v3d ballPos, float t, float tolerance) {
        float accel = this.maxAccel();
        float maxSpeed = this.maxSpeed();
        v3d pos0 = this.getPosition(0f);
        v3d vel0 = this.run.vel(0f);
        v3d s = v3d.sub(ballPos, pos0, true);
        s.vz = 0.0f;
        float dist0 = v3d.length(s);
        if (dist0 == 0f) {
            return true;
        } else {
            // Fast reject when even top speed from the start cannot cover the distance in t.
            if (maxSpeed * t >= dist0) {
                float dist1 = 0f;
                float dist2 = 0f;
                // Component of the current velocity toward the ball, capped at maxSpeed; negative
                // when moving away.
                float acc = v3d.dot(s, vel0) / dist0;
                if (acc > maxSpeed) {
                    acc = maxSpeed;
                }

                // Example: closing at 6 m/s with accel 8 and maxSpeed 9 over t = 0.5 s, top speed
                // comes after 0.375 s and dist2 ≈ 3.94 m; braking still covers dist1 = 3 − 1 = 2
                // m, so a ball 1.5 m away with tolerance 0.2 is rejected because the player would
                // run past it.
                float time = (maxSpeed - acc) / accel;
                if (time >= t) {
                    dist2 = acc * t + 0.5f * accel * t * t;
                } else {
                    dist2 = acc * time + 0.5f * accel * time * time + (t - time) * (acc + accel * time);
                }

                if (dist2 + tolerance > dist0) {
                    if (acc > 0f) {
                        time = (maxSpeed + acc) / accel;
                        if (time >= t) {
                            dist1 = acc * t - 0.5f * accel * t * t;
                        } else {
                            dist1 = acc * time - 0.5f * accel * time * time + (t - time) * (acc - accel * time);
                        }
                    }

                    if (dist1 - tolerance < dist0) {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Dive variant used by shoot: the same reach window as interceptPoint, without the top-speed
    /// prefilter and with the braking bound computed whatever the closing speed. It returns (dist0
    /// − midpoint of the window) / t, the extra speed needed, 0 when already at the point and −1
    /// outside the window. shoot keeps only results of 0 or more, so a point nearer than the
    /// midpoint is discarded too.
    /// </summary>
    public float interceptPointDive(v3d ballPos, float t, float tolerance) {
        float accel = this.maxAccel();
        float maxSpeed = this.maxSpeed();
        v3d pos0 = this.getPosition(0f);
        v3d vel0 = this.run.vel(0f);
        v3d s = v3d.sub(ballPos, pos0, true);
        s.vz = 0.0f;
        float dist0 = v3d.length(s);
        if (dist0 == 0f) {
            return 0f;
        } else {
            float dist1 = 0f;
            float dist2 = 0f;
            float acc = v3d.dot(s, vel0) / dist0;
            if (acc > maxSpeed) {
                acc = maxSpeed;
            }

            float time = (maxSpeed - acc) / accel;
            if (time >= t) {
                dist2 = acc * t + 0.5f * accel * t * t;
            } else {
                dist2 = acc * time + 0.5f * accel * time * time + (t - time) * (acc + accel * time);
            }

            if (dist2 + tolerance > dist0) {
                time = (maxSpeed + acc) / accel;
                if (time >= t) {
                    dist1 = acc * t - 0.5f * accel * t * t;
                } else {
                    dist1 = acc * time - 0.5f * accel * time * time + (t - time) * (acc - accel * time);
                }

                if (dist1 - tolerance < dist0) {
                    // Example: window 2..4 m, dist0 3.5 m and t 0.5 s give (3.5 − 3) / 0.5 = 1.
                    return (dist0 - (dist2 + dist1) / 2f) / t;
                }
            }

            return -1f;
        }
    }

    /// <summary>
    /// Steps the projectile forward by timeStep and writes each sample into match.ball.posList,
    /// overwriting that shared buffer. At each sample under 2.5 m it finds the first listed player
    /// who can reach it, swaps in the nearest teammate who also can, and takes the nearest opponent
    /// who can as challenger. It returns when a challenger appears, when the chosen player is no
    /// longer confirmed, after 400 samples, or when the ball meets a boundary or forcefield.
    /// </summary>
    public cInterceptPointGenResult interceptPointGen(p3d projectile, List<cPlayer> players, float timeStep, float tolerance, string pruneUp = "")
    {
        cMatch match = this.soccerEngine.match;
        // Sample indices actually tested (ball below maxHeight), in order; callers pass it with
        // ballPoints to index-based checks.
        int[] idxList = new int[6000];
        int idxSize = 0;
        v3d lookPos = v3d.clone(projectile.vInitPosition);
        v3d[] ballPoints = match.ball.posList;
        v3d.copy(lookPos, ballPoints[0]);
        cInterceptPointGenResult ret = new cInterceptPointGenResult();
        cPlayer player0 = null;
        int index0 = 0;
        cPlayer player1 = null;
        bool doneFirst = false;
        int playerArrayLength = players.Count;
        float pitchHorz = 52f;
        float pitchVert = 39f;
        float maxHeight = 2.5f;
        // prevOut suppresses the boundary test for the first step when the ball starts outside the
        // pitch box, so a restart from off the pitch is not taken as leaving it.
        bool prevOut = false;

        if (UnityEngine.Mathf.Abs(lookPos.vx) > pitchHorz || UnityEngine.Mathf.Abs(lookPos.vy) > pitchVert) {
            prevOut = true;
        }

        int index = 1;
        float time = timeStep;
        while (true) {
            doneFirst = false;
            lookPos = projectile.position(time);

            if (index > 598) {
                ret.player0 = null;
                ret.collInfo = null;
                ret.idxList = idxList;
                ret.ballPoints = ballPoints;
            }

            v3d.copy(lookPos, ballPoints[index]);

            // pruneUp names a team whose players are ignored while the ball rises; it is dropped
            // once vertical velocity reaches zero. The value "both" blocks sampling entirely until
            // then.
            if (pruneUp != string.Empty) {
                v3d vel = projectile.velocity(time);
                if (vel.vz <= 0f) {
                    pruneUp = string.Empty;
                }
            }

            // Outside the pitch box, or whenever forcefields exist, the segment from the previous
            // sample is tested for a collision; a hit ends the search, reporting the chosen player
            // if there is one and otherwise the collision.
            if (UnityEngine.Mathf.Abs(lookPos.vx) > pitchHorz || UnityEngine.Mathf.Abs(lookPos.vy) > pitchVert || match.forcefields.Count > 0) {
                if (!prevOut) {
                    v3d[] points = new v3d[] {ballPoints[index - 1], lookPos};
                    cCollisionInfo collInfo = p3d.collidePoints(points, match.ball, 2, this.soccerEngine, true, timeStep, time - timeStep);

                    if (collInfo != null) {
                        if (player0 != null) {
                            ret.player0 = player0;
                            ret.player1 = player1;
                            ret.index0 = index0;
                            ret.index1 = index;
                            ret.idxList = idxList;
                            ret.ballPoints = ballPoints;
                        } else {
                            ret.player0 = null;
                            ret.collInfo = collInfo;
                            ret.idxList = idxList;
                            ret.ballPoints = ballPoints;
                        }
                        return ret;
                    }
                }
            }

            // prevOut is cleared after the first step, so only the starting sample is exempt.
            prevOut = false;
            if (lookPos.vz < maxHeight && pruneUp != "both") {
                idxList[idxSize++] = index;

                for (int p = 0; p < playerArrayLength; p++) {
                    cPlayer player = players[p];

                    // Once a player is chosen, his teammates are no longer tested; only he and
                    // opponents are.
                    if (player0 != null && player != player0 && player0.team == player.team) {
                        continue;
                    }
                    if (player.team.homeAway == pruneUp) {
                        continue;
                    }

                    // Tolerance scales with the sample index, loosening the test for later
                    // samples.
                    if (player.interceptPoint(lookPos, time, tolerance * index)) {
                        // A goalkeeper counts only when the sample lies in the penalty area that
                        // inPenaltyArea selects for the negated goalDirection.
                        if (player.teamPos != 1 || this.soccerEngine.inPenaltyArea(lookPos, -player.team.goalDirection)) {
                            if (player0 == null) {
                                index0 = index;
                                doneFirst = true;
                                player0 = player;
                                float dist0 = v3d.dist(lookPos, player.getPosition(0f));
                                
                                // A keeper's distance is reduced by 3 m, so a teammate must be
                                // more than 3 m nearer to take the ball from him.
                                if (player.teamPos == 1) {
                                    dist0 = dist0 - 3f;
                                }

                                float dist1 = 10000f;

                                // Only later entries in the list are compared: a nearer teammate
                                // who can reach replaces player0, and the nearest opponent who can
                                // reach becomes player1.
                                for (int p2 = p + 1; p2 < playerArrayLength; p2++) {
                                    cPlayer player2 = players[p2];
                                    float dist2 = v3d.dist(lookPos, player2.getPosition(0f));

                                    if (player0.team == player2.team) {
                                        if (dist2 < dist0 && player2.interceptPoint(lookPos, time, tolerance * index)) {
                                            dist0 = dist2;
                                            player0 = player2;
                                        }
                                    } else if (dist2 < dist1 && player2.interceptPoint(lookPos, time, tolerance * index)) {
                                        dist1 = dist2;
                                        player1 = player2;
                                    }
                                }

                                if (player1 != null) {
                                    break;
                                }
                            } else if (player == player0) {
                                doneFirst = true;
                            } else {
                                // An opponent who reaches a later sample ends the search.
                                player1 = player;
                                break;
                            }
                        }
                    }
                }
            }

            // Stop when a challenger exists, or when player0 exists and this sample did not
            // confirm him (out of his reach or too high to test), or after 400 samples.
            if (player1 != null || (player0 != null && (!doneFirst || index > 400))) {
                // A challenger is kept only if found on the same sample as player0; one found
                // later is dropped.
                if (index > index0) {
                    player1 = null;
                }
                // After 400 samples index1 falls back to player0's sample.
                if (index > 400) {
                    index = index0;
                }
                ret.player0 = player0;
                ret.player1 = player1;
                ret.index0 = index0;
                ret.index1 = index;
                ret.idxList = idxList;
                ret.ballPoints = ballPoints;
                return ret;
            }

            time = time + timeStep;
            index++;
        }
    }

    /// <summary>
    /// Single-player form of interceptPointGen: it fills match.ball.posList with samples and
    /// returns a dictionary with "hit", "idxList" and "ballPoints". hit is true at the first sample
    /// under 2.5 m this player can reach and false once the ball leaves the pitch or the index
    /// passes 598. Pass, throw and space-ball scoring reuse idxList and ballPoints to ask the
    /// opposing team whether it gets there first.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, object> interceptPointGenSingle(p3d projectile, float timeStep, float tolerance = 0f, bool pruneUp = false)
    {
        System.Collections.Generic.Dictionary<string, object> res = new System.Collections.Generic.Dictionary<string, object>();
        List<int> idxList = new List<int>();
        v3d sample = v3d.clone(projectile.vInitPosition);
        v3d[] ballPoints = this.soccerEngine.match.ball.posList;
        v3d.copy(sample, ballPoints[0]);
        float pitchHorz = 52f;
        float pitchVert = 39f;
        float maxHeight = 2.5f;
        bool prevOut = false;
        if (UnityEngine.Mathf.Abs(sample.vx) > pitchHorz || UnityEngine.Mathf.Abs(sample.vy) > pitchVert) {
            prevOut = true;
        }

        int index = 1;
        float time = timeStep;

        while (true) {
            sample = projectile.position(time);

            if (index > 598) {
                res = new System.Collections.Generic.Dictionary<string, object>();
                res.Add("hit", false);
                res.Add("idxList", idxList);
                res.Add("ballPoints", ballPoints);
                return res;
            }

            v3d.copy(sample, ballPoints[index]);

            // pruneUp skips samples while the ball is still rising.
            if (pruneUp) {
                v3d velocity = projectile.velocity(time);
                if (velocity.vz <= 0f) {
                    pruneUp = false;
                }
            }

            // Unlike interceptPointGen, prevOut stays set until the ball is back on the pitch, so
            // a flight starting outside is followed until it re-enters.
            if (UnityEngine.Mathf.Abs(sample.vx) > pitchHorz || UnityEngine.Mathf.Abs(sample.vy) > pitchVert) {
                if (!prevOut) {
                    res = new System.Collections.Generic.Dictionary<string, object>();
                    res.Add("hit", false);
                    res.Add("idxList", idxList);
                    res.Add("ballPoints", ballPoints);
                    return res;
                }
            } else {
                prevOut = false;
            }

            if (sample.vz < maxHeight && !pruneUp) {
                idxList.Add(index);
                // Tolerance grows with the index as in interceptPointGen; with the default 0 the
                // test is exact.
                if (interceptPoint(sample, time, tolerance * index)) {
                    res = new System.Collections.Generic.Dictionary<string, object>();
                    res.Add("hit", true);
                    res.Add("idxList", idxList);
                    res.Add("ballPoints", ballPoints);
                    return res;
                }
            }

            time += timeStep;
            index++;
        }
    }

    /// <summary>
    /// Estimates the time to reach vPoint: accelerate until top speed, then cruise; if the point
    /// comes before top speed, the constant-acceleration equation is solved instead. The distance
    /// here includes height.
    /// </summary>
    public float getInterceptPointTime(v3d vPoint)
    {
        float accel = this.maxAccel();
        float maxSpeed = this.maxSpeed();

        v3d s = v3d.sub(vPoint, this.getPosition(0f), true);
        float dist0 = v3d.length(s);

        if (dist0 == 0f) {
            return 0f;
        } else {
            v3d.scale(s, 1f / dist0, false);
            float acc = v3d.dot(this.getVelocity(0f), s);
            float time = (maxSpeed - acc) / accel;
            
            // A negative time means the player already exceeds top speed; flipping both signs
            // turns the first phase into slowing down.
            if (time < 0f) {
                time = time * -1f;
                accel = accel * -1f;
            }
            
            // Example: from standstill with accel 8 and maxSpeed 9, top speed takes 1.125 s over
            // 5.06 m, so a 20 m target takes 1.125 + 14.94 / 9 ≈ 2.79 s.
            float dist1 = time * acc + 0.5f * accel * time * time;
            float time1 = 0f;

            if (dist1 < dist0) {
                time1 = time + (dist0 - dist1) / maxSpeed;
            } else {
                time1 = (-acc + UnityEngine.Mathf.Sqrt(acc * acc + 2f * accel * dist0)) / accel;
            }

            return time1;
        }
    }

    /// <summary>
    /// Predicts where this player will be when a pass from ballPos arrives, refining three times:
    /// his run gives a position, the distance sets the kick speed as calcKick does (min plus
    /// distance/60 of the range), and exponential friction gives the flight time t = −ln(1 − d·k /
    /// v) / k. The returned position is the one sampled at the start of the last pass; retTime[0]
    /// gets the time computed at its end.
    /// </summary>
    public v3d receiveBall(v3d ballPos, float minSpeed, float maxSpeed, float[] retTime = null)
    {
        float time = 0f;
        v3d playerPos = null;

        for (int i = 0; i < 3; i++) {
            playerPos = cRun.position(this.run, time);
            v3d s = v3d.sub(ballPos, playerPos, true);
            float dist = v3d.getLengthXY(s);
            // Example: 30 m with a 10..20 range gives 10 + 0.5 × 10 = 15.
            float speed = minSpeed + dist / 60f * (maxSpeed - minSpeed);
            float friction = 0.06f;
            
            float k = friction / this.soccerEngine.match.ball.movement.mass;
            float ek = 1f - dist * k / speed;
            
            // ek below 0.1 means friction would stop the ball short; the floor caps the flight
            // time at −ln(0.1)/k instead of taking the log of zero or a negative number.
            if (ek <= 0.1f) {
                ek = 0.1f;
            }

            time = -UnityEngine.Mathf.Log(ek) / k;
        }

        if (retTime != null) {
            retTime[0] = time;
        }

        return playerPos;
    }

    /// <summary>
    /// Clamps pos in place to |x| ≤ 52 and |y| ≤ 39.
    /// </summary>
    public void clampToPitch(v3d pos, float delta)
    {
        float limit = 52f;
        float limit1 = 39f;

        if (pos.vx < -limit) {
            pos.vx = -limit;
        } else if (pos.vx > limit) {
            pos.vx = limit;
        }

        if (pos.vy < -limit1) {
            pos.vy = -limit1;
        } else if (pos.vy > limit1) {
            pos.vy = limit1;
        }
    }

    /// <summary>
    /// Reverse of the slot layout in initState: slots 0..9 resolve through the shared table, then
    /// the outfield or goalkeeper table. Slot 13 gives "creativity" outfield and "oneOnOnes" for a
    /// keeper; slot 7 is named only outfield, and unmapped slots such as 28 give an empty string.
    /// </summary>
    public string indexToName(int index, bool isKeeper)
    {
        System.Collections.Generic.Dictionary<int, string> types = new System.Collections.Generic.Dictionary<int, string>() {
            {0, "aggression"},
            {1, "composure"},
            {2, "concentration"},
            {3, "determination"},
            {4, "pace"},
            {5, "strength"},
            {6, "aerialAbility"},
            {8, "leadership"},
            {9, "longThrows"}
        };

        System.Collections.Generic.Dictionary<int, string> outfieldTypes = new System.Collections.Generic.Dictionary<int, string>() {
            {0, "aggression"},
            {7, "flair"},
            {10, "marking"},
            {11, "tackling"},
            {12, "positioning"},
            {13, "creativity"},
            {14, "movement"},
            {15, "finishing"},
            {16, "dribbling"},
            {17, "longshots"},
            {18, "crossing"},
            {19, "control"},
            {20, "longPassing"},
            {21, "passing"},
            {22, "corners"},
            {23, "freekicks"},
            {24, "penalties"},
            {25, "stamina"},
            {26, "volleying"},
            {27, "workrate"},
        };

        System.Collections.Generic.Dictionary<int, string> keeperTypes = new System.Collections.Generic.Dictionary<int, string>() {
            {10, "commandOfArea"},
            {11, "distribution"},
            {12, "handling"},
            {13, "oneOnOnes"},
            {14, "shotStopping"},
            {15, "positioning"},
            {16, "savingPenalties"}
        };

        if (types.ContainsKey(index)) {
            return types[index];
        }

        System.Collections.Generic.Dictionary<int, string> otherTypes = outfieldTypes;
        if (isKeeper) {
            otherTypes = keeperTypes;
        }

        if (otherTypes.ContainsKey(index)) {
            return otherTypes[index];
        }

        return string.Empty;
    }

    /// <summary>
    /// Raises attr to the power skew; for 0..1 inputs a skew above 1 lowers middle values, so 0.5
    /// with skew 2 gives 0.25.
    /// </summary>
    public float skewAttribute(float attr, float skew)
    {
        return UnityEngine.Mathf.Pow(attr, skew);
    }

    /// <summary>
    /// Derives freshness as 1 − workDone, clamped to 0..1, and reports fitness to matchStats.
    /// Goalkeepers have workDone reset first, so they stay at full freshness.
    /// </summary>
    public void calcFreshness()
    {
        if (this.teamPos == 1) {
            this.workDone = 0f;
        }
        if (this.workDone > 1f) {
            this.workDone = 1f;
        }

        this.freshness = 1f - this.workDone;
        if (this.freshness < 0f) {
            this.freshness = 0f;
        }

        this.freshness = UnityEngine.Mathf.Clamp(this.freshness, 0f, 1f);
        this.soccerEngine.matchStats.updateFitness(this.team.homeAway, this.playerNum, this.getFitness());
    }

    /// <summary>
    /// Resets effort, the value move records for runs above maxSpeed.
    /// </summary>
    public void updateWorkdone(float timeTaken)
    {
        float stamina = 1f - 0.7f * this.currentAttributes[25];
        float halfMatch = 90f;
        this.effort = 0f;
    }

    public float getFitness()
    {
        return this.freshness * 100f;
    }

    /// <summary>
    /// By operator precedence only the pace term is stretched over the 7..10 range: accel = 7 + 3 ×
    /// pace × 0.5 + strength × 0.5, so pace and strength at 1 give 9 and at 0 give 7. Card slots 0
    /// and 9 then scale the result.
    /// </summary>
    public float maxAccel()
    {
        float paceWeight = 0.5f;
        float min = 7f;
        float max = 10f;
        float accel = min + (max - min) * this.currentAttributes[4] * paceWeight + this.currentAttributes[5] * (1f - paceWeight);
        
        return accel * this.cards[0].scale * this.cards[9].scale;
    }

    /// <summary>
    /// Linear in the pace slot from 7.2 to 10.4 m/s, then scaled by card slots 0 and 9; a pace
    /// rating of 10 (0.354 after skillSkew) gives about 8.33 m/s.
    /// </summary>
    public float maxSpeed()
    {
        float min = 7.20000029f;
        float max = 10.4000006f;
        float speed = min + (max - min) * this.currentAttributes[4];

        return speed * this.cards[0].scale * this.cards[9].scale;
    }

    /// <summary>
    /// A fraction of maxSpeed from 0.8 to 0.9 by dribbling (slot 16), times card slots 0 and 8;
    /// maxSpeed already includes slot 0, so its scale enters twice.
    /// </summary>
    public float dribbleSpeed()
    {
        float min = 0.8f;
        float max = 0.9f;
        float fact = min + (max - min) * this.currentAttributes[16];
        float speed = this.maxSpeed() * fact;
        
        return speed * this.cards[0].scale * this.cards[8].scale;
    }

    /// <summary>
    /// How far ahead the ball is pushed: 2 m minus up to 1.5 m for dribbling times card slot 8,
    /// never below 0.5 m; dribbling 0.5 with scale 1 gives 1.25 m.
    /// </summary>
    public float dribbleKickLength()
    {
        float min = 0.5f;
        float max = 2f;
        float card = this.cards[8].scale;
        float length = max - (max - min) * this.currentAttributes[16] * card;
        
        if (length < min) {
            length = min;
        }

        return length;
    }

    /// <summary>
    /// Scatter radius for dribble touches: 3 m minus 1.8 m × dribbling × card slot 8, floored at 0,
    /// so a card scale above 1 can take it under 1.2 m; dribbling 0.5 with scale 1 gives 2.1 m.
    /// </summary>
    public float dribbleError()
    {
        float min = 1.2f;
        float max = 3f;
        float card = this.cards[8].scale;
        float error = max - (max - min) * this.currentAttributes[16] * card;
        
        if (error < 0f) {
            error = 0f;
        }

        return error;
    }

    /// <summary>
    /// Snapshots what loadState restores. Passing an existing state reuses it and copies the run
    /// into its existing run object. state.attributes must have 29 slots; only currentAttributes
    /// are saved, not fAttributes.
    /// </summary>
    public cPlayerState saveState(cPlayerState oldState)
    {
        cPlayerState state = oldState;

        if (state == null) {
            state = new cPlayerState();
        }

        state.playerNum = this.playerNum;
        state.teamPos = this.teamPos;

        if (oldState != null) {
            state.run = cRun.copy(this.run, state.run);
        } else {
            state.run = cRun.copy(this.run, null);
        }

        state.deadTime = this.deadTime;
        state.startTime = this.startTime;
        state.formSuccess = this.formSuccess;
        state.formTries = this.formTries;
        state.formAddons = this.formAddons;
        state.workDone = this.workDone;

        for (int i = 0; i < 29; i++) {
            state.attributes[i] = this.currentAttributes[i];
        }

        state.playerInput = this.playerInput;
        return state;
    }

    /// <summary>
    /// Restores a snapshot; start position and velocity are rebuilt from the run at time 0, and
    /// playerMoved is cleared so the next setRun is accepted.
    /// </summary>
    public void loadState(cPlayerState state)
    {
        this.playerNum = state.playerNum;
        this.teamPos = state.teamPos;
        this.run = cRun.copy(state.run, null);
        this.startPosition = cRun.position(this.run, 0f);
        this.startVelocity = cRun.velocity(this.run, 0f, false);
        this.deadTime = state.deadTime;
        this.playerMoved = false;
        this.startTime = state.startTime;
        this.formSuccess = state.formSuccess;
        this.formTries = state.formTries;
        this.formAddons = state.formAddons;
        this.workDone = state.workDone;

        for (int i = 0; i < 29; i++) {
            this.currentAttributes[i] = state.attributes[i];
        }

        this.playerInput = state.playerInput;
    }

    /// <summary>
    /// Rolls the player forward by nextStateInterval to the start of the next state. A normal
    /// player gets a fresh empty run from the new position and velocity and may be given a new run.
    /// indyType 0 stops dead and SLIDING keeps its chopped run, both setting playerMoved so setRun
    /// ignores new runs this state; other independent types keep their run unchanged with
    /// playerMoved cleared.
    /// </summary>
    public void prepareNextState(float nextStateInterval, int teamPos)
    {
        this.startPosition = cRun.position(this.run, nextStateInterval);
        this.playerMoved = false;
        this.startVelocity = cRun.vel(this.run, nextStateInterval);

        if (this.independent) {
            if (this.indyType == 0) {
                this.startVelocity = new v3d(0f, 0f, 0f);
                this.run = new cRun(this.startPosition, this.startVelocity, 0f, null);
                this.playerMoved = true;
            } else if (this.indyType == indyTypes.SLIDING) {
                // When chop fails the slide is over; independence ends and the block below gives a
                // fresh run from the new start.
                if (!cRun.chop(this.run, nextStateInterval)) {
                    this.independent = false;
                }
                this.playerMoved = true;
            }
        }

        if (!this.independent) {
            this.startVelocity = cRun.vel(this.run, nextStateInterval);
            this.run = new cRun(this.startPosition, this.startVelocity, 0f, null);
        }

        this.teamPos = teamPos;
    }

    public v3d getPosition(float interval)
    {
        return cRun.position(this.run, interval);
    }

    public v3d getStartPosition()
    {
        return this.startPosition;
    }

    public v3d getVelocity(float interval)
    {
        return cRun.vel(this.run, interval);
    }

    public void setStartPosition(v3d vStart)
    {
        this.startPosition = vStart;
    }

    public void setTeamPos(int teamPos)
    {
        this.teamPos = teamPos;
    }

    /// <summary>
    /// The first run set in a state wins; the replaced run is kept in oldRun for removeRun.
    /// </summary>
    public void setRun(cRun run)
    {
        if (!this.playerMoved) {
            this.oldRun = this.run;
            this.run = run;
            this.playerMoved = true;
            this.runFromFormation = false;
        }
    }

    /// <summary>
    /// Puts back the run replaced by the last setRun and reopens setRun for this state. Does
    /// nothing before any setRun; oldRun is not cleared, so a second call restores the same run
    /// again.
    /// </summary>
    public void removeRun()
    {
        if (this.oldRun != null) {
            this.run = this.oldRun;
            this.playerMoved = false;
            this.runFromFormation = false;
        }
    }

    public bool hasRun()
    {
        return this.playerMoved;
    }

    /// <summary>
    /// Plans a run from startPosition to v with height dropped and returns its stop time, at least
    /// 0.1 s, or 0 when the player already has a run this state. transition 0 teleports:
    /// startPosition itself is overwritten and the run stands still. 1 runs at exactSpeed with
    /// maxAccel × accelMul, 3 does the same with acceleration 100, and any other value arrives at
    /// the given time, with exactSpeed becoming the final section's speed.
    /// </summary>
    public float move(v3d v, int transition = 0, float exactSpeed = 9f, float time = 0f, float stopAtEnd = 0f, float accelMul = 1f)
    {
        v3d startPos = this.startPosition;
        v3d endPos = v3d.flattenZ(v, true);
        float n_time = time;
        cRun newRun = null;

        if (this.independent) {
            this.independent = true;
        }

        if (!this.playerMoved) {
            if (transition > 0) {
                if (transition == 1) {
                    newRun = cMovement.moveBySpeed(startPos, endPos, exactSpeed, this.startVelocity, this.maxAccel() * accelMul);
                } else if (transition == 3) {
                    newRun = cMovement.moveBySpeed(startPos, endPos, exactSpeed, this.startVelocity, 100f);
                    exactSpeed = 0f;
                } else {
                    newRun = cMovement.moveByTime(startPos, endPos, time, this.startVelocity, this.maxAccel() * accelMul);
                    exactSpeed = v3d.length(newRun.sections[newRun.numSections - 1].vel);
                }

                // Asking for more than maxSpeed records effort as the ratio times 5, so 10 m/s
                // against a maxSpeed of 8 gives 6.25. transition 3 zeroes exactSpeed first, so it
                // never sets effort.
                float maxSpeed = this.maxSpeed();
                if (exactSpeed > maxSpeed) {
                    this.effort = exactSpeed / maxSpeed * 5f;
                }
            } else {
                v3d.set(this.startPosition, v.vx, v.vy, 0f);
                newRun = new cRun(this.startPosition, new v3d(0f, 0f, 0f), 0f, null);
            }

            this.setRun(newRun);
            // stopAtEnd is applied to this.run, which is newRun once setRun has accepted it.
            if (stopAtEnd > 0f) {
                cRun.stopAtEnd(this.run, stopAtEnd);
            }

            n_time = newRun.stop;
            // A zero-length run still reports 0.1 s so callers do not mistake it for the
            // already-moved result of 0.
            if (n_time == 0f) {
                n_time = 0.1f;
            }

            return n_time;
        }
        return 0f;
    }

    /// <summary>
    /// Runs at exactSpeed but stretches a short run to last minTime; a 1.5 s run with minTime 3 is
    /// scaled by 2. A 0 result from move is returned unchanged.
    /// </summary>
    public float moveScaled(v3d v, float exactSpeed, float minTime)
    {
        float moveTime = this.move(v, 1, exactSpeed, 0f, 0f, 1f);
        
        if (moveTime > 0f && moveTime < minTime) {
            cRun.scale(this.run, minTime / moveTime);
            moveTime = minTime;
        }

        return moveTime;
    }

    public float getRunEndTime()
    {
        float stopTime = 0f;
        
        if (this.run != null) {
            stopTime = this.run.stop;
        }
        
        return stopTime;
    }

    /// <summary>
    /// Holds the player in place for 0.1 s through setRun, which is ignored if a run is already set
    /// this state; 0.1 is returned either way.
    /// </summary>
    public float standStill()
    {
        float t = 0.1f;
        cRun temp = cMovement.standStill(this.startPosition, t);

        this.setRun(temp);
        return t;
    }

    /// <summary>
    /// Jogs toward the tunnel, the team's bench or its substitute entrance, the last two picked by
    /// dirIndex, at jogSpeed or 12 m/s when predOn is set; returns move's time.
    /// </summary>
    public float leavePitch(string type)
    {
        float time = 0f;
        v3d target = null;
        int dir = this.team.dirIndex;
        float speed = this.jogSpeed;
        
        if (this.soccerEngine.match.predOn) {
            speed = 12f;
        }

        if (type == "tunnel") {
            target = this.soccerEngine.places.tunnel;
        } else if (type == "bench") {
            target = this.soccerEngine.places.bench[dir];
        } else if (type == "subEntrance") {
            target = this.soccerEngine.places.subEntrance[dir];
        }

        time = this.move(target, 1, speed, 0f, 0f, 1f);

        return time;
    }

    /// <summary>
    /// Strict inequalities, so a point exactly on a line counts as off the pitch.
    /// </summary>
    public bool isOnPitch(v3d pos)
    {
        float width = 52f;
        float height = 39f;

        return pos.vx > -width && pos.vy > -height && pos.vx < width && pos.vy < height;
    }

    /// <summary>
    /// Builds a walk from the team's bench to its substitute entrance, starting at the bench rather
    /// than the current position, and returns that run's length even if setRun ignored it.
    /// </summary>
    public float subApproachPitch()
    {
        v3d[] bench = this.soccerEngine.places.bench;
        v3d[] entrance = this.soccerEngine.places.subEntrance;
        v3d end = null;
        v3d mid = null;
        int dir = this.team.dirIndex;
        end = entrance[dir];
        mid = bench[dir];

        cRun run = cMovement.createRunFromTo(mid, end, cMatchSetup.movements["walk"]);
        this.setRun(run);
        return run.stop;
    }

    public float ratePlayerForRole(string role)
    {
        float score = 0.5f;

        switch (role) {
            case "aerial":
                break;
            case "pacePullAway":
                break;
            case "winGroundChallenge":
                break;
            case "resistGroundChallenge":
                break;
        }

        return score;
    }

    /// <summary>
    /// Takes a cRun.copy of another run as this player's run, subject to setRun's once-per-state
    /// rule.
    /// </summary>
    public void followMovement(cRun run)
    {
        cRun fRun = cRun.copy(run, null);
        this.setRun(fRun);
    }

    /// <summary>
    /// Executes a restart by type. Indirect free kicks and kick-offs use selectAction with
    /// specialShotType 2 and fall back to a ground pass to the nearest teammate; wide free kicks
    /// try a cross with the same fallback; direct free kicks shoot with specialType 2. Any other
    /// type returns null.
    /// </summary>
    public cPlayResult freeKick(string type, System.Collections.Generic.Dictionary<string, object> options = null)
    {
        cPlayResult engineData = null;

        if (options == null) {
            options = new System.Collections.Generic.Dictionary<string, object>();
        }

        List<int> ignorePlayers = null;
        if (options.ContainsKey("ignorePlayers")) {
            // ignorePlayers is a list of player numbers passed on to selectAction and shoot as
            // given.
            ignorePlayers = (List<int>)options["ignorePlayers"];
        }
        
        System.Collections.Generic.Dictionary<string, object> action = null;

        if (type == "freeKickIndirect" || type == "kickoff") {
            action = this.selectAction(2, ignorePlayers);
            action.Add("freeKick", true);

            if ((int)action["action"] == 1) {
                engineData = this.pass(action);
            } else if ((int)action["action"] == 10) {
                engineData = this.longBall(action);
            } else {
                v3d ballPos = this.getPosition(0f);
                // The exclusion list keeps the taker from being picked as his own receiver.
                int receiverPos = this.team.getClosePlayer(ballPos, 0f, new List<int> {this.playerNum});
                cPlayer player = this.team.players[receiverPos];
                cRange type2 = this.soccerEngine.matchSetup.kick.place;

                // Kick-offs use the touch speed range instead of the placed-kick range.
                if (type == "kickoff") {
                    type2 = this.soccerEngine.matchSetup.kick.touch;
                }

                action = new System.Collections.Generic.Dictionary<string, object>();
                action.Add("action", 1);
                action.Add("kickReceiver", player);
                action.Add("kickType", type2);
                action.Add("alongGround", true);
                action.Add("success", true);

                engineData = this.pass(action);
            }
        } else if (type == "freeKickWide") {
            action = this.crossBall();

            if (action != null) {
                action.Add("freeKick", true);
                engineData = this.longBall(action);
            } else {
                v3d ballPos = this.getPosition(0f);
                int receiverPos = this.team.getClosePlayer(ballPos, 0f, new List<int> {this.playerNum});
                cPlayer player = this.team.players[receiverPos];

                action = new System.Collections.Generic.Dictionary<string, object>();
                action.Add("action", 1);
                action.Add("kickReceiver", player);
                action.Add("kickType", this.soccerEngine.matchSetup.kick.place);
                action.Add("alongGround", true);
                action.Add("success", true);

                engineData = this.pass(action);
            }
        } else if (type == "freeKickDirect") {
            action = new System.Collections.Generic.Dictionary<string, object>();
            action.Add("specialType", 2);
            action.Add("ignorePlayers", ignorePlayers);
            engineData = this.shoot(action);
        }

        return engineData;
    }

    /// <summary>
    /// Vector from the ball to the centre of the goal at x = 52 × goalDirection, the goal shoot
    /// aims at.
    /// </summary>
    public v3d getVecToGoal()
    {
        cTeam team = this.team;
        int goalDir = team.goalDirection;
        float goalScale = 52f;

        v3d vGoalPos = new v3d(goalScale * goalDir, 0f, 0f);
        v3d vBallPos = this.soccerEngine.match.ball.getPosition(0f);
        v3d vToGoal = v3d.sub(vGoalPos, vBallPos, true);


        return vToGoal;
    }

    /// <summary>
    /// Chooses the next on-ball action as an options dictionary whose "action" code orchestrate
    /// dispatches: 1 pass, 2 dribble, 5 shot, 7 control, 10 and 14 long kicks, 11 hold, 12 wait, 13
    /// keeper catch, 15 standoff. Order: forced team actions, then teams whose isBot is false, then
    /// independent players, then a control touch, then scored candidates. specialShotType 2 limits
    /// candidates to back pass, pass and long ball.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, object> selectAction(int specialShotType, List<int> ignore = null)
    {
        cMatch match = this.soccerEngine.match;
        v3d vToGoal = this.getVecToGoal();
        v3d ballPos = match.ball.getPosition(0f);
        bool shootFirst = false;
        List<cDecisionScore> decisionScores = new List<cDecisionScore>();
        float[] highScore = new float[1];

        // A forced action applies only to the named player; most branches clear forceAction so it
        // fires once.
        if (this.team.forceAction > 0 && this.team.forceActionPlayer == this.playerNum) {
            // Code 2 keeps running toward forceActionPos at every decision until within 5 m.
            if (this.team.forceAction == 2) {
                v3d direction2 = v3d.sub(this.team.forceActionPos, this.getPosition(0f), false);
                if ((double)v3d.length(direction2) < 5.0) {
                    match.print("RUN ARRIVED");
                    this.team.forceAction = 0;
                }
                else {
                    v3d.normalize(direction2, false);
                    match.print("RUN TO " + direction2);

                    System.Collections.Generic.Dictionary<string, object> dict20 = new System.Collections.Generic.Dictionary<string, object>();
                    dict20.Add("action", 2);
                    dict20.Add("direction", direction2);
                    return dict20;
                }
            }
            else {
                // Code 5 shoots when the player is in the half given by goalDirection, otherwise
                // clears long toward x = 27 × goalDirection with a 7 m scatter radius.
                if (this.team.forceAction == 5) {
                    this.team.forceAction = 0;
                    v3d pos = this.getPosition(0f);
                    if ((double)pos.vx * (double)this.team.goalDirection > 0.0) {
                        match.print("SHOT");

                        System.Collections.Generic.Dictionary<string, object> dict21 = new System.Collections.Generic.Dictionary<string, object>();
                        dict21.Add("action", 5);
                        return dict21;
                    }

                    match.print("CLEAR");

                    System.Collections.Generic.Dictionary<string, object> dict22 = new System.Collections.Generic.Dictionary<string, object>();
                    dict22.Add("action", 10);
                    dict22.Add("passPos", new v3d((float)team.goalDirection * 27f, 0f, 0f));
                    dict22.Add("angle", -1f);
                    dict22.Add("radius", 7f);
                    return dict22;
                }
                // Code 4 takes the best pass with a −1000 score floor within radius 100, played in
                // the air; without one it falls through to the normal choice.
                if (this.team.forceAction == 4) {
                    this.team.forceAction = 0;
                    this.getBestPassScore(decisionScores, highScore, - 1000f, 100f);
                    if (decisionScores.Count > 0 && decisionScores[0].options != null) {
                        match.print("QUICK PASS to " + ((cPlayer)decisionScores[0].options["kickReceiver"]).playerNum);
                        decisionScores[0].options["alongGround"] = false;
                        return decisionScores[0].options;
                    }
                    this.getBestPassScore(decisionScores, highScore, - 1000f, 100f);
                    match.print("MISSED PASS");
                }
                else if (this.team.forceAction == 1) {
                    // Code 1 with target 0 kicks to a point 65% of the way to forceActionPos; with
                    // a target it passes to that player if the team has him, otherwise it falls
                    // through.
                    if (this.team.forceActionTargetPlayer == 0) {
                        this.team.forceAction = 0;
                        v3d pos1 = this.getPosition(0f);
                        v3d direction = v3d.sub(this.team.forceActionPos, pos1, true);
                        v3d.scale(direction, 0.65f, false);
                        v3d.add(direction, pos1, false);
                        match.print("PASS to " + direction.vx + " " + direction.vy);

                        System.Collections.Generic.Dictionary<string, object> dict23 = new System.Collections.Generic.Dictionary<string, object>();
                        dict23.Add("action", 10);
                        dict23.Add("passPos", direction);
                        dict23.Add("angle", -1f);
                        dict23.Add("radius", 0.0f);
                        return dict23;
                    }

                    this.team.forceAction = 0;
                    if (this.team.players.ContainsKey(this.team.forceActionTargetPlayer)) {
                        cRange cRange = this.soccerEngine.matchSetup.kick.place;
                        cPlayer kickReceiver = this.team.players[this.team.forceActionTargetPlayer];
                        v3d passPos = kickReceiver.receiveBall(this.getPosition(0f), cRange.min, cRange.max, null);

                        match.print("PASS to " + this.team.forceActionTargetPlayer);

                        System.Collections.Generic.Dictionary<string, object> dict24 = new System.Collections.Generic.Dictionary<string, object>();
                        dict24.Add("action", 1);
                        dict24.Add("kickReceiver", kickReceiver);
                        dict24.Add("passPos", passPos);
                        dict24.Add("kickType", cRange);
                        dict24.Add("success", true);
                        return dict24;
                    }
                }
            }
        }

        // When team.isBot is false, a keeper catches if nearly still (under 0.2 m/s) or else waits
        // at his stopping point, and an outfield player dribbles into the widest gap.
        if (!this.team.isBot) {
            if (this.teamPos == 1) {
                v3d vVelocity = this.getVelocity(0f);
                float maxAccel = this.maxAccel();
                float velLength = v3d.length(vVelocity);

                if (velLength < 0.2f) {
                    System.Collections.Generic.Dictionary<string, object> dict25 = new System.Collections.Generic.Dictionary<string, object>();
                    dict25.Add("action", 13);
                    return dict25;
                }

                float t = velLength / maxAccel;
                // Stopping distance at full deceleration is v²/(2a): 4 m/s with accel 8 gives t =
                // 0.5 s and 1 m.
                float stopDist = velLength * t - 0.5f * maxAccel * t * t;

                v3d targetPos = this.getPosition(0f);
                if ((double)velLength > 0.0f)
                    targetPos = v3d.add(targetPos, v3d.scale(vVelocity, stopDist / velLength, false), true);
       
                System.Collections.Generic.Dictionary<string, object> dict26 = new System.Collections.Generic.Dictionary<string, object>();
                dict26.Add("action", 12);
                dict26.Add("pos", targetPos);
                dict26.Add("time", 0.5f);
                dict26.Add("block", null);
                return dict26;
            }

            v3d direction1 = this.findBestDribble();
            System.Collections.Generic.Dictionary<string, object> dict18 = new System.Collections.Generic.Dictionary<string, object>();
            dict18.Add("action", 2);
            dict18.Add("direction", direction1);
            return dict18;
        }

        // Independent players just touch the ball on at its current velocity.
        if (this.independent) {
            System.Collections.Generic.Dictionary<string, object> dict19 = new System.Collections.Generic.Dictionary<string, object>();
            dict19.Add("action", 7);
            dict19.Add("velocity", match.ball.getVelocity(0f));
            return dict19;
        }

        // An incoming ball may need a controlling touch first; keepers and specialShotType 2 skip
        // this.
        if (specialShotType != 2 && this.teamPos != 1) {
            System.Collections.Generic.Dictionary<string, object> control = this.checkBallControl();
            if (control != null) {
                return control;
            }
        }

        // Candidate scores sit on very different scales: hold 200000, shot up to 1000000, standoff
        // 15000, cross 10095, dribble up to 3600, pass 200 times its internal score and back pass
        // 2300 times its score with further multipliers.
        if (specialShotType == 2) {
            this.getBackPassScore(decisionScores, highScore);
            
            this.getBestPassScore(decisionScores, highScore, 0f, 2500f);
            
            this.getLongBallScore(decisionScores, specialShotType, highScore);
        } else {
            // ghostPass limits the choice to passes and long balls; orchestrate clears it after
            // either is played.
            if (this.team.ghostPass) {
                this.getBestPassScore(decisionScores, highScore, 0f, 2500f);
                this.getLongBallScore(decisionScores, specialShotType, highScore);
                
            } else if (!shootFirst && !this.getHoldBallScore(decisionScores, highScore)) {
                // highScore is passed by reference
                bool inRange = this.inShootingRange(ballPos, vToGoal);
                // A successful hold candidate skips this whole branch. notackle players get no
                // pass or long-ball candidates.
                if (!this.notackle) {
                    this.getBestPassScore(decisionScores, highScore, 0f, 2500f);
                    this.getLongBallScore(decisionScores, specialShotType, highScore);
                }

                // getDribbleScore returns true only when no opponent is near its look-ahead point;
                // a shot is then scored only within 30 m of goal.
                bool standDribble = this.getDribbleScore(decisionScores, inRange, vToGoal, highScore);
                if (!standDribble || v3d.length(vToGoal) < 30f) {
                    this.getShotScore(decisionScores, inRange, specialShotType, highScore);
                }
                if (!this.notackle) {
                    this.getStandoffScore(decisionScores, highScore);
                }
                // Keepers also get a catch candidate.
                if (this.teamPos == 1) {
                    this.getCatchBallScore(decisionScores);
                }

                // Best first, so the following checks read the best entry.
                decisionScores.Sort((cDecisionScore x, cDecisionScore y) => {
                    return y.score.CompareTo(x.score);
                });

                // Space balls are added only when the best so far is not a shot, and back passes
                // only outside arena matches when the best is not a hold; both use highScore as
                // their bar.
                if (decisionScores.Count > 0 && (int)decisionScores[0].options["action"] != 5 && !this.notackle) {
                    this.getSpaceBallScore(decisionScores, highScore);
                }
                if (!match.isArena && decisionScores.Count > 0 && (int)decisionScores[0].options["action"] != 11) {
                    this.getBackPassScore(decisionScores, highScore);
                }
            }
        }

        // Every positive score gets a random bonus of up to 3 × (1 − concentration, slot 2);
        // concentration 0.5 allows up to 1.5. Against scores in the hundreds or more this mainly
        // separates near-ties.
        float highestScore = 0f;
        int index = -1;

        if (decisionScores.Count > 0) {
            decisionScores.Sort((cDecisionScore x, cDecisionScore y) => {
                return y.score.CompareTo(x.score);
            });

            int min = 0;
            float scale = 3f;
            float range = scale - (scale - min) * this.currentAttributes[2];
            int length = decisionScores.Count;

            for (int key = 0; key < length; key++) {
                float score = decisionScores[key].score;
                
                if (score > 0f) {
                    float random = this.soccerEngine.rand.Float() * range;
                    score = score + random;

                    if (score > highestScore) {
                        highestScore = score;
                        index = key;
                    }
                }
            }
        }

        // With nothing positive the player dribbles into the widest gap.
        if ((double)highestScore > 0.0) {
            System.Collections.Generic.Dictionary<string, object> dict27 = decisionScores[index].options;
            if (dict27 != null) {
                return dict27;
            }
        } else {
            v3d direction1 = this.findBestDribble();

            System.Collections.Generic.Dictionary<string, object> dict28 = new System.Collections.Generic.Dictionary<string, object>();
            dict28.Add("action", 2);
            dict28.Add("direction", direction1);
            return dict28;
        }

        return null;
    }

    /// <summary>
    /// Returns a unit dribble direction in pitch coordinates. In the frame from v3d.pitchPos it
    /// collects opponents of the team not in play within range who are level with or ahead of the
    /// ball and in front of it, measures each one's angle from the left side, and aims through the
    /// widest angular gap if it spans at least 60°; otherwise it turns to one side.
    /// </summary>
    public v3d findBestDribble()
    {
        cMatch match = this.soccerEngine.match;
        float pitchLength = 104f;
        float pitchHeight = 104f;
        float halfPitchWidth = pitchLength / 2f;
        float halfPitchHeight = pitchHeight / 2f;
        int goalDir = this.team.goalDirection;
        v3d ballPos = v3d.pitchPos(goalDir, this.getPosition(0f), false);
        float range = 15f;
        float coneAngleRadians = 0.5235988f;
        // Within 18 m of the goal line only opponents within 5 m matter.
        if (halfPitchWidth - ballPos.vx < 18f) {
            range = 5f;
        }

        v3d forward = new v3d(1f, 0f, 0f);
        v3d temp = forward;
        v3d left = v3d.rotateXY(forward, 1.57079637f, true);
        v3d right = v3d.rotateXY(forward, -1.57079637f, true);
        // Past x = 40 the default aim is the goal centre rather than straight ahead.
        if (ballPos.vx > 40f) {
            // aiming for goal
            temp = v3d.normalize(v3d.sub(new v3d(halfPitchWidth, 0f, 0f), ballPos, false), false);
        }
        cTeam opponents = match.teams[this.soccerEngine.otherTeam(match.teamInPlay)];
        List<cPlayer> close = opponents.GetPlayersInCircle(this.getPosition(0f), range, null);
        List<cPlayer.cOpponent> cones = new List<cPlayer.cOpponent>();
        int len = close.Count;
        for (int k = 0; k < len; k++) {
            v3d pos = v3d.pitchPos(goalDir, close[k].getPosition(0f), false);
            if (pos.vx >= ballPos.vx) {
                v3d sub = v3d.sub(ballPos, pos, true);

                if ((double)v3d.xyDirectionTo(left, sub) >= 0.0 &&
                    (double)v3d.xyDirectionTo(right, sub) <= 0.0) {
                    cones.Add(new cPlayer.cOpponent(sub, v3d.angleTo(left, sub), close[k].playerNum));
                }
            }
        }

        if (cones.Count > 0) {
            float maxGap = 0f;
            float maxGapAngle = 0f;
            float prevAngle = 0f;
            cones.Sort((cPlayer.cOpponent x, cPlayer.cOpponent y) => {
                return x.angle.CompareTo(y.angle);
            });

            float gap = 0f;
            float firstAngle = cones[0].angle;
            // prevAngle starts at 0, so the first gap runs from the left edge to the first
            // opponent.
            for (int j = 0; j < cones.Count; j++) {
                gap = cones[j].angle - prevAngle;

                if (gap > maxGap) {
                    maxGap = gap;
                    maxGapAngle = prevAngle;
                }

                prevAngle = cones[j].angle;
            }

            // The last gap runs from the final opponent to the right edge.
            gap = v3d.angleTo(cones[cones.Count - 1].pos, right);
            float lastGap = gap;
            if (gap > maxGap) {
                maxGap = gap;
                maxGapAngle = cones[cones.Count - 1].angle;
            }

            if (maxGap >= coneAngleRadians * 2f) {
                // Example: opponents at 0.5 and 2.0 rad leave a 1.5 rad gap starting at 0.5; since
                // 1.5 ≥ 1.047, the aim is 0.5 + 0.75 = 1.25 rad from the left.
                float angle = maxGapAngle + maxGap / 2f;
                temp = v3d.rotateXY(left, 6.28318548f - angle, true);
                temp.vy = -temp.vy;
            } else {
                // With no gap wide enough, the side is chosen by comparing the last gap with the
                // first opponent's angle; the chosen side vector has its y negated, like the
                // gap-centre direction above, before conversion back.
                if ((double)lastGap > (double)firstAngle) {
                    temp = right;
                } else {
                    temp = left;
                }

                temp.vy *= -1f;
            }
        }

        temp = v3d.pitchPos(goalDir, temp, false);
        return temp;
    }

    /// <summary>
    /// Direction for a controlling touch: in the frame from v3d.pitchPos it takes the bearing from
    /// the ball to every opponent within 11 m (5 m near the goal line), in any direction, and
    /// returns a unit vector through the middle of the widest empty sector, wrapping round 2π. With
    /// nobody near it points at the goal centre.
    /// </summary>
    public v3d findBestControl()
    {
        cMatch match = this.soccerEngine.match;
        float pitchLength = 104f;
        float halfPitchWidth = pitchLength / 2f;
        int goalDir = this.team.goalDirection;
        v3d ballPos = v3d.pitchPos(goalDir, this.getPosition(0f), false);
        float range = 11f;

        if (halfPitchWidth - ballPos.vx < 18f) {
            range = 5f;
        }

        v3d temp = v3d.normalize(v3d.sub(new v3d(halfPitchWidth, 0f, 0f), ballPos, false), false);
        cTeam opponents = match.teams[this.soccerEngine.otherTeam(match.teamInPlay)];
        List<cPlayer> close = opponents.GetPlayersInCircle(this.getPosition(0f), range, null);
        List<float> coneAngles = new List<float>();
        int len = close.Count;

        for (int k = 0; k < len; k++) {
            v3d pos = v3d.pitchPos(goalDir, close[k].getPosition(0f), false);
            v3d sub = v3d.sub(ballPos, pos, true);
            // atan2 of ball minus opponent, plus π, is the bearing from ball to opponent in 0..2π.
            coneAngles.Add(UnityEngine.Mathf.Atan2(sub.vy, sub.vx) + 3.14159274f);
        }

        if (coneAngles.Count > 0) {
            float maxGap = 0f;
            float maxGapAngle = 0f;
            float prevAngle = 0f;
            coneAngles.Sort((float x, float y) => {
                return x.CompareTo(y);
            });

            float gap = 0f;
            float firstAngle = coneAngles[0];
            for (int j = 0; j < coneAngles.Count; j++) {
                gap = coneAngles[j] - prevAngle;

                if (gap > maxGap) {
                    maxGap = gap;
                    maxGapAngle = prevAngle;
                }

                prevAngle = coneAngles[j];
            }

            // Wrap-around gap between the last and first bearings. Example: bearings 1 and 4 rad
            // give gaps 1, 3 and 2π − 4 + 1 ≈ 3.28, so the aim is 4 + 1.64 = 5.64 rad.
            gap = 6.28318548f - coneAngles[coneAngles.Count - 1] + firstAngle;
            if (gap > maxGap) {
                maxGap = gap;
                maxGapAngle = coneAngles[coneAngles.Count - 1];
            }

            float bestAngle = maxGapAngle + maxGap / 2f;

            temp = new v3d(UnityEngine.Mathf.Cos(bestAngle), UnityEngine.Mathf.Sin(bestAngle), 0f);
        }

        temp = v3d.pitchPos(goalDir, temp, false);
        return temp;
    }

    public float getMaxPassSpeed()
    {
        return this.soccerEngine.matchSetup.kick.place.max;
    }

    /// <summary>
    /// Builds and precomputes a projectile from the ball to vPoint on the ground. A held ball is
    /// first released at its holder's position. Speed grows linearly with distance from
    /// speedRange.min at 0 m to speedRange.max at 60 m and keeps growing beyond. launchAngle is
    /// applied with v3d.rotateZ only when positive; friction and airFriction are set only when
    /// positive.
    /// </summary>
    public p3d calcKick(v3d vPoint, cRange speedRange, float launchAngle = 0.5235988f, float friction = 0f, float airFriction = 0f)
    {
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;

        if (ball.player != null) {
            ball.move(ball.player.getPosition(0f));
            ball.player = null;
        }

        v3d ballPos = ball.getPosition(0f);

        // A target on top of the ball is nudged by 1 cm so the direction can be normalised.
        if (UnityEngine.Mathf.Abs(vPoint.vx - ballPos.vx) < 0.001f && UnityEngine.Mathf.Abs(vPoint.vy - ballPos.vy) < 0.001f) {
            vPoint.vx += 0.01f;
            vPoint.vy += 0.01f;
        }

        v3d targetPos = new v3d(vPoint.vx, vPoint.vy, 0f);
        v3d startPos = v3d.clone(ball.getPosition(0f));
        v3d vecToTarget = v3d.sub(targetPos, startPos, true);

        vecToTarget.vz = 0f;
        float distToTarget = v3d.length(vecToTarget);
        // Example: min 10 and max 20 give 15 at 30 m and 25 at 90 m.
        float speed = speedRange.min + distToTarget / 60f * (speedRange.max - speedRange.min);
        v3d.normalize(vecToTarget, false);
        v3d.scale(vecToTarget, speed, false);

        if (launchAngle > 0f) {
            v3d.rotateZ(vecToTarget, launchAngle, false);
        }

        p3d projectile = new p3d(startPos, vecToTarget);
        if (friction > 0f) {
            projectile.setFriction(friction, 0f);
        }
        if (airFriction > 0f) {
            projectile.setAirFriction(airFriction);
        }
        projectile.preCalcSections(this.soccerEngine, false, false);

        return projectile;
    }

    /// <summary>
    /// Computes a launch velocity that lands at end for a given elevation. Drag-free range v² sin
    /// 2θ / g gives v = √(4.905·d / (sinθ cosθ)) and flight time 2·vz / 9.81. The horizontal speed
    /// is then raised so that exponential drag with k = 0.25 still covers d in that time, at (1 −
    /// e^(−kt))/k metres per unit speed.
    /// </summary>
    public p3d calcKickFromAngle(float angle, v3d start, v3d end)
    {
        v3d dir = v3d.sub(end, start, true);
        dir.vz = 0f;
        float dist = v3d.length(dir);
        float sin = UnityEngine.Mathf.Sin(angle);
        float cos = UnityEngine.Mathf.Cos(angle);
        float v = UnityEngine.Mathf.Sqrt(4.905f * dist / (sin * cos));
        float vz = v * sin;
        float t = vz * 2f / 9.81f;
        float k = 0.25f;
        float xyFtrav = (1f - UnityEngine.Mathf.Pow(UnityEngine.Mathf.Exp(1f), -k * t)) / k;
        // Example: 30° over 40 m gives v ≈ 21.3, vz ≈ 10.6 and t ≈ 2.17 s; the drag factor (1 −
        // e^(−0.54))/0.25 ≈ 1.68 gives a horizontal speed of about 23.9 m/s.
        float mul = dist / xyFtrav;
        v3d vel = v3d.scale(dir, mul / dist, true);

        vel.vz = vz;
        return this.calcFreeBall(vel);
    }

    /// <summary>
    /// Projectile from the ball's current position with the given velocity; the holder is cleared,
    /// so the ball is loose afterwards.
    /// </summary>
    public p3d calcFreeBall(v3d velocity)
    {
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;
        v3d ballPos = v3d.clone(ball.getPosition(0f));
        p3d projectile = new p3d(ballPos, velocity);
        projectile.preCalcSections(this.soccerEngine, false, false);
        ball.player = null;

        return projectile;
    }

    /// <summary>
    /// Adds at most one ground-pass candidate: the best teammate within maxPassDist, excluding
    /// independents and the passer. Each receiver's meeting point from receiveBall is scored by
    /// distance and metres gained per passing style, plus a width term by attacking style in
    /// midfield. Candidates at or above the running bar are simulated, lose 500 when the opposing
    /// team can intercept and lose a share of the open space when far from goal, and that adjusted
    /// score becomes the new bar.
    /// </summary>
    public void getBestPassScore(List<cDecisionScore> decisionScores, float[] highScore, float passScore = 0f, float maxPassDist = 2500f)
    {
        float dfPassWeight = 10f;
        float dfWingWeight = -10f;
        float dfForwardWeight = 10f;
        float dfAttackWeight = -10f;
        float distScalar = 1f;
        float widthScalar = 30f;
        float permitRatio = 0.25f;
        cMatch match = this.soccerEngine.match;
        cTeam team = this.team;
        cTeam oppTeam = team.getOtherTeam();
        v3d ballPos = this.getPosition(0f);
        float newScore = 0f;
        cPlayer upfieldPlayer = null;
        v3d receivePos = null;
        cRange cRange = this.soccerEngine.matchSetup.kick.place;
        cTeamTactics teamTactics = this.soccerEngine.match.getTeamTactics(this.team.homeAway, true);
        cSquad.cInstructions tactic = teamTactics.inst;
        int passingStyle = tactic.passingstyleid;
        int attackStyle = tactic.attackingstyle;
        float halfPitchLength = 52f;
        float halfPitchHeight = 39f;
        int goalDir = this.team.goalDirection;
        v3d pitchBallPos = v3d.pitchPos(goalDir, ballPos, true);
        float pitchBallPosXNorm = (pitchBallPos.vx + halfPitchLength) / (halfPitchLength * 2f);
        List<int> playerIgnore = team.getIndependent(true);
        List<cPlayer> foundPlayers = team.GetPlayersInCircle(ballPos, maxPassDist, playerIgnore);
        int foundPlayerCount = foundPlayers.Count;
        float pitchPosYRatio = 0.0666666f;
        bool goForGoal = false;
        int goalDif = this.team.getGoalDifference();

        // goForGoal: a goal difference above 4, or above 1 after 5100 seconds of match time.
        if (goalDif > 4 || (match.time > 5100f && goalDif > 1)) {
            goForGoal = true;
        }

        v3d findIntercept = null;

        for (int i = 0; i < foundPlayerCount; i++) {
            cPlayer foundPlayer = foundPlayers[i];
            if (foundPlayer != null && foundPlayer.playerNum != this.playerNum) {
                findIntercept = foundPlayer.receiveBall(ballPos, cRange.min, cRange.max, null);
                newScore = 0f;
                float distLerp = v3d.dist(findIntercept, ballPos);
                v3d pitchPosPass = v3d.pitchPos(goalDir, findIntercept, true);
                float attackScore = 0f;
                float wingScore = 0f;

                float fact = pitchPosPass.vx - pitchBallPos.vx;
                // With goForGoal and the ball beyond x = −25 in the attack frame, metres gained
                // are ignored.
                if (goForGoal && pitchBallPos.vx > -25f) {
                    fact = 0f;
                }

                switch (passingStyle) {
                    case 1:
                        attackScore = cGameutil.scoreFromArray(distLerp, this.passDistShort);
                        
                        // Gains are weighted by the upfield table at the ball's position; for
                        // losses, subtracting fact times the downfield value adds |fact| times it,
                        // so negative table entries penalise backward passes there.
                        if (fact > 0f) {
                            attackScore += fact * cGameutil.scoreFromArray(pitchBallPosXNorm, this.upfieldShort);
                        } else {
                            attackScore -= fact * cGameutil.scoreFromArray(pitchBallPosXNorm, this.downfieldShort);
                        }

                        break;
                    case 2:
                        attackScore = cGameutil.scoreFromArray(distLerp, this.passDistMixed);

                        if (fact > 0f) {
                            attackScore += fact * cGameutil.scoreFromArray(pitchBallPosXNorm, this.upfieldMixed);
                        } else {
                            attackScore -= fact * cGameutil.scoreFromArray(pitchBallPosXNorm, this.downfieldMixed);
                        }

                        break;
                    case 3:
                        attackScore = cGameutil.scoreFromArray(distLerp, this.passDistDirect);

                        // Style 3 and the default weight gain by 10 per metre, and the negative
                        // weight on losses makes 5 m backward cost 50.
                        if (fact > 0f) {
                            attackScore += fact * dfForwardWeight;
                        } else {
                            attackScore -= fact * dfAttackWeight;
                        }

                        break;
                    default:
                        attackScore = cGameutil.scoreFromArray(distLerp, this.passDistDirect);

                        if (fact > 0f) {
                            attackScore += fact * dfPassWeight;
                        } else {
                            attackScore -= fact * dfWingWeight;
                        }

                        break;
                }

                newScore += attackScore * distScalar;

                // Width matters only with the ball between x = −37 and x = 32 in the attack frame.
                if (pitchBallPos.vx > -halfPitchLength + 15f && pitchBallPos.vx < halfPitchLength - 20f) {
                    float receiverWidthLerp = (pitchPosPass.vy + halfPitchHeight) / (halfPitchHeight * 2f);

                    switch (attackStyle) {
                        case 2:
                            wingScore = cGameutil.scoreFromArray(receiverWidthLerp, this.passSideBothFlanks);
                            break;
                        case 3:
                            wingScore = cGameutil.scoreFromArray(receiverWidthLerp, this.passSideLeftFlank);
                            break;
                        case 4:
                            wingScore = cGameutil.scoreFromArray(receiverWidthLerp, this.passSideRightFlank);
                            break;
                        case 5:
                            wingScore = cGameutil.scoreFromArray(receiverWidthLerp, this.passSideMiddle);
                            break;
                        case 1:
                        default:
                            wingScore = 0f;
                            break;
                    }

                    newScore += wingScore * widthScalar;
                }

                // The bar starts at the passScore argument; each simulated candidate replaces it
                // with its penalised score, so later receivers compete against that value.
                if (newScore >= passScore) {
                    p3d projectile = this.calcKick(findIntercept, cRange, 0f, 0.2f, 0f);
                    
                    System.Collections.Generic.Dictionary<string, object> res = foundPlayer.interceptPointGenSingle(projectile, pitchPosYRatio, 0f, false);
                    v3d[] ballPoints = (v3d[])res["ballPoints"];
                    List<int> idxList = (List<int>)res["idxList"];
                    int endIdx = idxList.Count - 1;
                    // The sampled flight from interceptPointGenSingle is checked against the
                    // opposing team with tolerance 0.15.
                    cInterception index = oppTeam.checkInterception(ballPoints, idxList, pitchPosYRatio, endIdx, 0.15f, null, 0f);
                    
                    if (index.index >= 0) {
                        newScore -= 500f;
                    }
                    // This test uses raw ballPos.vx, not the attack-frame x.
                    if (halfPitchLength - ballPos.vx > 25f) {
                        newScore -= index.space * permitRatio;
                    }

                    passScore = newScore;
                    upfieldPlayer = foundPlayer;
                    receivePos = findIntercept;
                }
            }
        }

        if (upfieldPlayer != null) {
            System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("action", 1);
            dict.Add("kickReceiver", upfieldPlayer);
            dict.Add("passPos", receivePos);
            dict.Add("kickType", cRange);
            dict.Add("alongGround", true);
            dict.Add("success", true);
            System.Collections.Generic.Dictionary<string, object> cReceiver = dict;

            // The stored score is 200 times the last accepted value, and highScore[0] is set to it
            // rather than raised to it.
            decisionScores.Add(new cDecisionScore(passScore * 200f, cReceiver));
            highScore[0] = passScore * 200f;
        }
    }

    /// <summary>
    /// Adds a back-pass candidate when the ball is between x = −30 and x = −3 in the attack frame
    /// and the opposition is not pressing deep.
    /// </summary>
    public void getBackPassScore(List<cDecisionScore> decisionScores, float[] highScore)
    {
        float backpassWeight = 1f;
        cMatch match = this.soccerEngine.match;
        float maxDist = 40f;
        cTeam team = this.team;
        cTeam oppTeam = team.getOtherTeam();
        v3d ballPos = this.getPosition(0f);
        float passValue = 0f;
        float newScore = 0f;
        cPlayer backPoser = null;
        v3d receivePos = null;
        cMatchSetup.cKick passType = this.soccerEngine.matchSetup.kick;
        cRange passDist = passType.place;
        int goalDir = this.team.goalDirection;
        v3d pitchBallPos = v3d.pitchPos(goalDir, ballPos, true);
        float posCheckTime = 0.0666666f;

        if (pitchBallPos.vx > -3f || pitchBallPos.vx < -30f) {
            return;
        }

        cTeam opp = match.teams[this.soccerEngine.otherTeam(match.teamInPlay)];
        List<cPlayer> close = opp.GetPlayersBehindLine(pitchBallPos.vx - 7f, goalDir);

        if (close.Count > 2) {
            return;
        }

        close = opp.GetPlayersBehindLine(-25f, goalDir);

        if (close.Count > 0) {
            return;
        }

        List<cPlayer> found = team.GetPlayersInCircle(ballPos, maxDist, null);
        int len = found.Count;

        for (int i = 0; i < len; i++) {
            cPlayer back = found[i];
            
            if (back == null || back.playerNum == this.playerNum) {
                continue;
            }

            v3d kickPos = back.receiveBall(ballPos, passDist.min, passDist.max, null);
            p3d projectile = this.calcKick(kickPos, passDist, 0f, 0.2f, 0f);
            System.Collections.Generic.Dictionary<string, object> res = back.interceptPointGenSingle(projectile, posCheckTime, 0f, false);
            v3d[] ballPoints = (v3d[])res["ballPoints"];
            List<int> idxList = (List<int>)res["idxList"];
            int endIdx = idxList.Count - 1;

            // Only passes the opposing team cannot intercept (tolerance 0.05) are scored, from
            // backpassDist plus up to 0.1 random.
            if (oppTeam.checkInterception(ballPoints, idxList, posCheckTime, endIdx, 0.05f, null, 0f).index < 0) {
                passValue = 0f;
                float dist = v3d.dist(kickPos, ballPos);
                float score = 0f;
                score = cGameutil.scoreFromArray(dist, this.backpassDist);
                passValue += score * backpassWeight + this.soccerEngine.rand.Float() * 0.1f;

                // Passes to the keeper count half.
                if (back.teamPos == 1) {
                    passValue *= 0.5f;
                }

                if (passValue >= newScore) {
                    newScore = passValue;
                    backPoser = back;
                    receivePos = kickPos;
                }
            }
        }

        if (backPoser != null) {
            System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("action", 1);
            dict.Add("kickReceiver", backPoser);
            dict.Add("passPos", receivePos);
            dict.Add("kickType", passDist);
            dict.Add("alongGround", true);
            dict.Add("success", true);
            dict.Add("backpass", true);
            System.Collections.Generic.Dictionary<string, object> cReceiver = dict;

            // Scaled by 2300, then ×5 with a goal difference above 4; after 5100 seconds ×2 with a
            // positive and ×0.1 with a negative difference.
            passValue = newScore * 2300f;
            int gd = team.getGoalDifference();

            if (gd > 4) {
                passValue *= 5f;
            }
            if (match.time > 5100f) {
                if (gd > 0) {
                    passValue *= 2f;
                } else if (gd < 0) {
                    passValue *= 0.1f;
                }
            }

            decisionScores.Add(new cDecisionScore(passValue, cReceiver));
            if (passValue >= highScore[0]) {
                highScore[0] = passValue;
            }
        }
    }

    /// <summary>
    /// Finds the nearest teammate within 25 m who reaches the throw and whom the opposing team
    /// cannot beat to it, and returns a dictionary with keys "player" and " pos" (the second begins
    /// with a space), or null. Either way it marks the ball as held by this player at 1.2 m.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, object> getBestThrowScore()
    {
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;
        cMatchSetup.cKick kickType = this.soccerEngine.matchSetup.kick;
        float maxDist = 25f;
        cTeam team = this.team;
        cTeam oppTeam = team.getOtherTeam();
        v3d ballPos = this.getPosition(0f);
        cPlayer player = null;
        v3d receivePos = null;
        cRange passDist = kickType.place;
        float retPitchDist = 1000f;
        List<cPlayer> teammates = team.GetPlayersInCircle(ballPos, maxDist, null);
        int length = teammates.Count;

        for (int i = 0; i < length; i++) {
            cPlayer teammate = teammates[i];
            if (teammate == null || teammate.playerNum == this.playerNum) {
                continue;
            }

            v3d throwPos = teammate.receiveBall(ballPos, passDist.min, passDist.max, null);
            float pitchDist = v3d.dist(ballPos, throwPos);
            // Throw elevation grows from 15° at 35 m to 30° at 55 m and is clamped outside that
            // span: (35 − 15)/40 × π/6 = 0.262 rad = 15°.
            float throwAngle = (pitchDist - 15f) / 40f * 3.14159274f / 6f;
            if (throwAngle < v3d.degToRad(15f)) {
                throwAngle = v3d.degToRad(15f);
            } else if (throwAngle > 0.5235988f) {
                throwAngle = 0.5235988f;
            }
            p3d projectile = this.calcKickFromAngle(throwAngle, ballPos, throwPos);
            System.Collections.Generic.Dictionary<string, object> res = teammate.interceptPointGenSingle(projectile, 0.0333333f, 0f, false);
            
            if ((bool)res["hit"]) {
                v3d[] ballPoints = (v3d[])res["ballPoints"];
                List<int> idxList = (List<int>)res["idxList"];
                int endIdx = idxList.Count - 1;
                
                if (oppTeam.checkInterception(ballPoints, idxList, 0.0333333f, endIdx, 0.05f, null, 0f).index < 0 && pitchDist < retPitchDist) {
                    retPitchDist = pitchDist;
                    player = teammate;
                    receivePos = throwPos;
                }
            }
        }

        ball.player = this;
        ball.playerZPos0 = 1.2f;
        ball.playerZPos1 = 1.2f;

        if (player != null) {
            System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("player", player);
            dict.Add(" pos", receivePos);
            return dict;
        }

        return null;
    }

    /// <summary>
    /// Builds a cross (long kick with subAction 16) toward the teammate inside x 32..52, |y| &lt;
    /// 15 in the attack frame whose position 0.5 s ahead is nearest a point 6 m out on the centre
    /// line. Returns null if nobody is there.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, object> crossBall()
    {
        float range = 3f;
        float maxResult = 8f;
        cTeam team = this.team;
        int goalDir = team.goalDirection;
        float halfPitchLength = 52f;
        v3d ballPos = this.getPosition(0f);
        v3d pitchPos = v3d.pitchPos(goalDir, ballPos, true);
        List<cPlayer> foundPlayers = new List<cPlayer>();
        float maxPitchXSearch = halfPitchLength;
        float minPitchXSearch = halfPitchLength - 20f;
        float minPitchYSearch = -15f;
        float maxPitchYSearch = 15f;
        System.Collections.Generic.Dictionary<int, cPlayer>.Enumerator tmas = team.players.GetEnumerator();

        while (tmas.MoveNext()) {
            var entry = tmas.Current;
            cPlayer player = entry.Value;
            v3d playerPosPitched = v3d.pitchPos(goalDir, player.getPosition(0f), true);
            if (playerPosPitched.vx > minPitchXSearch && playerPosPitched.vx < maxPitchXSearch &&
                playerPosPitched.vy > minPitchYSearch && playerPosPitched.vy < maxPitchYSearch) {
                foundPlayers.Add(player);
            }
        }

        int length = foundPlayers.Count;
        if (length > 0) {
            v3d tRef = new v3d(halfPitchLength - 6f, 0f, 0f);
            float minDist = 100000f;
            v3d bestZonePos = new v3d(0f, 0f, 0f);

            for (int i = 0; i < length; i++) {
                cPlayer player = foundPlayers[i];
                v3d pos = v3d.pitchPos(goalDir, player.getPosition(0.5f), false);
                float dist = v3d.distSquared(pos, tRef);
                if (dist < minDist) {
                    minDist = dist;
                    bestZonePos = pos;
                }
            }

            float distToPlayerZone = v3d.dist(pitchPos, bestZonePos);
            // Scatter radius grows with range and weak crossing (slot 18): (8 − 5 × crossing) ×
            // distance × 0.1, so crossing 0.5 at 20 m gives 11 m.
            float radius = (maxResult - (maxResult - range) * this.currentAttributes[18]) * distToPlayerZone * 0.1f;
            v3d dir = v3d.normalize(v3d.sub(bestZonePos, pitchPos, true), false);
            // The aim is pushed 4 m beyond the target along the line of the cross.
            bestZonePos = v3d.add(bestZonePos, v3d.scale(dir, 4f, false), false);
            
            float move = 12f;
            float delta = bestZonePos.vx;
            // Then up to 12 m further along x, scaled down within 20 m of the goal line: from x =
            // 44 it moves 12 × 8 / 20 = 4.8 m.
            if (delta + 20f > halfPitchLength) {
                move *= (halfPitchLength - delta) / 20f;
            }

            bestZonePos.vx = bestZonePos.vx + move;
            System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("action", 10);
            dict.Add("passPos", v3d.pitchPos(goalDir, bestZonePos, false));
            dict.Add("radius", radius);
            dict.Add("subAction", 16);
            return dict;
        }

        return null;
    }

    /// <summary>
    /// Adds a fixed 10000 candidate kicking to y = ±50, beyond the touchline on the ball's side, up
    /// to 10 m further toward +x.
    /// </summary>
    public void kickIntoTouch(List<cDecisionScore> decisionScores)
    {
        v3d ballPos = this.getPosition(0f);
        v3d vec19Target = new v3d(ballPos.vx + this.soccerEngine.rand.Float() * 10f, 50f, 0f);

        if (ballPos.vy < 0f) {
            vec19Target.vy *= -1f;
        }

        System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
        dict.Add("action", 10);
        dict.Add("passPos", vec19Target);
        dict.Add("radius", 0);
        System.Collections.Generic.Dictionary<string, object> pass = dict;
        decisionScores.Add(new cDecisionScore(10000f, pass));
    }

    /// <summary>
    /// With the ball beyond x = 22 in the attack frame and more than 19 m from the centre line, a
    /// cross scores 10095 and no other long ball is tried. Otherwise team.longBallScore picks the
    /// receiver, score and error radius.
    /// </summary>
    public void getLongBallScore(List<cDecisionScore> decisionScores, int shotType, float[] highScore)
    {
        cTeam team = this.team;
        cMatch match = this.soccerEngine.match;
        cTeamTactics teamTactics = this.soccerEngine.match.getTeamTactics(this.team.homeAway, true);
        cSquad.cInstructions tactic = teamTactics.inst;
        int passingStyle = tactic.passingstyleid;
        int goalDir = this.team.goalDirection;
        float pitchLength = 104f;
        float pitchHeight = 78f;
        v3d ballPos = this.getPosition(0f);
        v3d newBallPos = v3d.pitchPos(goalDir, ballPos, true);
        
        if (newBallPos.vx > pitchLength / 2f - 30f && UnityEngine.Mathf.Abs(ballPos.vy) > pitchHeight / 2f - 20f) {
            System.Collections.Generic.Dictionary<string, object> cross = this.crossBall();
            
            if (cross != null) {
                decisionScores.Add(new cDecisionScore(10095f, cross));
                if (10095f >= highScore[0]) {
                    highScore[0] = 10095f;
                }
                return;
            }
        }

        System.Collections.Generic.Dictionary<string, object> res = team.longBallScore(this, shotType);
        if (res != null) {
            cPlayer curPlayer = (cPlayer)res["player"];
            // The aim is the receiver's position 0.6 s ahead.
            v3d pos = curPlayer.getPosition(0.6f);
            v3d sub = v3d.sub(pos, ballPos, true);
            pos = v3d.add(ballPos, sub, true);
            float dist = pitchLength / 2f - pos.vx * goalDir;

            // Between 5 and 50 m from the goal line the aim moves toward goal by 0.75 per metre
            // beyond 5, at most 10: 15 m out gives 7.5 m and 20 m out gives 10.
            if (dist < 50f && dist > 5f) {
                float check = (dist - 5f) * 0.75f;
                
                if (check > 10f) {
                    check = 10f;
                }
                pos.vx = pos.vx + check * goalDir;
            }

            System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("action", 10);
            dict.Add("passPos", pos);
            dict.Add("kickReceiver", res["player"]);
            dict.Add("radius", (float)res["errorRadius"]);
            // distLimit 55 caps how far longKick may send it.
            dict.Add("distLimit", 55f);
            System.Collections.Generic.Dictionary<string, object> longball = dict;

            float sc = (float)res["score"];
            decisionScores.Add(new cDecisionScore(sc, longball));

            if (sc >= highScore[0]) {
                highScore[0] = sc;
            }
        }
    }

    /// <summary>
    /// Runs only when rand.Float() is below creativity (slot 13). Each target from
    /// team.spaceBallScore must beat the current bar, be reached by its player on a 30° kick and
    /// not be intercepted; accepted ones raise the bar, so they are added in rising score order.
    /// </summary>
    public void getSpaceBallScore(List<cDecisionScore> decisionScores, float[] highScore)
    {
        float score = highScore[0];
        cTeam xTeam = this.team;
        float inc = 0.0666666f;
        float creativity = this.currentAttributes[13];

        if (this.soccerEngine.rand.Float() < creativity) {
            List<System.Collections.Generic.Dictionary<string, object>> spaceScore = this.team.spaceBallScore(this, score);
            int length = spaceScore.Count;

            for (int i = 0; i < length; i++) {
                if ((float)spaceScore[i]["score"] > score) {
                    v3d target = (v3d)spaceScore[i]["target"];
                    cTeam team = xTeam.getOtherTeam();
                    cRange range = this.soccerEngine.matchSetup.kick.place;
                    p3d projectile = this.calcKick(target, range, 0.5235988f, 0f, 0f);
                    System.Collections.Generic.Dictionary<string, object> res = ((cPlayer)spaceScore[i]["player"]).interceptPointGenSingle(projectile, inc, 0f, false);

                    if ((bool)res["hit"]) {
                        v3d[] ballPoints = (v3d[])res["ballPoints"];
                        List<int> idxList = (List<int>)res["idxList"];
                        int endIdx = idxList.Count - 1;
                        cInterception index = team.checkInterception(ballPoints, idxList, inc, endIdx, 0.05f, null, 0f);

                        if (index.index < 0) {
                            score = (float)spaceScore[i]["score"];
                            System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
                            dict.Add("action", 14);
                            dict.Add("passPos", target);
                            dict.Add("radius", spaceScore[i]["error"]);
                            var spaceAction = dict;
                            float sc = (float)spaceScore[i]["score"];
                            decisionScores.Add(new cDecisionScore(sc, spaceAction));

                            if (sc >= highScore[0]) {
                                highScore[0] = sc;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Offers to shield the ball at the player's stopping point with score 200000, returning true
    /// so selectAction skips other candidates. It declines when highScore already exceeds 200000,
    /// the ball is in the air, the previous action was hold, standoff or dribble, the player is
    /// beyond |x| 35 in the attack frame, the tempo roll fails, the point is off the pitch, or an
    /// opponent could block within t + 0.25 s.
    /// </summary>
    public bool getHoldBallScore(List<cDecisionScore> decisionScores, float[] highScore)
    {
        cTeamTactics teamTactics = this.soccerEngine.match.getTeamTactics(this.team.homeAway, true);
        cSquad.cInstructions tactic = teamTactics.inst;
        int tempoId = tactic.tempoid;
        int goalDir = this.team.goalDirection;
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;
        v3d ballPos = ball.getPosition(0f);
        float maxHoldScore = 10f;

        if (maxHoldScore * 20000f < highScore[0]) {
            return false;
        }

        if (ballPos.vz > 0f) {
            return false;
        }

        v3d pitchPos = v3d.pitchPos(goalDir, this.getPosition(0f), false);

        if (this.soccerEngine.match.prevAction == 11 || this.soccerEngine.match.prevAction == 15 || this.soccerEngine.match.prevAction == 2) {
            return false;
        }

        if (pitchPos.vx < -35f || pitchPos.vx > 35f) {
            return false;
        }

        // The roll passes when rand.Float() is at most chance: 0.1 for tempo 3, 0.9 otherwise.
        float chance = 0.9f;
        if (tempoId == 1) {
            chance = 0.9f;
        } else if (tempoId == 3) {
            chance = 0.1f;
        }

        if (this.soccerEngine.rand.Float() > chance) {
            return false;
        }

        v3d vel = this.getVelocity(0f);
        float maxAccel = this.maxAccel();
        float length = v3d.length(vel);
        float t = length / maxAccel;
        float dist = length * t - 0.5f * maxAccel * t * t;

        v3d holdPos = this.getPosition(0f);
        if (length > 0f) {
            holdPos = v3d.add(holdPos, v3d.scale(vel, dist / length, false), true);
        }
        if (!this.isOnPitch(holdPos)) {
            return false;
        }

        cClosestPlayer block = this.team.getOtherTeam().checkBlock(holdPos);
        
        if (block != null && block.time < t + 0.25f) {
            return false;
        }

        System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
        dict.Add("action", 11);
        dict.Add("pos", holdPos);
        dict.Add("time", t);
        dict.Add("block", block);
        var holdAction = dict;

        maxHoldScore = maxHoldScore * 20000f;
        decisionScores.Add(new cDecisionScore(maxHoldScore, holdAction));
        if (maxHoldScore >= highScore[0]) {
            highScore[0] = maxHoldScore;
        }
        return true;
    }

    /// <summary>
    /// Offers a standoff (code 15, score 15000) when the ball is on the ground, the previous action
    /// was not hold or standoff, the tempo roll passes (0.7 for tempo 1, 0.1 for tempo 3, else
    /// 0.4), the player is between x = −15 and x = 28 in the attack frame and nobody is within 2.5
    /// m, but some opponent sits near the point ahead.
    /// </summary>
    public void getStandoffScore(List<cDecisionScore> decisionScores, float[] highScore)
    {
        cTeamTactics teamTactics = this.soccerEngine.match.getTeamTactics(this.team.homeAway, true);
        cSquad.cInstructions tactic = teamTactics.inst;
        int tempoId = tactic.tempoid;
        float halfPitchLength = 52f;
        int goalDir = this.team.goalDirection;
        cMatch match = this.soccerEngine.match;
        cTeam opponents = match.teams[this.soccerEngine.otherTeam(match.teamInPlay)];
        cBall ball = match.ball;
        v3d ballPos = ball.getPosition(0f);
        float maxScore = 10f;
        if (maxScore * 1500f < highScore[0]) {
            return;
        }
        if (ballPos.vz > 0f) {
            return;
        }

        if (this.soccerEngine.match.prevAction == 11 || this.soccerEngine.match.prevAction == 15) {
            return;
        }

        float chance = 0.4f;
        if (tempoId == 1) {
            chance = 0.7f;
        } else if (tempoId == 3) {
            chance = 0.1f;
        }

        if (this.soccerEngine.rand.Float() > chance) {
            return;
        }

        v3d pitchPos = v3d.pitchPos(goalDir, this.getPosition(0f), false);

        if ((double)pitchPos.vx < -15.0 || (double)pitchPos.vx > (double)halfPitchLength - 24.0) {
            return;
        }

        v3d vel = this.getVelocity(0f);
        float accel = this.maxAccel();
        float length = v3d.length(vel);
        float t = length / accel;
        float stopDist = length * t - 0.5f * accel * t * t;
        v3d holdPos = this.getPosition(0f);
        if ((double)length > 0.0)
            holdPos = v3d.add(holdPos, v3d.scale(vel, stopDist / length, false), true);
        if (!this.isOnPitch(holdPos)) {
            return;
        }

        v3d vGoalPos = new v3d(halfPitchLength * goalDir, 0f, 0f);
        List<cPlayer> close = opponents.GetPlayersInCircle(this.getPosition(0f), 2.5f, null);

        if (close.Count > 0) {
            return;
        }

        // That point lies 4.5 m from the player toward the goal at 52 × goalDirection; opponents
        // within 4.5 m of it become the defenders passed to standoff.
        v3d pos = v3d.sub(vGoalPos, this.getPosition(0f), true);
        v3d.setLengthXY(pos, 4.5f, false);
        v3d.add(pos, this.getPosition(0f), false);
        close = opponents.GetPlayersInCircle(pos, 4.5f, null);

        if (close.Count == 0) {
            return;
        }

        System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
        dict.Add("action", 15);
        dict.Add("pos", holdPos);
        dict.Add("time", t);
        dict.Add("defenders", close);
        System.Collections.Generic.Dictionary<string, object> holdAction = dict;

        maxScore = maxScore * 1500f;
        decisionScores.Add(new cDecisionScore(maxScore, holdAction));
        if (maxScore >= highScore[0]) {
            highScore[0] = maxScore;
        }
    }

    public void getCatchBallScore(List<cDecisionScore> decisionScores)
    {
        cMatch match = this.soccerEngine.match;

        if (match.prevTeamInPlay == this.team.homeAway && match.prevPlayerOnBall != 1) {
            return;
        }

        int goalDir = this.team.goalDirection;
        cMatchSetup.cDimensions cDimensions = this.soccerEngine.matchSetup.dimensions;
        float halfPitchLength = 52f;
        v3d pitchPos = v3d.pitchPos(goalDir, this.getPosition(0f), false);

        float limitGoalLineDist = cDimensions.penaltyarea.x - halfPitchLength - 5f;
        float limitTouchlineDist = cDimensions.penaltyarea.y / 2f - 5f;

        // The keeper must be at or behind x = penaltyarea.x − 57 in the attack frame and within
        // penaltyarea.y/2 − 5 of the centre line.
        if ((double)pitchPos.vx > (double)limitGoalLineDist || (UnityEngine.Mathf.Abs(pitchPos.vy) > (double)limitTouchlineDist)) {
            return;
        }

        float maxScore = 1000000f;
        System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
        dict.Add("action", 13);

        var catchKeeper = dict;
        float score = 0f;

        decisionScores.Add(new cDecisionScore(score * maxScore, catchKeeper));
    }

    /// <summary>
    /// Turns a collision into a dead-ball state: boundaryInfo[0] 2 gives state 2, 0 or 1 give 14 in
    /// arena matches and 100 otherwise, and a non-boundary collision gives 3. The info records the
    /// crossing point and velocity, the post index, the keeper of the end where the ball went out
    /// and the last two players on the ball.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, object> createDeadBallEngineStateInfo(cCollisionInfo collInfo)
    {
        int engineState = 0;
        System.Collections.Generic.Dictionary<string, object> info = new System.Collections.Generic.Dictionary<string, object>();
        cMatch match = this.soccerEngine.match;

        if (collInfo.hitBoundary) {
            if (collInfo.boundaryInfo[0] == 2) {
                engineState = 2;
            } else if (collInfo.boundaryInfo[0] == 0 || collInfo.boundaryInfo[0] == 1) {
                if (match.isArena) {
                    engineState = 14;
                } else {
                    engineState = 100;
                }
            }
        } else {
            engineState = 3;
        }

        v3d pPos = v3d.clone(collInfo.pPos);

        info.Add("type", "deadBall");
        info.Add("pVel", collInfo.pVel);
        info.Add("pPos", pPos);
        info.Add("boundaryInfo", collInfo.boundaryInfo);
        info.Add("post", collInfo.postIndex);

        string teamN = "home";
        // When pPos lies at the end in home's goalDirection, that end's keeper is away's.
        if (pPos.vx * match.teams["home"].goalDirection > 0f) {
            teamN = "away";
        }
        info.Add("keeper", match.teams[teamN].teamPos[1].playerNum);

        // After state 62 or 3 the existing players list is carried forward instead of the current
        // and previous holders.
        if (match.engineStateInfo != null && match.engineStateInfo.ContainsKey("players") && (match.engineState == 62 || match.engineState == 3)) {
            info.Add("players", match.engineStateInfo["players"]);
        } else {
            cPlayerID[] players = new cPlayerID[] {new cPlayerID(match.playerOnBall, match.teamInPlay), new cPlayerID(match.prevPlayerOnBall, match.prevTeamInPlay)};
            info.Add("players", players);
        }

        return new System.Collections.Generic.Dictionary<string, object>() {
            {"engineState", engineState},
            {"engineStateInfo", info}
        };

    }

    /// <summary>
    /// Asks both teams to reform around pos and returns the longer of their times, at least 0.1 s.
    /// </summary>
    public float formationsToPos(v3d pos, string teamInPlay, cFormationOptions options)
    {
        cMatch match = this.soccerEngine.match;
        float time = 0.1f;

        time = UnityEngine.Mathf.Max(time, match.teams[teamInPlay].formationToBallPos(pos, teamInPlay, options));
        time = UnityEngine.Mathf.Max(time, match.teams[this.soccerEngine.otherTeam(teamInPlay)].formationToBallPos(pos, teamInPlay, options));

        return time;
    }

    /// <summary>
    /// Clamps point in place to the box: x up to penaltyarea.x − 52 − delta and |y| up to
    /// penaltyarea.y/2 − delta, with no lower x bound. Callers pass attack-frame coordinates.
    /// </summary>
    public v3d clampToPenaltyArea(v3d point, float delta)
    {
        cMatchSetup.cDimensions cDimensions = this.soccerEngine.matchSetup.dimensions;
        float halfPitchLength = 52f;
        float xLimit = cDimensions.penaltyarea.x - halfPitchLength - delta;
        float yLimit = cDimensions.penaltyarea.y / 2f - delta;

        if (point.vx > xLimit) {
            point.vx = xLimit;
        }

        if (point.vy > yLimit) {
            point.vy = yLimit;
        } else if (point.vy < -yLimit) {
            point.vy = -yLimit;
        }

        return point;
    }

    /// <summary>
    /// The keeper takes the ball: it is marked held, he walks 2 m forward in the attack frame kept
    /// 1 m inside the box, and ball positions are sampled every 1/30 s until he stops or the ball
    /// leaves the pitch. A collision in those samples turns the catch into a parry with
    /// controlTotal 0.1; otherwise the result is engineState 160 with the keeper on the ball.
    /// </summary>
    public cPlayResult keeperCatchBall(int goalDir = 0)
    {
        float pitchLength = 52f;
        float pitchHeight = 39f;
        cPlayResult engineData = new cPlayResult();
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;
        int dir = goalDir;

        if (goalDir == 0) {
            dir = this.team.goalDirection;
        }

        int action = 0;
        int engineState = 160;
        System.Collections.Generic.Dictionary<string, object> engineStateInfo = new System.Collections.Generic.Dictionary<string, object>();
        string teamInPlay = this.team.homeAway;
        ball.player = this;
        // Held height goes from the ball's current height to 1.2 m.
        ball.playerZPos0 = ball.getPosition(0f).vz;
        ball.playerZPos1 = 1.2f;

        v3d endPos = v3d.pitchPos(dir, this.getPosition(0f), false);
        endPos.vx += 2f;
        this.clampToPenaltyArea(endPos, 1f);

        float stopTime = this.move(v3d.pitchPos(dir, endPos, false), 1, this.soccerEngine.movement.walkSpeed, 0f, 0f, 1f);
        float time = 0.0333333f;
        v3d[] ballPoints = new v3d[600];

        ballPoints[0] = ball.getPosition(0f);
        int ballPointsLength = 1;

        while (ballPointsLength < 600 && time <= stopTime) {
            v3d pos = ball.getPosition(time);
            ballPoints[ballPointsLength++] = pos;
            if (UnityEngine.Mathf.Abs(pos.vx) > pitchLength || UnityEngine.Mathf.Abs(pos.vy) > (double)pitchHeight) {
                break;
            }
            time += 0.0333333f;
        }

        cCollisionInfo collInfo = p3d.collidePoints(ballPoints, ball, ballPointsLength, this.soccerEngine, false, 0.0333333f, 0f);
        if (collInfo != null) {
            this.removeRun();
            ball.player = null;
            engineData = this.keeperDeflectBall(0.1f, 0);
        } else {
            this.updateForm(1, true);
            engineData.t = stopTime;
            engineData.engineState = engineState;
            engineData.engineStateInfo = engineStateInfo;
            engineData.teamInPlay = teamInPlay;
            engineData.action = action;
            engineData.playerOnBall = this.playerNum;
        }

        return engineData;
    }

    /// <summary>
    /// Parries the ball: its velocity relative to the keeper is reflected about a slightly random
    /// direction opposite to it with factor 1 + min(0.5 × controlTotal, 0.2), plus 1.2 times the
    /// keeper's velocity across the ball's path, then scaled to 40%. The x component is forced to
    /// the sign of dir before interceptFreeBallNew resolves the loose ball.
    /// </summary>
    public cPlayResult keeperDeflectBall(float controlTotal, int goalDir = 0)
    {
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;
        int dir = goalDir;

        if (goalDir == 0) {
            dir = this.team.goalDirection;
        }

        v3d vBall = v3d.pitchPos(dir, ball.getVelocity(0f), false);
        v3d vPlayer = v3d.pitchPos(dir, this.getVelocity(0f), false);
        v3d vReference = v3d.sub(vBall, vPlayer, true);

        // Example: controlTotal 0.1 gives deflect 0.05, so the reflected component is 1.05 times
        // the incoming one.
        float deflect = controlTotal * 0.5f;
        if (deflect > 0.2f) {
            deflect = 0.2f;
        }

        v3d temp = new v3d(-vReference.vx, -vReference.vy, 0f);
        v3d.normalize(temp, false);
        // A random offset of up to 0.7 before renormalising varies the parry direction.
        v3d.add(temp, this.soccerEngine.rand.randXY(this.soccerEngine.rand.Float() * 0.7f), false);
        v3d.normalize(temp, false);
        float dot = v3d.dot(temp, vReference);
        v3d temp2 = v3d.scale(temp, -dot * (1f + deflect), false);
        v3d.add(temp2, vBall, false);

        v3d vNormBall = v3d.normalize(vBall, true);
        float vPlayerDot = v3d.dot(vNormBall, vPlayer);
        v3d vPlayerXPart = v3d.sub(vPlayer, v3d.scale(vNormBall, vPlayerDot, false), true);

        v3d.add(temp2, v3d.scale(vPlayerXPart, 1.2f, false), false);
        temp2 = v3d.scale(temp2, 0.4f, false);

        temp2 = v3d.pitchPos(dir, temp2, false);
        if (temp2.vx * dir < 0f) {
            temp2.vx = temp2.vx * -1f;
        }

        p3d projectile = this.calcFreeBall(temp2);
        match.ball.kick(projectile, false, false);
        this.updateForm(1, false);

        cPlayResult result = this.interceptFreeBallNew(projectile, 0.0333333f, string.Empty, true, null, false);

        return result;
    }

    /// <summary>
    /// Resolves a keeper facing a shot when his team is in play or in a shootout: a save score from
    /// relative speed, reaction time and handling (slot 12), minus a random 0.6..2.1, gives a catch
    /// at 0 or below and a parry above. Returns null otherwise.
    /// </summary>
    public cPlayResult processKeeperMakingSave(bool shootout = false, int goalDir = 0)
    {
        float deflectBonus = 1.5f;
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;
        System.Collections.Generic.Dictionary<string, object> engineStateInfo = match.engineStateInfo;
        int saveMethod = 0;

        if (engineStateInfo.ContainsKey("saveMethod")) {
            saveMethod = (int)engineStateInfo["saveMethod"];
        }

        int dir = goalDir;
        if (goalDir == 0) {
            dir = this.team.goalDirection;
        }

        cPlayResult result = null;

        if (match.teamInPlay == this.team.homeAway || shootout) {
            v3d vBall = v3d.pitchPos(dir, ball.getVelocity(0f), false);
            v3d vPlayer = v3d.pitchPos(dir, this.getVelocity(0f), false);
            v3d vReference = v3d.sub(vBall, vPlayer, true);
            float vSpeed = v3d.length(vReference) / 30f;
            if (vSpeed > 1f) {
                vSpeed = 1f;
            }

            float missChance = 1f - this.currentAttributes[12];
            float timeTaken = match.time - ball.getStartTime();
            if (timeTaken > 0.5f) {
                timeTaken = 0.5f;
            }

            float saveScore = vSpeed * (1.5f - timeTaken);
            saveScore *= 0.8f + missChance * deflectBonus;
            // Example: relative speed 24 m/s (0.8), reaction capped at 0.5 s and handling 0.6 give
            // 0.8 × 1.0 × (0.8 + 0.4 × 1.5) = 1.12, so he catches when the roll is at least about
            // 0.35.
            saveScore = saveScore - (this.soccerEngine.rand.Float() * 1.5f + 0.6f);

            if (saveScore <= 0f) {
                result = this.keeperCatchBall(dir);
            } else {
                result = this.keeperDeflectBall(saveScore, 0);
            }

            if (saveMethod == 3) {
                this.startVelocity = new v3d(0f, 0f, 0f);
            }

            // Outside shootouts both teams reform around where the ball will be at the result
            // time.
            if (!shootout) {
                cFormationOptions options = new cFormationOptions();
                options.maxTime = result.t;
                this.formationsToPos(match.ball.getPosition(result.t), result.teamInPlay, options);
            }

            if (result.engineStateInfo == null) {
                result.engineStateInfo = new System.Collections.Generic.Dictionary<string, object>();
            }
            System.Collections.Generic.Dictionary<string, object> engineInfo = result.engineStateInfo;

            // shotInfo is refreshed from the match state only when the result already carries that
            // key.
            if (engineInfo.ContainsKey("shotInfo")) {
                engineInfo["shotInfo"] = match.engineStateInfo["shotInfo"];
            }

            result.engineStateInfo = engineInfo;
            engineStateInfo.Add("keeper", match.teams[this.team.homeAway].teamPos[1].playerNum);
            return result;
        }

        return null;
    }

    /// <summary>
    /// Turns the keeper's run into a dive: he starts running to target, then diveTime (0.25 s)
    /// before time the run is cut and a section with dive acceleration takes over, followed by a
    /// 0.3 s stop. Speed is capped at 3 × maxSpeed and acceleration at 100 m/s².
    /// </summary>
    public void keeperDive(cPlayer keeper, v3d target, float time)
    {
        float min = 50f;
        float max = 100f;
        float scale = 3f;
        float diveTime = 0.25f;
        target.vz = 0f;
        float[] att1 = keeper.getCurrentAttributes();
        float att = 1f;
        float accel = min + (max - min) * att;
        float speed = this.maxSpeed();
        float maxSpeed = speed * scale;

        keeper.removeRun();
        keeper.move(target, 1, speed, 0f, 0f, 1f);
        cRun run1 = keeper.run;
        v3d vel3 = null;
        float time2 = UnityEngine.Mathf.Max(0.01f, time - diveTime);
        float time3 = time2 + diveTime;
        run1.stop = 10f;
        v3d pos1 = keeper.getPosition(time2);
        
        v3d vel2 = cRun.vel(run1, time2);
        v3d sub = v3d.sub(target, pos1, true);
        float sublen = v3d.length(sub);

        if (sublen > 0f) {
            float vDotMag = v3d.dot(sub, vel2) / sublen;
            // Speed needed at the end of the dive to cover sublen in diveTime with a linear
            // change: v1 = 2d/T − v0. Example: 1.5 m with a closing speed of 2 gives 12 − 2 = 10
            // m/s.
            float wantSpeed = (2f * sublen) / diveTime - vDotMag;
            
            if (wantSpeed < 0f) {
                wantSpeed = 0f;
            }
            if (wantSpeed > maxSpeed) {
                wantSpeed = maxSpeed;
            }

            v3d s = v3d.scale(sub, wantSpeed / sublen, false);
            vel3 = v3d.sub(s, vel2, true);
            // Acceleration is the velocity change over the dive time, clamped to accel.
            vel3 = v3d.scale(vel3, 1f / diveTime, false);

            float mag = v3d.length(vel3);
            if (mag > accel) {
                vel3 = v3d.scale(vel3, accel / mag, false);
            }

            // Sections starting after time2 are discarded so the dive section follows directly.
            while (time2 < run1.sections[run1.numSections - 1].t) {
                run1.sections.RemoveAt(run1.sections.Count - 1);
                run1.numSections--;
            }

            cRun.addSection(run1, time2, pos1, vel2, vel3);
            run1.stop = 10f;
        } else {
            time3 = run1.stop;
        }

        v3d endPos = keeper.getPosition(time3);
        vel2 = cRun.vel(run1, time3);
        // Deceleration of 3.33 times the velocity brings the keeper to rest over the final 0.3 s.
        vel3 = v3d.scale(vel2, -3.3333333f, true);
        cRun.addSection(run1, time3, endPos, vel2, vel3);
        run1.stop = (time3 + 0.3f);
    }

    /// <summary>
    /// Scores a possible shot without kicking: it aims with selectShotAim, builds a projectile at
    /// that speed, samples 6 s of flight and asks whether an opponent other than the keeper
    /// intercepts. A clear path scores 100, fading linearly to 0 over the 15 m beyond aiDefines
    /// maxShotDist, so 7.5 m beyond gives 50. selectShotAim removes card slot 6 and slot 4 or 7,
    /// and calcKick releases a held ball, even though nothing is kicked here.
    /// </summary>
    public float checkShoot(int specialType)
    {
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;
        v3d ballPos = ball.getPosition(0f);
        v3d ballVel = ball.getVelocity(0f);
        cPlaces places = this.soccerEngine.places;
        float shootScore = 0f;
        string oppTeam = this.soccerEngine.otherTeam(this.team.homeAway);
        cTeam opp = this.soccerEngine.match.teams[oppTeam];
        v3d goalPos = places.goal[opp.dirIndex];
        v3d vToGoal = v3d.sub(goalPos, ballPos, true);
        float distToGoal = v3d.length(vToGoal);
        int shotType = this.selectShotType();
        cPlayer.cShotAimRes aimRes = this.selectShotAim(ballPos, ballVel, this.team.goalDirection, vToGoal, distToGoal, shotType, specialType);
        v3d shotPos = aimRes.aimPos;
        float speed = aimRes.speed;
        cRange speedRange = new cRange(speed, speed);

        p3d projectile = this.calcKick(shotPos, speedRange, 0f, 0.2f, 0f);

        float incT = 0.0666666f;
        v3d[] ballPoints = projectile.genPoints(ball, 6f, incT, false);
        List<int> idxList = p3d.prunePoints(ballPoints, ball.posListLength, false);
        float tolerance = 0.15f;
        
        // Arena matches use a much tighter interception tolerance.
        if (match.isArena) {
            tolerance = 0.01f;
        }

        cInterception index = opp.checkInterception(ballPoints, idxList, incT, idxList.Count - 1, tolerance, new List<int>() {opp.teamPos[1].playerNum}, 0f);

        if (index.index < 0) {
            shootScore = 1f - UnityEngine.Mathf.Max(0f, UnityEngine.Mathf.Min(1f, (distToGoal - cMatchSetup.aiDefines["maxShotDist"]) / 15f));
            shootScore *= 100f;
        }

        return shootScore;
    }

    /// <summary>
    /// Speed from a 0.1 s finite difference of run positions, scaled by 10 to m/s.
    /// </summary>
    public float getSpeed(float time)
    {
        v3d temp = v3d.sub(this.getPosition(time), this.getPosition(time + 0.1f), false);
        temp = v3d.scale(temp, 10f, false);
        return v3d.length(temp);
    }

    /// <summary>
    /// Heading from velocity, updated only when both components are non-zero, otherwise lastRot is
    /// reused; flip adds π.
    /// </summary>
    public float getRotation(float time, bool flip = false)
    {
        float add = 0f;
        if (flip) {
            add = 3.14159274f;
        }

        v3d vel = this.getVelocity(time);
        if ((double)vel.vx != 0.0 && (double)vel.vy != 0.0) {
            this.lastRot = UnityEngine.Mathf.Atan2(vel.vy, vel.vx);
        }

        return this.lastRot + add;
    }

    /// <summary>
    /// Faces the ball, except when this team is in play and the ball is held by a teamPos 1 player,
    /// where the run heading is used.
    /// </summary>
    public float getRotationToFaceBall(float time, bool flip = false)
    {
        cMatch match = this.soccerEngine.match;
        if (match.ball.player != null && match.ball.player.teamPos == 1 && match.teamInPlay == this.team.homeAway) {
            return this.getRotation(time, flip);
        }

        float add = 0f;
        if (flip) {
            add = 3.14159274f;
        }

        v3d pos = this.getPosition(time);
        v3d ballPos = this.soccerEngine.match.ball.getPosition(time);
        pos = v3d.sub(ballPos, pos, false);

        this.lastRot = UnityEngine.Mathf.Atan2(pos.vy, pos.vx);

        return this.lastRot + add;
    }

    /// <summary>
    /// Takes a shot: it aims with selectShotAim, kicks, samples 6 s of flight and resolves a block
    /// by an opponent, a keeper dive save, a dead ball when the flight crosses a boundary, or else
    /// a loose ball. It writes the aim into match.engineStateInfo and returns a result whose
    /// engineStateInfo carries shotOnTarget and countAsShot.
    /// </summary>
    public cPlayResult shoot(System.Collections.Generic.Dictionary<string, object> options)
    {
        float failDegVariance = 0.1f;
        float speedVariance = 0.7f;
        float heightMin = 1f;
        float heightMax = 4f;
        cPlayResult result = new cPlayResult();
        int dir = this.team.goalDirection;

        if (options.ContainsKey("goalDirection")) {
            dir = (int)options["goalDirection"];
        }

        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;
        v3d ballPos = ball.getPosition(0f);
        v3d ballVel = ball.getVelocity(0f);
        System.Collections.Generic.Dictionary<string, object> keeperEngineState = new System.Collections.Generic.Dictionary<string, object>();
        keeperEngineState.Add("type", "shot");
        System.Collections.Generic.Dictionary<string, object> engineStateInfo = new System.Collections.Generic.Dictionary<string, object>();
        engineStateInfo.Add("type", "shot");
        cPlaces places = this.soccerEngine.places;
        cMatchSetup.cDimensions cDimensions = this.soccerEngine.matchSetup.dimensions;
        bool shotOnTarget = false;
        bool countAsShot = true;
        string oppTeam = this.soccerEngine.otherTeam(this.team.homeAway);
        cTeam opp = this.soccerEngine.match.teams[oppTeam];
        cPlayer keeper = opp.teamPos[1];
        float[] attributes = keeper.getCurrentAttributes();

        int action = 5;
        int engineState = 0;
        float time = 0f;

        if (!options.ContainsKey("specialType")) {
            options.Add("specialType", cSoccerEngine.specialShotTypes.OPEN_PLAY);
        }

        int specialType = (int)options["specialType"];
        float pitchLength = 52f;
        v3d vPitchGoal = new v3d(pitchLength * dir, 0f, 0f);
        v3d vToGoal = v3d.sub(vPitchGoal, ballPos, true);
        float distToGoal = v3d.length(vToGoal);

        List<int> ignorePlayers = new List<int>();
        if (options.ContainsKey("ignorePlayers")) {
            ignorePlayers = (List<int>)options["ignorePlayers"];
        }

        // options must not already hold these keys, since Dictionary.Add throws on duplicates.
        options.Add("ballPos", ballPos);
        options.Add("ballVel", ballVel);
        options.Add("direction", this.team.goalDirection);
        options.Add("vToGoal", vToGoal);
        options.Add("distToGoal", distToGoal);

        int shotType = this.selectShotType();
        options.Add("shotType", shotType);

        cPlayer.cShotAimRes aimRes = this.selectShotAim(ballPos, ballVel, this.team.goalDirection, vToGoal, distToGoal, shotType, specialType);
        v3d shotPos = aimRes.pos;
        float speed = aimRes.speed;
        shotType = aimRes.shotType;

        engineStateInfo["aimPos"] = aimRes.aimPos;
        engineStateInfo["shotType"] = shotType;
        match.engineStateInfo = engineStateInfo;
        v3d shotVec = v3d.sub(shotPos, ballPos, true);
        // Elevation toward the aim point, kept within 0.01..0.55 rad.
        float angle = UnityEngine.Mathf.Atan2(shotVec.vz, UnityEngine.Mathf.Sqrt(shotVec.vx * shotVec.vx + shotVec.vy * shotVec.vy));
        
        if (angle > 0.55f) {
            angle = 0.55f;
        } else if (angle <= 0f) {
            angle = 0.01f;
        }

        string intercept = "team";
        p3d projectile = this.calcKick(shotPos, new cRange(speed, speed), angle, 0.2f, 0f);
        match.ball.kick(projectile, false, false);
        v3d[] points = projectile.genPoints(ball, 6f, 0.0333333f, false);
        cCollisionInfo shotCrossed = p3d.collidePoints(points, ball, ball.posListLength, this.soccerEngine, true, 0.0333333f, 0f);

        // A crossing with boundaryInfo[0] 2 marks the shot as on target.
        if (shotCrossed != null && shotCrossed.hitBoundary && shotCrossed.boundaryInfo[0] == 2) {
            shotOnTarget = true;
        }

        engineState = 1;
        int playerOnBall = this.playerNum;
        string teamInPlay = this.team.homeAway;

        this.updateForm(4, shotOnTarget);

        if (shotOnTarget) {
            this.updateForm(4, true);
        } else {
            match.seController.MakePlayerDive(keeper, true, false);
        }

        List<int> idxList = p3d.prunePoints(points, ball.posListLength, false);
        cInterception index = null;

        if (intercept == "team") {
            ignorePlayers = opp.getIndependent(false);
            index = opp.checkInterception(points, idxList, 0.0333333f, idxList.Count - 1, 0f, ignorePlayers, 0f);
        } else if (intercept == "keeper") {
            float keeperOptions = keeper.interceptPointList(idxList, points, idxList.Count - 1, 0.0333333f, 0.1f, keeper.maxSpeed());
            
            if (keeperOptions >= 0f) {
                index = new cInterception(keeper, (int)keeperOptions, 0f);
            }
            
            match.seController.MakePlayerCatch(keeper);
        }

        // An interception at list position 0 is not treated as a block here.
        if (index.index > 0 && intercept != string.Empty) {
            cPlayer player = index.player;
            int ballCollide = idxList[index.index];
            // Blocks within 5 samples (1/6 s), or within 9 when shooting from over 23 m, do not
            // count as shots.
            if (ballCollide < 5 || (pitchLength - ballPos.vx * dir > 23f && ballCollide < 9)) {
                countAsShot = false;
            }

            time = ballCollide * 0.0333333f;
            player.removeRun();
            // The blocker runs to arrive at the sample when the ball gets there.
            player.move(points[ballCollide], 2, player.maxSpeed(), time, 0f, 1f);
            playerOnBall = player.playerNum;
            teamInPlay = opp.homeAway;

            // A keeper block gives state 62 with the last two holders; an outfield block is
            // reported as a tackle with state 13.
            if (player == keeper) {
                engineState = 62;

                cPlayerID[] players = new cPlayerID[] {new cPlayerID(match.playerOnBall, match.teamInPlay),
                    new cPlayerID(match.prevPlayerOnBall, match.prevTeamInPlay)
                };

                keeperEngineState.Add(
                    "players", players
                );
            } else {
                engineState = 13;

                keeperEngineState["type"] = "tackle";
                keeperEngineState["interceptVel"] = new v3d(0f, 0f, 0f);
                keeperEngineState["interceptDist"] = 10;
            }
        } else {
            if (shotCrossed != null) {
                float goalZ = cDimensions.goal.vz;
                v3d pPos = shotCrossed.pPos;
                int postIndex = 0;

                if (pPos.vx > 0f) {
                    postIndex = 1;
                }

                v3d frontPost = places.frontPost[postIndex];
                v3d backPost = places.backPost[postIndex];
                float padding = 0.5f;
                // A save is attempted only when the crossing point lies within the goal frame
                // padded by 0.5 m, as tested by cGameutil.inVerticalRectX.
                bool willBeDive = cGameutil.inVerticalRectX(
                    new v3d(pPos.vy, 0f, pPos.vz),
                    new cRect(
                        new v3d(backPost.vy + padding, 0f, goalZ + padding),
                        new v3d(frontPost.vy - padding, 0f, 0f)
                    )
                );

                if (willBeDive) {
                    float bestInterceptTime = 10000f;
                    int bestInterceptPosIndex = -1;
                    int maxPosIndex = ball.posListLength - 1;

                    if ((int)options["specialType"] == 3) {
                        bestInterceptPosIndex = maxPosIndex - 1;
                    } else {
                        maxPosIndex = idxList[idxList.Count - 1];

                        for (int testPosIndex = 1; testPosIndex < maxPosIndex; testPosIndex++) {
                            float testTime = testPosIndex * 0.0333333f;
                            
                            if (points[testPosIndex].vz < 3d) {
                                float interceptTime = keeper.interceptPointDive(points[testPosIndex], testTime, 6f);
                                
                                if (interceptTime >= 0f && interceptTime < bestInterceptTime) {
                                    bestInterceptTime = interceptTime;
                                    bestInterceptPosIndex = testPosIndex;
                                }
                            }
                        }
                    }

                    if (bestInterceptPosIndex >= 0) {
                        v3d savePos = v3d.clone(points[bestInterceptPosIndex]);
                        
                        if ((int)options["specialType"] == 3) {
                            savePos.vx = pitchLength * dir;
                        }
                        if ((int)options["specialType"] == 3) {
                            float keeperSave = attributes[16];
                            float missChance = (this.currentAttributes[24] - keeperSave + 1f) * 0.5f;
                            missChance = missChance * (speedVariance - failDegVariance) + failDegVariance;
                            
                            if (missChance > this.soccerEngine.rand.Float()) {
                                savePos.vy *= -1f;
                                keeperEngineState["wrongWay"] = true;
                            }
                            
                            savePos.vy += heightMin + (heightMax - heightMin) * (1f - keeperSave);
                        }

                        time = bestInterceptPosIndex * 0.0333333f;
                        keeper.keeperDive(keeper, savePos, time);

                        if (dir == -1) {
                            if (savePos.vy > keeper.getPosition(time).vy) {
                                match.seController.MakePlayerDive(keeper, true, false);
                            } else {
                                match.seController.MakePlayerDive(keeper, false, false);
                            }
                        } else if (savePos.vy < keeper.getPosition(time).vy) {
                            match.seController.MakePlayerDive(keeper, true, false);
                        } else {
                            match.seController.MakePlayerDive(keeper, false, false);
                        }

                        float scoreMin = 0.7f;
                        float scoreMax = 1.9f;
                        v3d keeperPos = keeper.getPosition(time);
                        v3d.sub(keeperPos, points[bestInterceptPosIndex], false);
                        keeperPos.vz = 0f;
                        float dist = v3d.length(keeperPos);
                        float sr = scoreMin + (scoreMax - scoreMin) * keeper.currentAttributes[15];
                        
                        if (dist <= sr) {
                            playerOnBall = keeper.playerNum;
                            teamInPlay = opp.homeAway;
                            engineState = 62;
                            cPlayerID[] players = new cPlayerID[] {new cPlayerID(match.playerOnBall, match.teamInPlay), new cPlayerID(match.prevPlayerOnBall, match.prevTeamInPlay)};

                            keeperEngineState.Add("players", players);
                            keeperEngineState.Add("saveMethod", 3);
                        }
                    }
                }
            }
            if (!keeperEngineState.ContainsKey("saveMethod") || (int)keeperEngineState["saveMethod"] != 3) {
                if (shotCrossed != null) {
                    time = shotCrossed.t;

                    System.Collections.Generic.Dictionary<string, object> deadInfo = this.createDeadBallEngineStateInfo(shotCrossed);
                    engineState = (int)deadInfo["engineState"];

                    if (pitchLength - ballPos.vx * dir > 22f && UnityEngine.Mathf.Abs(shotCrossed.pPos.vy) > 8f) {
                        countAsShot = false;
                    }

                    System.Collections.Generic.Dictionary<string, object> eventInfo = (System.Collections.Generic.Dictionary<string, object>)deadInfo["engineStateInfo"];
                    keeperEngineState = eventInfo;
                } else {
                    result = this.interceptFreeBallNew(projectile, 0.0333333f, string.Empty, true, null, false);
                    result.engineStateInfo.Add("shotOnTarget", shotOnTarget);
                    result.engineStateInfo.Add("countAsShot", countAsShot);
                    return result;
                }
            }
        }
        keeperEngineState.Add("shotOnTarget", shotOnTarget);
        keeperEngineState.Add("countAsShot", countAsShot);

        result.t = time;
        result.engineState = engineState;
        result.engineStateInfo = keeperEngineState;
        result.teamInPlay = teamInPlay;
        result.action = action;
        result.playerOnBall = playerOnBall;

        return result;
    }

    public void addAbilityEffect(int cardType)
    {
        cMatch match = this.soccerEngine.match;

        if (this.cards[cardType].add != 0f) {
            if (match.engineStateInfo == null) {
                match.engineStateInfo = new System.Collections.Generic.Dictionary<string, object>();
                match.engineStateInfo.Add("type", "effect");
            }

            match.engineStateInfo.Add("abilityEffect", this.cards[cardType].add - 1);
        }
    }

    public cPlayResult dribble(System.Collections.Generic.Dictionary<string, object> info)
    {
        cPlayResult engineData = new cPlayResult();
        int action = (int)info["action"];
        v3d dir = (v3d)info["direction"];
        cMatch match = this.soccerEngine.match;
        cTeam opp = this.team.getOtherTeam();
        float pitchLength = 104f;
        float pitchHeight = 78f;
        float halfPitchWidth = pitchLength / 2f;
        float halfPitchHeight = pitchHeight / 2f;
        cBall ball = match.ball;
        int goalDir = this.team.goalDirection;
        float pitchPosYRatio = 0.0666666f;
        System.Collections.Generic.Dictionary<string, object> engineStateInfo = null;

        if (dir == null) {
            dir = new v3d(1f, 0f, 0f);
            v3d ballPos = v3d.pitchPos(goalDir, this.getPosition(0f), false);

            if (ballPos.vx > halfPitchHeight - 15f) {
                dir = v3d.normalize(v3d.sub(new v3d(halfPitchWidth, 0f, 0f), ballPos, false), false);
            }

            dir = v3d.pitchPos(goalDir, dir, false);
        }

        int engineState = 1;
        v3d velocity = cRun.vel(this.run, 0f);
        float dot = v3d.dot(velocity, dir);
        v3d nMinusMVec = null;
        float mag = 0f;

        if (dot < 0f) {
            v3d.normalize(velocity, false);
            v3d halfway = v3d.add(velocity, dir, false);

            dir = v3d.normalize(halfway, true);
            nMinusMVec = v3d.scale(dir, 0.5f, true);
            mag = 0.5f;
        } else {
            float dribbleSpeed = dot + this.dribbleKickLength();
            nMinusMVec = v3d.scale(dir, dribbleSpeed, true);
            mag = UnityEngine.Mathf.Min(dribbleSpeed, this.dribbleError());
        }

        v3d.add(nMinusMVec, this.getPosition(0f), false);
        this.clampToPitch(nMinusMVec, 1.5f);
        v3d rand = this.soccerEngine.rand.randXY(this.soccerEngine.rand.Float() * mag);
        v3d.add(nMinusMVec, rand, false);
        float speed = this.dribbleSpeed();
        speed *= 1.25f;

        if (this.notackle) {
            speed *= 2f;
        }

        this.move(nMinusMVec, 1, speed, 0f, 0f, 2f);
        v3d ballStart = ball.getPosition(0f);
        float ballGrav = 0.5f;
        float ballKickZ = 0f;

        if (ballStart.vz > 0.05f) {
            ballGrav = 0.1f;
            ballKickZ = 0.0392699093f;
        }

        float friction = ballGrav / match.ball.movement.mass;
        float aem1 = 1f - UnityEngine.Mathf.Pow(UnityEngine.Mathf.Exp(1f), - friction * this.run.stop);
        float distAtMaxSpeed = aem1 / friction;

        v3d stopAtPitchVec = v3d.sub(nMinusMVec, ballStart, true);
        stopAtPitchVec.vz = 0f;
        float distForce = v3d.length(stopAtPitchVec);
        float speedForce = distForce / distAtMaxSpeed;

        if (speedForce < 0.1f) {
            speedForce = 0.1f;
        }

        p3d projectile = this.calcKick(nMinusMVec, new cRange(speedForce, speedForce), ballKickZ, ballGrav, ballGrav);
        float stopTime = this.run.stop;
        int playerOnBall = this.playerNum;
        string teamInPlay = this.team.homeAway;
        ball.kick(projectile, false, false);
        v3d[] points = projectile.genPoints(ball, stopTime, pitchPosYRatio, false);
        List<int> idxList = p3d.prunePoints(points, ball.posListLength, false);
        List<int> independentPlayers = opp.getIndependent(false);
        cPlayResult interceptTeammate = opp.sliderCheckInterception(points, idxList, pitchPosYRatio, idxList.Count - 1, 3f);
        cInterception index = opp.checkInterception(points, idxList, pitchPosYRatio, idxList.Count - 1, 0.05f, independentPlayers, 0f);

        if (interceptTeammate != null) {
            if (index.index == -1 || interceptTeammate.t <= idxList[index.index] * pitchPosYRatio) {
                return interceptTeammate;
            }
        }

        cPlayer ballCollide = null;
        bool doFoul = false;

        if (index.index >= 0) {
            int intercept = idxList[index.index];
            v3d guide = points[intercept];
            ballCollide = index.player;
            stopTime = intercept * pitchPosYRatio;
            ballCollide.move(guide, 2, ballCollide.maxSpeed(), stopTime, 0f, 1f);

            v3d nowPos = this.getPosition(stopTime);
            float distBetween = v3d.dist(guide, nowPos);
            bool ok = true;

            if (distBetween < 2f) {
                if (!(this.notackle ^ ballCollide.notackle)) {
                    float[] affectScore = new float[] {0f, -0.13f, -0.07f, 0f, 0.07f, 0.13f};
                    cTeamTactics teamTactics = this.soccerEngine.match.getTeamTactics(this.team.homeAway, true);
                    cSquad.cInstructions tactic = teamTactics.inst;
                    int tacticId = tactic.tacklingstyle;
                    float attackerAffect = affectScore[tacticId];
                    teamTactics = this.soccerEngine.match.getTeamTactics(ballCollide.team.homeAway, true);
                    tactic = teamTactics.inst;
                    tacticId = tactic.tacklingstyle;
                    float defenderAffect = affectScore[tacticId];

                    attackerAffect += this.currentAttributes[16];

                    if (ballCollide.teamPos != 1) {
                        defenderAffect += ballCollide.currentAttributes[11];
                    } else {
                        defenderAffect = 0.2f + ballCollide.currentAttributes[13];
                        attackerAffect *= 0.2f;
                    }

                    float difference = defenderAffect - attackerAffect;

                    difference = (difference + 1f) * 0.5f;
                    difference = UnityEngine.Mathf.Pow(difference, 0.125f);

                    float tackleMag = this.soccerEngine.rand.Float();
                    float magnitude = UnityEngine.Mathf.Pow(difference, 0.5f);

                    if (tackleMag > magnitude) {
                        ok = false;
                    }
                } else if (ballCollide.notackle) {
                    ok = true;
                }
            }

            if (ok || doFoul) {
                match.print("DRIBBLE TACKLED " + this.team.homeAway);
                playerOnBall = ballCollide.playerNum;
                teamInPlay = opp.homeAway;
                engineState = 13;
                action = 4;

                System.Collections.Generic.Dictionary<string, object> dict2 = new System.Collections.Generic.Dictionary<string, object>();
                dict2.Add("type", "tackle");
                dict2.Add("interceptVel", new v3d(0f, 0f, 0f));
                dict2.Add("interceptDist", 10);
                
                dict2.Add("checkFoul", true);
                dict2.Add("foulTackler", ballCollide.playerNum);
                dict2.Add("foulTackled", this.playerNum);
                dict2.Add("fouledTeam", this.team.homeAway);
                engineStateInfo = dict2;
            }
        } else {
            cTeam teammates = this.team.getOtherTeam();
            List<int> near = teammates.getPlayersInCircle(nMinusMVec, 3f, independentPlayers);

            if (near.Count > 0) {
                ballCollide = teammates.teamPos[near[0]];
            }

            opp.block(this, false);
            
            if (!this.isOnPitch(nMinusMVec)) {
                cCollisionInfo collInfo = p3d.collidePoints(points, ball, ball.posListLength, this.soccerEngine, true, pitchPosYRatio, 0f);

                if (collInfo != null) {
                    System.Collections.Generic.Dictionary<string, object> deadInfo = this.createDeadBallEngineStateInfo(collInfo);
                    engineState = (int)deadInfo["engineState"];
                    engineStateInfo = (System.Collections.Generic.Dictionary<string, object>)deadInfo["engineStateInfo"];
                    stopTime = collInfo.t;
                }
            }
        }

        if (ballCollide != null) {
            ballCollide.updateForm(2, engineState == 13);
        }

        engineData.t = stopTime;
        engineData.engineState = engineState;
        engineData.engineStateInfo = engineStateInfo;
        engineData.teamInPlay = teamInPlay;
        engineData.action = action;
        engineData.playerOnBall = playerOnBall;

        return engineData;
    }

    /// <summary>
    /// Decides whether a loose arriving ball needs a controlling touch (code 7). It runs only after
    /// a shot, long ball, tackle or pass. A pending foul check returns a random touch (code 7) when
    /// the player is within 2 m of the fouled player, else no action. Within 16 m
    /// of own goal, composure may skip control. Otherwise a touch velocity is built from relative
    /// speed, reaction time and control (slot 19). Poor touches are steered toward open space, and
    /// near own goal they are turned away from it.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, object> checkBallControl()
    {
        float CONTROL_SCALE = 0.5f;
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;
        v3d forceVel = null;
        int goalDir = this.team.goalDirection;
        float halfPitchLength = 52f;
        float halfPitchHeight = 39f;
        v3d vGoalPos = new v3d(halfPitchLength * -goalDir, 0f, 0f);
        v3d ballPos = ball.getPosition(0f);
        System.Collections.Generic.Dictionary<string, object> result = null;

        if (match.prevAction != 5 && match.prevAction != 10 && match.prevAction != 4 && match.prevAction != 1) {
            return null;
        }

        System.Collections.Generic.Dictionary<string, object> stateInfo = match.engineStateInfo;

        if (stateInfo != null && stateInfo.ContainsKey("checkFoul")) {
            string fouledTeam = (string)stateInfo["fouledTeam"];
            int foulTackled = (int)stateInfo["foulTackled"];
            cPlayer fouledPlayer = match.teams[fouledTeam].players[foulTackled];

            if (fouledPlayer != null) {
                float dist = v3d.dist(this.getPosition(0f), fouledPlayer.getPosition(0f));

                if (dist < 2f) {
                    forceVel = this.soccerEngine.rand.randXY(8f + this.soccerEngine.rand.Float() * 15f);
                    forceVel.vz = this.soccerEngine.rand.Float() * 8f;
                    
                    if (halfPitchLength - ballPos.vx * -goalDir < 10f && forceVel.vx * -goalDir > 0f) {
                        forceVel.vx *= -1f;
                    }

                    System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
                    dict.Add("action", 7);
                    dict.Add("velocity", forceVel);
                    
                    result = dict;
                }
            }

            return result;
        }

        float toGoalStart = v3d.dist(ballPos, vGoalPos);
        if (toGoalStart < 16f && UnityEngine.Mathf.Pow(this.currentAttributes[1], 0.5f) > this.soccerEngine.rand.Float()) {
            return null;
        }

        v3d ballVel = ball.getVelocity(0f);
        v3d velocity = this.getVelocity(0f);
        v3d sub = v3d.sub(ballVel, velocity, true);
        float mag = v3d.length(sub);
        float ballVelMono = mag / 20f;
        if (ballVelMono > 1f) {
            ballVelMono = 1f;
        }

        float missChance = 1f - this.currentAttributes[19];
        float timeTaken = match.time - ball.getStartTime();
        if (match.prevAction == 1) {
            timeTaken = 1f;
        }

        if (timeTaken > 1f) {
            timeTaken = 1f;
        }

        if (ballPos.vz < 0.9f) {
            float saveScore = ballVelMono * (1.5f - timeTaken) * (1f + missChance * CONTROL_SCALE) - 0.7f;

            if (saveScore <= 0f) {
                return null;
            }

            if (saveScore > CONTROL_SCALE) {
                saveScore = CONTROL_SCALE;
            }

            float control = saveScore;

            if (saveScore < 0.3f && halfPitchHeight - UnityEngine.Mathf.Abs(ballPos.vy) > 10f) {
                forceVel = this.findBestControl();
                v3d.add(forceVel, this.soccerEngine.rand.randXY(this.soccerEngine.rand.Float() * saveScore), false);
                forceVel = v3d.scale(forceVel, -mag * control * 3f, false);
                v3d.add(forceVel, velocity, false);
            } else {
                v3d forceDir = new v3d(-sub.vx, -sub.vy, 0f);
                v3d.normalize(forceDir, false);
                float dot = v3d.dot(forceDir, sub);
                forceVel = v3d.scale(forceDir, -dot * control, false);
                v3d.add(forceVel, velocity, false);
            }
        } else {
            if (this.teamPos == 1) {
                return null;
            }

            float saveScore = ballVelMono * (2f - timeTaken) * (1f + missChance * 0.5f) - 0.7f;
            saveScore = UnityEngine.Mathf.Max(UnityEngine.Mathf.Min(saveScore, 1f), 0f);

            float control = 0.5f + saveScore * 0.4f;

            if (control > 0.5f) {
                control = 0.5f;
            }

            if (saveScore < 0.3f && halfPitchHeight - UnityEngine.Mathf.Abs(ballPos.vy) > 10f) {
                forceVel = this.findBestControl();
                v3d.add(forceVel, this.soccerEngine.rand.randXY(this.soccerEngine.rand.Float() * saveScore), false);
                forceVel = v3d.scale(forceVel, -mag * control, false);
                v3d.add(forceVel, velocity, false);
            } else {
                v3d forceDir = new v3d(-sub.vx, -sub.vy, 0f);
                v3d.normalize(forceDir, false);
                v3d.add(forceDir, this.soccerEngine.rand.randXY(this.soccerEngine.rand.Float() * 0.5f), false);
                v3d.normalize(forceDir, false);
                float dot = v3d.dot(forceDir, sub);
                forceVel = v3d.scale(forceDir, -dot * control, false);
                v3d.add(forceVel, velocity, false);
            }
        }

        if (toGoalStart < 25f) {
            v3d goalLinePost = new v3d(-halfPitchLength * goalDir, -4.5f * goalDir, 0f);
            v3d toGoalLinePost = v3d.sub(goalLinePost, ballPos, true);
            float sign = forceVel.vx * toGoalLinePost.vy - forceVel.vy * toGoalLinePost.vx;

            if (sign > 0f) {
                goalLinePost.vy *= -1f;
                toGoalLinePost = v3d.sub(goalLinePost, ballPos, true);
                sign = forceVel.vx * toGoalLinePost.vy - forceVel.vy * toGoalLinePost.vx;

                if (sign < 0f) {
                    forceVel.vx = forceVel.vx * -1f;
                }
            }
        }

        System.Collections.Generic.Dictionary<string, object> dict2 = new System.Collections.Generic.Dictionary<string, object>();
        dict2.Add("action", 7);
        dict2.Add("velocity", forceVel);
        result = dict2;
        return result;
    }

    public cPlayResult control(System.Collections.Generic.Dictionary<string, object> info)
    {
        v3d velocity = (v3d)info["velocity"];
        p3d projectile = this.calcFreeBall(velocity);
        this.soccerEngine.match.ball.kick(projectile, false, false);

        cPlayResult engineData = this.interceptFreeBallNew(projectile, 0.0666666f, string.Empty, true, null, false);
        engineData.action = 7;
        cTeam opp = this.team.getOtherTeam();
        opp.block(this, false);

        return engineData;
    }

    public cPlayResult waitControl(System.Collections.Generic.Dictionary<string, object> info)
    {
        v3d velocity = (v3d)info["velocity"];
        p3d projectile = this.calcFreeBall(velocity);
        this.soccerEngine.match.ball.kick(projectile, false, false);

        cPlayResult engineData = this.interceptFreeBallNew(projectile, 0.0666666f, string.Empty, true, null, false);
        engineData.action = 7;

        return engineData;
    }

    public cPlayResult holdBall(System.Collections.Generic.Dictionary<string, object> info)
    {
        cPlayResult engineData = new cPlayResult();
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;
        v3d pos = (v3d)info["pos"];
        float time = (float)info["time"];
        cClosestPlayer blockingPlayerInfo = (cClosestPlayer)info["block"];
        
        this.move(pos, 1, 0f, 0f, 0f, 1f);

        v3d ballPos = ball.getPosition(0f);
        float ballGrav = 0.8f;
        float pitchPosYRatio = 0.0666666f;

        if (time < 0.1f) {
            time = 0.1f;
        }

        float friction = ballGrav / ball.movement.mass;
        float epow = 1f - UnityEngine.Mathf.Pow(UnityEngine.Mathf.Exp(1f), - friction * time);
        float distAtMaxSpeed = epow / friction;
        v3d difference = v3d.sub(pos, ballPos, true);
        float sqrtx2y2z2 = v3d.length(difference);
        float speedForce = sqrtx2y2z2 / distAtMaxSpeed;

        if (speedForce < 0.1f) {
            speedForce = 0.1f;
        }

        p3d projectile = this.calcKick(pos, new cRange(speedForce, speedForce), 0f, ballGrav, ballGrav);
        ball.kick(projectile, false, false);
        float speed = v3d.length(ball.getVelocity(time));

        if (speed < 1f) {
            time += 0.5f + this.soccerEngine.rand.Float();
        }

        if (blockingPlayerInfo != null) {
            cPlayer blockingPlayer = blockingPlayerInfo.player;
            blockingPlayer.move(pos, 1, blockingPlayer.maxSpeed(), 0f, 0f, 1f);

            if (blockingPlayer != null && time > blockingPlayer.run.stop - 0.2f) {
                time = blockingPlayer.run.stop - 0.2f;
            }
            if (time < 0.1f) {
                time = 0.1f;
            }
        }

        float stopTime = time;
        v3d[] points = projectile.genPoints(ball, stopTime, pitchPosYRatio, false);
        cCollisionInfo collInfo = p3d.collidePoints(points, ball, ball.posListLength, this.soccerEngine, true, pitchPosYRatio, 0f);

        if (collInfo != null) {
            System.Collections.Generic.Dictionary<string, object> deadInfo = this.createDeadBallEngineStateInfo(collInfo);
            engineData.t = collInfo.t;
            engineData.engineState = (int)deadInfo["engineState"];
            engineData.engineStateInfo = (System.Collections.Generic.Dictionary<string, object>)deadInfo["engineStateInfo"];
            engineData.teamInPlay = this.team.homeAway;
            engineData.action = 11;
            engineData.playerOnBall = this.playerNum;

            return engineData;
        }

        engineData.t = time;
        engineData.engineState = 1;
        engineData.engineStateInfo = null;
        engineData.teamInPlay = this.team.homeAway;
        engineData.action = 11;
        engineData.playerOnBall = this.playerNum;

        return engineData;
    }

    public cPlayResult waitBall(System.Collections.Generic.Dictionary<string, object> info)
    {
        cPlayResult engineData = new cPlayResult();
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;
        v3d pos = (v3d)info["pos"];
        float time = (float)info["time"];
        cClosestPlayer blockingPlayerInfo = (cClosestPlayer)info["block"];
        this.move(pos, 1, 0f, 0f, 0f, 1f);
        v3d ballPos = ball.getPosition(0f);
        float ballGrav = 0.8f;
        float pitchPosYRatio = 0.0666666f;
        
        if (time < 0.1f) {
            time = 0.1f;
        }
        
        float friction = ballGrav / ball.movement.mass;
        float epow = 1f - UnityEngine.Mathf.Pow(UnityEngine.Mathf.Exp(1f), - friction * time);
        float distAtMaxSpeed = epow / friction;
        v3d difference = v3d.sub(pos, ballPos, true);
        float mag = v3d.length(difference);
        float speedForce = mag / distAtMaxSpeed;

        if (speedForce < 0.1f) {
            speedForce = 0.1f;
        }

        p3d projectile = this.calcKick(pos, new cRange(speedForce, speedForce), 0f, ballGrav, ballGrav);
        ball.kick(projectile, false, false);
        float speed = v3d.length(ball.getVelocity(time));
        float stopTime = time;
        v3d[] points = projectile.genPoints(ball, stopTime, pitchPosYRatio, false);
        cCollisionInfo collInfo = p3d.collidePoints(points, ball, ball.posListLength, this.soccerEngine, true, pitchPosYRatio, 0f);

        if (collInfo != null) {
            System.Collections.Generic.Dictionary<string, object> deadInfo = this.createDeadBallEngineStateInfo(collInfo);
            engineData.t = collInfo.t;
            engineData.engineState = (int)deadInfo["engineState"];
            engineData.engineStateInfo = (System.Collections.Generic.Dictionary<string, object>)deadInfo["engineStateInfo"];
            engineData.teamInPlay = this.team.homeAway;
            engineData.action = 12;
            engineData.playerOnBall = this.playerNum;

            return engineData;
        }

        engineData.t = time;
        engineData.engineState = 1;
        engineData.engineStateInfo = null;
        engineData.teamInPlay = this.team.homeAway;
        engineData.action = 12;
        engineData.playerOnBall = this.playerNum;

        return engineData;
    }

    public cPlayResult pass(System.Collections.Generic.Dictionary<string, object> info)
    {
        cPlayer kickReceiver = (cPlayer)info["kickReceiver"];
        cRange passType = null;

        if (info.ContainsKey("kickType")) {
            passType = (cRange)info["kickType"];
        }

        bool alongGround = false;
        if (info.ContainsKey("alongGround")) {
            alongGround = (bool)info["alongGround"];
        }

        float minVelocity = 0f;
        if (info.ContainsKey("minVelocity")) {
            minVelocity = (float)info["minVelocity"];
        }

        bool doesBackpass = false;
        if (info.ContainsKey("backpass")) {
            doesBackpass = (bool)info["backpass"];
        }
        
        cMatch match = this.soccerEngine.match;
        cMatchSetup.cKick passType2 = this.soccerEngine.matchSetup.kick;
        v3d ballStart = match.ball.getPosition(0f);
        p3d projectile = null;
        cPlayResult engineData = null;
        float minKickSpeed = 0f;
        float maxKickSpeed = 0f;
        float recSpeed = 0f;

        if (passType != null) {
            if (minVelocity < passType.min) {
                minVelocity = passType.min;
            }

            minKickSpeed = minVelocity;
            maxKickSpeed = passType.max;
        } else {
            minKickSpeed = passType2.strike.min + 4f;
            maxKickSpeed = passType2.strike.max - 2f;
        }

        minKickSpeed = minKickSpeed * this.cards[5].scale;
        maxKickSpeed = maxKickSpeed * this.cards[5].scale;

        float[] retTime = new float[1];
        v3d receivePos = kickReceiver.receiveBall(ballStart, minKickSpeed, maxKickSpeed, retTime);
        this.clampToPitch(receivePos, 0.1f);

        v3d difference = v3d.sub(receivePos, ballStart, true);
        float mag = v3d.length(difference);
        difference = v3d.sub(receivePos, ballStart, true);
        mag = v3d.length(difference);
        float angle = 0f;

        if (!alongGround) {
            if (mag > 40f) {
                receivePos.vz = this.soccerEngine.rand.Float() * 1f;
            } else if (mag > 30f) {
                receivePos.vz = this.soccerEngine.rand.Float() * 0.4f;
            } else if (mag > 20f) {
                receivePos.vz = this.soccerEngine.rand.Float() * 0.2f;
            }

            angle = (mag - 15f) / 60f * 3.14159274f / 6f;

            if (angle < v3d.degToRad(10f)) {
                angle = v3d.degToRad(10f);
            } else if (angle > 0.5235988f) {
                angle = 0.5235988f;
            }

            angle *= 0.25f;
        }

        cRange kickType = new cRange(minKickSpeed, maxKickSpeed);
        if (this.cards[5].scale > 1f) {
            angle *= 0.5f;
        }

        if (kickType.max > 50f || kickType.min > 50f || kickType.min > kickType.max) {
            kickType.max = kickType.max * 1f;
        }

        if (passType != null) {
            if (alongGround) {
                projectile = this.calcKick(receivePos, kickType, 0f, 0.2f, 0f);
            } else {
                projectile = this.calcKick(receivePos, kickType, angle, 0f, 0f);
            }
        } else {
            projectile = this.calcKick(receivePos, kickType, 0f, 0f, 0f);
        }

        match.ball.kick(projectile, false, false);
        if (v3d.length(match.ball.getVelocity(0f)) > 50f) {
            kickType.max = kickType.max * 1f;
        }

        string teamInPlay = this.team.homeAway;
        engineData = this.perfectPass(projectile, kickReceiver, retTime[0], receivePos);
        bool formUpdate = false;

        if (engineData.action == 1 && engineData.teamInPlay == this.team.homeAway) {
            formUpdate = true;
        }

        this.updateForm(3, formUpdate);
        if (formUpdate && doesBackpass) {
            engineData.backpass = true;
        }

        return engineData;
    }

    public cPlayResult perfectPass(p3d projectile, cPlayer kickReceiver, float time, v3d receiverPosition)
    {
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;

        float pitchPosYRatio = 0.0333333f;
        v3d[] points = projectile.genPoints(ball, time, pitchPosYRatio, false);
        List<int> idxList = p3d.prunePoints(points, ball.posListLength, false);

        int newIndex;
        cTeam otherTeam = match.teams[this.soccerEngine.otherTeam(this.team.homeAway)];
        float maxSpeed = kickReceiver.maxSpeed();
        float index = kickReceiver.interceptPointList(idxList, points, idxList.Count - 1, pitchPosYRatio, 0f, maxSpeed);

        if (index > -1f) {
            newIndex = idxList[(int)index];
            time = newIndex * pitchPosYRatio;
            if (time == 0f) {
                time = pitchPosYRatio;
            }
            receiverPosition = points[newIndex];
        } else {
            newIndex = (int)(time / pitchPosYRatio);
        }

        kickReceiver.removeRun();
        kickReceiver.move(receiverPosition, 2, maxSpeed, time, 0f, 1f);

        float tackleTime = time;
        int playerOnBall = kickReceiver.playerNum;
        string teamInPlay = this.team.homeAway;

        int action = 1;
        int engineState = 1;
        System.Collections.Generic.Dictionary<string, object> engineStateInfo = null;
        List<int> independentPlayers = otherTeam.getIndependent(false);
        cInterception index2 = otherTeam.checkInterception(points, idxList, pitchPosYRatio, (int)index, 0.05f, independentPlayers, 0f);
        cPlayer ballCollide = null;

        if (index2.index >= 0) {
            newIndex = idxList[index2.index];
            v3d collidePoint = points[newIndex];
            ballCollide = index2.player;
            tackleTime = newIndex * pitchPosYRatio;
            ballCollide.move(collidePoint, 2, ballCollide.maxSpeed(), tackleTime, 0f, 1f);

            v3d nowPos = this.getPosition(tackleTime);
            float distBetween = v3d.dist(collidePoint, nowPos);
            bool ok = true;

            if (distBetween < 2f) {
                if (!(this.notackle ^ ballCollide.notackle)) {
                    float[] affectScore = new float[] {0f, -0.13f, -0.07f, 0f, 0.07f, 0.13f};
                    cTeamTactics teamTactics = this.soccerEngine.match.getTeamTactics(this.team.homeAway, true);
                    cSquad.cInstructions tactic = teamTactics.inst;
                    int tacticId = tactic.tacklingstyle;
                    float attackerAffect = affectScore[tacticId];
                    teamTactics = this.soccerEngine.match.getTeamTactics(ballCollide.team.homeAway, true);
                    tactic = teamTactics.inst;
                    tacticId = tactic.tacklingstyle;
                    float deff = affectScore[tacticId];

                    attackerAffect += this.currentAttributes[16];

                    if (ballCollide.teamPos != 1) {
                        deff += ballCollide.currentAttributes[11];
                    } else {
                        deff = 0.2f + ballCollide.currentAttributes[13];
                        attackerAffect *= 0.2f;
                    }

                    float difference = deff - attackerAffect;

                    difference = (difference + 1f) * 0.5f;
                    difference = UnityEngine.Mathf.Pow(difference, 0.125f);

                    float tackleMag = this.soccerEngine.rand.Float();
                    float magnitude = UnityEngine.Mathf.Pow(difference, 0.5f);

                    if (tackleMag > magnitude) {
                        ok = false;
                    }
                } else if (ballCollide.notackle) {
                    ok = true;
                }
            }

            if (ok) {
                match.print("NEW TACKLED " + this.team.homeAway);
                playerOnBall = ballCollide.playerNum;
                teamInPlay = otherTeam.homeAway;
                action = 13;
                engineState = 4;

                System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
                dict.Add("type", "tackle");
                dict.Add("interceptVel", new v3d(0f, 0f, 0f));
                dict.Add("interceptDist", 10);

                dict.Add("checkFoul", true);
                dict.Add("foulTackler", ballCollide.playerNum);
                dict.Add("foulTackled", this.playerNum);
                dict.Add("fouledTeam", this.team.homeAway);
                engineStateInfo = dict;
            }
        }

        return new cPlayResult() {
            t = tackleTime,
            engineState = action,
            engineStateInfo = engineStateInfo,
            teamInPlay = teamInPlay,
            action = engineState,
            playerOnBall = playerOnBall
        };
    }

    public cPlayResult interceptFreeBallNew(p3d projectile, float timeStep = 0.0333333f, string pruneUp = "", bool challenge = true, List<cPlayer> ignore = null, bool throwin = false)
    {
        float TACKLE_START_MULT = 1f;
        float TACKLE_END_MULT = 0.25f;
        cPlayResult engineData = new cPlayResult();
        cMatch match = this.soccerEngine.match;

        float pitchPosXLimit = 52f;
        float pitchPosYLimit = 39f;
        int action = 1;
        v3d collisionPos = null;
        cTeam team = this.team;
        cTeam opp = team.getOtherTeam();
        List<cPlayer> players = new List<cPlayer>();

        for (int i = 1; i < 12; i++) {
            if (team.teamPos.ContainsKey(i)) {
                cPlayer player = team.teamPos[i];

                if (!player.independent) {
                    if (ignore == null || player != ignore[0]) {
                        players.Add(player);
                    }
                }
            }
            
            if (opp.teamPos.ContainsKey(i)) {
                cPlayer player = opp.teamPos[i];

                if (!player.independent) {
                    if (ignore == null || player != ignore[0]) {
                        players.Add(player);
                    }
                }
            }
        }

        cPlayer.cInterceptPointGenResult res = this.interceptPointGen(projectile, players, timeStep, 0f, pruneUp);
        if (res.player0 != null) {
            cPlayer intercepter = res.player0;
            cPlayer tackler = res.player1;
            int index0 = res.index0;
            v3d collidePoint = res.ballPoints[index0];

            if (tackler != null) {
                if (intercepter.teamPos != 1 || !(intercepter.notackle ^ tackler.notackle)) {
                    float[] affectScore = new float[] {0f, -0.13f, -0.07f, 0f, 0.07f, 0.13f};
                    cTeamTactics teamTactics = this.soccerEngine.match.getTeamTactics(this.team.homeAway, true);
                    cSquad.cInstructions tactic = teamTactics.inst;
                    int tacticId = tactic.tacklingstyle;
                    float attDef = affectScore[tacticId];
                    teamTactics = this.soccerEngine.match.getTeamTactics(intercepter.team.homeAway, true);
                    tactic = teamTactics.inst;
                    tacticId = tactic.tacklingstyle;

                    float defDef = affectScore[tacticId];
                    bool nearGoal = false;
                    bool aerial = false;

                    if (intercepter.teamPos != 1) {
                        v3d goalPost = new v3d(pitchPosXLimit * -intercepter.team.goalDirection, 0f, 0f);
                        float goalPostDist = v3d.dist(collidePoint, goalPost);
                        
                        if (goalPostDist < 10f) {
                            nearGoal = true;
                        }
                        if (collidePoint.vz > 1.2f) {
                            defDef += intercepter.currentAttributes[6];
                        } else {
                            defDef += intercepter.currentAttributes[11];
                        }
                    } else {
                        defDef = 0.2f + intercepter.currentAttributes[13];
                        aerial = true;
                    }

                    if (tackler.teamPos != 1) {
                        v3d goalLinePosEnd = new v3d(pitchPosXLimit * -tackler.team.goalDirection, 0f, 0f);
                        float goalLinePosEndDist = v3d.dist(collidePoint, goalLinePosEnd);
                        
                        if (goalLinePosEndDist < 10f) {
                            float mult = TACKLE_START_MULT + (TACKLE_END_MULT - TACKLE_START_MULT) * UnityEngine.Mathf.Pow(tackler.currentAttributes[11], 2f);
                            defDef *= mult;
                        }
                        
                        if (collidePoint.vz > 1.2) {
                            attDef += tackler.currentAttributes[6];
                        } else {
                            attDef += tackler.currentAttributes[11];
                        }
                    } else {
                        attDef = 0.2f + tackler.currentAttributes[13];
                        defDef *= 0.005f;
                    }

                    if (aerial) {
                        attDef *= 0.005f;
                    }

                    if (nearGoal) {
                        float mult = TACKLE_START_MULT + (TACKLE_END_MULT - TACKLE_START_MULT) * UnityEngine.Mathf.Pow(intercepter.currentAttributes[11], 2f);
                        attDef *= mult;
                    }

                    float difference = attDef - defDef;
                    difference = (difference + 1f) * 0.5f;
                    
                    difference = UnityEngine.Mathf.Pow(difference, 0.125f);
                    if (this.soccerEngine.rand.Float() < difference || tackler.teamPos == 1) {
                        tackler = res.player0;
                        intercepter = res.player1;
                    }
                } else if (tackler.notackle) {
                    tackler = res.player0;
                    intercepter = res.player1;
                }
            } else if (throwin || intercepter.team.goalDirection * projectile.vInitVelocity.vx > 0f) {
                int index1 = UnityEngine.Mathf.Max(index0, res.index1 - 1);
                collisionPos = res.ballPoints[index1];

                if (UnityEngine.Mathf.Abs(collisionPos.vx) > pitchPosXLimit - 1 ||
                    UnityEngine.Mathf.Abs(collisionPos.vy) > pitchPosYLimit - 1) {
                    index1--;
                }

                index0 = UnityEngine.Mathf.Max(index0, index1);
            }

            System.Collections.Generic.Dictionary<string, object> dict2 = new System.Collections.Generic.Dictionary<string, object>();
            dict2.Add("type", "tackle");
            dict2.Add("interceptVel", new v3d(0f, 0f, 0f));
            dict2.Add("interceptDist", 10);

            System.Collections.Generic.Dictionary<string, object> tackleInfo = dict2;

            v3d touchlinePos = res.ballPoints[index0];
            float time6 = (float)index0 * timeStep;
            intercepter.removeRun();
            intercepter.move(touchlinePos, 2, intercepter.maxSpeed(), time6, 0f, 1f);

            string teamInPlay = intercepter.team.homeAway;

            if (challenge && tackler != null) {
                tackler.removeRun();
                tackler.move(touchlinePos, 2, tackler.maxSpeed(), time6, 0f, 1f);
            }

            if (teamInPlay != team.homeAway) {
                action = 4;

                if (tackler != null) {
                    tackleInfo.Add("checkFoul", true);
                    tackleInfo.Add("foulTackler", intercepter.playerNum);
                    tackleInfo.Add("foulTackled", tackler.playerNum);
                    tackleInfo.Add("fouledTeam", tackler.team.homeAway);
                }
            }

            engineData.t = time6;
            engineData.engineState = 1;
            engineData.engineStateInfo = tackleInfo;
            engineData.teamInPlay = teamInPlay;
            engineData.action = action;
            engineData.playerOnBall = intercepter.playerNum;
        } else if (res.collInfo != null) {
            cCollisionInfo collInfo = res.collInfo;
            System.Collections.Generic.Dictionary<string, object> deadInfo = this.createDeadBallEngineStateInfo(collInfo);

            if (collInfo.hitBoundary && collInfo.boundaryInfo[0] == 2 && this.teamPos != 1 && this.team.goalDirection * collInfo.pPos.vx < 0f) {
                v3d outPos = new v3d(0f, 0f, 4f);
                match.ball.move(v3d.clone(collInfo.pPos));
                projectile = this.calcFreeBall(outPos);
                match.ball.kick(projectile, false, false);

                engineData = this.interceptFreeBallNew(projectile, timeStep, pruneUp, challenge, ignore, throwin);
                return engineData;
            }

            engineData.t = collInfo.t;
            engineData.engineState = (int)deadInfo["engineState"];
            engineData.engineStateInfo = (System.Collections.Generic.Dictionary<string, object>)deadInfo["engineStateInfo"];
            engineData.teamInPlay = this.team.homeAway;
            engineData.action = 6;
            engineData.playerOnBall = this.playerNum;
        } else {
            engineData.t = 3f;
            engineData.engineState = 14;
            engineData.engineStateInfo = null;
            engineData.teamInPlay = this.team.homeAway;
            engineData.action = 6;
            engineData.playerOnBall = this.playerNum;
        }

        return engineData;
    }

    public cPlayResult checkFoul(cPlayer interceptPlayer, cPlayer tackledPlayer)
    {
        float delayTime = 0f;
        float distSource = v3d.dist(tackledPlayer.getPosition(delayTime), interceptPlayer.getPosition(delayTime));

        if (distSource > 2f) {
            return null;
        }

        cMatch match = this.soccerEngine.match;
        cPlayResult engineData = new cPlayResult();
        cFoulResult isFoul = null;
        int engineState = 0;
        v3d interceptPos = interceptPlayer.getPosition(delayTime);
        cTeam otherTeam = tackledPlayer.team;
        float BALL_FREE_TIME = 2f;

        isFoul = cReferee.checkForFoul(this.soccerEngine, tackledPlayer, interceptPlayer, delayTime);

        if (isFoul.isFoul > 0) {
            engineData.t = 0.1f;
            engineData.engineState = 1;
            
            engineData.engineStateInfo = new System.Collections.Generic.Dictionary<string, object>() {
                {"type", string.Empty}
            };

            engineData.teamInPlay = interceptPlayer.team.homeAway;
            engineData.action = 3;
            engineData.playerOnBall = interceptPlayer.playerNum;

            if (this.soccerEngine.inPenaltyArea(interceptPos, tackledPlayer.team.goalDirection)) {
                engineState = 106;
                match.seController.doOtherActions("m-pen", string.Empty);
            } else {
                engineState = 205;
                match.seController.doOtherActions("m-fk", string.Empty);
            }

            engineData.teamInPlay = otherTeam.homeAway;
            engineData.playerOnBall = match.prevPlayerOnBall;

            v3d vInterceptVelocity = interceptPlayer.getVelocity(delayTime);
            v3d vTackledPosition = tackledPlayer.getPosition(delayTime);
            v3d vTackledVelocity = tackledPlayer.getVelocity(delayTime);

            float tackledVelMag = v3d.length(vTackledVelocity) * this.soccerEngine.rand.minMax(0.5f, 0.8f);
            v3d tempVelocity = v3d.add(vTackledVelocity, vInterceptVelocity, true);
            v3d.normalize(tempVelocity, false);
            v3d.scale(tempVelocity, tackledVelMag, false);
            v3d tempDir = tempVelocity;
            v3d over = v3d.normalize(tempDir, true);
            v3d.scale(over, 2f, false);

            v3d tackledTargetPos = v3d.add(vTackledPosition, over, true);
            v3d tempDir2 = v3d.scale(vInterceptVelocity, this.soccerEngine.rand.minMax(0.1f, 0.4f), false);
            v3d over2 = v3d.normalize(tempDir2, true);
            v3d.scale(over2, 1f, false);

            BALL_FREE_TIME = 3f;

            p3d projectile = new p3d(match.ball.getPosition(0f), v3d.scale(match.ball.getVelocity(delayTime), 0.75f, false));

            match.ball.kick(projectile, false, false);

            float freeTime = BALL_FREE_TIME;

            interceptPlayer.move(tackledTargetPos, 1, v3d.length(tempVelocity), freeTime, 0f, 1f);

            tackledPlayer.move(tackledTargetPos, 1, v3d.length(tempVelocity), freeTime, 0f, 1f);

            v3d ballPos = match.ball.getPosition(freeTime);
            int index2 = otherTeam.getClosePlayer(ballPos, 0f, new List<int>() {match.prevPlayerOnBall});
            cPlayer restartTaker = otherTeam.players[index2];

            freeTime = UnityEngine.Mathf.Max(freeTime, restartTaker.move(ballPos, 1, this.soccerEngine.movement.jogSpeed, 0f, 0f, 1f));

            int newAction = 0;
            System.Collections.Generic.Dictionary<string, object> engineStateInfo = new System.Collections.Generic.Dictionary<string, object>();

            newAction = engineState;
            engineStateInfo.Add("type", "foul");
            engineStateInfo.Add("t", match.time);
            engineStateInfo.Add("foulPos", interceptPos);

            engineData.engineState = newAction;
            engineData.engineStateInfo = engineStateInfo;

            cFormationOptions options = new cFormationOptions();
            options.speed = 4f;
            interceptPlayer.formationsToPos(interceptPos, otherTeam.homeAway, options);

            engineData.t = freeTime;
            engineData.action = 8;
            engineData.teamInPlay = otherTeam.homeAway;
            engineData.playerOnBall = index2;

            return engineData;
        }

        return null;
    }

    public cPlayer[] findNearestPlayer(v3d point)
    {
        cMatch match = this.soccerEngine.match;
        List<int> players = new List<int>() {1};
        cNearest home = match.teams["home"].getClosePlayer2(point, 0f, players);
        cNearest away = match.teams["away"].getClosePlayer2(point, 0f, players);

        if (home.dist > away.dist) {
            cNearest temp = home;
            home = away;
            away = temp;
        }

        return new cPlayer[] {home.player, away.player};
    }

    public cPlayResult orchestrate()
    {
        cMatch match = this.soccerEngine.match;
        System.Collections.Generic.Dictionary<string, object> stateInfo = match.engineStateInfo;

        if (stateInfo != null && stateInfo.ContainsKey("checkFoul")) {
            string fouledTeam = (string)stateInfo["fouledTeam"];
            string receivingTeam = this.soccerEngine.otherTeam(fouledTeam);
            int interceptPlayerNum = (int)stateInfo["foulTackler"];
            int foulTackled = (int)stateInfo["foulTackled"];

            if (match.teams[receivingTeam].players.ContainsKey(interceptPlayerNum) && match.teams[fouledTeam].players.ContainsKey(foulTackled)) {
                cPlayer interceptPlayer = match.teams[receivingTeam].players[interceptPlayerNum];
                cPlayer tackledPlayer = match.teams[fouledTeam].players[foulTackled];

                cPlayResult foulOut = this.checkFoul(interceptPlayer, tackledPlayer);
                if (foulOut != null) {
                    return foulOut;
                }
            } else {
                stateInfo.Remove("checkFoul");
            }
        }

        System.Collections.Generic.Dictionary<string, object> action = this.selectAction(1, null);
        cPlayResult engineData = null;
        int type = (int)action["action"];

        this.currentAction = type;

        if (type == 5) {
            engineData = this.shoot(new System.Collections.Generic.Dictionary<string, object>());
            match.seController.PlayCheerSound(true);
            this.addAbilityEffect(4);
        } else if (type == 2) {
            engineData = this.dribble(action);
        } else if (type == 7) {
            engineData = this.control(action);
        } else if (type == 1) {
            this.team.ghostPass = false;
            engineData = this.pass(action);
            this.addAbilityEffect(5);
        } else if (type == 10) {
            this.team.ghostPass = false;
            action.Add("pruneUp", this.team.homeAway);
            engineData = this.longBall(action);
            this.addAbilityEffect(5);
        } else if (type == 16) {
            engineData = this.longBall(action);
        } else if (type == 14) {
            action.Add("pruneUp", this.team.homeAway);
            engineData = this.longBall(action);
        } else if (type == 11) {
            engineData = this.holdBall(action);
        } else if (type == 12) {
            engineData = this.waitBall(action);
        } else if (type == 15) {
            engineData = this.standoff(action);
        } else if (type == 13) {
            engineData = this.keeperCatchBall(0);
        }

        return engineData;
    }

    public cPlayResult longBall(System.Collections.Generic.Dictionary<string, object> info)
    {
        float distLimit = 1000f;
        if (info.ContainsKey("distLimit")) {
            distLimit = (float)info["distLimit"];
        }

        string pruneUp = string.Empty;
        if (info.ContainsKey("pruneUp")) {
            pruneUp = (string)info["pruneUp"];
        }

        float angle = 0.5235988f;
        if (info.ContainsKey("angle")) {
            angle = (float)info["angle"];
        }
        
        v3d passPos = (v3d)info["passPos"];
        float radius = (float)info["radius"];
        List<cPlayer> ignorePlayers = null;
        bool clampWidth = false;
        bool throwin = false;

        cPlayResult engineData = this.longKick(passPos, angle, radius, pruneUp, ignorePlayers, clampWidth, distLimit, throwin);
        bool formUpdate = false;

        if (engineData.action == 1 && engineData.teamInPlay == this.team.homeAway) {
            formUpdate = true;
        }

        this.updateForm(3, formUpdate);

        if (info.ContainsKey("subAction")) {
            engineData.action = (int)info["subAction"];
        }

        return engineData;
    }

    public cPlayResult longKick(v3d vTarget, float angle = -1f, float radius = 0f, string pruneUp = "", List<cPlayer> ignorePlayers = null, bool clampWidth = false, float distLimit = 1000f, bool throwin = false)
    {
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;
        v3d ballPos = ball.getPosition(0f);
        cPlayResult engineData = null;

        v3d.add(vTarget, this.soccerEngine.rand.randXY(this.soccerEngine.rand.Float() * radius), false);

        if (clampWidth) {
            float halfPitchHeight = 39f;

            if (vTarget.vy > halfPitchHeight) {
                vTarget.vy = halfPitchHeight - 1f;
            } else if (vTarget.vy < -halfPitchHeight) {
                vTarget.vy = 1f - halfPitchHeight;
            }
        }

        float sqrtx2y2z2 = v3d.dist(ballPos, vTarget);

        if (angle < 0f) {
            angle = (sqrtx2y2z2 - 15f) / 60f * 3.14159274f / 6f;

                if (angle < v3d.degToRad(10f)) {
                    angle = v3d.degToRad(10f);
                } else if (angle > 0.5235988f) {
                    angle = 0.5235988f;
                }
        }

        if (sqrtx2y2z2 > distLimit) {
            vTarget = v3d.scale(v3d.sub(vTarget, ballPos, false), distLimit / sqrtx2y2z2, false);
            v3d.add(vTarget, ballPos, false);
        }

        p3d longKick = this.calcKickFromAngle(angle, ballPos, vTarget);
        ball.kick(longKick, false, false);
        engineData = this.interceptFreeBallNew(longKick, 0.0666666f, pruneUp, true, ignorePlayers, throwin);

        return engineData;
    }

    public cPlayResult standoff(System.Collections.Generic.Dictionary<string, object> info)
    {
        cPlayResult engineData = new cPlayResult();
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;
        float inc = 0.0666666f;

        float waitTime = (float)info["time"];
        v3d pos = (v3d)info["pos"];
        this.move(pos, 1, 0f, 0f, 0f, 1f);

        cTeam team = this.team.getOtherTeam();
        v3d ballPos = ball.getPosition(0f);
        float grav = 0.8f;

        if (ballPos.vz > 0.05f) {
            grav = 0.8f;
        }
        if (waitTime < 0.1f) {
            waitTime = 0.1f;
        }

        float friction = grav / ball.movement.mass;
        float aem = (1f - UnityEngine.Mathf.Pow(UnityEngine.Mathf.Exp(1f), -friction * waitTime)) / friction;
        v3d difference = v3d.sub(pos, ballPos, true);
        float sqrtx2y2z2 = v3d.length(difference);
        float speedForce = sqrtx2y2z2 / aem;

        if (speedForce < 0.1f) {
            speedForce = 0.1f;
        }

        p3d projectile = this.calcKick(pos, new cRange(speedForce, speedForce), 0f, grav, grav);
        ball.kick(projectile, false, false);
        float speed = v3d.length(ball.getVelocity(waitTime));
        cPlayer defender = team.standoffDefend(pos, (List<cPlayer>)info["defenders"]);

        if (speed < 1f && defender != null) {
            waitTime += 1.5f + this.soccerEngine.rand.Float() * 2f;
        }

        cClosestPlayer firstOpponent = team.firstToPoint(pos, defender != null ? new List<int>() {defender.playerNum} : new List<int>());

        if (firstOpponent != null) {
            if (waitTime > firstOpponent.time - 0.2f) {
                waitTime = firstOpponent.time - 0.2f;
            }
            if (waitTime < 0.1f) {
                waitTime = 0.1f;
            }
        }

        float stopTime = waitTime;
        v3d[] points = projectile.genPoints(ball, stopTime, inc, false);
        cCollisionInfo collInfo = p3d.collidePoints(points, ball, ball.posListLength, this.soccerEngine, true, inc, 0f);

        if (collInfo != null) {
            System.Collections.Generic.Dictionary<string, object> deadInfo = this.createDeadBallEngineStateInfo(collInfo);
            engineData.t = collInfo.t;
            engineData.engineState = (int)deadInfo["engineState"];
            engineData.engineStateInfo = (System.Collections.Generic.Dictionary<string, object>)deadInfo["engineStateInfo"];
            engineData.teamInPlay = this.team.homeAway;
            engineData.action = 11;
            engineData.playerOnBall = this.playerNum;

            return engineData;
        }

        engineData.t = waitTime;
        engineData.engineState = 1;
        engineData.engineStateInfo = null;
        engineData.teamInPlay = this.team.homeAway;
        engineData.action = 11;
        engineData.playerOnBall = this.playerNum;

        return engineData;
    }

    public int selectShotType()
    {
        cMatch match = this.soccerEngine.match;
        cBall ball = match.ball;
        v3d ballPos = ball.getPosition(0f);
        int shotType = 11;
        float maxHeaderMargin = 1.6f;
        System.Collections.Generic.Dictionary<string, float> aiDefines = cMatchSetup.aiDefines;

        if (ballPos.vz <= aiDefines["maxHeightKick"]) {
            shotType = 1;
        } else if (ballPos.vz <= aiDefines["maxHeightVolley"]) {
            shotType = 6;
        } else if (ballPos.vz < maxHeaderMargin + aiDefines["maxAboveHeadHeader"]) {
            shotType = 4;
        }

        return shotType;
    }

    public bool inControl()
    {
        if (this.soccerEngine.match.prevAction == 2 || this.soccerEngine.match.prevAction == 7) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Chooses the aim point, kick speed and error for a shot. Low balls become tap-ins when close
    /// and in line with the goal, placed shots within maxDistPlaced, and drives otherwise; headers
    /// use the head range. The side is chosen from blocker counts (selectShotSide). Error is scaled
    /// by a skill average and consumes single-use cards 4 or 7 and 6.
    /// </summary>
    public cShotAimRes selectShotAim(v3d ballPos, v3d ballVel, int goalDirection, v3d vToGoal, float distToGoal, int shotType, int specialType)
    {
        float fwrdTapIn = 1.5f;
        float backTapIn = 0f;
        float fwrdDrive = 1.5f;
        float backDrive = 0.9f;
        float fwrdPlacedHead = 1.5f;
        float backPlacedHead = 0.7f;

        float tapInFactor = 1f;
        float aimY = 0f;
        float outPostTapIn = 0f;

        bool onTarget = false;
        cMatch match = this.soccerEngine.match;
        cMatchSetup.cKick kickType = this.soccerEngine.matchSetup.kick;
        System.Collections.Generic.Dictionary<string, float> aiDefines = cMatchSetup.aiDefines;
        cTeam team = this.team;
        cTeam oppTeam = team.getOtherTeam();
        float kickSpeed = kickType.strike.min;
        int postIndex = (int)UnityEngine.Mathf.Floor((goalDirection + 1) * 0.5f);
        cMatchSetup.cDimensions cDimensions = this.soccerEngine.matchSetup.dimensions;
        float goalWidth = this.soccerEngine.goalSize[goalDirection * -1].vy;
        float goalHeight = this.soccerEngine.goalSize[goalDirection * -1].vz;
        cPlaces places = this.soccerEngine.places;
        v3d goalPos = places.goal[postIndex];
        v3d frontPost = places.frontPost[postIndex];
        v3d backPost = places.backPost[postIndex];

        float startHeight = 0f;
        float offHeight = 0f;
        float offPost = 0f;
        float errH = 0f;
        float errV = 0f;

        float halfGoalWidth = this.soccerEngine.goalSize[goalDirection].vy;

        if (goalDirection < 0) {
            v3d temp = backPost;
            backPost = frontPost;
            frontPost = temp;
        }

        v3d shotPos = null;
        List<cPlayer> players = new List<cPlayer>();
        v3d posPitched = v3d.pitchPos(goalDirection, ballPos, true);
        float time = 52.5f;

        float maxPitchXSearch = posPitched.vx;
        float minPitchYSearch = UnityEngine.Mathf.Min(posPitched.vy, -halfGoalWidth);
        float maxPitchYSearch = UnityEngine.Mathf.Max(posPitched.vy, halfGoalWidth);

        int length = oppTeam.players.Count;
        int valuesAdded = 0;

        System.Collections.Generic.Dictionary<int, cPlayer>.Enumerator enumer = oppTeam.players.GetEnumerator();
        while (enumer.MoveNext()) {
            var entry = enumer.Current;
            cPlayer player = entry.Value;
            v3d playerPosPitched = v3d.pitchPos(goalDirection, player.getPosition(0f), true);
            if (playerPosPitched.vx > maxPitchXSearch && playerPosPitched.vx < time && playerPosPitched.vy > minPitchYSearch && playerPosPitched.vy < maxPitchYSearch) {
                players.Add(player);

                if (v3d.dist(posPitched, playerPosPitched) < 1f) {
                    valuesAdded++;
                }
            }
        }

        float timeDiff = match.time - match.prevStateTime;

        if (this.inControl()) {
            timeDiff += 1f;
        }

        cInterceptors centreBlockers = oppTeam.getInterceptors(posPitched, v3d.pitchPos(goalDirection, goalPos, true), players, 1f);
        cInterceptors lPostBlockers = oppTeam.getInterceptors(posPitched, v3d.pitchPos(goalDirection, frontPost, true), players, 1f);
        cInterceptors rPostBlockers = oppTeam.getInterceptors(posPitched, v3d.pitchPos(goalDirection, backPost, true), players, 1f);
        offPost = selectShotSide(centreBlockers, lPostBlockers, rPostBlockers);

        if (shotType == 1 || shotType == 6) {
            if (distToGoal < 4f) {
                tapInFactor = 0f;
            } else if (distToGoal < 8f) {
                tapInFactor = this.soccerEngine.rand.list(new List<int> {0, 1});
            } else if (distToGoal < 20f) {
                tapInFactor = this.soccerEngine.rand.list(new List<int> {0, 1, 2});
            } else {
                tapInFactor = this.soccerEngine.rand.list(new List<int> {0, 2});
            }

            float vToGoalAbs = UnityEngine.Mathf.Abs(vToGoal.vx);
            float mult = this.soccerEngine.rand.bellCurve(4) + 0.5f;

            if (vToGoalAbs <= aiDefines["maxDistTapIn"]) {
                float ballPosY = ballPos.vy;
                v3d postFront = places.frontPost[postIndex];
                v3d postBack = places.backPost[postIndex];
                
                if (ballPos.vy < goalPos.vy) {
                    outPostTapIn = ballPosY - postFront.vy;
                } else {
                    outPostTapIn = postBack.vy - ballPosY;
                }

                bool ok = false;

                if (outPostTapIn < 0f && UnityEngine.Mathf.Abs(outPostTapIn) < aiDefines["outPostTapIn"]) {
                    ok = true;
                }

                if (outPostTapIn >= 0f || ok) {
                    onTarget = true;

                    if (outPostTapIn < aiDefines["inPostAimTapIn"]) {
                        if (ballPos.vy < goalPos.vy) {
                            aimY = postFront.vy + aiDefines["inPostAimTapIn"];
                        } else {
                            aimY = postBack.vy - aiDefines["inPostAimTapIn"];
                        }
                    } else {
                        aimY = ballPos.vy;
                    }

                    shotType = 2;
                    kickSpeed = kickType.strike.min + mult * (kickType.strike.max - kickType.strike.min);
                }
            }
            
            if (!onTarget) {
                if (distToGoal <= aiDefines["maxDistPlaced"]) {
                    shotType = 2;
                    kickSpeed = kickType.strike.min + mult * (kickType.strike.max - kickType.strike.min);
                } else {
                    shotType = 3;
                    kickSpeed = kickType.drive.min + mult * (kickType.drive.max - kickType.drive.min);
                }
            }

            startHeight = 0.1f;
            errH = aiDefines["maxShotErrH"] * startHeight;
            errV = aiDefines["maxShotErrV"] * startHeight;
        } else if (shotType == 4) {
            startHeight = 0.1f;
            tapInFactor = 2f;
            kickSpeed = kickType.head.max - (kickType.head.max - kickType.head.min) * this.soccerEngine.rand.Float();
            errH = aiDefines["maxShotErrH"] * startHeight;
            errV = aiDefines["maxHeadedShotErrV"] * startHeight;
        }

        offHeight = 0f;
        float goalKeeperGap = 0.9f;
        
        if (aimY == 0f) {
            if (offPost == 0f) {
                offHeight = goalWidth - goalKeeperGap;
            } else if (offPost == 2f) {
                offHeight = -(goalWidth - goalKeeperGap);
            }

            if (goalDirection > 0) {
                offHeight = -offHeight;
            }

            aimY = goalPos.vy + offHeight;
        }

        float eachPostHeight = goalHeight / 3.0f;
        float maxDiveHeight = eachPostHeight * tapInFactor + this.soccerEngine.rand.minMax(0f, eachPostHeight);
        shotPos = new v3d(goalPos.vx, aimY, maxDiveHeight);
        v3d shotDir = v3d.sub(shotPos, ballPos, true);

        if (this.soccerEngine.rand.Float() > 0.5f) {
            errH = -errH;
        }

        int hardRandom = 0;
        int hardSkill = 0;
        int placedSkill = 0;
        int forcedSkill = 0;
        int skillType = 0;
        int pressureSkill = 0;
        float weightMin = fwrdTapIn;
        float weightMax = backTapIn;

        if (specialType == 3) {
            skillType = 1;
            weightMin = fwrdDrive;
            weightMax = backDrive;
            kickSpeed = kickSpeed * 1.2f;
        } else if (specialType == 2) {
            forcedSkill = 1;
            weightMin = fwrdPlacedHead;
            weightMax = backPlacedHead;
            kickSpeed = kickSpeed * 1.1f;
        } else {
            placedSkill = 1;

            if (shotType == 4) {
                hardRandom = 1;
            } else {
                if (distToGoal > 15f) {
                    hardSkill = 1;
                }

                v3d ballPos2 = match.ball.getPosition(0f);
                int closestPlayer = oppTeam.getClosePlayer(ballPos2, 0f, null);
                cPlayer kicker = oppTeam.players[closestPlayer];
                v3d kickerPos = kicker.getPosition(0f);
                float kickerDist = v3d.dist(ballPos, kickerPos);

                if (kickerDist < 2f) {
                    pressureSkill = 1;
                }
            }
        }

        float skillScore = placedSkill * this.currentAttributes[15] + hardRandom * this.currentAttributes[6] + hardSkill * this.currentAttributes[17];
        skillScore = skillScore + skillType * this.currentAttributes[24] + forcedSkill * this.currentAttributes[23] + pressureSkill * this.currentAttributes[1];
        skillScore = skillScore / (hardRandom + hardSkill + skillType + pressureSkill + placedSkill + forcedSkill);
        float attractiveness = weightMin - (weightMin - weightMax) * skillScore;
        float cornerDist = v3d.dist(goalPos, this.getPosition(0f));

        if (cornerDist < 20f) {
            kickSpeed = kickSpeed * this.cards[4].scale;
            this.cards[4].remove();
        } else {
            kickSpeed = kickSpeed * this.cards[7].scale;
            this.cards[7].remove();
        }

        attractiveness = attractiveness * this.cards[6].scale;
        this.cards[6].remove();

        shotPos = v3d.rotateXY(shotDir, errH * attractiveness, true);
        v3d.rotateXZ(shotPos, errV * attractiveness, false);
        v3d.add(shotPos, ballPos, false);
        v3d.add(shotDir, ballPos, false);

        if (specialType == 3) {
            shotPos.vy = shotPos.vy * 0.8f;
        }

        return new cShotAimRes() {
            pos = shotPos,
            speed = kickSpeed,
            shotType = shotType,
            aimPos = shotDir,
            errorH = errH * attractiveness,
            errorV = errV * attractiveness,
        };
    }

    public int selectShotSide(cInterceptors centreBlockers, cInterceptors lPostBlockers, cInterceptors rPostBlockers)
    {
        int retVal = 1;
        int centreCount = centreBlockers.teamPosList.Count;
        int lCount = lPostBlockers.teamPosList.Count;
        int rCount = rPostBlockers.teamPosList.Count;
        cInterceptors bestGap = null;

        if (centreCount == 0 || lCount == 0 || rCount == 0) {
            if (centreCount == 0) {
                retVal = 1;
            } else if (lCount == 0 && rCount == 0) {
                retVal = this.soccerEngine.rand.list(new List<int> {0, 2});
            } else if (lCount == 0) {
                retVal = 0;
            } else if (rCount == 0) {
                retVal = 2;
            }
        } else {
            if (centreBlockers.teamPosList[0] == 1) {
                centreBlockers.bestRatio = centreBlockers.bestRatio * 4f;
            }
            if (lPostBlockers.teamPosList[0] == 1) {
                lPostBlockers.bestRatio = lPostBlockers.bestRatio * 4f;
            }
            if (rPostBlockers.teamPosList[0] == 1) {
                rPostBlockers.bestRatio = rPostBlockers.bestRatio * 4f;
            }

            bestGap = centreBlockers;
            retVal = 1;

            if (lPostBlockers.bestRatio < bestGap.bestRatio - 0.1f + this.soccerEngine.rand.Float() * 0.2f) {
                bestGap = lPostBlockers;
                retVal = 0;
            }
            if (rPostBlockers.bestRatio < bestGap.bestRatio - 0.1f + this.soccerEngine.rand.Float() * 0.2f) {
                bestGap = rPostBlockers;
                retVal = 2;
            }
        }

        return retVal;
    }

    public float[] getCurrentAttributes()
    {
        return this.currentAttributes;
    }

    public void getShotScore(List<cDecisionScore> decisionScores, bool inRange, int specialShotType, float[] highScore)
    {
        if (inRange) {
            float score = 0f;
            
            if (this.cards[3].add == 0f) {
                score = this.checkShoot(specialShotType) * 10000f;
            } else {
                score = 100000f;
            }

            System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("action", 5);
            System.Collections.Generic.Dictionary<string, object> shotAction = dict;
            
            decisionScores.Add(new cDecisionScore(score, shotAction));

            if (score >= highScore[0]) {
                highScore[0] = score;
            }
        }
    }

    public bool getDribbleScore(List<cDecisionScore> decisionScores, bool inRange, v3d vToGoal, float[] highScore)
    {
        cMatch match = this.soccerEngine.match;
        float pitchHorz = 52f;
        cTeam team = this.team;
        cTeam opp = match.teams[this.soccerEngine.otherTeam(match.teamInPlay)];
        v3d ballPos = this.getPosition(0f);
        int goalDir = team.goalDirection;
        v3d dir = null;
        float control = 0f;
        if (this == team.teamPos[1]) {
            return false;
        }

        float multiplier = 1800f;
        v3d vPitchGoal = new v3d(pitchHorz * -this.team.goalDirection, 0f, 0f);
        float distToGoal = v3d.dist(ballPos, vPitchGoal);

        if (distToGoal > 16f && highScore[0] < multiplier) {
            v3d closeBallPos = this.getPosition(0.4f);
            float circleSize = 6.5f;

            if (inRange) {
                v3d dribbleVec = v3d.normalize(vToGoal, true);
                v3d.add(closeBallPos, v3d.scale(dribbleVec, 3f, false), false);
                circleSize = 3f;
            } else {
                v3d.add(closeBallPos, new v3d(goalDir * 1.5f, 0f, 0f), false);
            }

            List<cPlayer> close = opp.GetPlayersInCircle(closeBallPos, circleSize, null);
            control = 1f;

            if (distToGoal > 45f || close.Count == 0) {
                if (close.Count > 0) {
                    int length = close.Count;
                    float closest = 100f;
                    float dist = 0f;

                    for (int i = 0; i < length; i++) {
                        dist = v3d.dist(ballPos, close[i].getPosition(0f));

                        if (dist < closest) {
                            closest = dist;
                        }
                    }

                    // Uses the closest opponent. Values 2.5-4.5 m map to 0..1.
                    dist = (UnityEngine.Mathf.Max(2.5f, UnityEngine.Mathf.Min(4.5f, closest)) - 2.5f) / 2f;
                    control = 0.05f + 0.25f * dist;
                }

                if (team.formationMetres[this.teamPos].x < 20f) {
                    float distFromHalfX = ballPos.vx * goalDir;
                    control *= 1f - (distFromHalfX + 1f) / 30f;
                    control = UnityEngine.Mathf.Min(UnityEngine.Mathf.Max(0f, control), 1f);
                }

                dir = this.findBestDribble();

                System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
                dict.Add("action", 2);
                dict.Add("direction", dir);
                System.Collections.Generic.Dictionary<string, object> dribbleAction = dict;

                control *= multiplier;
                int goalDif = this.team.getGoalDifference();

                if (goalDif > 4) {
                    control *= 2f;
                }

                decisionScores.Add(new cDecisionScore(control, dribbleAction));
                if (control >= highScore[0]) {
                    highScore[0] = control;
                }

                if (close.Count > 0) {
                    return false;
                }

                return true;
            }
        }

        System.Collections.Generic.Dictionary<string, object> dict2 = new System.Collections.Generic.Dictionary<string, object>();
        dict2.Add("action", 2);
        dict2.Add("direction", new v3d(goalDir, 0f, 0f));
        System.Collections.Generic.Dictionary<string, object> toGoalAction = dict2;
        decisionScores.Add(new cDecisionScore(1f, toGoalAction));

        return false;
    }

    public bool inShootingRange(v3d vPos, v3d vGoal)
    {
        cMatchSetup.cDimensions cDimensions = this.soccerEngine.matchSetup.dimensions;
        System.Collections.Generic.Dictionary<string, float> pitchDist = cMatchSetup.aiDefines;
        float stream = v3d.length(vGoal);
        float maxShotDist = 0f;
        float maxShotAngle = 0f;
        float abs = UnityEngine.Mathf.Abs(vGoal.vx);
        float abs1 = UnityEngine.Mathf.Abs(vGoal.vy);
        bool ok = true;

        float angle = UnityEngine.Mathf.Abs(UnityEngine.Mathf.Atan2(vGoal.vy, vGoal.vx * this.team.goalDirection) * 180f / 3.14159274f);
        if (angle > 83f && abs1 > pitchDist["narrowShotAllowedWidth"]) {
            ok = false;
        }
        if (angle > 87f && abs1 > cDimensions.goal.vy / 2f) {
            ok = false;
        }

        if (ok) {
            if ((double)vPos.vz > (double)pitchDist["maxHeightVolley"]) {
                maxShotDist = pitchDist["maxHeaderDist"];
                maxShotAngle = pitchDist["maxHeaderWidth"];
            } else {
                maxShotDist = pitchDist["maxShotDist"];
                maxShotAngle = pitchDist["maxShotWidth"];
            }

            if ((double)stream > (double)maxShotDist) {
                ok = false;
            }
        }

        return ok;
    }

    // independent
    public void setIndependent(indyTypes type)
    {
        this.indyType = type;
        this.independent = true;
    }
    public void clearIndependent()
    {
        this.independent = false;
        this.frozen = false;
        this.frozenRefCount = 0;
    }
    public void setFrozen()
    {
        this.setIndependent(indyTypes.FROZEN);
        this.frozen = true;
        this.frozenRefCount++;
    }
    public bool decFrozen()
    {
        this.frozenRefCount--;
        if (this.frozenRefCount <= 0)
        {
            this.independent = false;
            this.frozen = false;
            this.frozenRefCount = 0;
        }

        return this.frozen;
    }

    // notackle
    public void setNotackle()
    {
        this.notackle = true;
        this.notackleRefCount++;
    }
    public bool decNotackle()
    {
        this.notackleRefCount--;
        if (this.notackleRefCount <= 0)
        {
            this.notackle = false;
            this.notackleRefCount = 0;
        }

        return this.notackle;
    }

    public class cInterceptPointGenResult {
        public cPlayer player0;
        public cPlayer player1;
        public int index0;
        public int index1;
        public int[] idxList;
        public v3d[] ballPoints;
        public cCollisionInfo collInfo;

        public cInterceptPointGenResult() {
            
        }
    }

    public class cOpponent {
        public v3d pos;
        public float angle;
        public int playerNum;

        public cOpponent(v3d pos, float angle, int playerNum) {
            this.pos = pos;
            this.angle = angle;
            this.playerNum = playerNum;
        }
    }

    public class cShotAimRes {
        public v3d pos;
        public float speed;
        public int shotType;
        public v3d aimPos;
        public float errorH;
        public float errorV;

        public cShotAimRes() {}
    }
}
