/*
 * Tracks the current mission. Start restores mission_id from PlayerPrefs and checks it against a
 * stored code built from its digits, resetting to 0 on a mismatch. SetupMission then derives one
 * of eight mission types and a level from the id. Update compares targets_reached for that type
 * with the computed target every frame. When the target is reached, UpdateMission saves the next
 * id and code, and ExitMission followed by ShowNextMission animates the panels and sets up the
 * next mission.
 */
using System.Collections;
using System.Collections.Generic;
using ArabicSupport;
using UnityEngine;
using UnityEngine.UI;

public class MissionsManager : MonoBehaviour
{
	public static MissionsManager instance;

	/// <summary>
	/// Indexed by decimal digit 0-9; a mission code is these entries joined in the order of
	/// mission_id's digits.
	/// </summary>
	private string[] digits = {"VIWSDFS", "OERFJWES", "OWEFBV", "XCVNKJK", "WFEJJLK", "FWEBJN", "FSFGVEG", "BGDFGSD", "FAEFGS", "COUJLFS"};

	public int mission_type_id;
	private int mission_type_count = 8;
	public int mission_type_level;
	public string mission_type_code;

	// Coins:  Starts 50 +  30xLevel
	// Bugs: Starts 2 + 1xLevel
	// Score: Starts 0 + 0xLevel
	// Chests: Starts 5 +  2xLevel
	// Meters: Starts 60 +  30xLevel
	// Questions: Starts 2 + 1xLevel
	// Inclined Platform: Starts 3 + 2xLevel
	// Springs: Starts 4 + 3xLevel
	public int 	mission_id;
	public string mission_code;
	/// <summary>
	/// These four arrays run in parallel and are indexed by mission type 0-7.
	/// </summary>
	public string[] targets_codes;
	public int[] targets_defaults;
	public int[] targets_increase;
	public int[] targets_reached;

	/// <summary>
	/// Records GameManager.instance.max_y_reached, truncated to an int, each time a mission is set
	/// up.
	/// </summary>
	public int basic_y_position;

	public Sprite mission_progress_bg_normal;
	public Sprite mission_progress_bg_done;

	public Sprite[] missions_icons;
	string[] missions_text;

	public GameObject mission_details;
	public GameObject mission_progress;
	public Text txt_mission_details;
	public Text txt_mission_details_title;
	public Text txt_mission_progress;
	public Image mission_icon;

	public bool mission_completed;
	public bool mission_voice_played;

	// Use this for initialization
	void Start()
	{
		instance = this;

		targets_codes = new string[] {"Coins", "Monsters", "Score", "Treasure", "Distance", "Questions", "Balance", "Springs"};
		targets_defaults = new int[] {50, 2, 0, 5, 60, 2, 3, 4};
		targets_increase = new int[] {30, 1, 0, 2, 30, 1, 2, 3};
		targets_reached = new int[mission_type_count];

		missions_text = new string[] {"قم بجمع * عملة نقدية", "قم بالقضاء على * وحوش", "قم بتحقيق رصيد قياسي جديد", "قم بجمع * صندوق كنز", "قم بالصعود للأعلى مسافة * متر", "قم بالإجابة عن * سؤال بشكل صحيح", "إقفز على أحد الأسطح المتحركة أفقيا * مرات متتالية", "قم بالقفز على الزنبركات * مرات"};

		// A missing key reads as 0, so a fresh install gets the code for id 0 before the check
		// below.
		if (PlayerPrefs.GetInt("mission_id") == 0)
		{
			PlayerPrefs.SetString("mission_code", digits[0]);
		}
		mission_id = PlayerPrefs.GetInt("mission_id");
		mission_code = PlayerPrefs.GetString("mission_code");
		string mission_id_text = mission_id.ToString();
		string generated_code = "";
		for (int i = 0; i < mission_id_text.Length; i++)
		{
			// E.g. mission_id 12 gives digits[1] followed by digits[2]; a stored code that differs
			// sends progress back to mission 0.
			generated_code += digits[int.Parse(mission_id_text[i].ToString())];
		}
		if (mission_code != generated_code)
		{
			// Cheating 
			PlayerPrefs.SetInt("mission_id", 0);
			PlayerPrefs.SetString("mission_code", digits[0]); 
			mission_id = 0;
		}

		SetupMission();
	}

	public void SetupMission(){
		ResetReachedTargets();
		// The score mission's target is the stored best score, or 750 when none is stored; this
		// replaces the value ResetReachedTargets just wrote.
		if (PlayerPrefs.GetInt("score") != 0)
		{
			targets_defaults[2] = PlayerPrefs.GetInt("score");
		}
		else
		{
			targets_defaults[2] = 750;	
		}
		basic_y_position = (int)GameManager.instance.max_y_reached;

		// The eight types repeat in a cycle, and each full cycle raises the level by one; e.g.
		// mission_id 13 gives type 5 at level 1 (integer division), so its target is 2 + 1*1 = 3.
		mission_type_id = mission_id%mission_type_count;
		mission_type_code = targets_codes[mission_type_id];
		mission_type_level = Mathf.FloorToInt(mission_id/mission_type_count);
		mission_icon.sprite = missions_icons[mission_type_id];
		mission_completed = false;
		mission_voice_played = false;

		txt_mission_details.text = ArabicFixer.Fix(GetMissionText(), false, false);
		// The title shows mission_id + 1, so numbering starts at 1.
		txt_mission_details_title.text = ArabicFixer.Fix("المهمة التالية #" + (mission_id + 1), false, false);
	}

	public void ShowMissionProgress(){
		mission_details.GetComponent<Animator>().Play("MissionExit");
		mission_progress.GetComponent<Animator>().Play("MissionProgressEnter");

		AudioManager.instance.PlaySound("woosh");
	}

	public void ResetReachedTargets()
	{
		for (int i = 0; i < mission_type_count; i++)
		{
			targets_reached[i] = 0;
		}
		targets_defaults[2] = PlayerPrefs.GetInt("score");
	}

	// Every mission has a target and a reached value
	public int GetMissionTarget(){
		// The target grows linearly with level; the score type has an increase of 0, so its target
		// stays at the value set in SetupMission.
		return targets_defaults[mission_type_id] + (targets_increase[mission_type_id] * mission_type_level);
	} 
	public int GetMissionReached(){
		// Negative counts are reported as 0.
		if(targets_reached[mission_type_id] >= 0){
			return targets_reached[mission_type_id];
		} 
		return 0;
	} 
	public string GetMissionText(){
		string mission_text = missions_text[mission_type_id];
		// Every '*' in the type's text becomes the target value.
		mission_text = mission_text.Replace("*", GetMissionTarget().ToString());
		return mission_text;
	} 

	// Update
	void Update()
	{
		// Check Reach
		if (!mission_completed)
		{
			// #1 
			if (GetMissionReached() < GetMissionTarget())
			{
				txt_mission_progress.text = GetMissionReached() + " / " + GetMissionTarget();
				mission_progress.GetComponent<Image>().sprite = mission_progress_bg_normal;

				// The voice plays at most once per mission, only for targets of 4 or more, e.g.
				// once 45 of 60 is reached.
				if (GetMissionTarget() >= 4 && GetMissionReached() >= GetMissionTarget()*0.75f && !mission_voice_played){
					// Play Voice - 75% reached
					AudioManager.instance.PlayVoice("mission", true); 
					mission_voice_played = true;
				}
			}
			else
			{
				txt_mission_progress.text = GetMissionTarget() + " / " + GetMissionTarget();
				mission_progress.GetComponent<Image>().sprite = mission_progress_bg_done;

				if (!mission_completed)
				{
					// #1 Hit - Play magic
					AudioManager.instance.PlaySound("magic");
					mission_completed = true;

					// #2 Update Mission
					UpdateMission();

					// #3 Show Next Mission
					StartCoroutine(ExitMission());
				}
			}

			// Score
			if (mission_type_id == 2)
			{
				// For the score type, the progress label shows only the target and overwrites the
				// text set above.
				txt_mission_progress.text = GetMissionTarget().ToString();
			}
		}
	}
	IEnumerator ExitMission()
	{
		yield return new WaitForSeconds(5);
		mission_progress.GetComponent<Animator>().Play("MissionProgressExit");
		AudioManager.instance.PlaySound("woosh");

		// Timing: 5 s before the progress panel leaves, 1 s more before the next mission is set
		// up, then 3 s before its progress panel appears.
		StartCoroutine(ShowNextMission());
	}

	void UpdateMission()
	{
		// Increments from the saved value rather than the field, then rebuilds the code from the
		// new id's digits so the check in Start accepts it.
		mission_id = PlayerPrefs.GetInt("mission_id") + 1;
		PlayerPrefs.SetInt("mission_id", mission_id);
		string mission_code = "";
		for (int i = 0; i < mission_id.ToString().Length; i++)
		{
			mission_code += digits[int.Parse(mission_id.ToString()[i].ToString())];
		}
		PlayerPrefs.SetString("mission_code", mission_code);
		Debug.Log(mission_code);
	}

	// New Mission
	IEnumerator ShowNextMission()
	{
		yield return new WaitForSeconds(1);

		// SetupMission clears mission_completed and every reached count, so Update starts tracking
		// the new mission.
		SetupMission();
		mission_details.GetComponent<Animator>().Play("MissionEnter");
		AudioManager.instance.PlaySound("woosh");
		yield return new WaitForSeconds(3);

		ShowMissionProgress();
	}
}
