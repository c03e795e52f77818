/*
 * Applies currency updates to the player's pocket, then signals that funds changed.
 */
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.MasterServer;
using DummySwimmer;

namespace NetClient.Handlers
{
	class TownFundsUpdateHandler : BaseNetPacketHandler
	{
		public override int OpCode
		{
			get
			{
				return 124;
			}
		}

		public override void Handle(NetworkClient network, BasePacketType data)
		{
			var packet = (NSFundsUpdate)data;

			Int[] pocket = MainController.GameStates.Player.Funds.Pocket;
			// Set replaces a currency's value and Delta adds to it: from 10, Set 5 gives 5 and
			// Delta 5 gives 15. Other operations are ignored, and the currency type is cast to an
			// index into the pocket.
			foreach (var element in packet.Currency.List)
			{
				switch(element.Operation)
				{
					case NetClient.SharedTypes.CurrencyUpdateElement.OpType.Set:
						pocket[(int)element.CurrencyType].Val = element.Count;
						break;
					case NetClient.SharedTypes.CurrencyUpdateElement.OpType.Delta:
						pocket[(int)element.CurrencyType].Val += element.Count;
						break;
				}
			}
			
			GameEvents.PlayerFundsChanged();
		}
	}
}
