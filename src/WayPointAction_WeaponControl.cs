/// <summary>
/// Turns manual control of a weapon system on or off for the character behind WeaponSource; the
/// Assume path passes FireFov. Nothing happens when the source, its character or a WeaponSystem in
/// that character's hierarchy is missing.
/// </summary>
public class WayPointAction_WeaponControl : IWayPointAction
{
	public IEnemySource WeaponSource;
	public float FireFov;
	public bool Assume = true;

	public override void Action(BaseCharacterController character)
	{
		if (this.WeaponSource == null)
		{
			return;
		}

		BaseCharacterController owner = this.WeaponSource.ExtractEnemyPointer();

		if (owner == null)
		{
			return;
		}

		WeaponSystem wSys = owner.GetComponentInChildren<WeaponSystem>();

		if (wSys == null)
		{
			return;
		}

		if (this.Assume)
		{
			wSys.AssumeManualControl(this.FireFov);
		}
		else
		{
			wSys.ReleaseManualControl();
		}
	}
}
