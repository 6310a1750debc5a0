/*
 * Loads game data from a web server at startup and keeps it for the whole session, since the
 * object survives scene loads and is reached through the static instance. Start starts one GetData
 * coroutine per data type; each builds a query URL, waits for the reply and stores or forwards the
 * body according to its type. The question list arrives as JSON records, is shuffled, and
 * LoadingManager starts the game. The background reply starts a second download that turns an
 * image into bg_sprite. Requests run at the same time, so fields fill in whatever order the
 * replies arrive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class DataManager : MonoBehaviour {
    /// <summary>
    /// Set in Start; GameManager sends the player to the Loading scene while it is still null.
    /// </summary>
    public static DataManager instance;

    public string ServerURL;

    public string version = "-100";
    public int google_ads = 100;
    /// <summary>
    /// Read by GameManager: bg[0] is the image file name under ServerURL + "bg/", and bg[1] and
    /// bg[2] are dash-separated red-green-blue byte triples. The empty defaults stay when the
    /// server sends an empty body.
    /// </summary>
    public string[] bg = {"", "", ""};
    public string[] active_ads;
    public string[] active_ads_links;
    public string system;

    public List<Question> questions = new List<Question>();

    public Sprite bg_sprite;
    public int last_question_asked;

    UnityWebRequest wwwTexture;
    Texture2D texture;

    void Start() {
        instance = this;
        DontDestroyOnLoad(instance);

        if (string.IsNullOrEmpty(ServerURL)) ServerURL = "https://game-server.example/quiz/";

        // All six requests start in the same frame and none waits for another.
        StartCoroutine(GetData("bg", false, ""));
        StartCoroutine(GetData("questions", true, ""));

        system = "android";

        StartCoroutine(GetData("version", false, "&system=" + system));
        StartCoroutine(GetData("google_ads", false, ""));
        StartCoroutine(GetData("active_ads", false, ""));
        StartCoroutine(GetData("active_ads_links", false, ""));
    }

    public IEnumerator GetData(string type, bool array, string arguments = "") {
        // Example: type "version" with arguments "&system=android" gives ServerURL +
        // "data.php?type=version&system=android". Arguments must already be escaped and must start
        // with "&".
        string url = ServerURL + "data.php?type=" + type + arguments;
        Debug.Log(url);

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();

        // Only transport failures land here. An HTTP error status goes to the else branch and is
        // skipped by the 200 check, so only a failed questions request reaches LoadingManager.
        if (www.isNetworkError) {
            if (type == "questions") {
                LoadingManager.instance.ErrorLoading();
            }

            Debug.Log(www.error);
        }
        else {
            string result = www.downloadHandler.text;

            if (www.responseCode == 200) {
                if (array) {
                    if (result != "") {
                        // Array replies are records joined by "@@@". Each record must be JSON for
                        // a Question, and records are appended to any already in the list.
                        string[] items = result.Split(new string[] {"@@@"}, System.StringSplitOptions.None);

                        foreach (string item in items) {
                            if (type == "questions") {
                                questions.Add(JsonUtility.FromJson<Question>(item));
                            }
                        }

                        if (type == "questions") {
                            StartCoroutine(LoadingManager.instance.StartGame());

                            // Fisher-Yates shuffle: slot i swaps with a random slot from i to the
                            // end, because the int overload of Random.Range excludes its maximum.
                            // Every order gets equal odds.
                            for (int i = 0; i < questions.Count; i++) {
                                Question temp = questions[i];
                                int random_index = Random.Range(i, questions.Count);
                                questions[i] = questions[random_index];
                                questions[random_index] = temp;
                            }
                        }
                    }
                }
                else {
                    if (type == "version") {
                        version = result;
                    }
                    else if (type == "google_ads") {
                        // The body must be a plain integer; int.Parse throws otherwise and the
                        // coroutine stops there.
                        google_ads = int.Parse(result);
                    }
                    else if (type == "active_ads") {
                        active_ads = result.Split("*".ToCharArray());
                    }
                    else if (type == "active_ads_links") {
                        active_ads_links = result.Split("*".ToCharArray());
                    }
                    else if (type == "bg") {
                        // An empty body keeps the default array and skips the image download,
                        // which leaves bg_sprite null.
                        if (result.Length > 0) {
                            bg = result.Split("*".ToCharArray());
                            StartCoroutine(loadCustomTexture());
                        }
                    }
                    else if (type == "highscores_all" || type == "highscores_day" || type == "highscores_missions") {
                        if (MenuManager.instance != null) {
                            MenuManager.instance.DisplayScores(result, type);
                        }
                    }

                    Debug.Log(type + ": " + result);
                }
            }
        }

        www.Dispose();
    }

    /// <summary>
    /// Fetches the background image named by bg[0]. On failure bg_sprite stays null, and
    /// GameManager then keeps its default background.
    /// </summary>
    IEnumerator loadCustomTexture() {
        string url = ServerURL + "bg/" + bg[0];
        wwwTexture = UnityWebRequestTexture.GetTexture(url);
        yield return wwwTexture.SendWebRequest();

        if (string.IsNullOrEmpty(wwwTexture.error)) {
            texture = DownloadHandlerTexture.GetContent(wwwTexture);
            createCustomTexture();
        }
        else {
            Debug.Log("ERROR LOADING TEXTURE");
        }

        wwwTexture.Dispose();
    }

    public void createCustomTexture() {
        // The sprite covers the whole texture, with its pivot at the center.
        bg_sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        Debug.Log("Custom Texture Loaded");
    }
}
