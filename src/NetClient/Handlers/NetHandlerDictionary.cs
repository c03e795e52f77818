/*
 * Builds an opcode-to-handler map by reflection over this assembly, and returns the matching
 * handler for an incoming opcode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NetClient.Handlers
{
	public class NetHandlerDictionary
	{
		private readonly Dictionary<int, BaseNetPacketHandler> m_Handlers;
		
		public NetHandlerDictionary()
		{
			m_Handlers = new Dictionary<int, BaseNetPacketHandler>();

            // A type qualifies when its direct base type has the same name as
            // BaseNetPacketHandler, so deeper subclasses are not picked up. Each qualifying type
            // needs a public parameterless constructor.
            foreach (var handlerType in (from t in Assembly.GetAssembly(GetType()).GetTypes()
                                         where t.BaseType != null && t.BaseType.Name == typeof(BaseNetPacketHandler).Name
                                         select t))
            {
                if (handlerType.IsAbstract)
                    continue;
                var newHandler = Activator.CreateInstance(handlerType);
                if (newHandler != null)
                {
                    var handler = (BaseNetPacketHandler)newHandler;
                    Add(handler);
                }
            }

		}
		
		private void Add(BaseNetPacketHandler handler)
		{
			// Two handlers with the same OpCode make Dictionary.Add throw, which fails
			// construction.
			m_Handlers.Add(handler.OpCode, handler);
		}
		
		public BaseNetPacketHandler GetHandler(int opCode)
		{
			BaseNetPacketHandler handler;
			// An unknown opcode leaves handler null, and null is returned.
			m_Handlers.TryGetValue(opCode, out handler);
			
			return handler;
		}
	}
}
