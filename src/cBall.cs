/*
 * Models the soccer ball. In free flight, a p3d movement gives position and velocity at an
 * interval after the current state. While player is set, the ball follows that player instead. Its
 * height is then interpolated between playerZPos0 and playerZPos1 up to the next match state.
 * saveState and loadState convert to cBallState, storing the carrier as a team key plus a player
 * number. prepareNextState rebases movement at each state step, and kick installs a projectile
 * with precalculated sections.
 */
using System;

public class cBall
{

    public p3d movement;
    public v3d angVel = new v3d(0,0,0);
    public cPlayer player;
    /// <summary>
    /// Ball height while carried: zpos0 applies at the current state, and zpos1 is the target
    /// height at match.nextStateTime.
    /// </summary>
    public float playerZPos0, playerZPos1;

    public float startTime;
    public v3d startVelocity; public v3d startPosition;
    /// <summary>
    /// Buffer of 1500 * 4 = 6000 vectors, each allocated as zero in the constructor.
    /// </summary>
    public v3d[] posList; public int posListLength;

    public cSoccerEngine soccerEngine;

    public cBall(cSoccerEngine soccerEngine) {
        this.soccerEngine = soccerEngine;
        posList = new v3d[1500 * 4];

        for(int i=0; i < 1500*4; i++) {
            posList[i] = new v3d(0, 0, 0);
        }

        movement = new p3d(new v3d(0, 0, 0), new v3d(0,0,0));
        player = null;
        playerZPos0 = 0.0f; playerZPos1 = 0.0f;
    }

    public void initState() {
        this.startVelocity = new v3d(0, 0, 0);
        this.startPosition = new v3d(0, 0, 0);
        processKickOff();
    }

    /// <summary>
    /// Reuses oldState when given, to avoid allocation. An empty team string records that no player
    /// holds the ball.
    /// </summary>
    public cBallState saveState(cBallState oldState = null) {

        cBallState state = oldState;
        if (oldState == null) {  state = new cBallState(); }

        string team = ""; int playerNum = 0;

        if (this.player != null) { team = this.player.team.homeAway; playerNum = this.player.playerNum; }


        state.movement = p3d.serialize(movement, state.movement);
        state.team = team; state.playerNum = playerNum;
        state.zpos0 = this.playerZPos0;
        state.zpos1 = this.playerZPos1;

        return state;
    }

    public void loadState(cBallState state) {
        this.movement = p3d.deserialize(state.movement);
        this.startVelocity = this.movement.velocity(0);
        this.startPosition = this.movement.position(0);

        // An empty team string restores a free ball. Otherwise the carrier is looked up in
        // match.teams by the home/away key and player number.
        if(state.team == "") { this.player = null; }
        else { this.player = this.soccerEngine.match.teams[state.team].players[state.playerNum]; }

        this.playerZPos0 = state.zpos0;
        this.playerZPos1 = state.zpos1;
    }

    /// <summary>
    /// Returns the stored initial position of the saved movement, not a position evaluated at some
    /// time.
    /// </summary>
    public v3d posFromMatchState(cState state) {
        cBallState ball = state.ball;

        p3dState mov = ball.movement;
        v3d vPos = null;

            vPos = mov.vInitPosition;

        return vPos;
    }

    public v3d velFromMatchState(cState state) {
        cBallState ball = state.ball;
        p3dState mov = ball.movement;
        v3d vVel = null;
        vVel = mov.vInitVelocity;

        return vVel;
    }

    /// <summary>
    /// Moves the start point forward by nextStateInterval. If a possession player is set, the ball
    /// takes that player's position and velocity instead. The possession player is then cleared, so
    /// each hand-over applies only once.
    /// </summary>
    public void prepareNextState(float nextStateInterval) {
        v3d pos = this.movement.position(nextStateInterval);
        v3d vel = this.movement.velocity(nextStateInterval);

        cPlayer possessionPlayer = this.soccerEngine.match.possessionPlayer;
        if(possessionPlayer != null) {
            pos = possessionPlayer.getPosition(nextStateInterval);
            vel = possessionPlayer.getVelocity(nextStateInterval);
            this.soccerEngine.match.possessionPlayer = null;
        }

        this.movement = new p3d(pos, vel);
        this.startVelocity = this.movement.velocity(0);
        this.startPosition = this.movement.position(0);
    }

    public float getStartTime() {
        return this.startTime;
    }

    /// <summary>
    /// When carried, x and y follow the player, and component 2 (height) is interpolated. Example:
    /// zpos0 0, zpos1 1, time 10, nextStateTime 12, interval 0.5 gives s = 0.25 and height 0.25.
    /// With interval 0, or nextStateTime not above 0, the height stays at zpos0.
    /// </summary>
    public v3d getPosition(float interval) {
        cMatch match = this.soccerEngine.match;

        if (this.player != null) {
            v3d pos = this.player.getPosition(interval);

            pos[2] = this.playerZPos0;

            if (interval>0 && match.nextStateTime > 0) {
                float s = interval / (match.nextStateTime - match.time);
                pos[2] = pos[2] + ((this.playerZPos1 - this.playerZPos0) * s);
            }
            return pos;
        }

        return this.movement.position(interval);
    }

    public v3d getVelocity(float interval) {
        if(this.player != null) {
            v3d vel = this.player.getVelocity(interval);
            return vel;
        }

        return this.movement.velocity(interval);
    }

    public void processKickOff() {
        this.move(new v3d(0, 0, 0));
    }

    /// <summary>
    /// Sections are precalculated only when the projectile has none yet, so a prepared projectile
    /// is used as it is. startTime records the match time of the kick.
    /// </summary>
    public void kick(p3d projectile, bool checkGoal = false, bool checkSides = false) {
        if (projectile.curveSections.Count == 0 || projectile.numSections == 0) { projectile.preCalcSections(this.soccerEngine, checkGoal, checkSides); }

        this.movement = projectile;
        this.startTime = this.soccerEngine.match.time;
    }

    public void move(v3d v) {
        /* moves the ball to position v, sets velocity zero */
        this.movement = new p3d(v3d.clone(v), new v3d(0, 0, 0));
    }

    public void stop() {
        v3d pos = this.getPosition(0);
        // Drops the ball to height 0 at its current x and y, with no velocity.
        pos.vz = 0;
        this.movement = new p3d(pos, new v3d(0, 0, 0));
    }

    /// <summary>
    /// Rotates the direction by -π/2 in the XY plane, then flattens and normalises it to a
    /// horizontal unit vector perpendicular to travel. It is scaled by the acceleration that
    /// angleToAccel derives from speed, distance d and the angle.
    /// </summary>
    public v3d getCurlVec(v3d vDirection, float speed, float d, float angle) {
        float curlAngle = (float)Math.PI /2;

        v3d curlDirection = v3d.rotateXY(vDirection, -curlAngle);
        v3d.flattenZ(curlDirection);
        v3d.normalize(curlDirection);
        float curlAccel = v3d.angleToAccel(new v3d(speed, 0, 0), d, angle);
        v3d.scale(curlDirection, curlAccel);

        return curlDirection;
    }
}
