/*
 * Plays one scripted cutscene chosen by number, waiting out open dialogues, and reports whether
 * one is playing. In multiplayer games the component removes itself, so instance stays null and
 * IsPlaying returns false.
 */
using System;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CutsceneManager : MonoBehaviour
{
  [NonSerialized]
	public static CutsceneManager instance;
	private bool playing;
	
	private int currentScene;
	
	public static bool HasInstance()
	{
		return (instance != null);
	}

	public static bool IsPlaying()
	{
		bool isPlaying = (instance != null);
		if (isPlaying)
		{
			isPlaying = instance.playing;
		}
		return isPlaying;
	}

	public void Awake()
	{
		if (MultiplayerGame.instance)
			DestroyObject(this);
		else
			instance = this;
	}

	public void Start()
	{

	}
	
	public virtual void SetCutscene(int cutsceneNumber)
	{
		currentScene = cutsceneNumber;
	}

	public virtual IEnumerator Play()
	{
		// Zero means no cutscene; Play resets currentScene to 0 at the end, so each SetCutscene
		// plays at most once.
		if (currentScene == 0)
			yield break;
			
		while (Dialogue.IsOpen())
			yield return null;
				
		playing = true;
		Unit unit1;
		Unit unit2;

			switch (currentScene)
			{
				case 1:
					unit1 = UnitManager.GetUnitByID(1);
					unit2 = UnitManager.GetUnitByID(5);
				
					// A missing unit logs an error and skips the scene, but the reset below still
					// runs.
					if (CheckNull(unit1)) break;
					if (CheckNull(unit2)) break;
				
					// The camera stays locked from the first dialogue until after the second.
					LockCameraMove.activated = true;
					CameraMove.LookAt(unit2.transform.position);
					yield return StartCoroutine_Auto(ShowDialogue("tD_E0_Sniper1"));
	
					yield return StartCoroutine_Auto(FightManager.instance.FightAI(unit1, unit2));
					unit1.PreventEndTurnForCutscene();
					yield return new WaitForSeconds (2);
					
					CameraMove.LookAt(unit1.transform.position);
					yield return StartCoroutine_Auto(ShowDialogue("tD_E0_Sniper2"));
					
					LockCameraMove.activated = false;
					break;
				default:
					break;
		}
		
		currentScene = 0;
		playing = false;
	}

	private bool CheckNull(object obj)
	{
		if (obj == null)
		{
			Debug.LogError("Object is null.");
			return true;
		}

		return false;
	}
	
	private IEnumerator ShowDialogue(string key)
	{
		Dialogue.Show(key);
		while (Dialogue.IsOpen()) 
			yield return null;
	}
}
