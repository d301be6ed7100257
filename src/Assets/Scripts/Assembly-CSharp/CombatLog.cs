using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running record of what happened in combat (attacks, damage mitigated).
/// </summary>
public class CombatLog
{
	private static CombatLog _instance;

	public static CombatLog Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new CombatLog();
			}
			return _instance;
		}
	}

	public List<string> Entries = new List<string>();

	public void Log(string text)
	{
		Entries.Add(text);
		Debug.Log("[Combat] " + text);
	}
}
