// The start, standing in for the Unity player's scenes: each builder makes the objects that the
// scripts of the scene Loading, Menu or Game read, wires every public field the way the inspector
// would, and names each object after the field that points at it. Sprites and clips are blank
// placeholders named after their fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The default address, used when Main gets no argument. Register overwrites it before Loading
    /// is built, and Loading copies it into DataManager.
    /// </summary>
    public static string ServerURL = "http://127.0.0.1:5080/quiz/";
    /// <summary>
    /// Maps names to the objects of the scene being built. Repeated Get calls within one scene
    /// return the same object, which is how wired fields, Under calls and builders meet. Each
    /// builder clears the map first, so every scene gets fresh objects.
    /// </summary>
    static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

    public static void Register(string serverUrl)
    {
        ServerURL = serverUrl;
        Engine.RegisterScene("Loading", Loading);
        Engine.RegisterScene("Menu", Menu);
        Engine.RegisterScene("Game", Game);
    }

    static void Loading()
    {
        named.Clear();
        Camera();
        Script<LoadingManager>("LoadingManager");
        // DataManager and AdsManager are added with AddComponent rather than Script, so Wire never
        // fills their fields; ServerURL is the only field set.
        Get("DataManager").AddComponent<DataManager>().ServerURL = ServerURL;
        Get("AdsManager").AddComponent<AdsManager>();
    }

    static void Menu()
    {
        named.Clear();
        Camera();
        Add<Animator>(Get("FADE"));
        // helps is set before Wire runs, so Wire sees a non-empty array and keeps these three
        // named pages instead of making placeholders helps_1 to helps_3.
        MenuManager menu = Script<MenuManager>("MenuManager", m => m.helps = new[] { Get("help_rotate"), Get("help_page_2"), Get("help_page_3") });
        Add<Animator>(menu.mission_hint);
        Add<RectTransform>(menu.scroller);
        // custom_bg is a component field made by Wire; its object starts hidden.
        menu.custom_bg.gameObject.SetActive(false);
        // Under builds the hierarchy through Get, so a name not yet made becomes a new empty
        // object. Children of a hidden parent are inactive in the hierarchy, so Find and show skip
        // them.
        Under("popups", "popup_update", "popup_name", "highscores");
        Under("popup_update", "popup_update_btn_yes", "popup_update_btn_no", "popup_update_txt");
        Under("popup_name", "popup_name_btn_yes", "popup_name_btn_no", "popup_name_txt_1", "popup_name_txt_2", "popup_name_input", "popup_txt_control", "popup_drp_control");
        Under("highscores", "highscores_btn_all", "highscores_btn_day", "highscores_btn_missions", "highscores_btn_close", "highscores_title",
            "highscores_myscore", "highscores_myscore2", "highscores_loading", "highscore_scroll");
        Under("highscore_scroll", "scroller");
        Under("scroller", "highscores_names", "highscores_scores");
        Under("help_bg", "help_rotate", "help_finger", "help_page_2", "help_page_3", "help_btn");
        Land(menu.land);
        Get("AudioManager").AddComponent<AudioSource>();
        Script<AudioManager>("AudioManager");
        // The menu's player has no GameManager, so its game field stays null (see Wire); it stands
        // at (0, -2).
        Player(null).transform.localPosition = new Vector3(0, -2);
    }

    static void Game()
    {
        named.Clear();
        GameObject camera = Camera();
        GameObject killer = Get("killer");
        killer.transform.SetParent(camera.transform);
        // As a child of the camera, the killer moves with it, 7 units below: with the camera at y
        // = 10 the killer is at y = 3.
        killer.transform.localPosition = new Vector3(0, -7);
        Box(killer, 8, 1, true);
        killer.AddComponent<Rigidbody2D>().gravityScale = 0;
        killer.AddComponent<ObjectsKiller>();
        // Get("camera") returns the object that Camera() made, so CameraManager joins the Camera
        // component on it.
        Script<CameraManager>("camera");
        Add<Animator>(Get("FADE"));
        foreach (string name in new[] { "sky", "bg_land", "bg" }) Add<SpriteRenderer>(Get(name));
        // This alias must come before the scripts are wired: any field named background_land then
        // receives the existing bg_land object instead of a new empty one.
        named["background_land"] = Get("bg_land");
        Land(Get("land")).transform.localPosition = new Vector3(0, -4.82f);

        // The three answers sit at x = -1.8, 0 and 1.8. Each is an Answer-tagged trigger with a
        // label child, and its Image fills the preset array, so Wire leaves that array alone.
        GameManager game = Script<GameManager>("GameManager", g => g.answers = new[] { Answer(0, -1.8f), Answer(1, 0), Answer(2, 1.8f) });
        Add<SpriteRenderer>(game.tick);
        Add<Animator>(game.tick);
        game.tick.SetActive(false);
        Add<Animator>(game.question_box.gameObject);
        Label(game.question_box.gameObject);
        Add<Button>(game.local_ad_image.gameObject);
        game.help_mission.SetActive(false);
        Under("help_mission", "help_mission_btn");
        // The canvas is parented to the camera, and the answers are placed under it below, so
        // answer_1 ends up at (-1.8, camera y) and follows the camera.
        Get("canvas").transform.SetParent(camera.transform);
        Under("canvas", "question_box", "answer_1", "answer_2", "answer_3");
        Under("local_ad", "local_ad_image", "local_ad_button");
        Under("score_panel", "new_score", "score_now", "score_high", "label_score_now", "label_score_high", "btn_score_replay", "btn_score_back");

        PlayerManager player = Player(game);
        player.transform.localPosition = new Vector3(0, -4.2f);
        // The templates are built in the preset, before Wire runs, so Wire keeps them. Each is
        // parked at x = -10 at its own height (0, 2, … 14) so that none overlap.
        player.level = Script<LevelManager>("LevelManager", l =>
        {
            l.floor = Template("floor", null, 0);
            // The floor's collider and Floor tag sit on the platform child, while the Floor script
            // sits on the template root.
            GameObject platform = Child(l.floor, "platform", "Floor", 1.2f, 0.2f);
            platform.AddComponent<Animator>();
            platform.AddComponent<SpriteRenderer>();
            Script<Floor>(l.floor);
            l.coin = Template("coin", null, 2);
            Child(l.coin, "coin", "Coin", 0.4f, 0.4f).AddComponent<Animator>();
            l.energy = Template("energy", "Treasure", 4, 0.5f, 0.5f);
            l.energy.AddComponent<Energy>();
            l.shield = Template("shield", "Shield", 6, 0.5f, 0.5f);
            l.live = Template("live", "Live", 8, 0.5f, 0.5f);
            l.enemy = Template("enemy", null, 10);
            l.enemy.AddComponent<Rigidbody2D>().gravityScale = 0;
            GameObject monster = Child(l.enemy, "enemy", "Enemy", 0.6f, 0.5f);
            monster.AddComponent<Animator>();
            monster.AddComponent<SpriteRenderer>();
            Script<Enemy>(monster);
            l.spring = Template("spring", "Spring", 12, 0.5f, 0.3f);
            Add<Animator>(l.spring);
            l.cloud = Template("cloud", "Cloud", 14, 1, 0.5f);
            Add<SpriteRenderer>(l.cloud);
            l.cloud.AddComponent<Clouds>();
        });
        MissionsManager missions = Script<MissionsManager>("MissionsManager");
        Add<Animator>(missions.mission_details);
        Add<Animator>(missions.mission_progress);
        Add<Image>(missions.mission_progress);
    }

    static GameObject Get(string name)
    {
        // Creates the object on first request and afterwards returns the same one.
        if (!named.TryGetValue(name, out GameObject go)) named[name] = go = new GameObject(name);
        return go;
    }

    /// <summary>
    /// Reuses a live component of type T if the object has one, so calling it twice never adds a
    /// second.
    /// </summary>
    static T Add<T>(GameObject go) where T : Component, new() => go.GetComponent<T>() ?? go.AddComponent<T>();

    static void Under(string parent, params string[] children)
    {
        foreach (string child in children) Get(child).transform.SetParent(Get(parent).transform);
    }

    static GameObject Camera()
    {
        GameObject camera = Get("camera");
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 0, -10);
        // With orthographicSize 5, show counts objects within 5 units above or below the camera's
        // y.
        Add<Camera>(camera).orthographicSize = 5;
        return camera;
    }

    static BoxCollider2D Box(GameObject go, float width, float height, bool trigger)
    {
        // Every call adds a new collider, which is how Land ends up with two.
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>Solid at the bottom, with a taller trigger that bounces the player.</summary>
    static GameObject Land(GameObject land)
    {
        land.tag = "Land";
        Box(land, 7, 0.36f, false);
        // Both boxes are 7 wide and share a centre, so the 0.6 trigger reaches 0.12 beyond the
        // 0.36 solid box at the top and at the bottom.
        Box(land, 7, 0.6f, true);
        return land;
    }

    /// <summary>A template that LevelManager copies, parked left of the screen.</summary>
    static GameObject Template(string name, string tag, float y, float width = 0, float height = 0)
    {
        GameObject go = new GameObject(name);
        // A null tag keeps the default "Untagged".
        go.tag = tag ?? go.tag;
        // At x = -10 a template lies outside show's horizontal range, which is about 7.2 on a 4:3
        // screen.
        go.transform.localPosition = new Vector3(-10, y);
        // A zero width means no collider on the root; floor, coin and enemy get theirs on a child
        // instead.
        if (width > 0) Box(go, width, height, true);
        return go;
    }

    /// <summary>The part of a template that the player and the killer touch.</summary>
    static GameObject Child(GameObject template, string name, string tag, float width, float height)
    {
        GameObject child = new GameObject(name) { tag = tag };
        child.transform.SetParent(template.transform);
        Box(child, width, height, true);
        return child;
    }

    static Image Answer(int i, float x)
    {
        GameObject answer = Get("answer_" + (i + 1));
        answer.tag = "Answer";
        answer.transform.localPosition = new Vector3(x, 0);
        Box(answer, 1.2f, 0.8f, true);
        answer.AddComponent<Answers>();
        GameObject box = new GameObject(answer.name + "_box");
        box.transform.SetParent(answer.transform);
        Label(box);
        // Added with AddComponent rather than Add; the returned Image fills GameManager's answers
        // array.
        return answer.AddComponent<Image>();
    }

    static PlayerManager Player(GameManager game)
    {
        GameObject go = Get("player");
        go.tag = "Player";
        go.AddComponent<Animator>();
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Rigidbody2D>().gravityScale = 1.5f;
        Box(go, 0.5f, 0.8f, false);
        // head and shield are made here through Get, so any PlayerManager field with those names
        // is wired to these objects.
        Under("player", "head", "shield");
        Get("head_face").transform.SetParent(Get("head").transform);
        GameObject shield = Get("shield");
        Add<SpriteRenderer>(shield);
        Box(shield, 1.2f, 1.2f, true);
        shield.AddComponent<Shield>();
        shield.SetActive(false);
        // game is set before Wire runs. In Menu it is null, and Wire leaves it null, because Make
        // returns null for MonoBehaviour types.
        return Script<PlayerManager>(go, p => p.game = game);
    }

    /// <summary>
    /// The label child is named &lt;name&gt;_text and is not entered in named, so Get cannot reach
    /// it.
    /// </summary>
    static void Label(GameObject go) => new GameObject(go.name + "_text").AddComponent<Text>().transform.SetParent(go.transform);

    static T Script<T>(string name, Action<T> preset = null) where T : MonoBehaviour, new() => Script(Get(name), preset);

    static T Script<T>(GameObject go, Action<T> preset = null) where T : MonoBehaviour, new()
    {
        T script = go.AddComponent<T>();
        // The preset runs before Wire, so any field it fills with a live object or a non-empty
        // array is kept.
        preset?.Invoke(script);
        Wire(script);
        return script;
    }

    /// <summary>Fills each empty public field of a script with an object named after the field (question_land_p is the level's to set).</summary>
    static void Wire(MonoBehaviour script)
    {
        // Only public instance fields declared by the script's own class are filled; fields
        // inherited from a base class are not.
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            object value = f.GetValue(script);
            // A field is kept if it holds a live object or a non-empty array. A destroyed object
            // counts as empty and is replaced. Fields of other types go to Make, which returns
            // null for them, so they stay unchanged.
            if (value is UnityEngine.Object o && o || value is Array a && a.Length > 0 || f.Name == "question_land_p") continue;
            object made = Make(f.FieldType, f.Name);
            if (made != null) f.SetValue(script, made);
        }
    }

    static object Make(Type type, string name)
    {
        if (type.IsArray)
        {
            Type element = type.GetElementType();
            if (!element.IsSubclassOf(typeof(UnityEngine.Object))) return null;
            // Arrays get 8 elements for missions_icons and 3 for all other fields, named after the
            // field: missions_icons_1 to missions_icons_8. Elements whose type Make cannot build
            // stay null.
            Array array = Array.CreateInstance(element, name == "missions_icons" ? 8 : 3);
            for (int i = 0; i < array.Length; i++) array.SetValue(Make(element, name + "_" + (i + 1)), i);
            return array;
        }
        if (type == typeof(Sprite)) return new Sprite { name = name };
        if (type == typeof(AudioClip)) return new AudioClip { name = name };
        if (type == typeof(GameObject)) return Get(name);
        // Script types and non-component types give null, so Wire never creates another script.
        if (!type.IsSubclassOf(typeof(Component)) || type.IsSubclassOf(typeof(MonoBehaviour))) return null;
        GameObject go = Get(name);
        // The component goes on the object named after the field, e.g. a Text field score_now on
        // object score_now. The existing component is reused; otherwise one is added by calling
        // the generic AddComponent through reflection with the runtime type.
        Component c = go.GetComponent(type) ?? (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(go, null);
        // A Button's object also gets an Image and a <name>_text child that holds a Text.
        if (c is Button)
        {
            Add<Image>(go);
            Label(go);
        }
        return c;
    }
}
