/*
 * Declares a disposable stack contract for popping and pushing MemoryStream objects, plus protobuf
 * wire-type codes.
 */
using System;
using System.IO;

namespace SilentOrbit.ProtocolBuffers
{
    public interface MemoryStreamStack : IDisposable
    {
        MemoryStream Pop(); 
        void Push(MemoryStream stream);
    }

    /// <summary>
    /// The numbers are the Protocol Buffers wire types, which are written in the low three bits of
    /// each field key.
    /// </summary>
    public enum Wire
    {
        Varint = 0,
        Fixed64 = 1,
        LengthDelimited = 2,
        Fixed32 = 5
    }
}
