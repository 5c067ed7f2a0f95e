using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Button handlers: h_ for the menu, s_ for back, p_ for the popups of the game scene.
/// </summary>
public static class ButtonActionController
{
    const float PRESSTIME = 0.3f;

    public static void h_soundbutton()
    {
        PlayerPrefs.SetInt(ButtonController.SOUNDSTATE, 1 - PlayerPrefs.GetInt(ButtonController.SOUNDSTATE, 0));
    }

    public static void h_musicbutton()
    {
        int state = 1 - PlayerPrefs.GetInt(ButtonController.MUSICSTATE, 0);
        PlayerPrefs.SetInt(ButtonController.MUSICSTATE, state);
        Sound.sound.music.mute = state == 1;
    }

    public static IEnumerator h_playbutton()
    {
        return AfterPress(() => SceneManager.LoadScene(1));
    }

    public static IEnumerator s_back()
    {
        return AfterPress(() => SceneManager.LoadScene(0));
    }

    public static IEnumerator p_pause()
    {
        return AfterPress(() => Time.timeScale = 0f);
    }

    public static IEnumerator p_resume()
    {
        return AfterPress(() => { });
    }

    public static IEnumerator p_retry()
    {
        return AfterPress(() => SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex));
    }

    public static IEnumerator p_menu()
    {
        return AfterPress(() => SceneManager.LoadScene(0));
    }

    public static IEnumerator p_next()
    {
        return AfterPress(() => SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1));
    }

    /// <summary>
    /// Lets the press animation play in real time, so it also ends while the game is paused, and
    /// blocks other taps meanwhile. Time runs again afterwards, unless the action stops it.
    /// </summary>
    static IEnumerator AfterPress(Action action)
    {
        ButtonController.IsTouch = true;
        yield return new WaitForSecondsRealtime(PRESSTIME);
        ButtonController.IsTouch = false;
        Time.timeScale = 1f;
        action();
    }
}
