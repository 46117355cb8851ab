/*
 * When its Image is clicked, it plays a sound picked from the exit code mb and then closes the top
 * modal dialog through the manager with that same code. MC_DisableSound mutes the click until the
 * object is disabled, and OnDisable clears the flag, so each new showing starts with sound on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


[RequireComponent(typeof(Image))]
public class AlralioModalDialogBlockPanel : MonoBehaviour, IPointerClickHandler
{
	public ModalDialogExitCode mb;

    bool disableSound;
    
    public void OnPointerClick(PointerEventData eventData)
	{
        if(!disableSound)
        {
            switch (mb)
            {
                case ModalDialogExitCode.Close: AlralioUISoundPlayer.Play(AlralioUISoundId.Close); break;
                case ModalDialogExitCode.Yes: AlralioUISoundPlayer.Play(AlralioUISoundId.Yes); break;
                case ModalDialogExitCode.No: AlralioUISoundPlayer.Play(AlralioUISoundId.No); break;
                default: AlralioUISoundPlayer.Play(AlralioUISoundId.Click); break;
            }
        }

        // The dialog closes even when sound is muted, and only the topmost dialog on the manager's
        // stack is affected.
        AlralioModalDialogManager.Exit (mb);
	}

    public void MC_DisableSound()
    {
        disableSound = true;
    }

    void OnDisable()
    {
        disableSound = false;
    }
}
