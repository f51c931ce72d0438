// Stand-in for Unity's animation and particle types: the host engine is not on this machine; only what the game calls.
// Nothing animates or emits: they hold the values set on them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;

		public void SetBool(string name, bool value) { bools[name] = value; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public void SetInteger(string name, int value) { ints[name] = value; }
		public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }
		/// <summary>No state machine runs here, so a trigger stays set (GetBool reads it).</summary>
		public void SetTrigger(string name) { bools[name] = true; }

		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
		public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
		public float GetLayerWeight(int layerIndex) { float v; return layerWeights.TryGetValue(layerIndex, out v) ? v : 0f; }
	}

	public class ParticleSystem : Component
	{
		bool playing;
		MinMaxCurve emissionRate;

		public Color startColor { get; set; } = Color.white;
		public float duration { get; set; } = 5f;
		public int maxParticles { get; set; } = 1000;
		public EmissionModule emission { get { return new EmissionModule(this); } }

		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		/// <summary>True between Play and Stop (no particles ever live here).</summary>
		public bool IsAlive() { return playing; }
		/// <summary>No particles are emitted here: always 0.</summary>
		public int GetParticles(Particle[] particles) { return 0; }
		public void SetParticles(Particle[] particles, int size) { }

		/// <summary>A view on its system's emission settings, as in Unity: setting through a copy sets the system.</summary>
		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public MinMaxCurve rate { get { return system.emissionRate; } set { system.emissionRate = value; } }
		}

		public struct MinMaxCurve
		{
			public float constantMax { get; set; }
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
		}
	}
}
