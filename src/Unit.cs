/*
 * A unit on the mission map, known to UnitManager by its id. Attacking uses up its turn.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Unit : MonoBehaviour
{
	public int id;
	public int health = 100;
	public int damage = 40;
	public bool turnEnded;

	public void Awake()
	{
		UnitManager.units.Add(this);
	}

	public void OnDestroy()
	{
		UnitManager.units.Remove(this);
	}

	/// <summary>
	/// Gives the unit its turn back, so a cutscene's fight does not end it.
	/// </summary>
	public void PreventEndTurnForCutscene()
	{
		turnEnded = false;
	}
}
