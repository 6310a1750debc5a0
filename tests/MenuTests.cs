/*
 * Drives the loading and menu scenes through a Play object and the stub Engine's frame loop, then
 * checks scene names, UI texts, visibility, saved PlayerPrefs and the console lines the game
 * prints. Each test opens its own Play in a using block, so it is disposed when the test ends.
 * Most tests reach the menu through ToMenu and then act with Do command strings such as clicks,
 * waits and field sets. Some tests step frames directly with Engine.Frame or Engine.Run. Some
 * reload the menu with SceneManager.LoadScene, which only records the scene; the load happens at
 * the end of the next frame.
 */
using System.Linq;
using ArabicSupport;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Play;

public class MenuTests
{
    [Fact]
    public void Job01_LoadingFetchesTheDataAndOpensTheMenu()
    {
        using Play play = new Play();
        // Run(0.5f) steps 25 frames of 0.02 s, and the scene must still be Loading. Run(0.6f)
        // below adds 30 more frames before the Menu is expected.
        Engine.Run(0.5f);
        Assert.Equal("Loading", Engine.scene);
        // Each data request is expected to appear among the console lines as its full URL.
        foreach (string type in new[] { "bg", "questions", "version&system=android", "google_ads", "active_ads", "active_ads_links" })
            Assert.Contains(play.Url + "data.php?type=" + type, play.Lines);
        // Seven distinct ids that are not in the order 1 to 7 show the questions arrive shuffled.
        Assert.Equal(7, DataManager.instance.questions.Select(q => q.id).Distinct().Count());
        Assert.NotEqual(new[] { 1, 2, 3, 4, 5, 6, 7 }, DataManager.instance.questions.Select(q => q.id));
        Assert.Equal(30, DataManager.instance.google_ads);
        Assert.Equal(new[] { "ad_1.png", "ad_2.png" }, DataManager.instance.active_ads);
        Engine.Run(0.6f);
        Assert.Equal("Menu", Engine.scene);
    }

    [Fact]
    public void Job02_LoadingErrorRetriesOnceTheServerIsUp()
    {
        using Play play = new Play(serverUp: false);
        // Five frames are enough for the failed fetch to put the error text up.
        Engine.Run(0.1f);
        Assert.Equal(ArabicFixer.Fix("لم يتم الاتصال بنجاح. قم بالتأكد من اتصالك بشبكة الإنترنت."), Text("txt_error"));
        // The server is started before the retry click, so the retry can succeed. The error button
        // must hide at once, and the Menu must follow within the limit given to Until.
        play.StartServer();
        play.Do("click btn_error");
        Assert.False(Shown("btn_error"));
        Until(() => Engine.scene == "Menu", 2);
    }

    [Fact]
    public void Job03_CustomBackgroundColoursMenuAndGame()
    {
        using Play play = new Play(d => d["bg"] = "back.png*10-20-30*40-50-60");
        play.ToMenu();
        Color sky = new Color32(10, 20, 30, 255), land = new Color32(40, 50, 60, 255);
        Assert.Same(DataManager.instance.bg_sprite, Get<Image>("custom_bg").sprite);
        Assert.Equal(sky, Get<Image>("bg").color);
        Assert.Equal(sky, Camera.main.backgroundColor);
        play.Do("click btn_play", "wait 0.5");
        Assert.Equal(sky, Get<SpriteRenderer>("sky").color);
        Assert.Equal(sky, Camera.main.backgroundColor);
        Assert.Equal(land, Get<SpriteRenderer>("bg_land").color);
        Assert.Same(DataManager.instance.bg_sprite, Get<SpriteRenderer>("bg").sprite);
    }

    [Fact]
    public void Job04_UpdatePopupOpensTheStoreOrCloses()
    {
        using Play play = new Play(d => d["version"] = "1.5");
        play.ToMenu();
        Assert.Equal(ArabicFixer.Fix("يوجد تحديث جديد متوافر للعبة، هل تود بتحديث اللعبة الآن؟"), Text("popup_update_txt"));
        play.Do("click popup_update_btn_yes");
        Assert.False(Shown("popups"));
        Assert.Contains("[url] " + play.Url + "store.php?system=android", play.Lines);
        // LoadScene only records the scene; the 0.1 s wait runs the frames that actually rebuild
        // the Menu.
        SceneManager.LoadScene("Menu");
        play.Do("wait 0.1", "click popup_update_btn_no");
        Assert.False(Shown("popup_update"));
        DataManager.instance.version = "1.0.1";
        SceneManager.LoadScene("Menu");
        play.Do("wait 0.1");
        Assert.True(Shown("popup_update"));
    }

    [Fact]
    public void RatingPopupShowsOnceInTenStartsAfterFiveGamesUntilRated()
    {
        using Play play = new Play();
        // With 5 games played no popup may show; raising games to 6 makes the rating popup
        // possible.
        play.ToMenu(games: 5);
        Assert.False(Shown("popup_update"));
        PlayerPrefs.SetInt("games", 6);
        int shown = 0;
        for (int i = 0; i < 100; i++)
        {
            SceneManager.LoadScene("Menu");
            // One Frame ends by loading the pending scene and running its Awake and Start, so the
            // check sees the freshly built Menu.
            Engine.Frame();
            if (Shown("popup_update")) shown++;
        }
        // About one start in ten should show it, so 100 reloads are allowed anywhere from 4 to 20
        // showings to absorb the randomness.
        Assert.InRange(shown, 4, 20);
        // This keeps reloading until the random roll shows the popup. Rating through it must then
        // stop every later showing.
        while (!Shown("popup_update"))
        {
            SceneManager.LoadScene("Menu");
            Engine.Frame();
        }
        play.Do("click popup_update_btn_yes");
        Assert.Equal(1, PlayerPrefs.GetInt("rated"));
        for (int i = 0; i < 30; i++)
        {
            SceneManager.LoadScene("Menu");
            Engine.Frame();
            Assert.False(Shown("popup_update"));
        }
    }

    [Fact]
    public void Job05_NameAndControlAreSaved()
    {
        using Play play = new Play();
        play.ToMenu(name: null);
        play.Do("click btn_options", "click popup_name_btn_yes");
        Assert.True(Shown("popup_name"));
        // Confirming with an empty name keeps the popup open and saves an empty string.
        Assert.Equal("", PlayerPrefs.GetString("name"));
        play.Do("set popup_name_input Sara", "set popup_drp_control 1", "click popup_name_btn_yes");
        Assert.False(Shown("popup_name"));
        Assert.Equal("Sara", PlayerPrefs.GetString("name"));
        Assert.Equal(1, PlayerPrefs.GetInt("control"));
        float x = Player.transform.position.x;
        // With control 1, pressing mid-screen (540 of the 1080-pixel width) and moving to the
        // right edge must move the player more than 0.5 units right in 0.2 s, which is 10 frames.
        play.Do("press 540", "move 1080", "wait 0.2");
        Assert.True(Player.transform.position.x > x + 0.5f);
        play.Do("click btn_options", "click popup_name_btn_no");
        Assert.False(Shown("popups"));
    }

    [Fact]
    public void Job06_PlayAsksTheNameThenShowsTheHelpThenOpensTheGame()
    {
        using Play play = new Play();
        // No saved name and no games played make Play ask for the name first and then show the
        // help.
        play.ToMenu(name: null, games: 0);
        play.Do("click btn_play");
        Assert.True(Shown("popup_name"));
        play.Do("set popup_name_input Ali", "click popup_name_btn_yes");
        Assert.True(Shown("help_rotate"));
        // Two clicks reach page 3, and the third leaves the help and starts the FadeIn toward the
        // Game scene.
        play.Do("click help_btn", "click help_btn");
        Assert.True(Shown("help_page_3"));
        play.Do("click help_btn");
        Assert.Equal("FadeIn", Get<Animator>("FADE").state);
        Until(() => Engine.scene == "Game", 0.5f);
    }

    [Fact]
    public void Job07_HelpShowsThreePagesForTheControlMode()
    {
        using Play play = new Play();
        play.ToMenu();
        play.Do("click btn_help");
        Assert.True(Shown("help_rotate"));
        Assert.False(Shown("help_finger"));
        play.Do("click help_btn");
        Assert.True(Shown("help_page_2"));
        play.Do("click help_btn");
        Assert.True(Shown("help_page_3"));
        play.Do("click help_btn");
        Assert.False(Shown("help_bg"));
        PlayerPrefs.SetInt("control", 1);
        play.Do("click btn_help");
        Assert.True(Shown("help_finger"));
        Assert.False(Shown("help_rotate"));
        Assert.Equal("Menu", Engine.scene);
    }

    [Fact]
    public void Job08_HighScoresFromTheServer()
    {
        using Play play = new Play();
        // Two scores are posted before the menu opens, each with a token built from its own score
        // by the same formula, so the list has entries to show.
        play.Fetch("type=score&score=300&device_id=d1&token=123" + (300 * 51 + 1871235) + "&name=Sara&lives=2&missions=4");
        play.Fetch("type=score&score=500&device_id=d2&token=456" + (500 * 51 + 1871235) + "&name=Omar&lives=3&missions=1");
        play.ToMenu();
        PlayerPrefs.SetInt("score", 120);
        // The click is invoked directly so the loading text can be checked before any frame runs.
        // The request's coroutine resumes on the next Frame and fills the list.
        Get<Button>("btn_scores").onClick.Invoke();
        Assert.Equal(ArabicFixer.Fix("جاري التحميل"), Text("highscores_loading"));
        Engine.Frame();
        Assert.Equal(ArabicFixer.Fix("الأرصدة القياسية اليوم"), Text("highscores_title"));
        // Entries are expected highest score first, so Omar's 500 comes before Sara's 300.
        Assert.Equal("1-  Omar\n2-  Sara\n", Text("highscores_names"));
        Assert.Equal("500\n300\n", Text("highscores_scores"));
        Assert.Equal("120", Text("highscores_myscore2"));
        play.Do("click highscores_btn_missions", "wait 0.02");
        Assert.Equal(ArabicFixer.Fix("الأكثر تحقيق للمهمات"), Text("highscores_title"));
        // Sorting by missions orders Sara's 4 before Omar's 1.
        Assert.Equal("4\n1\n", Text("highscores_scores"));
        play.Do("click highscores_btn_all", "wait 0.02");
        Assert.Equal(ArabicFixer.Fix("الأرصدة القياسية"), Text("highscores_title"));
        play.Do("click highscores_btn_close");
        Assert.False(Shown("highscores"));
    }

    [Fact]
    public void HighScoreListWithNoEntriesShowsNoLines()
    {
        using Play play = new Play();
        play.ToMenu();
        play.Do("click btn_scores", "wait 0.02");
        // With nothing posted, the names text must stay empty while the title still shows.
        Assert.Equal("", Text("highscores_names"));
        Assert.True(Shown("highscores_title"));
    }

    [Fact]
    public void Job09_SoundAndMusicToggle()
    {
        using Play play = new Play();
        play.ToMenu();
        play.Do("click btn_sound");
        // Turning sound off stores -1, and turning music back on stores 1.
        Assert.Equal(-1, PlayerPrefs.GetInt("sound"));
        Assert.Equal("sound_off", Get<Image>("btn_sound").sprite.name);
        int before = play.Lines.Count;
        play.Do("click btn_music");
        Assert.Equal(-1, PlayerPrefs.GetInt("music"));
        Assert.False(Get<AudioSource>("AudioManager").isPlaying);
        Assert.Equal("music_off", Get<Image>("btn_music").sprite.name);
        play.Do("click btn_music");
        Assert.Equal(1, PlayerPrefs.GetInt("music"));
        Assert.True(Get<AudioSource>("AudioManager").isPlaying);
        play.Do("click btn_play", "wait 1", "tap", "wait 1");
        // Sound stays off through a game, so no "[sound]" line may appear after the count taken
        // above.
        Assert.DoesNotContain(play.Lines.Skip(before), l => l.StartsWith("[sound]"));
    }

    [Fact]
    public void Job10_TenthResetClickClearsEverything()
    {
        using Play play = new Play();
        play.ToMenu();
        // Nine clicks must leave the saved name alone, and the tenth clears it and reloads the
        // Menu. That reload is the second "[scene] Menu" line, after the one from ToMenu.
        for (int i = 0; i < 9; i++) play.Do("click btn_reset");
        Assert.Equal("Ali", PlayerPrefs.GetString("name"));
        play.Do("click btn_reset");
        Assert.Equal("", PlayerPrefs.GetString("name"));
        Assert.Equal(2, play.Count("[scene] Menu"));
    }

    [Fact]
    public void Job11_CreditsHintAndMissionCount()
    {
        using Play play = new Play();
        // The mission id is set before the menu opens, so the menu must show it as the mission
        // count.
        PlayerPrefs.SetInt("mission_id", 3);
        play.ToMenu();
        Assert.Equal("3", Text("mission_count"));
        Assert.False(Shown("mission_hint"));
        play.Do("click mission_hint_btn", "click ccb");
        Assert.Equal("Hint", Get<Animator>("mission_hint").state);
        // The credits click is expected to open the link, which the stub's OpenURL prints as a
        // "[url]" line.
        Assert.Contains("[url] http://www.bluefinlabs.example/?s=supermeesh", play.Lines);
    }

    [Fact]
    public void Job12_MenuCharacterBouncesOnTheLand()
    {
        using Play play = new Play();
        play.ToMenu();
        int jumps = play.Count("[sound] jump");
        // Six seconds are 300 frames; 4 to 7 jumps in that time means steady bouncing. The player
        // must end between the land's height and 3 units above it.
        Engine.Run(6);
        Assert.InRange(play.Count("[sound] jump") - jumps, 4, 7);
        float land = GameObject.Find("land").transform.position.y;
        Assert.InRange(Player.transform.position.y, land, land + 3);
    }
}
