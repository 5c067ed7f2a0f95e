using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the engine's part: creates the game's objects, lays out each scene as it loads, feeds the
/// taps given on the command line and runs frames.
/// </summary>
public static class Program
{
    /// <summary>
    /// Seconds per simulated frame, so 50 frames make one second of unscaled time; Touch advances
    /// by this step until the press routine ends.
    /// </summary>
    const float FRAMETIME = 0.02f;

    /// <summary>
    /// Row 0 holds the menu's buttons; every scene with a higher build index gets row 1, as LayOut
    /// picks it.
    /// </summary>
    static readonly string[][] SceneButtons =
    {
        new[] { "play", "sound", "music" },
        new[] { "sound_play", "music_play", "pause", "resume", "retry", "menu", "next", "back" },
    };

    public static void Main(string[] args)
    {
        ButtonController buttonController = new GameObject("ButtonController").AddComponent<ButtonController>();
        // Eight sprites, one pair for each of the four switch buttons, in the order the button
        // tests expect.
        buttonController.ButtonSprite = Enumerable.Range(0, 8).Select(i => new Sprite { name = "button sprite " + i }).ToArray();

        GameObject soundObject = new GameObject("Sound");
        Sound sound = soundObject.AddComponent<Sound>();
        sound.clickSound = AddAudio(soundObject, "click");
        sound.music = AddAudio(soundObject, "music");

        GameObject gameManagerObject = new GameObject("GameManager");
        // Marked as kept because LoadScene destroys every object that is not kept, and the
        // commands below are all invoked on this GameManager.
        UnityEngine.Object.DontDestroyOnLoad(gameManagerObject);
        SoltebexGoogleMobileAds adMob = ScriptableObject.CreateInstance<SoltebexGoogleMobileAds>();
        adMob.adUnitIdBannerAndroid = "ca-app-pub-3940256099942544/6300978111";
        adMob.adUnitIdInterstitialAndroid = "ca-app-pub-3940256099942544/1033173712";
        // AddComponent has already run Awake by now, but Start runs only at the first
        // Engine.Frame, so Start is the first point where GameManager sees the asset set into its
        // private field here.
        typeof(GameManager).GetField("m_adMob", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gameManagerObject.AddComponent<GameManager>(), adMob);

        SceneManager.sceneLoaded += LayOut;
        // Called by hand once, because the starting scene fires no sceneLoaded.
        LayOut(SceneManager.GetActiveScene());
        Engine.Frame(FRAMETIME);

        for (int i = 0; i < args.Length; i++)
        {
            // Looked up for every argument, though it is used only when none of the built-in
            // commands matches.
            MethodInfo method = typeof(GameManager).GetMethod(args[i], BindingFlags.Instance | BindingFlags.Public);
            if (args[i] == "tap" && i + 1 < args.Length)
            {
                // Arguments are evaluated left to right: args[++i] moves to the button name and
                // args[i] then reads that same element, so "tap play" becomes Touch("play",
                // "play").
                Touch(args[++i], args[i]);
            }
            else if (args[i] == "slide" && i + 2 < args.Length)
            {
                // "slide A B" presses on A and releases on B, consuming both names.
                Touch(args[++i], args[++i]);
            }
            else if (args[i] == "wait" && i + 1 < args.Length)
            {
                Engine.Frame(float.Parse(args[++i]));
            }
            else if (method != null && method.GetParameters().Length == 0)
            {
                object result = method.Invoke(gameManagerObject.GetComponent<GameManager>(), null);
                // Void methods run silently; others print as "name: value".
                if (method.ReturnType != typeof(void))
                {
                    Console.WriteLine(args[i] + ": " + result);
                }
            }
            else
            {
                Console.WriteLine("Unknown command: " + args[i]);
            }
        }
    }

    static AudioSource AddAudio(GameObject gameObject, string clip)
    {
        AudioSource audio = gameObject.AddComponent<AudioSource>();
        audio.clip = new AudioClip { name = clip };
        return audio;
    }

    /// <summary>
    /// A camera and the scene's buttons in a row, each 100 pixels wide.
    /// </summary>
    static void LayOut(Scene scene)
    {
        // Each layout adds a camera because a scene load destroys the previous camera along with
        // everything else that is not kept.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        // Build index 0 picks the menu row; indexes 1, 2, 3 and beyond all clamp to the game row.
        string[] buttons = SceneButtons[Math.Min(scene.buildIndex, 1)];
        for (int i = 0; i < buttons.Length; i++)
        {
            GameObject button = new GameObject(buttons[i]);
            BoxCollider2D collider = button.AddComponent<BoxCollider2D>();
            // Button i is centred at x = 100 + 150i, y = 100, so 100-pixel boxes leave a 50-pixel
            // gap between neighbours; in the menu, "sound" (i = 1) sits at (250, 100).
            collider.offset = new Vector2(100 + 150 * i, 100);
            collider.size = new Vector2(100, 100);
            button.AddComponent<SpriteRenderer>();
            button.AddComponent<Animation>();
        }
    }

    /// <summary>
    /// Presses on one button and releases on another (the same for a tap), then runs frames until
    /// the routine it started lets taps through again.
    /// </summary>
    static void Touch(string from, string to)
    {
        GameObject pressed = GameObject.Find(from);
        GameObject released = GameObject.Find(to);
        // The implicit bool conversion is false both for null and for destroyed objects.
        if (!pressed || !released)
        {
            // When only the release target is missing it is named; in every other case the press
            // target is named.
            Console.WriteLine("Not in this scene: " + (pressed ? to : from));
            return;
        }
        Engine.Press(Position(pressed));
        Engine.Frame(FRAMETIME);
        Engine.Release(Position(released));
        // At least one frame runs after the release, because Engine.Frame clears the release flag
        // at its end and the behaviours' Update must run while it is still set. The loop then
        // continues while the press routine holds ButtonController.IsTouch.
        do
        {
            Engine.Frame(FRAMETIME);
        }
        while (ButtonController.IsTouch);
    }

    static Vector3 Position(GameObject button)
    {
        Vector2 center = button.GetComponent<BoxCollider2D>().offset;
        return new Vector3(center.x, center.y);
    }
}
