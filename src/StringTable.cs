/*
 * Unity asset holding a list of rows, each pairing a key with Chinese and Korean text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StringTable : ScriptableObject
{
	public List<StringTable.STRINGTABLELIST> stringtablelist = new List<StringTable.STRINGTABLELIST>();

	[Serializable]
	public class STRINGTABLELIST
	{
		public string Key;

		public string Chinese;

		public string Korean;
	}
}
