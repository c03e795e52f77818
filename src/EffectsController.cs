/*
 * Spawns pooled particle effects chosen by DamageType and despawns each one once its lifetime has
 * passed. Initialize rebuilds Particles into an array indexed by enum value, then subscribes to
 * level cleanup, which drops the pool reference and empties the live list. Launch looks up the
 * entry and fetches the main player pool on first use. It then spawns the prefab parented to the
 * owner, enables emission on its particle systems and records a LiveEffect with its expiry time.
 * Update despawns expired effects and compacts the live list.
 */
using UnityEngine;
using ArrayExtension;
using System;
using PathologicalGames;

[Serializable]
public class EffectsController : BaseController 
{
	[Serializable]
	public class EffectNode
	{
		public DamageType EffectType;
		public GameObject Particles;
	}

	public class LiveEffect
	{
		public Transform Host;
		public float TimeToDie;

		public LiveEffect(Transform host, float timeToLive)
		{
			Host = host;
			// TimeToDie is an absolute time: launching with a time of 2 when Time.time is 10
			// expires on the first Update after 12.
			TimeToDie = Time.time + timeToLive;
		}
	}

	public EffectNode[] Particles;

	private LiveEffect[] m_LiveList = new LiveEffect[32];

	private int m_LiveListCount;

	private SpawnPool m_Pool;

	public EffectsController()
	{
	}

	public override void Initialize() 
	{
		FillParticlesArray();

		GameEvents.OnLevelCleanUp.Subscribe(GameEventFlag.Global, (e) => 
		{
			// With m_Pool cleared, Update returns early until the next Launch fetches the pool
			// again.
			m_Pool = null;
			Array.Clear(m_LiveList, 0, m_LiveListCount);
			m_LiveListCount = 0;
		});
	}

	public void Launch(DamageType effectType, Transform owner, float time)
	{
		// Indexing by the enum value relies on FillParticlesArray having sized Particles to the
		// largest value plus one. Values with no configured node hold null and take the error
		// branch.
		var entry = Particles[(int)effectType];

		if (entry == null)
		{
			Debug.LogError("Error: EffectsController> Unknown effect " + effectType.ToString());
			return;
		}

		if(m_Pool == null)
		{
			m_Pool = PoolManager.Pools[PoolName.POOLS[PoolTypes.MainPlayer]];
		}

		Transform instance	= m_Pool.Spawn(entry.Particles.transform, owner.position, Quaternion.identity, owner);
		if (instance)
		{
			GameObject spawned	= instance.gameObject;
			// Toggle partciles emission module.
			EffectParticleSystemHolder systemHolder	= instance.GetComponent<EffectParticleSystemHolder>();
			if (!systemHolder)
			{
				systemHolder = spawned.AddComponent<EffectParticleSystemHolder>();
			}
			foreach (var ps in systemHolder.ParticleComponents)
			{
				var emission	= ps.emission;
				emission.enabled = true;
			}

			m_LiveList[m_LiveListCount] = new LiveEffect(instance, time);
			++m_LiveListCount;
			// Grows as soon as the list is full so the next Launch always has a free slot; 32
			// slots become 54.
			if (m_LiveListCount >= m_LiveList.Length)
				m_LiveList = m_LiveList.Resize((int)(m_LiveList.Length * 1.7f));
		}
	}

	public void Update()
	{
		if (m_Pool == null)
			return;

		// Records whether any entry was removed, so the compaction pass runs only when needed.
		bool f = false;

		for (int i = 0; i < m_LiveListCount; ++i)
		{
			var entry = m_LiveList[i];
			if (Time.time > entry.TimeToDie)
			{
				f = true;
				m_Pool.Despawn(entry.Host, m_Pool.transform);
				m_LiveList[i] = null;
			}
		}

		if (f)
		{
			int count = 0;

			// Moves surviving entries down over the nulls, keeping their order.
			for(int i = 0; i < m_LiveListCount; ++i)
				if (m_LiveList[i] != null)
					m_LiveList[count++] = m_LiveList[i];

			m_LiveListCount = count;
		}
	}

	private void FillParticlesArray()
	{
		EffectNode[] oldList = Particles;
		// Enum values may be sparse, so the array is sized by the largest value rather than by the
		// count: values 0, 1 and 5 give six slots, with slots 2 to 4 left null.
		Array enumValues = Enum.GetValues(typeof(DamageType));
		int maxValue = 0;
		for (int i = 0; i < enumValues.Length; ++i)
			if ((int)enumValues.GetValue(i) > maxValue)
				maxValue = (int)enumValues.GetValue(i);

		Particles = new EffectNode[maxValue + 1];

		for (int i = 0; i < enumValues.Length; ++i)
		{
			int value = (int)enumValues.GetValue(i);
			// Find takes the first node in the inspector list with a matching EffectType; any
			// later duplicates are ignored.
			Particles[value] = oldList.Find((n) => (int)n.EffectType == value);
		}
	}
}
