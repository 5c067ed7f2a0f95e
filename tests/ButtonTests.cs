using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ButtonTests
{
    static readonly string[] Buttons = { "play", "sound", "music", "sound_play", "music_play", "pause", "resume", "retry", "menu", "next", "back" };

    readonly StringWriter output = new StringWriter();

    public ButtonTests()
    {
        Console.SetOut(output);
        Engine.Reset();
        ButtonController.m_ButtonController = null;
        ButtonController.IsTouch = false;
        Sound.sound = null;
    }

    /// <summary>
    /// Builds a scene as the engine would: camera, ButtonController, Sound and every button, one
    /// 100 pixels wide every 150 pixels.
    /// </summary>
    void Open(int scene, int musicState = 0)
    {
        // Build index 0 is already active after Engine.Reset, so only other scenes are loaded, and
        // this happens before any object is created.
        if (scene != 0)
        {
            SceneManager.LoadScene(scene);
        }
        // Stored before Sound exists, because Sound.Start reads it during the frame at the end of
        // Open.
        PlayerPrefs.SetInt(ButtonController.MUSICSTATE, musicState);
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        ButtonController buttonController = new GameObject("ButtonController").AddComponent<ButtonController>();
        buttonController.ButtonSprite = Enumerable.Range(0, 8).Select(i => new Sprite { name = "s" + i }).ToArray();
        GameObject soundObject = new GameObject("Sound");
        Sound sound = soundObject.AddComponent<Sound>();
        sound.clickSound = soundObject.AddComponent<AudioSource>();
        sound.clickSound.clip = new AudioClip { name = "click" };
        sound.music = soundObject.AddComponent<AudioSource>();
        sound.music.clip = new AudioClip { name = "music" };
        // Unlike Program's layout, every scene gets all eleven buttons; button i is centred at
        // (150i, 0), so play is at the origin and back at (1500, 0).
        for (int i = 0; i < Buttons.Length; i++)
        {
            GameObject button = new GameObject(Buttons[i]);
            button.AddComponent<BoxCollider2D>().offset = new Vector2(150 * i, 0);
            button.GetComponent<BoxCollider2D>().size = new Vector2(100, 100);
            button.AddComponent<SpriteRenderer>();
            button.AddComponent<Animation>();
        }
        Engine.Frame(0.02f);
        output.GetStringBuilder().Clear();
    }

    static Vector3 At(string button) => new Vector3(150 * Array.IndexOf(Buttons, button), 0);

    /// <summary>
    /// Press on one point, release on another, then frames until taps are let through again.
    /// </summary>
    static void Touch(Vector3 press, Vector3 release, bool untilFree = true)
    {
        Engine.Press(press);
        Engine.Frame(0.02f);
        Engine.Release(release);
        Engine.Frame(0.02f);
        // With untilFree false, the press routine is left running, so the next touch arrives while
        // taps are still blocked.
        while (untilFree && ButtonController.IsTouch)
        {
            Engine.Frame(0.1f);
        }
    }

    static void Tap(string button) => Touch(At(button), At(button));

    static string Sprite(string button) => GameObject.Find(button).GetComponent<SpriteRenderer>().sprite?.name;

    static int Active => SceneManager.GetActiveScene().buildIndex;

    [Fact]
    public void TapFiresOnceAndOnlyWhenPressAndReleaseMeet()
    {
        Open(0);
        Tap("sound");
        Assert.Equal(1, PlayerPrefs.GetInt(ButtonController.SOUNDSTATE));

        // Pressing on sound and releasing on music fires neither button. The point (-500, 0) is
        // 500 pixels from play's centre, beyond its 50-pixel half width, so it hits nothing. With
        // IsTouch forced on, the music tap is ignored.
        Touch(At("sound"), At("music"));
        Touch(new Vector3(-500, 0), new Vector3(-500, 0));
        ButtonController.IsTouch = true;
        Touch(At("music"), At("music"), false);

        Assert.Equal(1, PlayerPrefs.GetInt(ButtonController.SOUNDSTATE));
        Assert.Equal(0, PlayerPrefs.GetInt(ButtonController.MUSICSTATE));
        Assert.Null(Sprite("music"));
    }

    [Fact]
    public void ButtonControllerLivesAcrossScenesAndLaterCopiesDestroyThemselves()
    {
        Open(0);
        ButtonController first = ButtonController.m_ButtonController;
        ButtonController copy = new GameObject("copy").AddComponent<ButtonController>();
        SceneManager.LoadScene(1);

        // The later copy is expected dead after the load, while the first controller survives and
        // stays the singleton.
        Assert.False(copy);
        Assert.True(first);
        Assert.Same(first, ButtonController.m_ButtonController);
    }

    [Fact]
    public void PlayAnimatesClicksThenLoadsTheFirstGameSceneAndBlocksTapsMeanwhile()
    {
        Open(0);
        Touch(At("play"), At("play"), false);
        // The two touches add four 0.02 s frames, far short of the 0.3 s press time, so the sound
        // tap lands while taps are blocked and the menu is still active.
        Touch(At("sound"), At("sound"), false);

        Assert.Equal(0, Active);
        Assert.Equal(0, PlayerPrefs.GetInt(ButtonController.SOUNDSTATE));
        // One second of unscaled time ends the press wait and loads scene 1; the output holds a
        // single click, from the play tap alone.
        Engine.Frame(1f);
        Assert.Equal(1, Active);
        Assert.False(ButtonController.IsTouch);
        Assert.Equal("play: animation played\nSound: click played\nScene 1 loaded\n", output.ToString());
    }

    [Fact]
    public void SoundSwitchFlipsStateAndSpriteAndSilencesClicks()
    {
        Open(0);
        Tap("sound");
        Assert.Equal("s1", Sprite("sound"));
        output.GetStringBuilder().Clear();
        Tap("music");
        // With SOUNDSTATE at 1, tapping another button plays no click.
        Assert.DoesNotContain("click played", output.ToString());

        Tap("sound");
        Assert.Equal("s0", Sprite("sound"));
        Assert.Equal(0, PlayerPrefs.GetInt(ButtonController.SOUNDSTATE));
    }

    [Fact]
    public void MusicSwitchFlipsStateAndSpriteAndMutesTheMusic()
    {
        Open(0);
        Tap("music");
        Assert.Equal("s3", Sprite("music"));
        Assert.Equal(1, PlayerPrefs.GetInt(ButtonController.MUSICSTATE));
        Assert.True(Sound.sound.music.mute);

        // music_play flips the same MUSICSTATE, so after music set it to 1 this tap brings it back
        // to 0 and shows music_play's state-0 sprite, s6.
        Tap("music_play");
        Assert.Equal("s6", Sprite("music_play"));
        Assert.False(Sound.sound.music.mute);
    }

    [Fact]
    public void MusicStartsMutedWhenStoredOff()
    {
        Open(0, 1);
        Assert.True(Sound.sound.music.mute);
    }

    [Fact]
    public void EachSwitchUsesItsOwnSpritePair()
    {
        Open(1);
        string[] seen = new[] { "sound", "music", "sound_play", "music_play" }
            .SelectMany(button => { Tap(button); string on = Sprite(button); Tap(button); return new[] { on, Sprite(button) }; })
            .ToArray();
        // Each switch's sprite after one tap and then after a second: sound uses s1/s0, music
        // s3/s2, sound_play s5/s4 and music_play s7/s6, so state 1 always shows the odd-numbered
        // sprite.
        Assert.Equal(new[] { "s1", "s0", "s3", "s2", "s5", "s4", "s7", "s6" }, seen);
    }

    [Fact]
    public void PauseStopsTimeUntilResume()
    {
        Open(2);
        Tap("pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("pause: animation played", output.ToString());

        Tap("resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(2, Active);
    }

    [Theory]
    [InlineData("back", 0)]
    [InlineData("resume", 2)]
    [InlineData("retry", 2)]
    [InlineData("menu", 0)]
    [InlineData("next", 3)]
    public void GameButtonsGoWhereTheySayWithTimeRunningAgain(string button, int expected)
    {
        Open(2);
        // Time is stopped first to show that every button restores it, since AfterPress sets
        // timeScale back to 1 before running its action.
        Time.timeScale = 0f;
        Tap(button);

        Assert.Equal(expected, Active);
        Assert.Equal(1f, Time.timeScale);
        // Every button here except resume loads a scene, which destroys the buttons because they
        // are not kept, so Find returns null for them.
        Assert.Equal(button != "resume", GameObject.Find(button) == null);
    }
}
