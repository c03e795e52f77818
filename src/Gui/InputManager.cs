/*
 * Turns touch drags into camera movement and a held fire control into fire calls during battle.
 * Initialize caches the HUD controller, battle controller and action panel, and must run before
 * Update or OnGUI, which use them. OnGUI follows one finger at a time through m_ActiveFingerId,
 * where -1 means none, and m_DragPos, its last position; each move is scaled by GetAxisDelta and
 * passed to DragCamera. Drag_INTERNAL lets UI drag events claim or release the same finger state.
 * Firing is blocked from level clean-up until the next level finishes loading.
 */
using UnityEngine;

namespace Gui
{
	[System.Serializable]
	public class InputManager
	{
		public float MouseXSpeed;
		public float MouseYSpeed;
		/// <summary>
		/// Touch speeds are passed to GetAxisDelta and then multiplied by the user's sensitivity
		/// setting.
		/// </summary>
		public float TouchXSpeed;
		public float TouchYSpeed;

		/// <summary>
		/// This is runtime-only state and is kept out of serialization; the level events set it and
		/// Update reads it.
		/// </summary>
		[System.NonSerialized]
		public bool FireInputBlocked = false;

		/// <summary>
		/// This holds the last seen position of the tracked finger, so each move event produces
		/// only the change since the previous event.
		/// </summary>
		Vector2	m_DragPos;
		int		m_ActiveFingerId;

		HudController		m_HudController;
		BattleController	m_BattleController;
		Panels.BattleActionPanel m_ActionPanel;


		public void Initialize()
		{
			var hudPanel = GuiController.Instance.GetPanel<Gui.Panels.HudPanel>();
			m_HudController   = hudPanel.HudController;

			m_BattleController = MainController.Instance.BattleController;
			m_ActionPanel  = GuiController.Instance.GetPanel<Gui.Panels.BattleActionPanel>();

			// Firing is blocked during clean-up; it is unblocked, and the tracked finger cleared,
			// only when the next load completes.
			GameEvents.OnLevelCleanUp.Subscribe(GameEventFlag.Global, e => FireInputBlocked = true);
			GameEvents.OnLevelLoadComplete.Subscribe(GameEventFlag.Global, e =>
			{
				FireInputBlocked  = false;
				m_ActiveFingerId = -1;
			});
		}


		public void Update()
		{
			// Fire is called on every frame that FireInput holds, so any rate limiting is left to
			// Fire.
			if (m_ActionPanel.FireInput && FireInputBlocked == false)
			{
				m_BattleController.Fire();
			}
		}

		public void OnGUI()
		{
			if (Input.touchSupported)
			{
				for (int i = 0; i < Input.touchCount; i++)
				{
					var inputTouch = Input.GetTouch(i);
					var inputTouchPosition = inputTouch.position;

					switch (inputTouch.phase)
					{
						case TouchPhase.Began:
							// A new touch takes over if no finger is tracked, or if it lands
							// outside the slave zone while the tracked finger's last position is
							// inside it. Touches that hit a UI element are never tracked.
							if ((m_ActiveFingerId == -1)
							|| (!IsPosInSlaveZone(inputTouchPosition) && IsPosInSlaveZone(m_DragPos)))
							{
								if (!UICamera.Raycast(inputTouchPosition))
								{
									m_DragPos		 = inputTouchPosition;
									m_ActiveFingerId = inputTouch.fingerId;
								}
							}
							break;
						case TouchPhase.Ended:
						case TouchPhase.Canceled:
							// Only the tracked finger's release frees the slot; other fingers
							// ending change nothing.
							if (inputTouch.fingerId == m_ActiveFingerId) m_ActiveFingerId = -1;
							break;
						// For Moved and Stationary: last (100,200), now (110,195) gives delta
						// (10,-5).
						default:
							if (inputTouch.fingerId == m_ActiveFingerId)
							{
								var delta  = inputTouchPosition - m_DragPos;
								m_DragPos = inputTouchPosition;

								var deltaAxis = GetAxisDelta(delta, TouchXSpeed, TouchYSpeed);
								m_BattleController.DragCamera(deltaAxis.x, deltaAxis.y);
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// The zone is the right half, the left 3% strip or the top 3% strip (Unity's y grows
		/// upward). At 1920x1080 that means x&gt;960, x&lt;57.6 or y&gt;1047.6.
		/// </summary>
		bool IsPosInSlaveZone(Vector2 pos)
		{
			double stickW = Screen.width  * 0.03;
			double stickH = Screen.height * 0.03;
			return pos.x > Screen.width / 2 || pos.x < stickW || pos.y > Screen.height - stickH;
		}

		/// <summary>
		/// Horizontal movement becomes the returned x and vertical the y; only y is inverted. Delta
		/// (10,-5), speeds 0.2, sensitivity 1, no invert gives (2,-1).
		/// </summary>
		Vector2 GetAxisDelta(Vector2 delta, float sensvityX, float sensvityY)
		{
			var state = MainController.GameStates;
			int invert = state.Settings.InvertAxis ? -1 : 1;
			float y = delta.x * sensvityX * state.Settings.SensvityValue;
			float x = delta.y * sensvityY * state.Settings.SensvityValue * invert;

			return new Vector2(y, x);
		}

		/// <summary>
		/// When a finger is tracked, it is released only if this event is its own drag ending. When
		/// none is tracked, a starting drag claims UICamera's current touch. A drag starting while
		/// another finger is tracked is ignored.
		/// </summary>
		public void Drag_INTERNAL(bool isDrag)
		{
			if (m_ActiveFingerId != -1)
			{
				if (m_ActiveFingerId == UICamera.currentTouchID && !isDrag)
				{
					m_ActiveFingerId = -1;
				}
			}
			else
			{
				if (isDrag)
				{
					m_ActiveFingerId = UICamera.currentTouchID;
					m_DragPos = UICamera.currentTouch.pos;
				}
			}
		}
	}
}
