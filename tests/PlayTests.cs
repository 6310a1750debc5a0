/*
 * End-to-end tests. Each test builds a fresh Play, which loads the scene, starts the local server
 * on a free port and seeds the random generator with 1, then walks to the Menu or the Game with
 * ToMenu or ToGame. From there it drives the player with host commands, direct placement and frame
 * stepping. It checks UI text, PlayerPrefs, the flags on the game and player singletons, and the
 * printed log lines such as "[sound] ..." and "[scene] ...". Disposing Play stops the server and
 * fails the test if the engine recorded any error.
 */
using System.Linq;
using ArabicSupport;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class PlayTests
{
    /// <summary>
    /// Floors at x -6 or less are left out of every count and check that uses this helper.
    /// </summary>
    static GameObject[] Floors() => GameObject.FindGameObjectsWithTag("Floor").Where(f => f.transform.position.x > -6).ToArray();

    [Fact]
    public void Job13_TapStartsWithAJumpAndTheCameraAndScoreFollowTheHeight()
    {
        using Play play = new Play();
        // With zero games played, pressing play is expected to open the help pages, so the test
        // clicks through three help_btn pages to reach help_mission.
        play.ToMenu(games: 0);
        play.Do("click btn_play", "click help_btn", "click help_btn", "click help_btn", "wait 0.5");
        Assert.True(Shown("help_mission"));
        // A tap while help_mission is shown must not start the game. After closing it, the tap
        // starts the game with an upward velocity above 7.
        play.Do("tap");
        Assert.False(Game.started);
        play.Do("click help_mission_btn", "tap");
        Assert.True(Game.started);
        Assert.True(Player.GetComponent<Rigidbody2D>().velocity.y > 7);
        // Placed at height 6 for 0.2 s, the score is expected between 30 and 40. The camera should
        // sit no more than half a unit below max_y_reached.
        Place(0, 6);
        Engine.Run(0.2f);
        Assert.InRange(int.Parse(Text("txt_score")), 30, 40);
        Assert.InRange(CameraY, Game.max_y_reached - 0.5f, Game.max_y_reached);
        // A cloud near the centre must drift 0.2 to 0.5 to the right in one second, and no cloud
        // may be left more than 7.1 below the camera.
        GameObject cloud = GameObject.FindGameObjectsWithTag("Cloud").First(c => Mathf.Abs(c.transform.position.x) < 2);
        float x = cloud.transform.position.x;
        Engine.Run(1);
        Assert.InRange(cloud.transform.position.x - x, 0.2f, 0.5f);
        Assert.All(GameObject.FindGameObjectsWithTag("Cloud"), c => Assert.True(c.transform.position.y > CameraY - 7.1f));
    }

    [Fact]
    public void SteeringFollowsTheControlModeAndWrapsAtTheEdges()
    {
        using Play play = new Play();
        play.ToGame();
        // Tilting at 0.3 for 0.2 s moves the player to about x 1. In the default mode, touch input
        // does not steer and the left key does.
        play.Do("tilt 0.3", "wait 0.2", "tilt 0");
        Assert.InRange(Player.transform.position.x, 0.9f, 1.1f);
        play.Do("move 1080", "press 540", "wait 0.2", "release");
        Assert.InRange(Player.transform.position.x, 0.9f, 1.1f);
        play.Do("key left 0.5");
        Assert.True(Player.transform.position.x < 0.5f);
        // The control pref is only read by InitControlMode, so that method is called after the
        // pref changes. In touch mode, moving right from x 2.5 must end below -1.5, past the edge
        // and round to the other side.
        PlayerPrefs.SetInt("control", 1);
        Player.InitControlMode();
        Place(2.5f, Player.transform.position.y);
        play.Do("press 540", "move 1080", "wait 0.2");
        Assert.True(Player.transform.position.x < -1.5f);
    }

    [Fact]
    public void Job14_LevelMakesPlatformsAndRemovesThoseBelowTheView()
    {
        using Play play = new Play();
        play.ToGame();
        // Right after the start, the level holds 26 to 41 floors. The total stays at 41 until the
        // question is answered and closed, and grows once the player climbs on.
        Assert.InRange(Floors().Length, 26, 41);
        Assert.Contains(GameObject.FindGameObjectsWithTag("Coin"), c => c.transform.position.x > -6);
        Assert.Equal("Land_Question", LevelManager.instance.question_land_p.tag);
        Climb(LevelManager.instance.question_land_y);
        // Floors more than 7.6 below the camera are expected to be gone, both before and after the
        // climb.
        Assert.All(Floors(), f => Assert.True(f.transform.position.y > CameraY - 7.6f));
        Answer(true);
        Until(() => !Game.question_active, 4);
        Assert.Equal(41, LevelManager.instance.total_floors_count);
        // The climb targets the floor whose parent is named "20". After it, all four floor types
        // b, h, n and v must appear among the visible floors.
        Climb(Floors().First(f => f.transform.parent.name == "20").transform.position.y);
        Assert.True(LevelManager.instance.total_floors_count > 41);
        Assert.Equal(new[] { "b", "h", "n", "v" }, Floors().Select(f => f.transform.parent.GetComponent<Floor>().type).Distinct().OrderBy(t => t));
        Assert.All(Floors(), f => Assert.True(f.transform.position.y > CameraY - 7.6f));
    }

    [Fact]
    public void Job15_PickupsScoreAndHelp()
    {
        using Play play = new Play();
        play.ToGame();
        LevelManager level = LevelManager.instance;
        // Each Touch puts a template copy on the player for one frame. A coin adds 1 and energy
        // adds 50 (1 + 50 = 51) and destroys its copy; a life raises lives from 2 to 3.
        Touch(level.coin);
        Assert.Equal("1", Text("txt_score"));
        GameObject treasure = Touch(level.energy);
        Assert.Equal("51", Text("txt_score"));
        Assert.True(treasure == null);
        Touch(level.live);
        Assert.Equal("3", Text("txt_lives"));
        // Standing 0.45 above a breakable floor must destroy it within 0.1 s and log the hit
        // sound.
        GameObject breakable = Floors().First(f => f.transform.parent.GetComponent<Floor>().type == "b").transform.parent.gameObject;
        Place(breakable.transform.position.x, breakable.transform.position.y + 0.45f);
        Engine.Run(0.1f);
        Assert.True(breakable == null);
        Assert.Contains("[sound] hit", play.Lines);
        // A spring 2.6 below the camera, with the player 0.3 above it, must launch the player
        // upward faster than 18.
        Copy(level.spring, 0, CameraY - 2.6f);
        Place(0, CameraY - 2.3f);
        Engine.Frame();
        Assert.True(Player.GetComponent<Rigidbody2D>().velocity.y > 18);
    }

    [Fact]
    public void EnemyIsStompedFromAboveAndDeadlyFromTheSide()
    {
        using Play play = new Play();
        // The game is left unstarted. A player 0.3 above an enemy stomps it: its first child
        // becomes "dead", the score becomes 10, and within a second it falls below -4.
        play.ToGame(tap: false);
        GameObject enemy = Copy(LevelManager.instance.enemy, 0, -3.6f);
        Place(0, -3.3f);
        Engine.Frame();
        Assert.Equal("dead", enemy.transform.GetChild(0).name);
        Assert.Equal("10", Text("txt_score"));
        Engine.Run(1);
        Assert.True(enemy.transform.position.y < -4);
        // Here the enemy is 0.3 above the player instead, so the contact costs a life, from 2 to
        // 1.
        Copy(LevelManager.instance.enemy, 0, -3.2f);
        Place(0, -3.5f);
        Engine.Frame();
        Assert.Equal("1", Text("txt_lives"));
    }

    [Fact]
    public void ShieldProtectsTwelveSecondsKillsEnemiesAndBlinksAtTheEnd()
    {
        using Play play = new Play();
        play.ToGame(tap: false);
        // With the shield on, an enemy 0.5 to the side at the player's height dies and lives stay
        // at 2.
        Touch(LevelManager.instance.shield);
        Assert.True(Player.shield.activeSelf);
        Engine.Run(0.5f);
        GameObject enemy = Copy(LevelManager.instance.enemy, 0.5f, Player.transform.position.y);
        Engine.Frame();
        Assert.Equal("dead", enemy.transform.GetChild(0).name);
        Assert.Equal("2", Text("txt_lives"));
        Engine.Run(9);
        // Sampling the shield's alpha over 100 frames near the end of its time must give exactly
        // two values, which is the blink. One second later the shield is off.
        float[] alphas = Enumerable.Range(0, 100).Select(i => { Engine.Frame(); return Player.shield.GetComponent<SpriteRenderer>().color.a; }).Distinct().ToArray();
        Assert.Equal(2, alphas.Length);
        Engine.Run(1);
        Assert.False(Player.shield.activeSelf);
    }

    [Fact]
    public void Job16_QuestionFromTheServerRightAnswerScores()
    {
        using Play play = new Play();
        play.ToGame();
        float land = LevelManager.instance.question_land_y;
        Place(0, land + 1);
        // Standing on the question land makes the question text arrive. It must equal the shaped
        // text of the first question from the server.
        Until(() => Text("question_box_text") != "", 3);
        Question question = DataManager.instance.questions[0];
        Assert.Equal(ArabicFixer.Fix(question.question), Text("question_box_text"));
        // The answers stay hidden for 2.4 s more, then appear within 0.2 s, with the camera 4.6 to
        // 5 above the land and a1 on the right answer's label.
        Engine.Run(2.4f);
        Assert.False(Game.answers_showing);
        Until(() => Game.answers_showing, 0.2f);
        Assert.InRange(CameraY, land + 4.6f, land + 5);
        Assert.Equal(ArabicFixer.Fix(question.a1), GameObject.Find("right").transform.GetChild(0).GetChild(0).GetComponent<Text>().text);
        int score = int.Parse(Text("txt_score"));
        // A right answer adds 100 and shows tick_right. Three seconds later at least six springs
        // stand at land + 0.3, while the floor total is still 41.
        Answer(true);
        Assert.Equal(score + 100, int.Parse(Text("txt_score")));
        Assert.Equal("tick_right", Get<SpriteRenderer>("tick").sprite.name);
        Engine.Run(3);
        Assert.True(GameObject.FindGameObjectsWithTag("Spring").Count(s => s.transform.position.y == land + 0.3f) >= 6);
        Assert.Equal(41, LevelManager.instance.total_floors_count);
    }

    [Fact]
    public void WrongAnswerKillsAndThePlayerRecoversOnTheQuestionLand()
    {
        using Play play = new Play();
        play.ToGame();
        // A wrong answer shows tick_wrong and takes a life, from 2 to 1. After 4 s the player
        // rests 0.5 to 0.65 above the question land, and the game waits unstarted for a tap.
        Answer(false);
        Assert.Equal("tick_wrong", Get<SpriteRenderer>("tick").sprite.name);
        Assert.Equal("1", Text("txt_lives"));
        Engine.Run(4);
        Assert.InRange(Player.transform.position.y, LevelManager.instance.question_land_y + 0.5f, LevelManager.instance.question_land_y + 0.65f);
        Assert.False(Game.started);
    }

    [Fact]
    public void RightAnswerFallingPastCountsAsWrong()
    {
        using Play play = new Play();
        play.ToGame();
        Place(0, LevelManager.instance.question_land_y + 1);
        Until(() => Game.answers_showing, 8);
        Until(() =>
        {
            // Holding the player at x -2.8 instead of under an answer still ends the question, and
            // it is scored as wrong.
            Player.transform.position = new Vector2(-2.8f, Player.transform.position.y);
            return Game.question_answered;
        }, 20);
        Assert.Equal("tick_wrong", Get<SpriteRenderer>("tick").sprite.name);
        Assert.Equal("1", Text("txt_lives"));
    }

    [Fact]
    public void Job17_LivesThenGameOverSendsTheScore()
    {
        using Play play = new Play();
        play.ToGame();
        // The first fall costs a life. After 3.2 s a new land stands at CameraY - 5 + 0.18 with
        // the player on it, and a tap restarts the game.
        Fall();
        Assert.Equal("1", Text("txt_lives"));
        Engine.Run(3.2f);
        float land = GameObject.Find("land").transform.position.y;
        Assert.Equal(CameraY - 5 + 0.18f, land, 3);
        Assert.InRange(Player.transform.position.y, land + 0.5f, land + 0.65f);
        play.Do("tap");
        Assert.True(Game.started);
        // With one life left, the second fall ends the game. After 1.5 s the panel shows the score
        // as both current and high, it is saved to PlayerPrefs, and the server lists it as
        // "Ali*score#".
        Place(0, 3);
        Engine.Frame();
        Fall();
        int score = int.Parse(Text("txt_score"));
        Engine.Run(1.5f);
        Assert.True(Shown("score_panel"));
        Assert.Equal(score.ToString(), Text("score_now"));
        Assert.Equal(score.ToString(), Text("score_high"));
        Assert.Equal(score, PlayerPrefs.GetInt("score"));
        Assert.Equal("Character_Dance", Player.GetComponent<Animator>().state);
        Assert.Contains("Ali*" + score + "#", play.Fetch("type=highscores_all"));
        // Replay loads Game a second time, and close returns to the Menu.
        play.Do("click btn_score_replay", "wait 0.5");
        Assert.Equal(2, play.Count("[scene] Game"));
        play.Do("click btn_close", "wait 0.5");
        Assert.Equal("Menu", Engine.scene);
    }

    [Fact]
    public void Job18_MissionReachedSavesTheNextOne()
    {
        using Play play = new Play();
        // Mission 4 with its matching code has a target of 60. Reaching y 60 plays magic and saves
        // mission 5 with its code. About 6 s later the panel shows the next mission, titled #6.
        PlayerPrefs.SetInt("mission_id", 4);
        PlayerPrefs.SetString("mission_code", "WFEJJLK");
        play.ToGame();
        Assert.Equal(ArabicFixer.Fix("قم بالصعود للأعلى مسافة 60 متر", false, false), Text("txt_mission_details"));
        Assert.Equal("0 / 60", Text("txt_mission_progress"));
        Place(0, 60);
        Engine.Frame();
        Assert.Contains("[sound] magic", play.Lines);
        Assert.Equal(5, PlayerPrefs.GetInt("mission_id"));
        Assert.Equal("FWEBJN", PlayerPrefs.GetString("mission_code"));
        Engine.Run(6.1f);
        Assert.Equal(ArabicFixer.Fix("قم بالإجابة عن 2 سؤال بشكل صحيح", false, false), Text("txt_mission_details"));
        Assert.Equal(ArabicFixer.Fix("المهمة التالية #6", false, false), Text("txt_mission_details_title"));
    }

    [Fact]
    public void Job19_NetworkAdAfterEveryOtherDeath()
    {
        using Play play = new Play(d => d["google_ads"] = 100);
        play.ToGame();
        var first = AdsManager.instance.interstitial;
        Fall();
        Engine.Run(3.1f);
        Assert.DoesNotContain(play.Lines, l => l.StartsWith("[ad]"));
        Fall();
        Engine.Run(2.1f);
        Assert.Single(play.Lines, l => l.StartsWith("[ad] interstitial"));
        Assert.NotSame(first, AdsManager.instance.interstitial);
    }

    [Fact]
    public void LocalAdShowsTheServersImageAndOpensItsLink()
    {
        using Play play = new Play(d => d["google_ads"] = -1);
        play.ToGame();
        Fall();
        Engine.Run(3.1f);
        Fall();
        Engine.Run(2.1f);
        Assert.NotNull(Get<Image>("local_ad_image").sprite);
        play.Do("click local_ad_image");
        Assert.Contains("[url] " + DataManager.instance.active_ads_links[AdsManager.instance.active_local_ad_id], play.Lines);
        play.Do("click local_ad_button");
        Assert.False(Shown("local_ad"));
    }

    [Fact]
    public void Job20_SoundsAndVoices()
    {
        using Play play = new Play();
        play.ToGame(tap: false);
        // Energy must give ten coin sounds within 1.2 s. A later fall logs the lose sound and one
        // voices_lose_ clip.
        Touch(LevelManager.instance.energy);
        Engine.Run(1.2f);
        Assert.Equal(10, play.Count("[sound] coin"));
        Engine.Run(9.5f);
        Fall();
        Assert.Contains("[sound] lose", play.Lines);
        Assert.Contains(play.Lines, l => l.StartsWith("[sound] voices_lose_"));
    }

    [Fact]
    public void Job21_ArabicTextIsShapedInVisualOrder()
    {
        using Play play = new Play();
        play.ToMenu();
        play.Do("click btn_help");
        // After one frame, the help button, the TextMesh fix and the GUIText fix are expected to
        // give the same shaped word. In the GUIText form, the number comes before the word.
        Assert.Equal("\uFE94\uFECC\uFE91\uFE8E\uFE98\uFEE3", Text("help_btn_text"));
        Assert.Contains(" - Bluefin Labs :", Text("cc"));
        GameObject mesh = new GameObject("mesh");
        mesh.AddComponent<TextMesh>();
        mesh.AddComponent<Fix3dTextCS>().text = "متابعة";
        GameObject gui = new GameObject("gui");
        gui.AddComponent<GUIText>();
        gui.AddComponent<FixGUITextCS>().text = "متابعة 12";
        Engine.Frame();
        Assert.Equal("\uFE94\uFECC\uFE91\uFE8E\uFE98\uFEE3", mesh.GetComponent<TextMesh>().text);
        Assert.Equal("\u0661\u0662 \uFE94\uFECC\uFE91\uFE8E\uFE98\uFEE3", gui.GetComponent<GUIText>().text);
    }
}
