/*
 * Keeps a fixed ring of hit-direction indicators under a UI parent and shows one each time the
 * player is hit, aimed from the player camera toward the shot's fire point. Initialize builds the
 * pool and subscribes to hits, and SetPlayerCamera supplies the camera passed to each indicator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DamageDirectionController
{
	public GameObject DamageDirectionParent;
	public GameObject DamageDirectionPrefab;
	
	public int DamageDirectionCount;
	public float CircleRadius;
	
	private Camera _playerCamera;
	
	private readonly Queue<DamageDirectionScript> _damageDirectionQueue = new Queue<DamageDirectionScript>();
	
	public void Initialize()
	{
		for (int i = 0; i < DamageDirectionCount; ++i)
			_damageDirectionQueue.Enqueue(CreateDamageDirectionScript());

		GameEvents.OnHitObject.Subscribe(GameEventFlag.Global, 
			damageInfo =>
			{
				if (damageInfo.VictimGroup == CharacterGroup.Player)
				{
					// Dequeue then re-enqueue rotates the pool, so hits reuse indicators oldest
					// first; with a count of 3, the fourth hit reuses the first indicator.
					DamageDirectionScript ddScript = _damageDirectionQueue.Dequeue();
					_damageDirectionQueue.Enqueue(ddScript);
					ddScript.Show(_playerCamera, damageInfo.FirePoint);
				}
			});
	}
	
	public void SetPlayerCamera(Camera playerCamera)
	{
		_playerCamera = playerCamera;
	}
	
	public void HideAll()
	{
		foreach (var damageDirection in _damageDirectionQueue)
			damageDirection.Hide();
	}
	
	private DamageDirectionScript CreateDamageDirectionScript()
	{
		GameObject gameObject = NGUITools.AddChild(DamageDirectionParent, DamageDirectionPrefab);
		DamageDirectionScript script = gameObject.GetComponent<DamageDirectionScript>();
		script.Initialize(CircleRadius);
		script.Hide();
		return script;
	}
}
