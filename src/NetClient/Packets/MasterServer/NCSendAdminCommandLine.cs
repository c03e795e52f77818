/*
 * Packet carrying one admin command line as text. Serialize encodes the string as UTF-8 and writes
 * it with WriteBytes. Deserialize reads those bytes back with ReadBytes and decodes them as UTF-8.
 */
namespace NetClient.Packets.MasterServer
{
	[global::System.Serializable]
	public class NCSendAdminCommandLine : BasePacketType
	{
		public const int CustomTypeId = 114;
		public NCSendAdminCommandLine() {}
		private string _CommandLine;
		public string CommandLine
		{
			get { return _CommandLine; }
			set { _CommandLine = value; }
		}
		
		public override int GetCustomTypeId()
		{
			return CustomTypeId;
		}

		public static void Serialize(global::System.IO.Stream stream, NCSendAdminCommandLine instance)
		{
			// A null command line throws ArgumentNullException before anything is written. An
			// empty string is not rejected.
			if(instance.CommandLine == null)
				throw new global::System.ArgumentNullException("CommandLine", "Required by proto specification.");
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.CommandLine));
		}
	
		public static byte[] SerializeToBytes(object instance)
		{
			using(var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, (NCSendAdminCommandLine)instance);
				return ms.ToArray();
			}
		}

		public static object Deserialize(byte[] buffer)
		{
			return new NCSendAdminCommandLine() { CommandLine = global::System.Text.Encoding.UTF8.GetString(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(new global::System.IO.MemoryStream(buffer))) };
		}
	}
}
