/*
 * Runs one play session: it themes the background from DataManager, shows help in the first games,
 * keeps score and lives, runs the quiz, and ends or resumes the run after a death. When
 * question_active turns true, Update starts ShowQuestion once. ShowAnswers drops three answer
 * boxes 2.5 seconds later, AnswerQuestion settles the pick, and three seconds after that
 * HideQuestion clears the flags and asks LevelManager for new floors. GameOver takes a life and
 * then either calls Recover, which clears old objects and revives the player, or submits the score
 * and shows the score panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using ArabicSupport;

public class GameManager : MonoBehaviour {
    public static GameManager instance;

    public Text txt_score;
    public Text txt_lives;

    public Text testing;

    int score_extra = 0;
    int score_height = 0;

    public int score_coin;
    public int score_treasure;
    public int score_enemy;
    public int score_up;

    public int lives;
    /// <summary>
    /// Starts at 1, grows with each recovery, and is sent with the final score.
    /// </summary>
    public int lives_used = 1;

    /// <summary>
    /// Highest height reached, set elsewhere. At -2 the height score starts at 0.
    /// </summary>
    public float max_y_reached = -2;

    public GameObject sky;
    public GameObject bg_land;
    public GameObject bg;
    public GameObject land;
    public GameObject killer;

    public ParticleSystem treasure_particles;

    public bool started;

    public Button btn_replay;
    public Button btn_close;

    public float worldScreenHeight;
    public float worldScreenWidth;

    public GameObject score_panel;
    public GameObject new_score;
    public Text score_now;
    public Text score_high;
    public Text label_score_now;
    public Text label_score_high;

    public Button btn_score_replay;
    public Button btn_score_back;

    int right_answer;

    public bool question_active;
    public bool question_showing;
    public bool answers_showing;
    public bool question_answered;
    public bool question_floor_reached;
    public bool question_mistake;

    /// <summary>
    /// answers_x keeps each box's editor x position; answers_speed is each box's fall distance per
    /// frame.
    /// </summary>
    float[] answers_x = new float[3];
    float[] answers_speed = new float[3];

    Question question;

    public GameObject tick;

    public Sprite tick_right;
    public Sprite tick_wrong;

    public Image question_box;
    public Image[] answers;

    public ParticleSystem answer_right_particles;
    public ParticleSystem answer_wrong_particles;

    public GameObject help_mission;
    public Button help_mission_btn;
    public bool game_help_showing;

    public GameObject local_ad;
    public Image local_ad_image;
    public Button local_ad_button;

    void Start() {
        instance = this;

        // Opening this scene before the Loading scene has run leaves no data, so the player is
        // sent there first.
        if (DataManager.instance == null) {
            SceneManager.LoadScene("Loading");
            return;
        }

        AudioManager.instance.PlaySound("woosh");

        // Theming needs both a file name and a loaded sprite. bg[1] and bg[2] must read like
        // "30-144-255", since byte.Parse throws on missing parts or values above 255.
        if (DataManager.instance.bg[0] != "" && DataManager.instance.bg_sprite != null) {
            string[] getBG = DataManager.instance.bg[1].Split("-".ToCharArray());
            sky.GetComponent<SpriteRenderer>().color = new Color32(byte.Parse(getBG[0]), byte.Parse(getBG[1]), byte.Parse(getBG[2]), byte.Parse("255"));
            Camera.main.backgroundColor = new Color32(byte.Parse(getBG[0]), byte.Parse(getBG[1]), byte.Parse(getBG[2]), byte.Parse("255"));
            getBG = DataManager.instance.bg[2].Split("-".ToCharArray());
            bg_land.GetComponent<SpriteRenderer>().color = new Color32(byte.Parse(getBG[0]), byte.Parse(getBG[1]), byte.Parse(getBG[2]), byte.Parse("255"));

            bg.GetComponent<SpriteRenderer>().sprite = DataManager.instance.bg_sprite;
        }

        game_help_showing = false;
        // The saved counter starts at 0, so help shows only in the first two games (counts 1 and
        // 2).
        PlayerPrefs.SetInt("games", PlayerPrefs.GetInt("games") + 1);

        if (PlayerPrefs.GetInt("games") < 3) {
            game_help_showing = true;
            help_mission.SetActive(true);
            help_mission_btn.gameObject.transform.GetChild(0).GetComponent<Text>().text = ArabicFixer.Fix("متابعة");

            help_mission_btn.onClick.AddListener(()=> {
                help_mission.SetActive(false);
                game_help_showing = false;
            });
        }

        local_ad.SetActive(false);
        local_ad_button.onClick.AddListener(()=> {
            local_ad.SetActive(false);
            game_help_showing = false;
        });
        local_ad_image.gameObject.GetComponent<Button>().onClick.AddListener(OpenLocalAd);

        AdsManager.instance.RequestInterstitial();

        // Visible world size: an orthographic size of 5 on a 1080 by 1920 screen gives 10 by 5.625
        // units.
        worldScreenHeight = Camera.main.orthographicSize * 2;
        worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

        score_panel.SetActive(false);

        btn_replay.onClick.AddListener(()=> {
            StartCoroutine(LoadScene("Game"));
        });

        btn_score_replay.onClick.AddListener(()=> {
            StartCoroutine(LoadScene("Game"));
        });

        btn_close.onClick.AddListener(()=> {
            StartCoroutine(LoadScene("Menu"));
        });

        btn_score_back.onClick.AddListener(()=> {
            StartCoroutine(LoadScene("Menu"));
        });

        score_height = 0;
        score_extra = 0;

        // Points per coin, treasure and enemy, and per unit of height.
        score_coin = 1;
        score_treasure = 50;
        score_enemy = 10;
        score_up = 5;

        lives = 2;

        DisplayScore();
        DisplayLives();

        question_active = false;
        question_showing = false;
        answers_showing = false;
        question_answered = false;
        question_floor_reached = false;

        // The editor positions must be read before ResetQuestionAnswers moves the boxes above the
        // screen.
        for (int i = 0; i < 3; i++) {
            answers_x[i] = answers[i].gameObject.transform.position.x;
        }

        ResetQuestionAnswers();
        // The question box animator stays off until the first question.
        question_box.GetComponent<Animator>().enabled = false;
    }

    void Update() {
        DisplayScore();

        // question_showing is set right after, so the coroutine starts only once per question.
        if (question_active == true && question_showing == false && question_answered == false) {
            StartCoroutine(ShowQuestion());
            question_showing = true;
        }

        if (answers_showing == true) {
            for (int i = 0; i < 3; i++) {
                // Each box moves down by its speed every frame, so fall speed depends on frame
                // rate.
                answers[i].gameObject.transform.position = new Vector2(answers[i].gameObject.transform.position.x, answers[i].gameObject.transform.position.y - answers_speed[i]);
            }
        }
    }

    public void GameStart() {
        started = true;
    }

    public IEnumerator LoadScene(string name) {
        // Needs an object named FADE; the 0.4 second wait lets the fade play before the scene
        // changes.
        GameObject.Find("FADE").GetComponent<Animator>().Play("FadeIn");
        yield return new WaitForSeconds(0.4f);
        SceneManager.LoadScene(name);
    }

    IEnumerator ShowQuestion() {
        // Waits one frame before showing.
        yield return new WaitForSeconds(0f);

        question_box.GetComponent<Animator>().enabled = true;
        question_answered = false;

        question_box.transform.rotation = Quaternion.Euler(0, 0, Random.Range(-4, 4));
        question_box.GetComponent<Animator>().Play("QuestionBox_Enter", -1, 0f);
        AudioManager.instance.PlaySound("question");

        // Questions are served in their shuffled order and wrap around: with 10 questions, the
        // counter returns to 0 after index 9. The list must not be empty.
        question = DataManager.instance.questions[DataManager.instance.last_question_asked];
        DataManager.instance.last_question_asked += 1;

        if (DataManager.instance.last_question_asked >= DataManager.instance.questions.Count) {
            DataManager.instance.last_question_asked = 0;
        }

        question_box.gameObject.transform.GetChild(0).GetComponent<Text>().text = ArabicFixer.Fix(question.question);

        StartCoroutine(ShowAnswers());
    }

    IEnumerator ShowAnswers() {
        yield return new WaitForSeconds(2.5f);

        AudioManager.instance.PlaySound("fall");

        ResetQuestionAnswers();

        // After the swap, slot right_answer holds a1, so a1 is always the correct answer. With
        // right_answer 2 the boxes read a3, a2, a1, and box 2 is named "right".
        string[] ans = {question.a1, question.a2, question.a3};
        // Flooring a value between 0 and 2.9 gives 0, 1 or 2.
        right_answer = Mathf.FloorToInt(Random.Range(0, 2.9f));
        string temp = ans[0];
        ans[0] = ans[right_answer];
        ans[right_answer] = temp;

        for (int i = 0; i < 3; i++) {
            // The object name is what marks a box as correct or wrong.
            answers[i].gameObject.name = "wrong";
            answers_speed[i] = Random.Range(0.02f, 0.04f);

            answers[i].gameObject.transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, Random.Range(-12, 12));
            answers[i].gameObject.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = ArabicFixer.Fix(ans[i]);

            float scale = Random.Range(0.85f, 1.10f);

            answers[i].gameObject.transform.localScale = new Vector3(scale, scale, scale);
        }

        answers[right_answer].gameObject.name = "right";

        answers_showing = true;
    }

    /// <summary>
    /// result tells whether the correct box was picked; pos is that box's position and places the
    /// particles.
    /// </summary>
    public void AnswerQuestion(bool result, Vector2 pos) {
        AudioManager.instance.PlaySound("woosh");

        question_answered = true;

        if (result) {
            tick.GetComponent<SpriteRenderer>().sprite = tick_right;
            AudioManager.instance.PlaySound("complete");
            AudioManager.instance.PlaySound("treasure");
            // A right answer adds 100 to score_extra.
            UpdateScore(100);

            treasure_particles.transform.position = new Vector2(pos.x, pos.y - 0.25f);
            treasure_particles.Play();
        }
        else {
            tick.GetComponent<SpriteRenderer>().sprite = tick_wrong;

            // A wrong answer kills the player and sets question_mistake, which makes Recover reuse
            // the question platform instead of the bottom land.
            PlayerManager.instance.Die();

            answer_wrong_particles.transform.position = new Vector2(pos.x, pos.y - 1f);
            answer_wrong_particles.Play();

            question_mistake = true;
        }

        for (int i = 0; i < 3; i++) {
            // Faster speeds so the boxes leave the screen quickly.
            answers_speed[i] = Random.Range(0.06f, 0.08f);
        }

        tick.SetActive(true);
        // The tick appears at the middle of the current view.
        tick.transform.position = new Vector2(0, Camera.main.transform.position.y);
        tick.GetComponent<Animator>().Play("Tick", -1, 0f);

        StartCoroutine(HideQuestion());
    }

    IEnumerator HideQuestion() {
        yield return new WaitForSeconds(3f);

        // All flags are cleared only after this delay; Update then starts the next question once
        // question_active is set again.
        question_box.GetComponent<Animator>().Play("QuestionBox_Exit");
        ResetQuestionAnswers();

        answers_showing = false;
        question_active = false;
        question_answered = false;
        question_showing = false;
        question_floor_reached = false;

        // Restarts LevelManager's floor count and floor creation for the next stretch.
        LevelManager.instance.total_floors_count = 0;
        LevelManager.instance.question_active = false;
        LevelManager.instance.ShowPostQuestionSpring();
        LevelManager.instance.CreateFloors();
    }

    void ResetQuestionAnswers() {
        for (int i = 0; i < 3; i++) {
            answers[i].gameObject.SetActive(true);
            // Places each box two units above the top edge of the current view, so it falls into
            // sight.
            answers[i].gameObject.transform.position = new Vector2(answers_x[i], Camera.main.transform.position.y + worldScreenHeight / 2f + 2f);
        }
    }

    public void UpdateScore(int value) {
        score_extra += value;
        DisplayScore();
    }

    void DisplayScore() {
        // Score is height points plus bonus points. With max_y_reached 3.7 and score_up 5 the
        // height part is floor(18.5) = 18, and 100 from a right answer makes 118. Negative heights
        // count as 0.
        score_height = (int) Mathf.Floor(max_y_reached * score_up);

        if (score_height < 0) {
            score_height = 0;
        }

        int final_score = score_height + score_extra;

        if (MissionsManager.instance != null) {
            // MissionsManager slot 2 tracks the running score.
            MissionsManager.instance.targets_reached[2] = final_score;
        }

        txt_score.text = final_score.ToString();
    }

    public void UpdateLives(int value) {
        lives += value;
        DisplayLives();
    }

    void DisplayLives() {
        txt_lives.text = lives.ToString();
    }

    /// <summary>
    /// Each death starts an interstitial ad and takes one life. With the two starting lives, the
    /// first death recovers and the second ends the game.
    /// </summary>
    public void GameOver() {
        StartCoroutine(AdsManager.instance.ShowAd());

        UpdateLives(-1);

        if (lives > 0) {
            StartCoroutine(Recover());
        }
        else {
            string device_id = SystemInfo.deviceUniqueIdentifier;
            string name = PlayerPrefs.GetString("name");
            // The score is read back from the text that DisplayScore keeps current.
            int score_net = int.Parse(txt_score.text);
            string token = Random.Range(100, 999).ToString() + ((score_net * 51) + 1871235).ToString();

            // Hidden here; ShowScores shows it again only for a new best.
            new_score.SetActive(false);

            // Sends the score, the escaped device id and name, the recoveries used and the saved
            // mission id. DataManager only logs the reply.
            StartCoroutine(DataManager.instance.GetData("score", false, "&score=" + txt_score.text + "&device_id=" + UnityWebRequest.EscapeURL(device_id) + "&token=" + token + "&name=" + UnityWebRequest.EscapeURL(name) + "&lives=" + lives_used + "&missions=" + PlayerPrefs.GetInt("mission_id")));
            StartCoroutine(ShowScores());
        }
    }

    IEnumerator ShowScores() {
        yield return new WaitForSeconds(1.5f);

        int score_net = int.Parse(txt_score.text);

        // A new best is saved. The player is then frozen, moved left of center, drawn on top,
        // enlarged 1.75 times and set dancing.
        if (PlayerPrefs.GetInt("score") < score_net) {
            PlayerPrefs.SetInt("score", score_net);

            PlayerManager PLAYER = PlayerManager.instance;

            PLAYER.GetComponent<Rigidbody2D>().Sleep();
            PLAYER.GetComponent<Rigidbody2D>().gravityScale = 0f;
            PLAYER.GetComponent<Rigidbody2D>().mass = 0f;
            PLAYER.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
            PLAYER.transform.position = new Vector2(-1.5f, Camera.main.transform.position.y);
            PLAYER.transform.rotation = Quaternion.Euler(0, 0, 0);
            PLAYER.head.transform.rotation = Quaternion.Euler(0, 0, 0);
            PLAYER.GetComponent<SpriteRenderer>().sortingOrder = 100;
            PLAYER.GetComponent<Animator>().Play("Character_Dance");
            PLAYER.transform.localScale = new Vector2(PLAYER.transform.localScale.x * 1.75f, PLAYER.transform.localScale.y * 1.75f);

            new_score.SetActive(true);
        }
        
        label_score_now.text = ArabicFixer.Fix("رصيد اللعبة");
        label_score_high.text = ArabicFixer.Fix("رصيدك القياسي");

        score_now.text = score_net.ToString();
        score_high.text = PlayerPrefs.GetInt("score").ToString();

        score_panel.SetActive(true);
    }

    IEnumerator Recover() {
        yield return new WaitForSeconds(3f);

        started = false;

        lives_used++;

        // After an ordinary fall, the land is placed 0.18 units above the bottom of the view and
        // made solid, and recovery floors start from it. After a wrong answer, the question
        // platform is made solid instead.
        if (!question_mistake) {
            land.transform.position = new Vector2(0, Camera.main.transform.position.y - worldScreenHeight / 2 + 0.18f);
            land.GetComponent<BoxCollider2D>().isTrigger = false;
            LevelManager.instance.CreateRecoveryFloors(land.transform.position.y);
        }
        else {
            LevelManager.instance.question_land_p.GetComponent<BoxCollider2D>().isTrigger = false;
        }

        // Cleared so the next death counts as ordinary unless a new wrong answer sets it again.
        question_mistake = false;

        for (int i = 0; i <= 2; i++) {
            string type;

            if (i == 0) {
                type = "Floor";
            }
            else if (i == 1) {
                type = "Coin";
            }
            else {
                type = "Enemy";
            }

            GameObject[] GO = GameObject.FindGameObjectsWithTag(type);

            foreach (GameObject go in GO) {
                // Clears floors, coins and enemies more than two units below the view, skipping
                // any at x -6 or less. For a Floor-tagged object the parent is destroyed too.
                if (go.transform.position.y < Camera.main.transform.position.y - 2f && go.transform.position.x > -6f) {
                    Destroy(go);

                    if (i == 0) {
                        Destroy(go.transform.parent.gameObject);
                    }
                }
            }
        }

        PlayerManager.instance.Recover();
    }

    void OpenLocalAd() {
        // Needs active_ads_links loaded and active_local_ad_id within its range.
        Application.OpenURL(DataManager.instance.active_ads_links[AdsManager.instance.active_local_ad_id]);
    }
}
