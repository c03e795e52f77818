/*
 * Lets the player choose a wave once. On the first arrival it cancels bonuses, brings time scale
 * to 0, and shows the WaveSelectorObject children and the choose-path marker. Select takes a
 * 1-based wave number, hides them and stores the choice. Update then waits for
 * WaveController.WaitingWaveSelector before passing the 0-based index and restoring time scale to
 * 1.
 */
using Gui;
using Gui.Panels;

public class WayPointAction_WaveSelect : IWayPointAction
{
	private WaveSelectorObject[] m_Selectors;
	private MainCharacterController m_Character;
	private bool m_WaveSelectorUsed = false;
	/// <summary>
	/// -1 means no choice is pending.
	/// </summary>
	private int m_SelectedWave = -1;

	private void Awake()
	{
		this.m_WaveSelectorUsed = false;
		// Selectors start hidden and are shown only by Action.
		this.m_Selectors = this.GetComponentsInChildren<WaveSelectorObject>();
		foreach (WaveSelectorObject wsel in this.m_Selectors)
		{
			wsel.gameObject.SetActive(false);
		}
	}

	public override void Action(BaseCharacterController character)
	{
		if (this.m_WaveSelectorUsed)
		{
			return;
		}

		// The flag is set before the type check, so a character that is not the main character,
		// arriving first, uses up the selector without showing it.
		this.m_WaveSelectorUsed = true;
		this.m_SelectedWave = -1;
		this.m_Character = character as MainCharacterController;

		if (this.m_Character == null)
		{
			return;
		}

		MainController.Instance.BattleController.BonusController.CancelAllBonuses();
		MainController.ChangeTimeScale(0, 0.1f, 0);
		foreach (WaveSelectorObject wsel in this.m_Selectors)
		{
			wsel.gameObject.SetActive(true);
		}

        var mark = GuiController.Instance.GetPanel<ChoosePathPanel>();
        
        mark.MarkVisible(true, false);
	}

	private void Update()
	{
		if (this.m_SelectedWave != -1)
		{
			WaveController wc = MainController.Instance.BattleController.WaveController;
			if (wc.WaitingWaveSelector)
			{
				// Select(2), for example, leads to SetSelectorWave(1).
				int wIndex = this.m_SelectedWave - 1;
				// Resetting the choice makes it apply only once.
				this.m_SelectedWave = -1;
				wc.SetSelectorWave(wIndex);
				MainController.ChangeTimeScale(1, 0.1f, 0);
			}
		}
	}

	public void Select(int waveIndex)
	{
		this.m_SelectedWave = waveIndex;
		foreach (WaveSelectorObject wsel in this.m_Selectors)
		{
			wsel.gameObject.SetActive(false);
		}

		var mark = GuiController.Instance.GetPanel<ChoosePathPanel>();
		mark.MarkVisible(false, false);
	}
}
