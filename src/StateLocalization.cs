/*
 * Holds the chosen Language; its stream reader and writer bodies are empty.
 */
using System.IO;
using UnityEngine;
using StreamUtils;

public class StateLocalization
{
	public LanguageType Language;

	private void Reader_V1(Stream Stream) { }
	private void Writer_V1(Stream Stram) { }
}
