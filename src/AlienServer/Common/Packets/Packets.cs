/*
 * Builds request payloads as object-keyed dictionaries. Each Packet subclass fills its entries in
 * its constructor, pairing a UnityParameterCode key with either a sub-operation code or the player
 * id.
 */
using System;
using System.Collections.Generic;

namespace AlienServer.Common.Packets
{
    public abstract class   Packet : Dictionary<object, object>
    {

    }

    public class PlayerLoginPacket : Packet
    {
        public PlayerLoginPacket(Guid playerId)
        {
            Add(UnityParameterCode.SubOperationCode, UnitySubOperationCode.LoginSecurely);
            // The Guid is stored in its default string form, 36 characters with hyphens.
            Add(UnityParameterCode.PlayerId, playerId.ToString());
        }
    }

    public class PlayerRegisterPacket : Packet
    {
        public PlayerRegisterPacket(Guid playerId)
        {
            Add((byte)UnityParameterCode.SubOperationCode, UnitySubOperationCode.PlayerRegister);
            Add((byte)UnityParameterCode.PlayerId, playerId.ToString());
        }
    }
}
