/*
 * Keeps the game's state objects under record names and saves or loads them together as one
 * DES-encrypted file in the persistent data path. The plaintext is a random signature block
 * followed by records, each a UTF-8 name and then that state's own data, with Service written
 * first. Loading decrypts the whole file into memory, verifies the signature, and hands each
 * record to the state its name maps to. It then runs PostLoad on every state; if any exception
 * occurs, every state is instead reset to defaults before PostLoad.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using StreamUtils;

public class GameState
{
	public const string DefaultFileName = "cache.dat";

	private const string SERVICE_KEY = "Service";
	/// <summary>
	/// Keys double as record names in the save file, so renaming a key leaves records in existing
	/// saves without a matching state.
	/// </summary>
	private readonly Dictionary<string, IGameState> m_GameStates;

	/// <summary>
	/// ASCII gives one byte per character and DES needs an 8-byte key and IV, so both strings must
	/// stay 8 ASCII characters.
	/// </summary>
	private string m_DesKey = "KEY_HERE";
	private string m_DesIV = "IV_HERE_";

	public GameState()
	{
		m_GameStates = new Dictionary<string, IGameState>();

		Service = new StateSystem();
		m_GameStates.Add(SERVICE_KEY, Service);

		Player = new StatePlayer();
		m_GameStates.Add("Player", Player);

		Levels = new StateLevels();
		m_GameStates.Add("Levels", Levels);

		Shop = new StateShop();
		m_GameStates.Add("Shop", Shop);

		Settings = new StateSettings();
		m_GameStates.Add("Settings", Settings);

		GlobalVars = new StateGlobalVars();
		m_GameStates.Add("Vars", GlobalVars);

		Runtime = new RuntimeStates();
		m_GameStates.Add("Runtime", Runtime);
	}

	public StateGlobalVars GlobalVars { get; private set; }
	public StatePlayer Player { get; private set; }
	public StateSystem Service { get; private set; }
	public StateLevels Levels { get; private set; }
	public StateShop Shop { get; private set; }
	public StateSettings Settings { get; private set; }
	public RuntimeStates Runtime { get; private set; }

	/// <summary>
	/// Set when the file is missing or loading throws; a missing file leaves the states at their
	/// current values instead of resetting them.
	/// </summary>
	public bool LoadFailed { get; private set; }

	public IGameState GetState(string StateName)
	{
		IGameState state;
		if (m_GameStates.TryGetValue(StateName, out state))
		{
			return state;
		}
		return null;
	}
		
	public void LoadStates(string FileName = DefaultFileName)
	{
		FileStream OutputStream = null;
		try
		{
			string path = Application.persistentDataPath + "/" + FileName;
		
			if (File.Exists(path))
			{
				LoadFailed = false;

				DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
                DES.Key = Encoding.ASCII.GetBytes(m_DesKey);
                DES.IV = Encoding.ASCII.GetBytes(m_DesIV);

				OutputStream = File.Open(path, FileMode.Open);
				ICryptoTransform tr = DES.CreateDecryptor();

				CryptoStream CSR = new CryptoStream(OutputStream, tr, CryptoStreamMode.Read);
				// CryptoStream cannot seek, so the plaintext is copied into a MemoryStream to let
				// the signature check and the record loop use Position and Length.
				MemoryStream Stream = new MemoryStream();

				byte[] bytes = new byte[1024];
				int count = CSR.Read(bytes, 0, bytes.Length);
				while (count > 0)
				{
					Stream.Write(bytes, 0, count);
					count = CSR.Read(bytes, 0, bytes.Length);
				}
				CSR.Flush();				
				Stream.Position = 0;

				if (!CheckSignature(Stream))
				{
					Stream.Close();
					CSR.Close();
					OutputStream.Close();
					throw new Exception("Save file signature mismatch");
				}
				
				while (Stream.Position < Stream.Length)
				{
					IGameState state = GetState(Stream.ReadUTF8String());
					if (state != null)
					{
						if (!state.Read(Stream)) break;
					}
				}

				Stream.Close();
				CSR.Close();
				OutputStream.Close();
			}
			else
			{
				LoadFailed = true;
			}

			foreach (KeyValuePair<string, IGameState> kvp in m_GameStates)
			{
				kvp.Value.PostLoad ();
			}
		}
		catch (Exception)
		{
			// A signature mismatch or any read error ends up here: every state gets SetDefaults
			// and then PostLoad, including states whose records were already read.
			if (OutputStream != null) OutputStream.Close();
			LoadFailed = true;
			foreach (KeyValuePair<string, IGameState> kvp in m_GameStates)
			{
				kvp.Value.SetDefaults ();
				kvp.Value.PostLoad ();
			}
		}
	}

	public void SaveStates(string FileName = DefaultFileName)
	{
		FileStream OutputStream = null;

		try
		{
			// If the file cannot be opened, both handlers swallow the error and the method returns
			// without writing or logging anything.
			OutputStream  = File.Open(Application.persistentDataPath + "/" + FileName, FileMode.OpenOrCreate);
		}
		catch (IOException)
		{
		}
		catch (Exception)
		{
		}

		if (OutputStream != null)
		{
			try
			{
				using (MemoryStream Stream = new MemoryStream())
				{
					GenerateSignature(Stream);

					Stream.WriteUTF8String(SERVICE_KEY);
					Service.Write(Stream);

					foreach (KeyValuePair<string, IGameState> kvp in m_GameStates)
					{
						if (kvp.Value == Service) continue;

						Stream.WriteUTF8String(kvp.Key);
						kvp.Value.Write(Stream);
					}

					Stream.Flush();
                    Stream.Position = 0;
					// The file was opened with OpenOrCreate, so truncating it here keeps bytes
					// from a longer earlier save from trailing the new ciphertext.
					OutputStream.SetLength(0);

					DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
                    DES.Key = Encoding.ASCII.GetBytes(m_DesKey);
                    DES.IV = Encoding.ASCII.GetBytes(m_DesIV);

					ICryptoTransform tr = DES.CreateEncryptor();
					using (CryptoStream CSW = new CryptoStream(OutputStream, tr, CryptoStreamMode.Write))
					{
						byte[] bytes = new byte[Stream.Length];
						Stream.Read(bytes, 0, bytes.Length);
						CSW.Write(bytes, 0, bytes.Length);

						CSW.FlushFinalBlock(); 
						CSW.Close(); 
					}

					OutputStream.Close();
					Stream.Close();

				}
			}
			catch (Exception e)
			{
				OutputStream.Close();
				Debug.LogException(e);
			}
		}			
	}

	public void ResetStates()
	{
		foreach (KeyValuePair<string, IGameState> kvp in m_GameStates)
		{
			kvp.Value.SetDefaults();
		}
	}

	/// <summary>
	/// Layout: first count, second count, the first bytes, a float +Infinity, then the second
	/// bytes; it passes only when both byte groups have the same sum. ReadByte returns -1 at end of
	/// stream, so the &lt;= 0 test also rejects an empty stream, and GenerateSignature never writes
	/// counts totalling more than 16.
	/// </summary>
	public bool CheckSignature(Stream Stream)
	{
		int first = Stream.ReadByte();
		int second = Stream.ReadByte();

		if (first <= 0 || second <= 0 || first + second > 18)
		{
			return false;
		}

		int firstSum = 0;
		for (int i = 0; i < first; i++)
		{
			firstSum += Stream.ReadByte();
		}

		float check = Stream.ReadFloat();
		if (check != Single.PositiveInfinity)
		{
			return false;
		}

		int secondSum = 0;
		for (int i = 0; i < second; i++)
		{
			secondSum += Stream.ReadByte();
		}
		
		return firstSum == secondSum;
	}
	
	/// <summary>
	/// Unity's integer Random.Range excludes its maximum, so each count is 1 to 8 and the shared
	/// sum is 1 to 9*min-1. The sum is split twice into random increments of 0 to 8, each dropped
	/// into a random slot. Example: first 2, second 3, sum 5 might give bytes [3,2] and [0,4,1],
	/// both summing to 5.
	/// </summary>
	public void GenerateSignature(Stream Stream)
	{
		int first = UnityEngine.Random.Range(1, 9);
		Stream.WriteByte((byte)first);
		
		int second = UnityEngine.Random.Range(1, 9);
		Stream.WriteByte((byte)second);

		int sum = UnityEngine.Random.Range(1, Mathf.Min(first, second) * 9);
		int sumTemp = sum;

		byte[] firstBytes = new byte[first];
		byte inc = 0;
		while (sumTemp > 0)
		{
			inc = (byte)UnityEngine.Random.Range(0, Mathf.Min(9, sumTemp + 1));
			firstBytes[UnityEngine.Random.Range(0, first)] += inc;
			sumTemp -= inc;
		}

		for (int i = 0; i < first; i++)
		{
			Stream.WriteByte(firstBytes[i]);
		}

		Stream.WriteFloat(Single.PositiveInfinity);
		sumTemp = sum;

		byte[] secondBytes = new byte[second];
		inc = 0;
		while (sumTemp > 0)
		{
			inc = (byte)UnityEngine.Random.Range(0, Mathf.Min(9, sumTemp + 1));
			secondBytes[UnityEngine.Random.Range(0, second)] += inc;
			sumTemp -= inc;
		}
		
		for (int i = 0; i < second; i++)
		{
			Stream.WriteByte(secondBytes[i]);
		}
	}
}
