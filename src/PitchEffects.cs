/*
 * Spawns and removes particle effect prefabs for abilities, and also scales goalkeepers and shakes
 * the camera. Effects attached to a player or the ball are kept in currentEffects and destroyed by
 * Update once their duration has passed. Effects placed at a transform, a pitch point or in the
 * world are not tracked; a coroutine stops their particle systems after the duration and the
 * object is destroyed three seconds later so the particles can fade. AddBallEffect and
 * AddPlayerEffect map effect IDs to the public prefab fields, falling back to a default prefab for
 * unknown IDs. AddBallEffect removes the first tracked ball effect before adding a new one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class PitchEffects : MonoBehaviour {

	//Effect Location IDs
    private const int EFFECT_ON_WORLD = 0;
    /// <summary>
    /// RemoveBallEffect uses these type values to tell ball effects apart from player effects.
    /// </summary>
    private const int EFFECT_ON_PLAYER = 1;
    private const int EFFECT_ON_BALL = 2;

    //Effect IDs
    public const int EFFECT_POWER_SHOT = 0;
    /// <summary>
    /// IDs 0–9 are chosen from in AddBallEffect and 10–26 in AddPlayerEffect.
    /// </summary>
    public const int EFFECT_LONG_SHOT = 1;
    public const int EFFECT_CANNON_SHOT = 2;
    public const int EFFECT_ROCKET_SHOT = 3;
    public const int EFFECT_ACCURATE_SHOT = 4;
    public const int EFFECT_SUPER_SHOT = 5;
    public const int EFFECT_LIGHTNING_PASS = 6;
    public const int EFFECT_LONG_PASS = 7;
    public const int EFFECT_QUICK_PASS = 8;
    public const int EFFECT_SUPER_PASS = 9;
    public const int EFFECT_SUPER_PACE = 10;
    public const int EFFECT_QUICK_PACE = 11;
    public const int EFFECT_SUPER_DRIBBLE = 12;
    public const int EFFECT_SPEED_DRIBBLE = 13;
    public const int EFFECT_INVINCIBLE = 14;
    public const int EFFECT_MINOR_FOUL = 15;
    public const int EFFECT_STRONG_FOUL = 16;
    public const int EFFECT_STRONG_TACKLE = 17;
    public const int EFFECT_SUPER_TACKLE = 18;
    public const int EFFECT_RAGE = 19;
    public const int EFFECT_ZAP_CONFIDENCE = 20;
    public const int EFFECT_DISTRACTION = 21;
    public const int EFFECT_CONFUSION = 22;
    public const int EFFECT_INTIMIDATE = 23;
    public const int EFFECT_GREAT_KEEPER = 24;
    public const int EFFECT_SUPER_KEEPER = 25;
    public const int EFFECT_WONDER_KEEPER = 26;

	/// <summary>
	/// Prefabs are selected by effect ID in AddBallEffect and AddPlayerEffect.
	/// </summary>
	public GameObject powerShotEffect;
	public GameObject longShotEffect;
	public GameObject cannonShotEffect;
	public GameObject rocketShotEffect;
	public GameObject accurateShotEffect;
	public GameObject superShotEffect;
	public GameObject lightningPassEffect;
	public GameObject longPassEffect;
	public GameObject quickPassEffect;
	public GameObject superPassEffect;
	public GameObject superPaceEffect;
	public GameObject quickPaceEffect;
	public GameObject superDribbleEffect;
	public GameObject speedDribbleEffect;
	public GameObject invincibleEffect;
    public GameObject minorFoulEffect;
    public GameObject strongFoulEffect;
    public GameObject strongTackleEffect;
    public GameObject superTackleEffect;
    public GameObject rageEffect;
    public GameObject zapConfidenceEffect;
    public GameObject distractionEffect;
    public GameObject confusionEffect;
    public GameObject intimidateEffect;
    public GameObject greatKeeperEffect;
    public GameObject superKeeperEffect;
    public GameObject wonderKeeperEffect;
    public GameObject subTPEffect;

    // Shake
    private int numberOfShakesInProgress;

    /// <summary>
    /// Only player and ball effects are added here; Update advances and expires them.
    /// </summary>
    private List<Effect> currentEffects = new List<Effect>();

    /// <summary>
    /// Gives a random spin for location-based effects.
    /// </summary>
    private System.Random rnd = new System.Random();

    /// <summary>
    /// Per-effect timer: timePassed grows each frame until it reaches time. A duration of 0 becomes
    /// 2 seconds.
    /// </summary>
    public class Effect
    {
        public float time;
        public float timePassed;
        public GameObject effectObject;
        public int type;
        public Effect(float duration, GameObject effect, int typeVal)
        {
            if (duration == 0)
            {
                duration = 2.0f;
            }

            time = duration;
            effectObject = effect;
            type = typeVal;
        }
    }

    /// <summary>
    /// Parenting with worldPositionStays false keeps the prefab's own local transform relative to
    /// the parent. A null parent only logs a message, and nothing is tracked.
    /// </summary>
    public void AddEffectToGameObject(GameObject parentObject, GameObject chosenEffect, float duration, bool ball = false)
    {
        if (parentObject != null)
        {
            GameObject effectObject = Instantiate(chosenEffect);
            effectObject.transform.SetParent(parentObject.transform, false);

            if (ball)
            {
                currentEffects.Add(new Effect(duration, effectObject, EFFECT_ON_BALL));
            }
            else
            {
                currentEffects.Add(new Effect(duration, effectObject, EFFECT_ON_PLAYER));
            }
        }
        else
        {
            print("Tried to create particle effect on null object");
        }
    }

    /// <summary>
    /// Rotation is the source's rotation plus -90° on x and a random z from 0 to 359, since Next
    /// excludes its upper bound. A duration of 0 becomes 5, so each particle system stops at 5 s
    /// and the object is destroyed at 8 s.
    /// </summary>
    public void AddEffectAtLocation(Transform sourceTransform, GameObject chosenEffect, float duration, bool useScale = true)
    {
        GameObject effect = Instantiate(chosenEffect);
        effect.transform.position = sourceTransform.position;
        float randomAngle = rnd.Next(0, 360);
        effect.transform.eulerAngles = sourceTransform.eulerAngles + new Vector3(-90, 0, randomAngle);
        if (useScale)
        {
            effect.transform.localScale = sourceTransform.localScale;
        }

        if (duration == 0)
        {
            duration = 5;
        }

        ParticleSystem[] effectSystems = effect.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < effectSystems.Length; i++)
        {
            StartCoroutine(StopParticleSystem(effectSystems[i], duration));
        }

        Destroy(effect, duration + 3);
    }

    /// <summary>
    /// Same timing as AddEffectAtLocation, but with a fixed total x rotation of -145° (-55 plus
    /// -90), a random z spin and a 0.3 scale when useScale is set.
    /// </summary>
    public void AddEffectAtPitchPoint(Vector3 location, GameObject chosenEffect, float duration, bool useScale = true)
    {
        GameObject effect = Instantiate(chosenEffect);
        effect.transform.position = location;
        float randomAngle = rnd.Next(0, 360);
        effect.transform.eulerAngles = new Vector3(-55, 0, 0) + new Vector3(-90, 0, randomAngle);
        if (useScale)
        {
            effect.transform.localScale = new Vector3(0.3f,0.3f,0.3f);
        }

        if (duration == 0)
        {
            duration = 5;
        }

        ParticleSystem[] effectSystems = effect.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < effectSystems.Length; i++)
        {
            StartCoroutine(StopParticleSystem(effectSystems[i], duration));
        }

        Destroy(effect, duration + 3);
    }

    /// <summary>
    /// Here a duration of 0 is not replaced, so the stop coroutine waits zero seconds and the
    /// object is destroyed after 3 seconds.
    /// </summary>
    public void AddEffectToWorld(GameObject chosenEffect, float duration)
    {
        GameObject effectObject = Instantiate(chosenEffect);

        ParticleSystem[] particles = effectObject.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++)
        {
            StartCoroutine(StopParticleSystem(particles[i], duration));
        }

        Destroy(effectObject, duration + 3);
    }

    private IEnumerator StopParticleSystem(ParticleSystem particleSystem, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        particleSystem.Stop();
    }

    /// <summary>
    /// Scales the keeper by factor and sets animator speed to 1/factor, e.g. factor 2 halves the
    /// speed; the coroutine divides the scale back and sets speed to 1 after duration.
    /// </summary>
    public void MakeGoalKeeperBigger(GameObject goalKeeper, float factor, float duration)
    {
        goalKeeper.transform.localScale *= factor;
        goalKeeper.GetComponentInChildren<Animator>().speed = 1/factor;
        StartCoroutine(MakeGoalKeeperSmaller(duration, factor, goalKeeper));
    }

    private IEnumerator MakeGoalKeeperSmaller(float time, float factor, GameObject goalKeeper)
    {
        yield return new WaitForSeconds(time);
        goalKeeper.transform.localScale /= factor;
        goalKeeper.GetComponentInChildren<Animator>().speed = 1;
    }

    /// <summary>
    /// The counter lets shakes overlap, and the Shake flag is cleared only when the last one ends.
    /// For a 2 s shake at t=0 and a 1 s shake at t=0.5, the count drops to 1 at 1.5 s and to 0 at 2
    /// s, when shaking stops.
    /// </summary>
    public void StartCameraShaking(float duration)
    {
        Camera.main.transform.GetComponent<Animator>().SetBool("Shake",true);
        numberOfShakesInProgress++;
        StartCoroutine(StopCameraShaking(duration));
    }

    private IEnumerator StopCameraShaking(float time)
    {
        yield return new WaitForSeconds(time);
        numberOfShakesInProgress--;
        if (numberOfShakesInProgress == 0)
        {
            Camera.main.transform.GetComponent<Animator>().SetBool("Shake", false);
        }
    }

	// Update is called once per frame
	void Update () {
        // After RemoveAt(i), the next element shifts into index i and is not checked until the
        // next frame.
        for (int i = 0; i < currentEffects.Count; i++)
        {
            var effect = currentEffects[i];
            if (effect.time > effect.timePassed)
            {
                effect.timePassed += Time.deltaTime;
            }
            else
            {
                Destroy(effect.effectObject);
                currentEffects.RemoveAt(i);
            }
        }
	}

    /// <summary>
    /// Keeps a single ball effect by removing the existing one first. Unknown IDs fall back to the
    /// power shot prefab, and the effect lasts 20 seconds on the ball object from SeController.
    /// </summary>
    public void AddBallEffect(int effectID)
    {
        RemoveBallEffect();

        GameObject effect;
        switch (effectID)
        {
            case EFFECT_POWER_SHOT: effect = powerShotEffect; break;
            case EFFECT_LONG_SHOT: effect = longShotEffect; break;
            case EFFECT_CANNON_SHOT: effect = cannonShotEffect; break;
            case EFFECT_ROCKET_SHOT: effect = rocketShotEffect; break;
            case EFFECT_ACCURATE_SHOT: effect = accurateShotEffect; break;
            case EFFECT_SUPER_SHOT: effect = superShotEffect; break;
            case EFFECT_LIGHTNING_PASS: effect = lightningPassEffect; break;
            case EFFECT_LONG_PASS: effect = longPassEffect; break;
            case EFFECT_QUICK_PASS: effect = quickPassEffect; break;
            case EFFECT_SUPER_PASS: effect = superPassEffect; break;
            default: effect = powerShotEffect; break;
        }

        AddEffectToGameObject(GameObject.Find("PitchHolder").GetComponent<SeController>().GetBallObject(), effect, 20, true);

    }

    /// <summary>
    /// Stops only the particle system on the effect's root and destroys it after 3 s so emitted
    /// particles can finish. Only the first ball effect found is removed.
    /// </summary>
    public void RemoveBallEffect()
    {
        for (int i = 0; i < currentEffects.Count; i++)
        {
            var effect = currentEffects[i];

            if (effect.type == EFFECT_ON_BALL)
            {
                effect.effectObject.GetComponent<ParticleSystem>().Stop();
                Destroy(effect.effectObject, 3);
                currentEffects.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Unknown IDs fall back to the speed dribble prefab; a duration of 0 becomes 2 seconds through
    /// the Effect constructor.
    /// </summary>
    public void AddPlayerEffect(cPlayer player, int effectID, float duration)
    {

        GameObject effect;
        switch (effectID)
        {
            case EFFECT_SPEED_DRIBBLE: effect = speedDribbleEffect; break;
            case EFFECT_SUPER_DRIBBLE: effect = superDribbleEffect; break;
            case EFFECT_SUPER_PACE: effect = superPaceEffect; break;
            case EFFECT_QUICK_PACE: effect = quickPaceEffect; break;
            case EFFECT_INVINCIBLE: effect = invincibleEffect; break;
            case EFFECT_MINOR_FOUL: effect = minorFoulEffect; break;
            case EFFECT_STRONG_FOUL: effect = strongFoulEffect; break;
            case EFFECT_STRONG_TACKLE: effect = strongTackleEffect; break;
            case EFFECT_SUPER_TACKLE: effect = superTackleEffect; break;
            case EFFECT_RAGE: effect = rageEffect; break;
            case EFFECT_ZAP_CONFIDENCE: effect = zapConfidenceEffect; break;
            case EFFECT_DISTRACTION: effect = distractionEffect; break;
            case EFFECT_CONFUSION: effect = confusionEffect; break;
            case EFFECT_INTIMIDATE: effect = intimidateEffect; break;
            case EFFECT_GREAT_KEEPER: effect = greatKeeperEffect; break;
            case EFFECT_SUPER_KEEPER: effect = superKeeperEffect; break;
            case EFFECT_WONDER_KEEPER: effect = wonderKeeperEffect; break;
            default: effect = speedDribbleEffect; break;
        }

        AddEffectToGameObject(player.currentObject, effect, duration);
    }
}
