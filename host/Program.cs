/*
 * Runs the game from standard input, one command a line. Main calls Start to reset the engine,
 * register the scenes built in code and load TitleScene, then hands each line to Execute until
 * Quit is set or input ends. Execute splits a line into a command word and its arguments, and Run
 * dispatches on the word. Most commands feed one input and then step the engine by one Frame, so
 * the game reacts before the next line is read. Quit is the shared state: only OnQuit sets it,
 * reached both by the quit command and by Application.quitting. Show and ShowPuzzle print the
 * current screen as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using HedgehogTeam.EasyTouch;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The start: registers the scenes and prefabs, loads TitleScene and plays the game from typed
/// commands, one a line (see README.md).
/// </summary>
public static class Program
{
    /// <summary>
    /// One frame at 30 per second. Each simulated input is followed by a step of this length, and
    /// Wheel turns seconds into a count of these frames.
    /// </summary>
    const float Frame = 1f / 30f;

    /// <summary>
    /// Ends the read loop in Main. Only OnQuit sets it, and Start clears it.
    /// </summary>
    public static bool Quit { get; private set; }

    public static void Main()
    {
        Start();
        string line;
        // Stops on quit, or when ReadLine returns null at the end of input, so Execute never
        // receives a null line.
        while (!Quit && (line = Console.ReadLine()) != null)
        {
            Execute(line);
        }
        Engine.Reset();
    }

    /// <summary>A fresh engine on the given save folder, at the first frame of TitleScene.</summary>
    public static void Start(string saveFolder = "savedata")
    {
        // Resetting first lets Start be called again to begin over on a fresh engine.
        Engine.Reset();
        Quit = false;
        Application.persistentDataPath = saveFolder;
        // Removing before adding keeps exactly one OnQuit handler when Start runs more than once,
        // so "Quit" prints once.
        Application.quitting -= OnQuit;
        Application.quitting += OnQuit;
        Scenes.Register();
        SceneManager.LoadScene("TitleScene");
        // One step after loading lets the title scene run its first frame before any command
        // arrives.
        Engine.Step(Frame);
    }

    static void OnQuit()
    {
        Console.WriteLine("Quit");
        Quit = true;
    }

    public static void Execute(string line)
    {
        // Runs of spaces collapse, so "click  Btn   2" gives the words click, Btn and 2. Only
        // spaces split, so a tab stays inside a word, and a blank line returns below.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        var args = words.Skip(1).ToArray();
        try
        {
            Run(words[0], args);
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("usage: see README.md (" + line.Trim() + ")");
        }
    }

    static float Number(string word)
    {
        // Invariant culture, so "0.5" reads as one half in any locale. Click casts the result to
        // int, so "2.7" picks the second button.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Run(string command, string[] args)
    {
        switch (command)
        {
            case "wait":
                Engine.Run(Number(args[0]));
                break;
            case "show":
                Show();
                break;
            case "click":
                // The optional second word picks among buttons that share a name; the default of 1
                // takes the first one found.
                Click(args[0], args.Length > 1 ? (int)Number(args[1]) : 1);
                break;
            case "tap":
                EasyTouch.Tap(new Vector3(Number(args[0]), Number(args[1]), 0f));
                Engine.Step(Frame);
                break;
            case "drag":
                Drag(new Vector3(Number(args[0]), Number(args[1]), 0f), new Vector3(Number(args[2]), Number(args[3]), 0f));
                break;
            case "twofingers":
                // Puts two fingers down at the origin; this command takes no coordinates.
                EasyTouch.TouchDown2Fingers(Vector3.zero);
                Engine.Step(Frame);
                break;
            case "key":
                // The word must be a KeyCode member name, such as UpArrow.
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), args[0]));
                Engine.Step(Frame);
                break;
            case "validate":
                Validate(args[0], args[1]);
                break;
            case "wheel":
                // Any word other than "up" turns the wheel down.
                Wheel(args[0] == "up" ? KeyCode.UpArrow : KeyCode.DownArrow, Number(args[1]));
                break;
            case "loadgui":
                // Needs at least two words after loadgui, or args[1] raises the out-of-range error
                // that prints usage. Any further words go to Open as a list.
                var gui = Object.Instantiate(Resources.Load<GameObject>("Prefabs/LoadingGUI")).GetComponent<LoadingGUI>();
                gui.Open(args[0], args[1], args.Skip(2).ToList());
                break;
            case "quit":
                // Takes the same path as Application.quitting, so "Quit" prints and the loop in
                // Main stops after this line.
                OnQuit();
                break;
            default:
                Console.WriteLine("unknown command: " + command);
                break;
        }
    }

    static void Click(string name, int n)
    {
        // Matches buttons by GameObject name and takes the nth in FindObjectsOfType order. Skip
        // with n of 0 or less skips nothing, so it acts like 1. An n past the count gives null.
        var button = Object.FindObjectsOfType<Button>().Where(b => b.name == name).Skip(n - 1).FirstOrDefault();
        if (button == null)
        {
            Console.WriteLine("no active button " + name);
            return;
        }
        button.Press();
        // One step after the press lets the game react before the next command.
        Engine.Step(Frame);
    }

    /// <summary>A finger put down at one point, moved there in ten frames, then lifted.</summary>
    static void Drag(Vector3 from, Vector3 to)
    {
        // Steps thirteen frames in all: DragStart at from, ten Drag calls at from + (to −
        // from)·i/10 with the last exactly at to, then DragEnd. From (0,0) to (100,0), the finger
        // passes x = 10, 20 and so on up to 100.
        EasyTouch.DragStart(from);
        Engine.Step(Frame);
        for (var i = 1; i <= 10; i++)
        {
            EasyTouch.Drag(Vector3.Lerp(from, to, i / 10f));
            Engine.Step(Frame);
        }
        EasyTouch.DragEnd(to);
        Engine.Step(Frame);
    }

    /// <summary>Types the characters into the validator, which writes the text and caret itself.</summary>
    static void Validate(string kind, string chars)
    {
        // Any kind other than "phone" uses the digit validator.
        TMP_InputValidator validator = kind == "phone" ? ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>() : ScriptableObject.CreateInstance<TMP_DigitValidator>();
        // The text and caret carry across characters, so each call sees what the earlier
        // characters built.
        var text = "";
        var caret = 0;
        foreach (var ch in chars)
        {
            var verdict = validator.Validate(ref text, ref caret, ch);
            // A returned char of 0 counts as refused; any other char counts as accepted.
            Console.WriteLine("'" + ch + "' " + (verdict == 0 ? "refused" : "accepted") + " text \"" + text + "\" caret " + caret);
        }
    }

    /// <summary>Builds the sample wheel on first use and holds an arrow key on it.</summary>
    static void Wheel(KeyCode key, float seconds)
    {
        // Reuses a wheel built by an earlier call, so repeated wheel commands act on the same
        // controller.
        var wheel = Object.FindObjectsOfType<ExampleWheelController>().FirstOrDefault();
        if (wheel == null)
        {
            var go = new GameObject("Wheel");
            go.AddComponent<Rigidbody>();
            wheel = go.AddComponent<ExampleWheelController>();
            wheel.acceleration = 20f;
            wheel.motionVectorRenderer = go.AddComponent<Renderer>();
            // One step before pressing lets the new controller run its first frame.
            Engine.Step(Frame);
        }
        // The frame count is round(seconds × 30), at least 1. So 0.5 s gives 15 frames, and 0
        // gives 1.
        for (var i = 0; i < Math.Max(1, (int)Math.Round(seconds * 30f)); i++)
        {
            // The key is pressed again before every frame, so it stays held for the whole count.
            Engine.PressKey(key);
            Engine.Step(Frame);
        }
        var amount = wheel.motionVectorRenderer.material.GetFloat(Shader.PropertyToID("_MotionAmount"));
        Console.WriteLine("_MotionAmount " + amount.ToString("0.###", CultureInfo.InvariantCulture));
    }

    static string Position(Vector3 p)
    {
        // At most two decimals, in invariant culture; (1.5, -2.004) prints as (1.5, -2).
        return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", p.x, p.y);
    }

    /// <summary>The screen as text: scene, camera, texts, sliders, sprites, buttons, colliders, the lobby's player and marker, and the puzzle.</summary>
    static void Show()
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        if (Camera.main != null)
        {
            Console.WriteLine("camera at " + Position(Camera.main.transform.position));
        }
        foreach (var text in Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
        {
            // Empty texts are skipped above. Newlines become " / " so each text stays on one
            // output line.
            Console.WriteLine("text " + text.name + ": " + text.text.Replace("\n", " / "));
        }
        foreach (var slider in Object.FindObjectsOfType<Slider>())
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "slider {0}: {1:0.##} of {2:0.##}", slider.name, slider.value, slider.maxValue));
        }
        foreach (var image in Object.FindObjectsOfType<Image>().Where(i => i.sprite != null))
        {
            Console.WriteLine("image " + image.name + ": " + image.sprite.name);
        }
        Console.WriteLine("buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>().Select(b => b.name)));
        var cubes = Object.FindObjectsOfType<CubeController>();
        // Cube colliders are left out because ShowPuzzle prints cubes as a grid. Other colliders
        // are listed by their GameObject, so an object with two colliders appears twice.
        var objects = Object.FindObjectsOfType<Collider>().Where(c => c.GetComponent<CubeController>() == null).Select(c => c.gameObject).ToList();
        var lobby = Object.FindObjectsOfType<LobbyManager>().FirstOrDefault();
        if (lobby != null)
        {
            // In the lobby, every object with an Animator and the lobby's marker are listed too.
            objects.AddRange(Object.FindObjectsOfType<Animator>().Select(a => a.gameObject));
            objects.Add(lobby.marker);
        }
        foreach (var go in objects)
        {
            var stars = go.GetComponentInChildren<StarController>();
            // stars counts the active entries in the first StarController under the object; a
            // marker with two of three stars on prints "stars 2".
            Console.WriteLine("object " + go.name + " at " + Position(go.transform.position) + (stars == null ? "" : " stars " + stars.starList.Count(s => s.activeSelf)));
        }
        foreach (var tmp in Object.FindObjectsOfType<TextMeshPro>().Where(t => t.name.StartsWith("Text - Clear")))
        {
            Console.WriteLine("text " + tmp.name + ": " + tmp.text);
        }
        if (cubes.Length > 0)
        {
            ShowPuzzle(cubes);
        }
    }

    /// <summary>Column clues, then each cube row (# on, x crossed, . off) with its row clue.</summary>
    static void ShowPuzzle(CubeController[] cubes)
    {
        // top and left bound the grid: column clues lie above top, and row clues lie left of left.
        var top = cubes.Max(c => c.transform.position.y);
        var left = cubes.Min(c => c.transform.position.x);
        var clues = Object.FindObjectsOfType<TextMeshPro>().Where(t => t.name.StartsWith("Text - Number")).ToList();
        // For each distinct cube x, from left to right, joins the clue texts above the grid within
        // 0.1 of that x, highest first.
        var columns = cubes.Select(c => c.transform.position.x).Distinct().OrderBy(x => x)
            .Select(x => string.Join(" ", clues.Where(t => t.transform.position.y > top && Mathf.Abs(t.transform.position.x - x) < 0.1f)
                .OrderByDescending(t => t.transform.position.y).Select(t => t.text)));
        Console.WriteLine("columns: " + string.Join(" | ", columns));
        // Rows group cubes by RoundToInt(y × 10), top row first; y = 2.96 and y = 3.04 both give
        // key 30.
        foreach (var row in cubes.GroupBy(c => Mathf.RoundToInt(c.transform.position.y * 10f)).OrderByDescending(g => g.Key))
        {
            // y is the rounded row height, so row clues are matched within 0.1 of the tenth, not
            // of each cube's exact y.
            var y = row.Key / 10f;
            var cells = string.Concat(row.OrderBy(c => c.transform.position.x).Select(c => c.GetCubeState() == CubeState.On ? '#' : c.GetCubeState() == CubeState.Cross ? 'x' : '.'));
            // Row clues left of the grid within 0.1 of y, read left to right.
            var clue = string.Join(" ", clues.Where(t => t.transform.position.x < left && Mathf.Abs(t.transform.position.y - y) < 0.1f)
                .OrderBy(t => t.transform.position.x).Select(t => t.text));
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "y {0,5:0.##}  {1}  {2}", y, cells, clue));
        }
    }
}
