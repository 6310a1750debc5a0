/*
 * Runs the loading screen: Start fills the labels with Arabic text shaped by ArabicFixer, keeps
 * the device awake and hooks up the retry button. StartGame waits, up to a time limit, for
 * DataManager's background sprite and then opens the Menu scene. ErrorLoading shows the retry
 * message and button, and ReloadData restarts DataManager.GetData for questions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingManager : MonoBehaviour
{
	public static LoadingManager instance;

	public Text txt_loading;
	public Text txt_loading2;
	public Text txt_error;

	public Button btn_error;
	/// <summary>
	/// Accumulates across StartGame calls because nothing resets it.
	/// </summary>
	float waiting;

	private void Start()
	{
		instance = this;

		txt_loading.text = ArabicSupport.ArabicFixer.Fix("الرجاء الإنتظار");
		txt_loading2.text = ArabicSupport.ArabicFixer.Fix("جاري تحميل بيانات اللعبة");

		btn_error.transform.GetChild(0).GetComponent<Text>().text = ArabicSupport.ArabicFixer.Fix("إعادة المحاولة");

		txt_error.text = "";
		btn_error.gameObject.SetActive(false);

		btn_error.onClick.AddListener(ReloadData);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// On iOS the frame rate target is set to 60.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.targetFrameRate = 60;
		}
	}

	/// <summary>
	/// After a one-second pause, polls every half second while the first bg entry is non-empty and
	/// no sprite exists. Waiting goes 0.5, 1.5 and so on up to 4.5, then 5.5, so there are at most
	/// five polls (about 2.5 seconds) before Menu loads either way.
	/// </summary>
	public IEnumerator StartGame()
	{
		yield return new WaitForSeconds(1);
		waiting += 0.5f;
		while (DataManager.instance.bg[0] != "" && DataManager.instance.bg_sprite == null && waiting < 5.0f)
		{
			waiting++;
			yield return new WaitForSeconds(0.5f);
		}
		SceneManager.LoadScene("Menu");
	}

	public void ErrorLoading()
	{
		txt_error.text = ArabicSupport.ArabicFixer.Fix("لم يتم الاتصال بنجاح. قم بالتأكد من اتصالك بشبكة الإنترنت.");
		btn_error.gameObject.SetActive(true);
	}

	void ReloadData()
	{
		StartCoroutine(DataManager.instance.GetData("questions", true, ""));
		txt_error.text = "";
		btn_error.gameObject.SetActive(false);
	}
}
