/*
 * Switches between tabbed sub-panels: the toggle at index i maps to panelSub[i], and currentSelect
 * records which panel is shown. Awake connects every toggle to the group and the change handler.
 * OnEnable re-syncs the toggle states and panel visibility to currentSelect. The change handler
 * moves from the old panel to the new one through ChangeTo.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Multi page frame.
/// </summary>
public class AlralioMultiPageFrame : MonoBehaviour
{
    public ToggleGroup toggleGroup = null;
    public AlralioMultiPageSub[] panelSub = null;
    public Toggle[] toggle = null;

    protected virtual int currentSelect { get; set; }

    // Use this for initialization
    protected void Awake()
    {
        for (int i = 0; i < toggle.Length; i++)
        {
            toggle[i].onValueChanged.AddListener(OnToggleValueChange);
            toggleGroup.RegisterToggle(toggle[i]);
        }
    }

    void OnEnable()
    {
        for (int i = 0; i < toggle.Length; i++)
        {
            // panelSub must be at least as long as toggle, or this indexing throws.
            if (i == currentSelect)
            {
                toggle[i].isOn = true;
                panelSub[i].gameObject.SetActive(true);
            }
            else
            {
                toggle[i].isOn = false;
                panelSub[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// This fires for every toggle whose value changes, including the one switching off, so the
    /// currentSelect check keeps repeat calls from acting twice.
    /// </summary>
    protected virtual void OnToggleValueChange(bool b)
    {
        foreach (Toggle t in toggleGroup.ActiveToggles())
        {
            for (int i = 0; i < toggle.Length; ++i)
            {
                if (toggle[i] == t && currentSelect != i)
                {
                    panelSub[currentSelect].ChangeTo(panelSub[i]);
                    currentSelect = i;
                    AlralioUISoundPlayer.Play(AlralioUISoundPlayer.AUDIO.BUTTON_CLICK);
                }
            }
            // Only the first active toggle is considered.
            break;
        }
    }
}
