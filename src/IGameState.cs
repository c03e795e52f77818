/*
 * Base for saved state with versioned formats. Write emits a 16-bit version tag, the highest
 * registered writer version, then runs that writer. Read takes the tag and runs the reader
 * registered for it, returning false when there is none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using StreamUtils;

public abstract class IGameState
{
	public abstract void SetDefaults();
	
	private int m_WriterVersion = 0;

	private Dictionary<int, Action<Stream>> m_Readers = new Dictionary<int, Action<Stream>>();
	private Dictionary<int, Action<Stream>> m_Writers = new Dictionary<int, Action<Stream>>();

	public bool Read(Stream Stream)
	{
		int version = Stream.ReadUInt16();

		Action<Stream> pReader = null;

		if (m_Readers.TryGetValue(version, out pReader))
		{
			pReader(Stream);
			return true;
		}
		return false;
	}

	public void RegisterReader(int version, Action<Stream> writer)
	{
		// Dictionary.Add throws if the version already has a reader.
		m_Readers.Add(version, writer);
	}

	public void RegisterWriter(int version, Action<Stream> writer)
	{
		m_Writers.Add(version, writer);
		m_WriterVersion = Mathf.Max(m_WriterVersion, version);
	}

	public void Write(Stream Stream)
	{
		Stream.WriteUInt16((ushort)m_WriterVersion);

		Action<Stream> pWriter = null;
		if (m_Writers.TryGetValue(m_WriterVersion, out pWriter))
			pWriter(Stream);
	}

	public virtual void PostLoad()
	{}
}
