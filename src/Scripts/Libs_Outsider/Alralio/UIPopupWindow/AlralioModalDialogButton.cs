/*
 * Connects a Button's click to a sound and to closing the top modal dialog with exit code mb. The
 * sound is stored in clickAudio as a System.Enum from GetAudioType. Start fills it only when
 * nothing was assigned.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Button))]
public class AlralioModalDialogButton : MonoBehaviour
{
	public ModalDialogExitCode mb;
    public System.Enum clickAudio;

    bool disableSound;

    void Awake()
	{
        GetComponent<Button>().onClick.AddListener(OnClicked);
    }
    void Start()
    {
        if(clickAudio == null)
            _Set();
    }
    
    void _Set()
    {
        switch (mb)
        {
            case ModalDialogExitCode.Close: clickAudio = AlralioUISoundPlayer.GetAudioType(AlralioUISoundId.Close); break;
            case ModalDialogExitCode.Yes: clickAudio = AlralioUISoundPlayer.GetAudioType(AlralioUISoundId.Yes); break;
            case ModalDialogExitCode.No: clickAudio = AlralioUISoundPlayer.GetAudioType(AlralioUISoundId.No); break;
            default: clickAudio = AlralioUISoundPlayer.GetAudioType(AlralioUISoundId.Click); break;
        }
    }

    void OnDisable()
    {
        // This always overwrites clickAudio from mb, so a hand-set sound lasts only until the
        // object is first disabled, and sound is switched back on for the next showing.
        _Set();
        disableSound = false;
    }

    public void MC_DisableSound()
    {
        disableSound = true;
    }
    
    void OnClicked()
	{
        if (!disableSound)
        {
            AlralioUISoundPlayer.Play(clickAudio);
        }

		AlralioModalDialogManager.Exit (mb);
	}
}
