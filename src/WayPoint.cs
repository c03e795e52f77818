/*
 * A route node in the scene that stores its outgoing links as parallel arrays: target, link type,
 * traversal animation and environment animation. It also groups the targets by link type in
 * m_TypedLinks. Awake lines the arrays up with TraverseLinks and, in play mode, builds that
 * grouping through RebuildTypedLinks. Links, GetNext, HaveTraverseFor and DoPhysicCast all read
 * the grouping, so it must be built before they run. GetNext and TryToGetNext pick an AI's next
 * point by free slots, cover type and BlockForAutoPath. Spliiter_CanIWalk and Splitter_Release
 * gate passage through a point, and UnlinkAll and FindLeavesAndAttach edit links while keeping the
 * parallel arrays aligned.
 */
using System;
using ArrayExtension;
using UnityEngine;

public class WayPoint : MonoBehaviour
{
	#region serializable fields

	/// <summary>
	/// Rewritten at runtime by WayPointAction_SlideMoveCoverStates on the character's current
	/// StayPoint.
	/// </summary>
	public bool IsOnlyStand;

	public float StopZone = 0.1f;

	/// <summary>
	/// IsFreeForAuto compares this against NoCover to match a link to the character's cover roll.
	/// </summary>
	public CoverType CoverType = CoverType.CoverCenter;

	/// <summary>
	/// Выколить из пути в автоматическом патруле
	/// </summary>
	public bool BlockForAutoPath;

	public bool IsSplitter;

	/// <summary>
	/// When set, Spliiter_CanIWalk uses a time cooldown instead of the GreenLight token, and
	/// DoPhysicCast runs on points that back-link to this one.
	/// </summary>
	public bool IsSplitWarper;

	/// <summary>
	/// Seconds between allowed passes of a warper; a pass at Time.time 10 with 0.3 allows the next
	/// one only after 10.3.
	/// </summary>
	public float WarpCooldown = 0.3f;

	/// <summary>
	/// Типы ссылок
	/// </summary>
	public TraverseLinkType[] TraverseType;

	/// <summary>
	/// Перемещение по ссылкам
	/// </summary>
	public TraverseAnimation[] TraverseAnims;

	/// <summary>
	/// Ссылки на другие точки маршрута
	/// </summary>
	public WayPoint[] TraverseLinks;

	/// <summary>
	/// Анимации объектов окружения для перемещений по ссылкам
	/// </summary>
	public ObjAnimationHolder[] TraverseEnvironmentAnims;

	#endregion

	#region fields & properties

	/// <summary>
	/// The sphere centre is lifted by radius plus bias, 0.9 units, so the sphere spans from 0.1 to
	/// 1.7 units above the point.
	/// </summary>
	private const float CAST_SPHERE_RADIUS = 0.8f;

	private const float CAST_SPHERE_BIAS = 0.1f;

	/// <summary>
	/// Single-pass token for non-warper points: Awake sets it, Spliiter_CanIWalk clears it on a
	/// granted pass, and Splitter_Release restores it.
	/// </summary>
	public bool GreenLight { get; private set; }  

	/// <summary>
	/// Collected in Awake from this object and its children; LaunchActions runs them in that order.
	/// </summary>
	[NonSerialized]
	public IWayPointAction[] Actions;

	[NonSerialized]
	public bool IsDynamic;

	/// <summary>
	/// Not set here; IsFreeForAuto only accepts links whose count is above zero.
	/// </summary>
	[NonSerialized]
	public int SlotsCount;

	public int PathMarker = -1;

	/// <summary>
	/// Link count at the last rebuild; starting at -1 means the first RebuildTypedLinks call always
	/// builds.
	/// </summary>
	private int m_LastRebuildCount = -1;
	private Transform m_Transform;
	/// <summary>
	/// Indexed by the integer value of TraverseLinkType; each inner array holds the targets of that
	/// type in TraverseLinks order.
	/// </summary>
	private WayPoint[][] m_TypedLinks;
	private float m_NextWarp;

	/// <summary>
	/// Hides Component.transform and caches base.transform on first read, so reads through a
	/// WayPoint reference reuse the cached value.
	/// </summary>
	public Transform transform
	{
		get { return m_Transform == null ? (m_Transform = base.transform) : m_Transform; }
	}

	public Vector3 Position
	{
		get
		{
			return this.transform.position;
		}
	}

	#endregion


	private void Awake()
	{
		this.GreenLight = true;
		this.m_NextWarp = 0;
		this.Actions = this.GetComponentsInChildren<IWayPointAction>();

		// GetTraverseAnimation and the other lookups read TraverseAnims[i] and its siblings for
		// each index of TraverseLinks, so these arrays are synced to its length first.
		this.TraverseType = this.TraverseType.SyncLength(this.TraverseLinks);
		this.TraverseAnims = this.TraverseAnims.SyncLength(this.TraverseLinks);
		this.TraverseEnvironmentAnims = this.TraverseEnvironmentAnims.SyncLength(this.TraverseLinks);

		// Если запускаем, то необходимо перестроить типизированные ссылки

		if (Application.isPlaying)
		{
			// In edit mode m_TypedLinks stays unbuilt here, and Links cannot be used until
			// RebuildTypedLinks has run.
			this.RebuildTypedLinks();
		}
	}

	/// <summary>
	/// Filled by DoPhysicCast and left unchanged when no cast is needed.
	/// </summary>
	public UnityEngine.Collider[] PhysicBlackList;

	/// <summary>
	/// The cast runs only when this object has a SpawnSequence or some back-linked point is a split
	/// warper, so it relies on m_TypedLinks already being built.
	/// </summary>
	public void DoPhysicCast()
	{
		bool needPhysicCast = this.GetComponent<SpawnSequence>() != null;
		this.Links(TraverseLinkType.BackLink).ForEach(w =>
			{
				if (w.IsSplitWarper)
				{
					needPhysicCast = true;
				}
			});

		if (needPhysicCast)
		{
			// Keeps only solid colliders: triggers and anything carrying a HitBox are dropped from
			// the overlap result.
			this.PhysicBlackList = Physics.OverlapSphere(this.transform.position + (CAST_SPHERE_RADIUS + CAST_SPHERE_BIAS) * Vector3.up, WayPoint.CAST_SPHERE_RADIUS)
							.Filter(col =>
							{
								if (col.isTrigger)
								{
									return false;
								}

								if (col.GetComponent<HitBox>() != null)
								{
									return false;
								}

								return true;
							});
		}
	}

	public void LaunchActions(BaseCharacterController character)
	{
		this.Actions.ForEach(x => x.Action(character));
	}

	/// <summary>
	/// Пересобать типизованные ссылки на соседние точки маршрута
	/// </summary>
	public void RebuildTypedLinks(bool forceRebuild = false)
	{
		int count = this.TraverseLinks.GetLength();

		this.TraverseType = this.TraverseType.SyncLength(this.TraverseLinks);
		this.TraverseAnims = this.TraverseAnims.SyncLength(this.TraverseLinks);
		this.TraverseEnvironmentAnims = this.TraverseEnvironmentAnims.SyncLength(this.TraverseLinks);

		if (!forceRebuild && count == this.m_LastRebuildCount)
		{
			return;
		}
		this.m_LastRebuildCount = count;

		var typeValues = Enum.GetValues(typeof(TraverseLinkType));

		if (typeValues.Length <= 0)
		{
			return;
		}

		// Counters are indexed by each type's integer value; enum values 0 to 4, for example, give
		// five counters.
		int maxType = WayPoint.GetMaxType(typeValues);

		int[] typesCounter = new int[maxType + 1];
		if (count > 0)
		{
			// For each enum value, counts how many TraverseType entries equal it.
			for (int i = 0; i < typeValues.Length; i++)
			{
				TraverseLinkType type = (TraverseLinkType)typeValues.GetValue(i);

				for (int j = 0; j < this.TraverseType.Length; j++)
				{
					if (type == this.TraverseType[j])
					{
						typesCounter[(int)type]++;
					}
				}
			}
		}

		this.m_TypedLinks = new WayPoint[typesCounter.Length][];
		for (int i = 0; i < typesCounter.Length; i++)
		{
			this.m_TypedLinks[i] = new WayPoint[typesCounter[i]];
		}

		if (this.TraverseLinks.GetLength() > 0)
		{
			for (int i = 0; i < this.TraverseType.Length; i++)
			{
				// ReplaceFirst puts each link into the first empty slot of its type's array, so
				// each inner array keeps the order of TraverseLinks.
				this.m_TypedLinks[(int)this.TraverseType[i]].ReplaceFirst(null, this.TraverseLinks[i]);
			}
		}
	}

	/// <summary>
	/// Получить тип анимации для перемещения к точке dest
	/// </summary>
	public TraverseAnimation GetTraverseAnimation(WayPoint dest)
	{
		if (this.TraverseLinks.GetLength() == 0)
		{
			return TraverseAnimation.None;
		}

		for (int i = 0; i < this.TraverseLinks.Length; i++)
		{
			if (this.TraverseLinks[i] != dest)
			{
				continue;
			}

			return this.TraverseAnims[i];
		}

		return TraverseAnimation.None;
	}

	/// <summary>
	/// Получить типы анимаций объектов для перемещения к точке dest
	/// </summary>
	public ObjAnimationHolder GetTraverseEnvAnimsHolder(WayPoint dest)
	{
		if (this.TraverseLinks.GetLength() == 0)
		{
			return null;
		}

		for (int i = 0; i < this.TraverseLinks.Length; i++)
		{
			if (this.TraverseLinks[i] != dest)
			{
				continue;
			}

			return this.TraverseEnvironmentAnims[i];
		}

		return null;
	}

	/// <summary>
	/// Типизованные ссылки на точки маршрута
	/// </summary>
	public WayPoint[] Links(TraverseLinkType type)
	{
		return this.m_TypedLinks[(int)type];
	}

	/// <summary>
	/// Removes this point from the links of every WayPoint that FindObjectsOfType returns. Their
	/// typed links are not rebuilt here, but their link count changes, so their next plain
	/// RebuildTypedLinks call rebuilds.
	/// </summary>
	public void UnlinkAll()
	{
		WayPoint[] waypoints = GameObject.FindObjectsOfType<WayPoint>();

		if (!waypoints.IsNonEmpty())
		{
			return;
		}
		foreach (WayPoint waypoint in waypoints)
		{

			if (!waypoint.TraverseLinks.IsNonEmpty())
			{
				continue;
			}

			// The type, animation and environment entries of the removed links go with them.
			WayPoint[] links = waypoint.TraverseLinks;
			waypoint.TraverseType = waypoint.TraverseType.Filter((x, i) => links[i] != this);
			waypoint.TraverseAnims = waypoint.TraverseAnims.Filter((x, i) => links[i] != this);
			waypoint.TraverseEnvironmentAnims = waypoint.TraverseEnvironmentAnims.Filter((x, i) => links[i] != this);
			// links still holds the old array, so TraverseLinks is replaced last to keep the
			// filters' indices pointing at the entries they test.
			waypoint.TraverseLinks = waypoint.TraverseLinks.RemoveAllS(this);
		}
	}

	/// <summary>
	/// Walks down Link-typed children recursively and, at each point with none, appends every point
	/// of list with the given type; animations in the new slots keep their default value. The
	/// visited point's typed links are not rebuilt, so RebuildTypedLinks must run afterwards for
	/// Links to see the new entries.
	/// </summary>
	public void FindLeavesAndAttach(WayPoint[] list, TraverseLinkType type)
	{
		if (list.GetLength() == 0)
		{
			return;
		}
		WayPoint[] childrens = this.Links(TraverseLinkType.Link);

		if (childrens.GetLength() == 0)
		{
			// Two existing links and a list of three give five slots, and the new entries fill
			// indices 2 to 4.
			int oldCount = this.TraverseLinks.GetLength();
			int numAdd = list.Length;
			int newSize = oldCount + numAdd;
			this.TraverseLinks = this.TraverseLinks.Resize(newSize);
			this.TraverseAnims = this.TraverseAnims.SyncLength(this.TraverseLinks);
			this.TraverseType = this.TraverseType.SyncLength(this.TraverseLinks);
			this.TraverseEnvironmentAnims = this.TraverseEnvironmentAnims.SyncLength(this.TraverseLinks);
			for (int i = 0; i < list.Length; i++)
			{
				this.TraverseLinks[oldCount + i] = list[i];
				this.TraverseType[oldCount + i] = type;
			}
		}
		else
		{
			for (int i = 0; i < childrens.Length; i++)
			{
				childrens[i].FindLeavesAndAttach(list, type);
			}
		}
	}

	/// <summary>
	/// Проверка, возможно ли перемещение в точку дальше по указанному типу перемещений
	/// Если TraverseType == ChangeCover, то проверяется так же возможность пехожденя к соответвующей точки,
	/// из которой попадают в данную точку
	/// </summary>
	public bool HaveTraverseFor(TraverseLinkType type)
	{
		bool contains = false;
		switch (type)
		{
			case TraverseLinkType.ChangeCover:
			case TraverseLinkType.Attack:
				if (this.TraverseType.Exists(x => x == type))
				{
					return true;
				}
				this.Links(TraverseLinkType.BackLink).ForEach(backLink =>
					{
						if (backLink.TraverseType.Exists(x => x == type))
						{
							contains = true;
						}
					});
				return contains;

			case TraverseLinkType.Fallback:
				if (this.TraverseType.Exists(x => x == TraverseLinkType.Fallback || x == TraverseLinkType.ChangeCover))
				{
					return true;
				}
				this.Links(TraverseLinkType.BackLink).ForEach(backLink =>
					{
						if (backLink.TraverseType.Exists(x => x == TraverseLinkType.Fallback || x == TraverseLinkType.ChangeCover))
						{
							contains = true;
						}
					});
				return contains;
		}
		return contains;
	}

	/// <summary>
	/// возращает следующую точку маршрута, куда направиться NPC
	/// </summary>
	public WayPoint GetNext(WayPoint CameFrom, AICharacterController character)
	{
		bool CoverNeed = character == null ? true : character.RuntimeStates.RollCoverChance();

		WayPoint[] Links = this.Links(TraverseLinkType.Link);

		if (Links.IsEmpty())
		{
			if (character != null && character.RuntimeStates.IsDeployed)
			{
				WayPoint[] Undocks = this.Links(TraverseLinkType.PossibleUndock);

				WayPoint result = null;

				if (Undocks.IsNonEmpty())
				{
					float minDist = float.MaxValue;
					for (int i = 0; i < Undocks.Length; i++)
					{
						// Squared distance keeps the same ordering as true distance without a
						// square root.
						float dist = (Undocks[i].Position - this.Position).sqrMagnitude;
						if (dist < minDist)
						{
							minDist = dist;
							result = Undocks[i];
						}
					}
				}

				return result;
		}
			return null;
		}

		// Tries free links matching the cover preference first, then links with the opposite
		// preference.
		WayPoint nextPoint = this.TryToGetNext(CameFrom, this.IsFreeForAuto, CoverNeed);

		if (nextPoint != null)
		{
			return nextPoint;
		}

		nextPoint = this.TryToGetNext(CameFrom, this.IsFreeForAuto, !CoverNeed);

		if (nextPoint != null)
		{
			return nextPoint;
		}

		// Last resort: a random Link that may be CameFrom, blocked or have no free slots.
		return Links[UnityEngine.Random.Range(0, Links.Length)];
	}

	/// <summary>
	/// Returns a random link of the requested type; Fallback falls back to ChangeCover links, and
	/// other types return null.
	/// </summary>
	public WayPoint GetNextCover(TraverseLinkType type)
	{
		if (this.TraverseLinks.IsEmpty())
		{
			return null;
		}

		switch (type)
		{
			case TraverseLinkType.ChangeCover:
			case TraverseLinkType.Attack:
				// Filters by index into TraverseType, which relies on that array being aligned
				// with TraverseLinks.
				WayPoint[] points = this.TraverseLinks.Filter((x, i) => TraverseType[i] == type);
				return points.IsEmpty() ? null : points[UnityEngine.Random.Range(0, points.Length)];

			case TraverseLinkType.Fallback:
				WayPoint[] fallbackLinks = this.TraverseLinks.Filter((x, i) => TraverseType[i] == type);
				
				if (fallbackLinks.IsNonEmpty())
				{
					return fallbackLinks[UnityEngine.Random.Range(0, fallbackLinks.Length)];
				}
				

				fallbackLinks = this.TraverseLinks.Filter((x, i) => TraverseType[i] == TraverseLinkType.ChangeCover);

				if (fallbackLinks.IsNonEmpty())
				{
					return fallbackLinks[UnityEngine.Random.Range(0, fallbackLinks.Length)];
				}

				break;
		}

		return null;
	}

	/// <summary>
	/// First checks that at some link qualifies, then makes up to 10 random draws, then takes the
	/// first qualifying link in array order. It therefore returns null only when no link other than
	/// CameFrom passes Predicate. With 4 links and one qualifying, each draw hits it with a chance
	/// of 1 in 4.
	/// </summary>
	private WayPoint TryToGetNext(WayPoint CameFrom, WayPointPredicate Predicate, bool CoverNeed)
	{
		WayPoint[] Links = this.Links(TraverseLinkType.Link);

		if (Links.IsEmpty())
		{
			return null;
		}

		bool found = false;
		// Check freeLinks Array
		for (int i = 0; i < Links.Length; i++)
		{
			WayPoint link = Links[i];
			if (link != CameFrom && Predicate(link, CoverNeed))
			{
				found = true;
				break;
			}
		}

		if (found)
		{
			for (int i = 0; i < 10; i++)
			{
				int n = UnityEngine.Random.Range(0, Links.Length);
				if (Links[n] != CameFrom && Predicate(Links[n], CoverNeed))
				{
					return Links[n];
				}
			}

			foreach (var link in Links)
			{
				if (link == CameFrom)
				{
					continue;
				}

				if (!Predicate(link, CoverNeed))
				{
					continue;
				}

				return link;
			}
		}
		return null;
	}

	private delegate bool WayPointPredicate(WayPoint link, bool CoverNeed);

	/// <summary>
	/// With CoverNeed set, the link must have any cover type but NoCover; without it, exactly
	/// NoCover. In both cases the link must also be unblocked and have slots.
	/// </summary>
	private bool IsFreeForAuto(WayPoint link, bool CoverNeed)
	{
		return !link.BlockForAutoPath && link.SlotsCount > 0 && (CoverNeed ? link.CoverType != CoverType.NoCover : link.CoverType == CoverType.NoCover);
	}

	/// <summary>
	/// A warper grants one pass per WarpCooldown seconds to anyone. Any other point grants one pass
	/// and stays closed until Splitter_Release.
	/// </summary>
	public bool Spliiter_CanIWalk()
	{
		if (IsSplitWarper)
		{
			if (Time.time > m_NextWarp)
			{
				m_NextWarp = Time.time + WarpCooldown;
				return true;
			}
			else
			{
				return false;
			}
		}

		if (GreenLight)
		{
			GreenLight = false;
			return true;
		}
		return false;
	}

	public void Splitter_Release()
	{
		this.GreenLight = true;
	}

	/// <summary>
	/// Starting from 0 means the result is never below 0.
	/// </summary>
	private static int GetMaxType(Array typeValues)
	{
		int maxType = 0;

		for (int i = 0; i < typeValues.Length; i++)
		{
			if ((int)typeValues.GetValue(i) > maxType)
			{
				maxType = (int)typeValues.GetValue(i);
			}
		}

		return maxType;
	}
}
