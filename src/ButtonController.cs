/*
 * Turns mouse or touch presses on 2D colliders into menu and in-game button actions, and keeps a
 * single instance alive across scenes. Each frame Update runs TouchProcess, which remembers the
 * name of the object that was pressed and, on release, calls ButtonAction only if the object under
 * the pointer has that same name. ButtonAction picks the action from the GameObject name. Most
 * buttons play their Animation, a click sound and a ButtonActionController coroutine. The sound
 * and music toggles instead swap their sprite from the stored PlayerPrefs state and then call the
 * matching ButtonActionController handler, and the static IsTouch flag blocks every action while
 * it is true.
 */
using UnityEngine;

public class ButtonController : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Button GameObjects must be named exactly these strings, because ButtonAction and the sprite
    /// methods match on names, not on references.
    /// </summary>
    const string PLAY = "play";
    const string MUSIC = "music";
    const string SOUND = "sound";

    const string BACK = "back";

    const string PAUSE = "pause";
    const string RESUME = "resume";
    const string RETRY = "retry";
    const string MENU = "menu";

    const string NEXT = "next";

    const string MUSIC_PLAY = "music_play";
    const string SOUND_PLAY = "sound_play";

    /// <summary>
    /// PlayerPrefs keys for the stored sound and music states; the sprite methods read them with a
    /// default of 0, so an unset key behaves like state 0.
    /// </summary>
    public const string SOUNDSTATE = "soundstate";
    public const string MUSICSTATE = "musicstate";

    public static ButtonController m_ButtonController;
    /// <summary>
    /// Must hold at least eight sprites: indices 0 and 1 belong to the sound button, 2 and 3 to
    /// music, 4 and 5 to sound_play, and 6 and 7 to music_play.
    /// </summary>
    public Sprite[] ButtonSprite;

    private GameObject Pointer;
    static public bool IsTouch;
    private string buttonName;


    #endregion

    void Awake()
    {
        // The first instance survives scene loads; any later copy, such as one placed in a
        // reloaded scene, destroys itself so that each click is handled by one controller.
        if (m_ButtonController == null)
        {
            DontDestroyOnLoad(gameObject);
            m_ButtonController = this;
        }
        else if (m_ButtonController != this)
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        TouchProcess();
    }

    void TouchProcess()
    {
        // A press only records which object was hit; the action waits for the release.
        if (Input.GetMouseButtonDown(0))
        {
            Pointer = TouchChecker(Input.mousePosition);
            if (Pointer != null)
            {
                // Stored by name, so two different objects with the same name count as the same
                // button.
                buttonName = Pointer.name;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            Pointer = TouchChecker(Input.mousePosition);
            if (Pointer != null)
            {
                // Releasing over a different object, or over nothing, cancels the click.
                if (buttonName == Pointer.name)
                {
                    ButtonAction(Pointer);
                }
            }

            // Cleared on every release, so a later release without a matching press does nothing.
            buttonName = null;
        }
    }

    //현재 터치 포인터의 2D collider를 체크
    GameObject TouchChecker(Vector3 mouseposition)
    {
        // Camera.main must exist; the screen point is converted to world space and only its x and
        // y are used for the 2D overlap test.
        Vector3 targetPos = Camera.main.ScreenToWorldPoint(mouseposition);
        Vector2 touchPos = new Vector2(targetPos.x, targetPos.y);

        if (Physics2D.OverlapPoint(touchPos))
        {
            // The overlap test runs a second time to fetch the collider; when several colliders
            // overlap the point, only the one Physics2D returns is considered.
            return Physics2D.OverlapPoint(touchPos).gameObject;
        }

        return null;
    }

    void ButtonAction(GameObject button)
    {
        // While IsTouch is true every button is ignored; names without a case also do nothing.
        if (IsTouch == false)
        {
            switch (button.name)
            {
                case PLAY:
                    // Buttons that play an animation need an Animation component; otherwise
                    // GetComponent returns null and Play throws.
                    button.GetComponent<Animation>().Play();
                    Sound.sound.click();
                    // The coroutine runs on this persistent object, so it keeps running across
                    // scene loads.
                    StartCoroutine(ButtonActionController.h_playbutton());
                    break;
                case SOUND:
                    // The sprite is chosen from the stored state as it is before
                    // ButtonActionController.h_soundbutton runs.
                    soundSpriteChange();
                    Sound.sound.click();
                    ButtonActionController.h_soundbutton();
                    break;
                case MUSIC:
                    musicSpriteChange();
                    Sound.sound.click();
                    ButtonActionController.h_musicbutton();
                    break;
                case SOUND_PLAY:
                    soundSpriteChangePlay();
                    Sound.sound.click();
                    ButtonActionController.h_soundbutton();
                    break;
                case MUSIC_PLAY:
                    musicSpriteChangePlay();
                    Sound.sound.click();
                    ButtonActionController.h_musicbutton();
                    break;
                case BACK:
                    button.GetComponent<Animation>().Play();
                    Sound.sound.click();
                    StartCoroutine(ButtonActionController.s_back());
                    break;
                case PAUSE:
                    button.GetComponent<Animation>().Play();
                    Sound.sound.click();
                    StartCoroutine(ButtonActionController.p_pause());
                    break;
                case RESUME:
                    button.GetComponent<Animation>().Play();
                    Sound.sound.click();
                    StartCoroutine(ButtonActionController.p_resume());
                    break;
                case RETRY:
                    button.GetComponent<Animation>().Play();
                    Sound.sound.click();
                    StartCoroutine(ButtonActionController.p_retry());
                    break;
                case MENU:
                    button.GetComponent<Animation>().Play();
                    Sound.sound.click();
                    StartCoroutine(ButtonActionController.p_menu());
                    break;
                case NEXT:
                    button.GetComponent<Animation>().Play();
                    Sound.sound.click();
                    StartCoroutine(ButtonActionController.p_next());
                    break;
            }
        }
    }
    void soundSpriteChange()
    {
            // The button is looked up again by name with GameObject.Find; state 0 (also the
            // default when unset) selects index 1, and any other value selects index 0.
            int soundState = PlayerPrefs.GetInt(SOUNDSTATE, 0);
            
            if (soundState == 0)
            {
                GameObject.Find(SOUND).GetComponent<SpriteRenderer>().sprite = ButtonSprite[1];
            }
            else
            {
                GameObject.Find(SOUND).GetComponent<SpriteRenderer>().sprite = ButtonSprite[0];
            }
    }
    void soundSpriteChangePlay()
    {
        int soundState = PlayerPrefs.GetInt(SOUNDSTATE, 0);

        // Same rule for the in-game sound button: state 0 selects index 5, and anything else
        // selects 4.
        if (soundState == 0)
        {
            GameObject.Find(SOUND_PLAY).GetComponent<SpriteRenderer>().sprite = ButtonSprite[5];
        }
        else
        {
            GameObject.Find(SOUND_PLAY).GetComponent<SpriteRenderer>().sprite = ButtonSprite[4];
        }
    }
    void musicSpriteChange()
    {
        int musicState = PlayerPrefs.GetInt(MUSICSTATE, 0);
        
        // State 0 selects index 3 and any other value selects 2; the in-game music button below
        // uses 7 and 6 the same way.
        if (musicState == 0)
        {
            GameObject.Find(MUSIC).GetComponent<SpriteRenderer>().sprite = ButtonSprite[3];
        }
        else
        {
            GameObject.Find(MUSIC).GetComponent<SpriteRenderer>().sprite = ButtonSprite[2];
        }
    }
    void musicSpriteChangePlay()
    {
        int musicState = PlayerPrefs.GetInt(MUSICSTATE, 0);

        if (musicState == 0)
        {
            GameObject.Find(MUSIC_PLAY).GetComponent<SpriteRenderer>().sprite = ButtonSprite[7];
        }
        else
        {
            GameObject.Find(MUSIC_PLAY).GetComponent<SpriteRenderer>().sprite = ButtonSprite[6];
        }
    }
}
