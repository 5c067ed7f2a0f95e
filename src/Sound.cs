using UnityEngine;

/// <summary>
/// Lives across scene loads and plays the button click and the music, following the stored
/// SOUNDSTATE and MUSICSTATE (0 means on).
/// </summary>
public class Sound : MonoBehaviour
{
    public static Sound sound;

    public AudioSource clickSound;
    public AudioSource music;

    void Awake()
    {
        if (sound == null)
        {
            DontDestroyOnLoad(gameObject);
            sound = this;
        }
        else if (sound != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        music.mute = PlayerPrefs.GetInt(ButtonController.MUSICSTATE, 0) == 1;
        music.Play();
    }

    public void click()
    {
        if (PlayerPrefs.GetInt(ButtonController.SOUNDSTATE, 0) == 0)
        {
            clickSound.Play();
        }
    }
}
