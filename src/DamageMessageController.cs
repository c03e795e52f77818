/*
 * Shows floating damage numbers over enemies and civilians hit in front of the player camera,
 * drawing from a fixed pool of message widgets created under a UI parent. Initialize builds the
 * pool and subscribes to hit events. SetPlayerCamera must run before any qualifying hit arrives,
 * because the handler reads the cached camera transform. Each hit takes the oldest widget and
 * moves it to the back of the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DamageMessageController
{
	public GameObject DamageMessageParent;
	public GameObject DamageMessagePrefab;
	
	public int DamageMessageCount;
	public BezierCurve BezierCurve;
	
	public Vector2 OffsetX;
	public Vector2 OffsetY;
	public float LifeTime;
	
	private Camera _playerCamera;
	private Transform _playerCameraTransform;
	
	private readonly Queue<DamageMessageScript> _damageMessageQueue = new Queue<DamageMessageScript>();
	
	public void Initialize()
	{
		for (int i = 0; i < DamageMessageCount; ++i)
			_damageMessageQueue.Enqueue(CreateDamageMessageScript());

		GameEvents.OnHitObject.Subscribe(GameEventFlag.Global, 
			damageInfo =>
			{
				if (CharacterManager.Player != null && CharacterManager.Player.CameraController.IsOverrided)
					return;

				if (damageInfo.Damage == 0)
					return;

				// A dot product of zero or less means the hit point lies on or behind the camera's
				// forward plane, so no number is shown.
				if (Vector3.Dot(_playerCameraTransform.forward, damageInfo.HitPoint - _playerCameraTransform.position) <= 0.0f)
					return;

				if (damageInfo.VictimGroup == CharacterGroup.Enemy || 
					damageInfo.VictimGroup == CharacterGroup.Civil)
				{
					DamageMessageScript dmScript = _damageMessageQueue.Dequeue();
					_damageMessageQueue.Enqueue(dmScript);
					// Projects the world hit point into player-camera viewport coordinates, then
					// back out through the UI camera so the widget sits over the hit on screen.
					Vector3 pos = UICamera.currentCamera.ViewportToWorldPoint(_playerCamera.WorldToViewportPoint(damageInfo.HitPoint));
					pos.z = 0.0f;
					int val = damageInfo.Damage;
					Color color = Color.white;
					if (damageInfo.BodyPart == BodyPart.HEAD)
					{
						color = Color.red;
					}

					// Negative damage is shown green as a positive number, so -25 shows 25 and
					// overrides head-shot red.
					if (val < 0)
					{
						color = Color.green;
						val *= -1;
					}

					// The third argument is a random sign, either 1 or -1, and the offsets are
					// drawn between each vector's x and y.
					dmScript.Show(val, pos, UnityEngine.Random.Range(-1.0f, 1.0f) > 0.0f ? 1 : -1, 
						color, UnityEngine.Random.Range(OffsetX.x, OffsetX.y), UnityEngine.Random.Range(OffsetY.x, OffsetY.y));
				}
			});
	}
	
	public void SetPlayerCamera(Camera playerCamera)
	{
		_playerCamera = playerCamera;
		_playerCameraTransform = _playerCamera.transform;
	}
	
	public void HideAll()
	{
		foreach (var damageMessage in _damageMessageQueue)
			damageMessage.Hide();
	}
	
	private DamageMessageScript CreateDamageMessageScript()
	{
		GameObject gameObject = NGUITools.AddChild(DamageMessageParent, DamageMessagePrefab);
		DamageMessageScript script = gameObject.GetComponent<DamageMessageScript>();
		script.Initialize(LifeTime, BezierCurve);
		script.Hide();
		return script;
	}
}
