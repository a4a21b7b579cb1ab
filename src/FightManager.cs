/*
 * Runs the fights between units: the attacker strikes, the target loses the attacker's damage in
 * health, and the attack uses up the attacker's turn.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class FightManager : MonoBehaviour
{
	[NonSerialized]
	public static FightManager instance;

	public void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The fight of an attacker that the AI or a cutscene leads.
	/// </summary>
	public IEnumerator FightAI(Unit attacker, Unit target)
	{
		// The strike takes a second.
		yield return new WaitForSeconds(1f);
		target.health -= attacker.damage;
		attacker.turnEnded = true;
		Debug.Log("Unit " + attacker.id + " hits unit " + target.id + ": " + target.health + " health left");
	}
}
