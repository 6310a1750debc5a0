/*
 * Drives the main menu scene. Start goes to the Loading scene when DataManager.instance is
 * missing; otherwise it applies the server-supplied background, wires every button and may open an
 * update or rating prompt. Play goes through StartGame, which first requires a stored name
 * (through the name popup) and, for players with fewer than two games, a three-page help sequence,
 * before fading into the Game scene. The flags start_game_name, start_game_help and
 * start_game_help_done let the name popup and the help flow call StartGame again when they finish.
 * High-score buttons open the window in a loading state and call DataManager.GetData with a type
 * key, and DisplayScores fills the window from a '#'-separated result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ArabicSupport;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start only after the DataManager check, so it is not set when the scene bounces
	/// to Loading.
	/// </summary>
	public static MenuManager instance;
	public Button btn_play;
	public Button btn_options;
	public Button btn_scores;
	public Text cc;
	public Button ccb;
	
	public Button btn_sound;
	public Button btn_music;
	
	public Button btn_help;

	public Sprite sound_on;
	public Sprite sound_off;

	public Sprite music_on;
	public Sprite music_off;

	public Image bg;
	public Image custom_bg;

	public GameObject popups;
	
	public GameObject popup_update;
	public Button popup_update_btn_yes;
	public Button popup_update_btn_no;
	public Text popup_update_txt;
	/// <summary>
	/// Store link built in Start from DataManager.instance.ServerURL; both the update prompt and
	/// the rating prompt open it.
	/// </summary>
	string game_url;
	
	public GameObject popup_name;
	public Button popup_name_btn_yes;
	public Button popup_name_btn_no;
	public Text popup_name_txt_1;
	public Text popup_name_txt_2;
	public InputField popup_name_input;
	public Text popup_txt_control;
	public Dropdown popup_drp_control;
	
	public GameObject scroller;
	public GameObject highscores;
	public Button highscores_btn_all;
	public Button highscores_btn_day;
	public Button highscores_btn_missions;
	public Button highscores_btn_close;
	public Text highscores_title;

	public Text highscores_myscore;
	public Text highscores_myscore2;

	public Text highscores_names;
	public Text highscores_scores;
	public Text highscores_loading;

	public ScrollRect highscore_scroll;

	public GameObject help_bg;
	/// <summary>
	/// Holds three help pages; ShowHelp overwrites slot 0 with help_rotate or help_finger according
	/// to the saved control mode.
	/// </summary>
	public GameObject[] helps;
	public GameObject help_finger;
	public GameObject help_rotate;
	public Button help_btn;

	public Button btn_reset;
	/// <summary>
	/// Counts taps on the reset button; it is not persisted, so it starts again from zero whenever
	/// the scene loads.
	/// </summary>
	int counter_reset;

	public Text mission_count;
	public Button mission_hint_btn;
	public GameObject mission_hint;

	public GameObject land;
	/// <summary>
	/// Visible world size of the orthographic camera, computed in Start and used to keep the help
	/// button on screen.
	/// </summary>
	public float worldScreenHeight;
	public float worldScreenWidth;

    void Start()
	{
        // DataManager must exist before anything below reads it, and returning keeps Start from
        // touching a null instance.
        if(DataManager.instance == null){
            SceneManager.LoadScene("Loading");
            return;
        }
        instance = this;

        // #0 Background
    	if(DataManager.instance.bg[0] != "" && DataManager.instance.bg_sprite != null){
        	// bg[1] is expected as three hyphen-separated byte values, e.g. "30-60-90" gives the
        	// color (30,60,90,255) for both the background image and the camera; fewer than three
        	// parts, or a value outside 0-255, throws.
        	string[] data_bg = DataManager.instance.bg[1].Split("-".ToCharArray());
        	bg.color = new Color32(Byte.Parse(data_bg[0]), Byte.Parse(data_bg[1]), Byte.Parse(data_bg[2]), Byte.Parse("255"));
            bg.sprite = null;
            Camera.main.backgroundColor = new Color32(Byte.Parse(data_bg[0]), Byte.Parse(data_bg[1]), Byte.Parse(data_bg[2]), Byte.Parse("255"));
	        custom_bg.sprite = DataManager.instance.bg_sprite;
            custom_bg.gameObject.SetActive(true);
    	}
        
        // Shows the stored mission_id, which is 0 when the key was never written.
        mission_count.text = PlayerPrefs.GetInt("mission_id").ToString();
        mission_hint.SetActive(false);
        mission_hint_btn.onClick.AddListener(() => 
        {
            mission_hint.SetActive(true);
            // Restarting the Hint state at normalized time 0 replays the animation on every tap.
            mission_hint.GetComponent<Animator>().Play("Hint", -1, 0);
        });

		highscores.SetActive(false);

		help_btn.onClick.AddListener(ShowHelp);
		help_bg.SetActive(false);
		// Only the first three entries are hidden here, matching the three pages ShowHelp steps
		// through.
		for (int i = 0; i < 3; i++) {
			helps[i].SetActive(false);
		}
		// Get Screen Dimentions
        worldScreenHeight = Camera.main.orthographicSize * 2;             
        // Height is twice the orthographic size; e.g. size 5 on a 1080x1920 screen gives a height
        // of 10 and a width of 10/1920*1080 = 5.625 units.
        worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
        // Places the ground 0.7 units above the bottom edge, e.g. at y = -4.3 when the height is
        // 10.
        land.transform.position = new Vector2(0, -worldScreenHeight/2 + 0.7f);

        // Reset
        btn_reset.onClick.AddListener(() => 
        {
            counter_reset++;
            // Only the tenth tap acts: all PlayerPrefs are deleted and the menu reloads, which
            // also puts counter_reset back to zero.
            if (counter_reset == 10)
            {
                PlayerPrefs.DeleteAll();
                SceneManager.LoadScene("Menu");
            }
        });

        btn_play.onClick.AddListener(StartGame);
    	cc.text = ArabicFixer.Fix("تصميم وتطوير: Bluefin Labs - جميع الحقوق محفوظة");
    	ccb.onClick.AddListener(() => 
    	{
    		Application.OpenURL("http://www.bluefinlabs.example/?s=supermeesh");
    	});

    	btn_sound.onClick.AddListener(() => 
		{   
			AudioManager.instance.PlaySound("btn");
            AudioManager.instance.ToggleSound();
		});
		btn_music.onClick.AddListener(() => 
		{   
			AudioManager.instance.PlaySound("btn");
            AudioManager.instance.ToggleMusic();
		});
		btn_help.onClick.AddListener(() => 
		{   
			AudioManager.instance.PlaySound("btn");
            // Starting at page 0 without setting start_game_help means finishing this sequence
            // only closes it.
            current_help = 0;
            ShowHelp();
		});
		btn_options.onClick.AddListener(() => 
		{   
			AudioManager.instance.PlaySound("btn");
            ShowNamePopup();
		});

        btn_scores.onClick.AddListener(() => 
        {   
            AudioManager.instance.PlaySound("btn");
            ShowHighscoresWindow();
            // The Scores button opens today's list; each tab passes its own type key, which
            // DisplayScores matches to pick the title.
            DataManager.instance.StartCoroutine(DataManager.instance.GetData("highscores_day", false, ""));
        });
		highscores_btn_all.onClick.AddListener(() => 
		{   
			AudioManager.instance.PlaySound("btn");
            ShowHighscoresWindow();
            DataManager.instance.StartCoroutine(DataManager.instance.GetData("highscores_all", false, ""));
		});
		highscores_btn_day.onClick.AddListener(() => 
		{   
			AudioManager.instance.PlaySound("btn");
            ShowHighscoresWindow();
            DataManager.instance.StartCoroutine(DataManager.instance.GetData("highscores_day", false, ""));
		});
		highscores_btn_missions.onClick.AddListener(() => 
		{   
			AudioManager.instance.PlaySound("btn");
            ShowHighscoresWindow();
            DataManager.instance.StartCoroutine(DataManager.instance.GetData("highscores_missions", false, ""));
		});
		
		// Updates PopUp
		ClosePopUps();
        game_url = DataManager.instance.ServerURL + "store.php?system=android";
        System.Version server_version, app_version;
        // If either version string fails to parse, the update prompt is skipped and the rating
        // branch is tried; e.g. server "1.3" against app "1.2.5" shows the update prompt.
        if (System.Version.TryParse(DataManager.instance.version, out server_version) && System.Version.TryParse(Application.version, out app_version) && server_version > app_version)
        {
            popups.SetActive(true);
            popup_update.SetActive(true);
            popup_update_btn_yes.onClick.AddListener(() =>
            {
                ClosePopUps();
                Application.OpenURL(game_url);
            });
            popup_update_btn_no.onClick.AddListener(() =>
            {
                ClosePopUps();
            });

            popup_update_btn_yes.transform.GetChild(0).GetComponent<Text>().text = ArabicFixer.Fix("تحديث");
            popup_update_btn_no.transform.GetChild(0).GetComponent<Text>().text = ArabicFixer.Fix("إغلاق");
            popup_update_txt.text = ArabicFixer.Fix("يوجد تحديث جديد متوافر للعبة، هل تود بتحديث اللعبة الآن؟");
        }
        else
        {
            // About one launch in ten (0-99 below 10), only for players who have not rated and
            // have played more than five games; the update popup is reused with rating texts.
            if (UnityEngine.Random.Range(0, 100) < 10 && PlayerPrefs.GetInt("rated") == 0 && PlayerPrefs.GetInt("games") > 5)
            {
                popups.SetActive(true);
                popup_update.SetActive(true);
                popup_update_btn_yes.onClick.AddListener(() =>
                {
                    // Storing the rated flag stops this prompt from appearing on later launches.
                    PlayerPrefs.SetInt("rated", 1);
                    ClosePopUps();
                    Application.OpenURL(game_url);
                });
                popup_update_btn_no.onClick.AddListener(() =>
                {
                    ClosePopUps();
                });

                popup_update_btn_yes.transform.GetChild(0).GetComponent<Text>().text = ArabicFixer.Fix("تقيـيـم");
                popup_update_btn_no.transform.GetChild(0).GetComponent<Text>().text = ArabicFixer.Fix("إغلاق");
                popup_update_txt.text = ArabicFixer.Fix("هل ترغب بتقييم اللعبة الآن؟");
            }
        }
	}    

	// #0 - Start PlayGame Function
	void StartGame()
	{
		AudioManager.instance.PlaySound("btn");

		// #1: Check if Player has name and Load the game
		if (PlayerPrefs.GetString("name") != "") {

			// Players with two or more games skip help; otherwise the help pages run first, and
			// ShowHelp calls back here with start_game_help_done set.
			if (PlayerPrefs.GetInt("games") >= 2 || start_game_help_done == true) {
				StartCoroutine(LoadScene("Game"));
			} else {
				current_help = 0;
				start_game_help = true;
				ShowHelp();
			}
		} else {
			// #2 - Show Name Popup
			ShowNamePopup();
			// The flag is read when the name is saved, so a save that started from this path goes
			// straight back into StartGame.
			start_game_name = true;
		}	
	}    
	public IEnumerator LoadScene(string name)
	{
		// Needs an active object named FADE with an Animator; the 0.4 s wait lets the fade play
		// before the scene switches.
		GameObject.Find("FADE").GetComponent<Animator>().Play("FadeIn");
		yield return new WaitForSeconds(0.4f);
		SceneManager.LoadScene(name);
	}

	bool start_game_name;
	bool start_game_help;
	bool start_game_help_done;
	int current_help;

	void ShowNamePopup()
	{
		popups.SetActive(true);
		popup_name.SetActive(true);
		// Updates PopUp
		popup_name_btn_yes.onClick.RemoveAllListeners();
		popup_name_btn_yes.onClick.AddListener(() =>
		{
				// An empty name is ignored and the popup stays open.
				if (popup_name_input.text != "") {
					ClosePopUps();
					PlayerPrefs.SetString("name", popup_name_input.text);
					// The dropdown index is saved as the control mode; ShowHelp treats 0 as
					// help_rotate and any other value as help_finger.
					PlayerPrefs.SetInt("control", popup_drp_control.value);
					PlayerManager.instance.InitControlMode();

					if (start_game_name == true)
					{
						StartGame();
					}
				}
		});
		popup_name_btn_no.onClick.RemoveAllListeners();
		popup_name_btn_no.onClick.AddListener(() =>
		{
			ClosePopUps();
			// Cancelling clears the flag, so a later save from the options button does not start a
			// game.
			start_game_name = false;
		});
		popup_name_btn_yes.transform.GetChild(0).GetComponent<Text>().text = ArabicFixer.Fix("حـفـظ");
		popup_name_btn_no.transform.GetChild(0).GetComponent<Text>().text = ArabicFixer.Fix("إغلاق");
		popup_name_txt_1.text = ArabicFixer.Fix("قم بإدخال إسمك أو لقبك");
		popup_name_txt_2.text = ArabicFixer.Fix("يمكن إدخال أحرف إنجليزية وأرقام فقط");
		popup_name_input.text = PlayerPrefs.GetString("name");

		popup_txt_control.text = ArabicFixer.Fix("طريقة التحكم");
		List<string> options_control = new List<string>();
		options_control.Add(ArabicFixer.Fix("تحريك الجهاز"));
		options_control.Add(ArabicFixer.Fix("تحريك الإصبع"));
		// Options are rebuilt on every opening, and the selection is restored from the saved mode,
		// which defaults to index 0.
		popup_drp_control.ClearOptions();
		popup_drp_control.AddOptions(options_control);
		popup_drp_control.value = PlayerPrefs.GetInt("control");
	}
	void ClosePopUps()
	{
		popups.SetActive(false);
		popup_update.SetActive(false);
		popup_name.SetActive(false);
		// Plays the button sound on every call, including the one made during Start.
		AudioManager.instance.PlaySound("btn");
	}

	/// <summary>
	/// Resets the window to a loading state: the tabs and title stay hidden until DisplayScores
	/// shows them, and the content height shrinks to 10.
	/// </summary>
	public void ShowHighscoresWindow()
	{
		highscores.SetActive(true);
		highscores_names.text = "";
		highscores_scores.text = "";

		highscores_myscore.text = "";
		highscores_myscore2.text = "";

		popups.SetActive(true);
		highscores_btn_all.transform.GetChild(0).GetComponent<Text>().text = ArabicFixer.Fix("الأرصدة القياسية");
		highscores_btn_day.transform.GetChild(0).GetComponent<Text>().text = ArabicFixer.Fix("الأرصدة القياسية اليوم");
		highscores_btn_missions.transform.GetChild(0).GetComponent<Text>().text = ArabicFixer.Fix("الأكثر تحقيق للمهمات");
		highscores_btn_all.gameObject.SetActive(false);
		highscores_btn_day.gameObject.SetActive(false);
		highscores_btn_missions.gameObject.SetActive(false);
        highscores_title.gameObject.SetActive(false);
		highscores_btn_close.transform.GetChild(0).GetComponent<Text>().text = ArabicFixer.Fix("إغلاق");
		// Cleared first so that repeated openings leave a single close handler.
		highscores_btn_close.onClick.RemoveAllListeners();
		highscores_btn_close.onClick.AddListener(() =>
		{
			AudioManager.instance.PlaySound("btn");
			popups.SetActive(false);
			highscores.SetActive(false);
		});

		highscores_loading.gameObject.SetActive(true);
		highscores_loading.text = ArabicFixer.Fix("جاري التحميل");

        // (0,1) scrolls to the top of the list.
        highscore_scroll.normalizedPosition = new Vector2(0,1);
		scroller.GetComponent<RectTransform>().sizeDelta = new Vector2(scroller.GetComponent<RectTransform>().sizeDelta.x, 10);
	}
	public void DisplayScores(string result, string type)
	{
		// result holds '#'-separated name*score rows, and both loops skip the final part; e.g.
		// "a*90#b*40#" splits into three parts and shows two ranked rows.
		string[] scores = result.Split("#".ToCharArray());

		if (type == "highscores_all") {
			highscores_title.text = ArabicFixer.Fix("الأرصدة القياسية");
		}
        else if (type == "highscores_day")
        {
            highscores_title.text = ArabicFixer.Fix("الأرصدة القياسية اليوم");
        }
        else if (type == "highscores_missions")
        {
            highscores_title.text = ArabicFixer.Fix("الأكثر تحقيق للمهمات");
        }

		highscores_myscore.text = ArabicFixer.Fix("رصيدك القياسي هو: ");
		highscores_myscore2.text = PlayerPrefs.GetInt("score").ToString();
		highscores_btn_all.gameObject.SetActive(true);
		highscores_btn_day.gameObject.SetActive(true);
		highscores_btn_missions.gameObject.SetActive(true);
        highscores_title.gameObject.SetActive(true);
        // Empty text hides the loading label without disabling it.
        highscores_loading.text = ArabicFixer.Fix("");

		highscores_names.text = "";
		for (int i = 0; i < scores.GetLength(0) -1 ; i++)
		{
			// Every part except the last must contain '*', or the [1] index in the scores loop
			// throws.
			highscores_names.text += (i+1).ToString() + "-  " + scores[i].Split("*".ToCharArray())[0] + "\n";
		}
		highscores_scores.text = "";
		for (int i = 0; i < scores.GetLength(0) -1 ; i++)
		{
			highscores_scores.text += scores[i].Split("*".ToCharArray())[1] + "\n";
		}
		// Height is 40 units per part, counting the skipped last one, so three parts give 120;
		// ForceUpdateCanvases applies the new size right away.
		scroller.GetComponent<RectTransform>().sizeDelta = new Vector2(scroller.GetComponent<RectTransform>().sizeDelta.x, scores.GetLength(0)*40);
		Canvas.ForceUpdateCanvases();
	}

	void ShowHelp()
	{
		// Page 0 is chosen by control mode on every call, so a changed mode shows the matching
		// first page.
		if (PlayerPrefs.GetInt("control") == 0) {
			helps[0] = help_rotate;
		} else {
			helps[0] = help_finger;
		}
		help_rotate.SetActive(false);
		help_finger.SetActive(false);
		// While current_help is 0, 1 or 2, the matching page is shown and the counter advances;
		// each tap on help_btn calls this method again, and the call at 3 closes the help.
		if (current_help < 3) {
			for (int i = 0; i < 3; i++) {
				helps[i].SetActive(false);
			}
			help_bg.SetActive(true);
			helps[current_help].SetActive(true);

			help_btn.transform.GetChild(0).GetComponent<Text>().text = ArabicFixer.Fix("متابعة");
			// Moves the continue button to a random x kept one unit inside each screen edge at y =
			// -3, with an integer tilt from -10 to 9 degrees.
			help_btn.transform.position = new Vector2(UnityEngine.Random.Range(-worldScreenWidth/2 + 1, worldScreenWidth/2 - 1), -3);
			help_btn.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-10, 10));
			current_help++;
		} else {
			help_bg.SetActive(false);
			// Finishing the help starts the game again only when StartGame opened it.
			if (start_game_help == true) {
				start_game_help_done = true;
				StartGame();
			}
		}
	}
}
