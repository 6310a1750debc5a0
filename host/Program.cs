// The start, standing in for the Unity player: registers the scene builders, loads Loading, then
// runs the frames as typed commands ask, one a line; what the game prints shows after each.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // Registering must come first, since LoadScene finds the Loading builder by name. The
        // first argument, if any, becomes the server address; with none, Scenes.ServerURL is
        // passed back to itself unchanged.
        Scenes.Register(args.Length > 0 ? args[0] : Scenes.ServerURL);
        Engine.LoadScene("Loading");
        string line;
        // One command per line, until input ends (ReadLine gives null) or a command returns false,
        // which only quit does.
        while ((line = Console.ReadLine()) != null && Commands.Run(line)) { }
    }
}

public static class Commands
{
    /// <summary>Runs one command; false on quit.</summary>
    public static bool Run(string line)
    {
        // The line is split into at most three words, so the value given to set keeps its spaces:
        // "set popup_name_input Ann Lee" gives set, popup_name_input and "Ann Lee". A blank line
        // gives an empty array.
        string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // Only the FormatException that Number throws is caught: its message is printed and
        // reading goes on. Any other exception leaves Run.
        try { return Do(w); }
        catch (FormatException e)
        {
            Engine.Print(e.Message);
            return true;
        }
    }

    static bool Do(string[] w)
    {
        // Reads word i as a float in the invariant culture, so a point is always the decimal mark,
        // and returns otherwise when the word is missing: "wait" runs 1 second, "wait 2.5" runs
        // 2.5 and "wait x" prints "x is not a number".
        float Number(int i, float otherwise) => w.Length <= i ? otherwise
            : float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : throw new FormatException(w[i] + " is not a number");
        switch (w.FirstOrDefault())
        {
            case null:
                break;
            case "quit":
                return false;
            case "wait":
                Engine.Run(Number(1, 1));
                break;
            case "click":
                // Find returns only active objects, so a hidden button counts as missing; a Button
                // that is found but not enabled is refused as well.
                Button button = w.Length > 1 ? GameObject.Find(w[1])?.GetComponent<Button>() : null;
                if (button == null || !button.enabled) Engine.Print("no active button named " + w.ElementAtOrDefault(1));
                else
                {
                    button.onClick.Invoke();
                    Engine.Frame();
                }
                break;
            case "set":
                GameObject target = w.Length > 2 ? GameObject.Find(w[1]) : null;
                // An input field takes the rest of the line as its text. Failing that, a dropdown
                // takes VALUE, but only when it is an integer index.
                if (target?.GetComponent<InputField>() is InputField input) input.text = w[2];
                else if (target?.GetComponent<Dropdown>() is Dropdown dropdown && int.TryParse(w[2], out int value)) dropdown.value = value;
                else Engine.Print("usage: set NAME VALUE, for an active input field or dropdown (a number)");
                break;
            case "press":
                // Only x comes from the command and defaults to mid-screen. The y is always
                // mid-screen: "press 100" on an 800×600 screen puts the pointer at (100, 300).
                Input.mousePosition = new Vector3(Number(1, Screen.width / 2f), Screen.height / 2f);
                Input.Mouse(true);
                Engine.Frame();
                break;
            case "move":
                Input.mousePosition = new Vector3(Number(1, Screen.width / 2f), Screen.height / 2f);
                Engine.Frame();
                break;
            case "release":
                Input.Mouse(false);
                Engine.Frame();
                break;
            case "tap":
                // Replays itself as press and then release, each running its own frame, with any x
                // passed on to press. Each inner Run catches its own bad number.
                Run("press " + string.Join(" ", w.Skip(1)));
                Run("release");
                break;
            case "key":
                if (w.Length < 2 || (w[1] != "left" && w[1] != "right")) { Engine.Print("usage: key left|right SECONDS"); break; }
                Input.Hold(w[1], true);
                // The key stays held while Engine.Run covers the given seconds (0.5 by default),
                // and is released afterwards.
                Engine.Run(Number(2, 0.5f));
                Input.Hold(w[1], false);
                break;
            case "tilt":
                Input.acceleration = new Vector3(Number(1, 0), 0, 0);
                break;
            case "show":
                Show();
                break;
            default:
                // w[0] exists here because an empty array matched the null case.
                Engine.Print("unknown command " + w[0] + "; commands: wait S, click NAME, set NAME VALUE, press [X], move X, release, tap [X], key left|right S, tilt AX, show, quit");
                break;
        }
        return true;
    }

    /// <summary>The scene's active texts, its active buttons and the tagged objects in the camera's view.</summary>
    static void Show()
    {
        Engine.Print("scene: " + Engine.scene);
        var live = Engine.Objects.Where(o => o.activeInHierarchy).ToList();
        foreach (GameObject o in live)
            if (o.GetComponent<Text>() is Text text && text.text != "") Engine.Print(o.name + ": " + text.text);
        Engine.Print("buttons: " + string.Join(", ", live.Where(o => o.GetComponent<Button>() != null).Select(o => o.name)));
        Camera camera = Camera.main;
        if (camera == null) return;
        // The half-height of the view is orthographicSize; the half-width scales it by the
        // screen's aspect and adds a 0.5 margin. Size 5 on 800×600 gives 5 and 5·800/600+0.5 ≈
        // 7.17. The vertical test is made about the camera's y, the horizontal one about x = 0.
        float height = camera.orthographicSize, width = height * Screen.width / Screen.height + 0.5f, y = camera.transform.position.y;
        foreach (GameObject o in live)
        {
            Vector3 p = o.transform.position;
            if (o.tag != "Untagged" && o.tag != "MainCamera" && Math.Abs(p.y - y) <= height && Math.Abs(p.x) <= width)
                Engine.Print(o.tag + " " + o.name + " " + (Vector2)p);
        }
    }
}
