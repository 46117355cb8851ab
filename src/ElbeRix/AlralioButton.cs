/*
 * Wraps a Unity Button so that every click is routed through a local interactable flag. When the
 * flag is on, a click plays the click sound, runs the click callback and then re-evaluates the
 * flag through the check callback. When it is off, a click runs the error callback and plays the
 * error sound. Awake finds optional children named Text, Tips, Icon and Light and subscribes to
 * the Button's onClick. Start fills any unset sounds with the defaults from AlralioUISoundPlayer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AlralioButton : MonoBehaviour
{
    [HideInInspector]
    public Enum clickAudio;

    [HideInInspector]
    public Enum errorAudio;

    [HideInInspector]
    public string errorMsg = string.Empty;

    [HideInInspector]
    public Text textTitle;

    [HideInInspector]
    public Text textTips;
    
    [HideInInspector]
    public Image imageIcon;

    [HideInInspector]
    public Image imageLight;

    public Action<AlralioButton> _onClick = null;
    public Action<AlralioButton> _onClickError = null;
    /// <summary>
    /// The result of this callback becomes the new interactable value after each accepted click and
    /// on UpdateState. When it is null, the flag is left unchanged.
    /// </summary>
    public Func<AlralioButton, bool> _onCheck = null;

    private bool _interactable = true;

    /// <summary>
    /// Captured from the title in Awake so that re-enabling restores the designed colour. It stays
    /// white when there is no Text child.
    /// </summary>
    private Color _orginTitleColor = Color.white;
    /// <summary>
    /// The setter does not change Button.interactable, so clicks still reach OnClick while the flag
    /// is off and take the error branch there.
    /// </summary>
    public bool interactable
    {
        get
        {
            return _interactable;
        }

        set
        {
            _interactable = value;
            if (textTitle != null)
            {
                if (_interactable)
                {
                    textTitle.color = _orginTitleColor;
                }
                else
                {
                    textTitle.color = Color.red;
                }
            }
        }
    }

    protected void Awake()
    {
        Transform trans;
        trans = transform.Find("Text");
        if (trans != null)
        {
            textTitle = trans.GetComponent<Text>();
            _orginTitleColor = textTitle.color;
        }
        trans = transform.Find("Tips");
        if (trans != null)
        {
            textTips = trans.GetComponent<Text>();
        }
        trans = transform.Find("Icon");
        if (trans != null)
        {
            imageIcon = trans.GetComponent<Image>();
        }
        trans = transform.Find("Light");
        if (trans != null)
        {
            imageLight = trans.GetComponent<Image>();
        }

        GetComponent<Button>().onClick.AddListener(OnClick); 
    }

    protected void Start()
    {
        // Only null values are replaced, so a sound assigned before Start is kept.
        if (clickAudio == null)
        {
            clickAudio = AlralioUISoundPlayer.GetAudioType(AlralioUISoundId.Click);
        }
        if (errorAudio == null)
        {
            errorAudio = AlralioUISoundPlayer.GetAudioType(AlralioUISoundId.Error);
        }
    }

    /// <summary>
    /// Replaces all three callbacks instead of adding to them, so any argument left out clears an
    /// earlier check or error handler.
    /// </summary>
    public void AddListener(Action<AlralioButton> onClick, Func<AlralioButton, bool> onCheck = null, Action<AlralioButton> onClickError = null)
    {
        _onClick = onClick;
        _onCheck = onCheck;
        _onClickError = onClickError;
    }

    protected virtual void OnClick()
    {
        if (interactable)
        {
            AlralioUISoundPlayer.Play(clickAudio);
            if (_onClick != null)
            {
                _onClick(this);
            }
            // The check runs after _onClick so it sees whatever state the click handler changed;
            // returning false turns the title red for the next click.
            if (_onCheck != null)
            {
                interactable = _onCheck(this);
            }
        }
        else
        {
            if (_onClickError != null)
            {
                _onClickError(this);
            }
            AlralioUISoundPlayer.Play(errorAudio);
        }
    }

    /// <summary>
    /// Re-runs the check without a click, for when outside state has changed.
    /// </summary>
    public void UpdateState()
    {
        if (_onCheck != null)
        {
            interactable = _onCheck(this);
        }
    }
}
