/*
 * Kinds of target an Ack can address, such as player or mercenary.
 */
namespace AckSystem
{
	public enum AckTargetEnum
	{
		Player,
		ContextEnemy,
		CustomTarget,
		Object,
		Mercenary
	}
}
