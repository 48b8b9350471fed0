// The start: runs the game as the engine's player would, reading typed commands from standard
// input (a file of commands can be piped in). See README.md for the commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        // Setting both the default for new threads and the current thread to the invariant culture
        // keeps numbers written by Look, such as positions and volumes, in the same form whatever
        // the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Scenes.Start sets up the engine, loads the world map and runs one frame, so the first
        // command acts on a live scene.
        Scenes.Start();
        Console.WriteLine("Commands: click X Y | button NAME | key K | drag DX DY | pinch D | wait S | pause | resume | look | quit");
        string line;
        // ReadLine gives null at the end of input, so a piped file without a quit line still ends
        // the loop and reaches the pause and quit below.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without an echo, so a command file
            // can hold comments.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (!Command(line)) break;
        }
        Engine.Pause(true);
        Engine.Quit();
    }

    /// <summary>
    /// A malformed number makes float.Parse throw FormatException, which Command reports as a bad
    /// command.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one command; false when the game should end.</summary>
    public static bool Command(string line)
    {
        // RemoveEmptyEntries lets words be separated by several spaces. A missing argument, as in
        // "click 5", makes a[2] throw IndexOutOfRangeException, which is caught below.
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (a[0])
            {
                // After each input the engine runs a frame or two, so the game reacts to it before
                // the next command is read. Wait instead hands its number to Engine.Run.
                case "click": Engine.Tap(new Vector2(F(a[1]), F(a[2]))); Frames(2); break;
                case "button": Press(a[1]); break;
                // Only a key release is sent. A name that is not a KeyCode member makes Enum.Parse
                // throw ArgumentException, which is reported as a bad command.
                case "key": Engine.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), a[1].ToUpperInvariant())); Frames(2); break;
                case "drag": Drag(F(a[1]), F(a[2])); break;
                case "pinch": Pinch(F(a[1])); break;
                case "wait": Engine.Run(F(a[1])); break;
                case "pause": Engine.Pause(true); Frames(1); break;
                case "resume": Engine.Pause(false); Frames(1); break;
                case "look": Console.Write(Look()); Frames(1); break;
                case "quit": return false;
                default: Console.WriteLine("unknown command: " + a[0]); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Console.WriteLine("bad command: " + line);
        }
        return true;
    }

    static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

    /// <summary>Presses the active, interactable button of that name.</summary>
    public static bool Press(string name)
    {
        // Disabled or non-interactable buttons are passed over, so pressing a greyed-out button
        // prints "no active button". If several buttons share the name, the first one found is
        // used.
        var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name && b.enabled && b.interactable);
        if (button == null) { Console.WriteLine("no active button " + name); Frames(1); return false; }
        // Invoking onClick calls the listeners directly, with no hit test on the screen. The two
        // frames that follow let the result show.
        button.onClick.Invoke();
        Frames(2);
        return true;
    }

    static void Drag(float dx, float dy)
    {
        // One finger starts at the screen centre and moves in five equal steps, a frame each, with
        // each step as the touch delta. For example, "drag 50 0" moves it 10 px per frame and ends
        // 50 px right of centre.
        var p = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Engine.SetTouches(new Touch(p, new Vector2(0, 0)));
        Engine.Frame();
        var step = new Vector2(dx / 5, dy / 5);
        for (int i = 0; i < 5; i++) { p += step; Engine.SetTouches(new Touch(p, step)); Engine.Frame(); }
        Engine.Frame();
    }

    static void Pinch(float d)
    {
        // Two fingers start 200 px apart around the centre, and each moves outward by d/10 per
        // step for five steps. "pinch 100" widens the gap from 200 to 300, and a negative d
        // pinches inward.
        var c = new Vector2(Screen.width / 2f, Screen.height / 2f);
        var a = c - new Vector2(100, 0); var b = c + new Vector2(100, 0);
        Engine.SetTouches(new Touch(a, new Vector2(0, 0)), new Touch(b, new Vector2(0, 0)));
        Engine.Frame();
        var step = new Vector2(d / 10, 0);
        for (int i = 0; i < 5; i++) { a -= step; b += step; Engine.SetTouches(new Touch(a, new Vector2(-step.x, 0)), new Touch(b, step)); Engine.Frame(); }
        Engine.Frame();
    }

    /// <summary>What the screen would show, as text: the renderer's stand-in.</summary>
    public static string Look()
    {
        var sb = new System.Text.StringBuilder();
        var cam = Camera.main;
        if (cam != null) sb.AppendLine($"camera {cam.transform.position} size {cam.orthographicSize:0.##}");
        foreach (var s in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(s => s.enabled && s.sprite != null && s.color.a > 0.01f))
            sb.AppendLine($"sprite {s.name} at {s.transform.position} {s.sprite.name}");
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.color.a > 0.01f && t.text.Length > 0))
            sb.AppendLine($"text {t.name}: {t.text.Replace("\n", " | ")}");
        // Images that carry a Button are left out here, because buttons get their own lines below.
        foreach (var i in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.enabled && i.color.a > 0.01f && i.GetComponent<Button>() == null))
            sb.AppendLine($"image {i.name} {i.sprite?.name}");
        foreach (var l in UnityEngine.Object.FindObjectsOfType<LineRenderer>().Where(l => l.enabled))
            sb.AppendLine($"line {l.name} {l.GetPosition(0)} -> {l.GetPosition(1)}");
        foreach (var b in UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.enabled))
            sb.AppendLine($"button {b.name}" + (b.interactable ? "" : " (off)"));
        // Only sources with a nonzero timesPlayed are listed, so a sound that never played does
        // not appear.
        foreach (var a in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.timesPlayed > 0))
            sb.AppendLine($"sound {a.name} played {a.timesPlayed} volume {a.volume:0.##}");
        // When the mixer has no ExploCut value, GetFloat returns false and the line is left out.
        if (AudioManager.Me != null && AudioManager.Me.mixer.GetFloat("ExploCut", out float cut))
            sb.AppendLine($"mixer ExploCut {cut:0.##}");
        // A level's spot in the fog mask, found as RemoveFog finds it: a ray along +z onto the fog quad.
        if (WorldMap.Me != null)
            foreach (var level in WorldMap.Me.levelButtons.Where(l => l.gameObject.activeInHierarchy))
            {
                var p = level.transform.position;
                var tex = WorldMap.Me.maskTexture;
                // A level whose ray hits nothing within 100 units gets no fog line.
                if (!Physics.Raycast(new Ray(p, new Vector3(0, 0, 1)), out RaycastHit hit, 100)) continue;
                // The hit's texture coordinate is scaled to a pixel index and clamped. A
                // coordinate of 1.0 on a 256-wide mask rounds to 256 and becomes 255.
                int x = Mathf.Clamp(Mathf.RoundToInt(hit.textureCoord.x * tex.width), 0, tex.width - 1);
                int y = Mathf.Clamp(Mathf.RoundToInt(hit.textureCoord.y * tex.height), 0, tex.height - 1);
                if (tex.GetPixels(x, y, 1, 1)[0].a > 0.5f) sb.AppendLine($"fog clear at ({p.x:0.##}, {p.y:0.##})");
            }
        return sb.ToString();
    }
}
