/*
 * Plays UI clips by id through one static instance. That instance is whichever component woke
 * last, and it is cleared only when that same one is destroyed. An id indexes clips directly, and
 * an id with no instance, out of range or with an empty slot plays nothing.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AlralioUISoundPlayer : MonoBehaviour
{
    public enum AUDIO
    {
        NONE = AlralioUISoundId.None,
        BUTTON_CLICK = AlralioUISoundId.Click,
        ERROR = AlralioUISoundId.Error,
        CLOSE = AlralioUISoundId.Close,
        YES = AlralioUISoundId.Yes,
        NO = AlralioUISoundId.No
    }

    // one clip per AUDIO value, in its order
    public AudioClip[] clips = new AudioClip[6];

    static AlralioUISoundPlayer instance = null;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static Enum GetAudioType(int id)
    {
        return (AUDIO)id;
    }

    public static void Play(Enum type)
    {
        if (type != null)
        {
            // Convert.ToInt32 takes the enum's numeric value, so a value of any enum type selects
            // a slot by that number.
            Play(Convert.ToInt32(type));
        }
    }

    public static void Play(int id)
    {
        if (instance != null && id >= 0 && id < instance.clips.Length && instance.clips[id] != null)
        {
            instance.GetComponent<AudioSource>().PlayOneShot(instance.clips[id]);
        }
    }
}
