/*
 * Adds nothing to StoryPerson; its Start and Update bodies are empty.
 */
using UnityEngine;

public class FactionRuler : StoryPerson
{
	void Start()
	{

	}

	void Update()
	{

	}
}
