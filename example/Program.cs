using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The engine player's part: loads the menu, delivers typed input, runs frames and shows the screen.
/// </summary>
public static class Program
{
    private static bool quit;

    public static void Main()
    {
        Application.quitting += () => quit = true;
        // Pref lines before any other command are the operator's saved preferences, set before the menu loads.
        string line;
        while ((line = Console.ReadLine()) != null && line.TrimStart().StartsWith("pref "))
        {
            Run(line);
        }
        Scenes.Load(Scenes.Menu);
        PlayerLoop.RunFrame();
        for (; !quit && line != null; line = Console.ReadLine())
        {
            Run(line);
        }
    }

    /// <summary>
    /// Runs one command line; a line that cannot be read gets a short answer.
    /// </summary>
    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            if (words.Length > 0)
            {
                Run(words);
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            Console.WriteLine("? " + line + " (commands: hold, release, tap, wait, click, pref, show)");
        }
    }

    private static void Run(string[] words)
    {
        switch (words[0])
        {
            case "hold":
                Hold(words);
                break;
            case "release":
                InputSystem.ReleaseControl(words[1]);
                break;
            case "tap":
                Hold(words);
                PlayerLoop.RunFrame();
                InputSystem.ReleaseControl(words[1]);
                // A frame with the control up, so that a next tap is a new press.
                PlayerLoop.RunFrame();
                break;
            case "wait":
                int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Time.fixedDeltaTime);
                for (int i = 0; i < frames && !quit; i++)
                {
                    PlayerLoop.RunFrame();
                }
                break;
            case "click":
                Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == words[1]);
                if (button == null)
                {
                    throw new ArgumentException(words[1]);
                }
                button.Click();
                break;
            case "pref":
                PlayerPrefs.SetInt(words[1], int.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            case "show":
                Show();
                break;
            default:
                throw new ArgumentException(words[0]);
        }
    }

    /// <summary>
    /// Holds the named control at the given value: a button at 1, a stick or pointer at "x,y".
    /// </summary>
    private static void Hold(string[] words)
    {
        Vector2 value = new Vector2(1, 0);
        if (words.Length > 2)
        {
            float[] parts = words[2].Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            value = new Vector2(parts[0], parts.Length > 1 ? parts[1] : 0);
        }
        InputSystem.SetControl(words[1], value);
    }

    /// <summary>
    /// Prints what a player would see: the world, the shown texts and UI, the sliders and the sounds.
    /// </summary>
    public static void Show()
    {
        Console.WriteLine("scene " + PlayerLoop.sceneName);
        Transform[] shown = Object.FindObjectsOfType<Transform>();
        foreach (Transform t in shown.Where(t => t.parent == null && !Scenes.IsUI(t) && t.GetComponent<Camera>() == null && t.childCount + t.GetComponents<Component>().Length > 1))
        {
            HealthHandler health = t.GetComponent<HealthHandler>();
            Console.WriteLine("  " + t.name + " at " + t.position + " facing " + Math.Round(t.rotation.eulerAngles.y) % 360 + Size(" scale ", t)
                + (health != null ? " health " + health.health : "") + Parts(t));
        }
        foreach (TextMeshProUGUI text in Object.FindObjectsOfType<TextMeshProUGUI>().Where(t => t.enabled && t.text.Trim() != ""))
        {
            Console.WriteLine("  text " + text.name + ": " + text.text.Replace("\n", " / "));
        }
        string[] ui = shown.Where(t => t.parent != null && Scenes.IsUI(t) && t.GetComponent<TextMeshProUGUI>() == null && t.GetComponent<Slider>() == null)
            .Select(UIName).ToArray();
        Console.WriteLine("  ui " + string.Join(", ", ui));
        foreach (Slider slider in Object.FindObjectsOfType<Slider>())
        {
            Console.WriteLine("  slider " + slider.name + " = " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
        }
        string[] sounds = Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
        Console.WriteLine("  sounds " + string.Join(", ", sounds));
        GameObject music = GameObject.Find("MusicL");
        if (music != null)
        {
            Console.WriteLine("  music volume " + music.GetComponent<AudioSource>().volume.ToString("0.00", CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// The parts that draw under a world object, each with its material where it is not the plain one
    /// and its size where that is not 1.
    /// </summary>
    private static string Parts(Transform t)
    {
        string[] parts = t.GetComponentsInChildren<Renderer>().Where(r => r.GetComponent<Renderer>() == r && r.gameObject != t.gameObject)
            .Select(r => r.name + (r.material.name == "Plain" ? "" : " in " + r.material.name) + Size(" size ", r.transform)).ToArray();
        return parts.Length > 0 ? " shows " + string.Join(", ", parts) : "";
    }

    private static string Size(string label, Transform t)
    {
        return t.lossyScale.x == 1 ? "" : label + t.lossyScale.x.ToString("0.##", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A UI object's name, with an image's colour and a button that cannot be pressed marked.
    /// </summary>
    private static string UIName(Transform t)
    {
        RawImage image = t.GetComponent<RawImage>();
        string colour = image == null ? "" : " (" + string.Join(",", new[] { image.color.r, image.color.g, image.color.b }.Select(c => Math.Round(c * 255))) + ")";
        return t.name + colour + (t.GetComponent<Button>()?.interactable == false ? " (disabled)" : "");
    }
}
