/*
 * Spawns particle effect prefabs by type from a single instance that persists across scenes.
 * ParticleList maps each ParticleType to a prefab through matching positions in two parallel
 * lists. Each MakeParticles overload looks up that prefab, instantiates it at a pose taken from a
 * transform, an offset or explicit values, and can schedule its destruction. Callers reach the
 * manager through GetInstance.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ParticleList
{
	[SerializeField] public List<ParticleType> particleList;
	[SerializeField] public List<GameObject> prefabList;

	/// <summary>
	/// Linear search over the types. A type not in particleList falls back to index 0 and returns
	/// the first prefab. Both lists must share order and length.
	/// </summary>
	public GameObject GetPrefab(ParticleType type)
	{
		int index = 0;

		for(int i = 0; i < particleList.Count; i++)
		{
			if(particleList[i] == type)
			{
				index = i;
				break;
			}
		}
		return prefabList[index];
	}
}

public class ParticleSystemManager : MonoBehaviour
{
	private static ParticleSystemManager instance = null;
	[SerializeField] private ParticleList particleList;

	/// <summary>
	/// The first instance is kept and survives scene loads, and any later copy destroys its
	/// GameObject.
	/// </summary>
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else if (instance != this)
		{
			Destroy(this.gameObject);
		}
		DontDestroyOnLoad(this.gameObject);
	}

	public ParticleSystem MakeParticles(ParticleType type, Transform spawnPoint, float time = 0.0f)
	{
		// ParticleType.none spawns nothing and returns null.
		if (type == ParticleType.none)
		{
			return null;
		}
		GameObject par = Instantiate(particleList.GetPrefab(type), spawnPoint.position, spawnPoint.rotation);

		// A time of 0 leaves the effect alive; a time of 2.0 destroys it two seconds after
		// spawning.
		if(time != 0.0f)
		{
			Destroy(par.gameObject, time);
		}
		// Returns the ParticleSystem on the spawned root object, or null if it has none.
		return par ? par.GetComponent<ParticleSystem>() : null;
	}
	public ParticleSystem MakeParticles(ParticleType type, Transform spawnPoint, Vector3 offset, float time = 0.0f)
	{
		if (type == ParticleType.none)
		{
			return null;
		}
		// The offset is added in world space and is not rotated by spawnPoint.
		GameObject par = Instantiate(particleList.GetPrefab(type), spawnPoint.position + offset, spawnPoint.rotation);

		if (time != 0.0f)
		{
			Destroy(par.gameObject, time);
		}
		return par ? par.GetComponent<ParticleSystem>() : null;
	}

	public ParticleSystem MakeParticles(ParticleType type, Vector3 position, Quaternion rotation, float time = 0.0f)
	{
		if (type == ParticleType.none)
		{
			return null;
		}
		GameObject par = Instantiate(particleList.GetPrefab(type), position, rotation);
		
		if (time != 0.0f)
		{
			Destroy(par.gameObject, time);
		}
		return par ? par.GetComponent<ParticleSystem>() : null;
	}

	public ParticleSystem MakeParticles(ParticleType type, Transform spawnPoint, Vector3 offset, Quaternion rotation, float time = 0.0f)
	{
		if (type == ParticleType.none)
		{
			return null;
		}
		GameObject par = Instantiate(particleList.GetPrefab(type), spawnPoint.position + offset, rotation);
		
		if (time != 0.0f)
		{
			Destroy(par.gameObject, time);
		}
		return par ? par.GetComponent<ParticleSystem>() : null;
	}

	public ParticleSystem MakeParticles(ParticleType type, Transform spawnPoint, Quaternion rotation, float time = 0.0f)
	{
		if (type == ParticleType.none)
		{
			return null;
		}
		GameObject par = Instantiate(particleList.GetPrefab(type), spawnPoint.position, rotation);

		if (time != 0.0f)
		{
			Destroy(par.gameObject, time);
		}
		return par ? par.GetComponent<ParticleSystem>() : null;
	}

	public static ParticleSystemManager GetInstance()
	{
		return instance;
	}

	public void SetCustomSimulationSpace(ParticleSystem particles, Transform t)
	{
		// main is a struct wrapper whose setters write through to the system, so changing this
		// local copy changes the particles.
		var module = particles.main;
		module.simulationSpace = ParticleSystemSimulationSpace.Custom;
		module.customSimulationSpace = t;
	}

	public void SetEmissionRate(ParticleSystem system, ParticleSystem.MinMaxCurve rate)
	{
		var emission = system.emission;

		emission.rateOverTime = rate;
	}
}
