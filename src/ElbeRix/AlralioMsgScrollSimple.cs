/*
 * Slides one message text in from the left, holds it, then slides it out to the right. The motion
 * is driven by an iTween value running from 0 to duration, which _OnUpdate receives as elapsed
 * time. The static inst lets any code call ShowMsg, which localizes the key before showing it. The
 * field value records the last tween position. Show reads it to decide whether to restart, queue
 * or cut short the current message. _OnComplete resets it to 0 so that queued coroutines can
 * proceed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AlralioMsgScrollSimple : MonoBehaviour
{
    public Text textMsg = null;
    public float duration = 5.5f;

    private const float animTime = 0.25f;
    private float show = 0;
    private float hideStart = 0;
    private float hideEnd = 0;

    private float value = 0;

    /// <summary>
    /// Set in both Awake and Start and cleared in OnDestroy. ShowMsg does nothing while it is null.
    /// </summary>
    static private AlralioMsgScrollSimple inst;

    public static void ShowMsg(string msg)
    {
        if (inst != null)
        {
            inst.Show(AlralioLocalization.GetScene(msg));
        }
    }

    void Awake()
    {
        inst = this;
    }

    void OnDestroy()
    {
        inst = null;
    }

    void Start()
    {
        inst = this;
        if (textMsg == null)
        {
            textMsg = GetComponent<Text>();
        }
        // The designed x is the visible position. The hidden positions are plus and minus the
        // width, so a width of 400 slides from -400 to show and then on to 400.
        show = GetComponent<RectTransform>().anchoredPosition.x;
        hideStart = -GetComponent<RectTransform>().sizeDelta.x;
        hideEnd = GetComponent<RectTransform>().sizeDelta.x;
        GetComponent<RectTransform>().anchoredPosition = new Vector2(hideStart, GetComponent<RectTransform>().anchoredPosition.y);
    }    

    void Update ()
    {

	}

    /// <summary>
    /// Works in three phases. With duration 5.5 and animTime 0.25, the text slides in over 0 to
    /// 0.25, holds from 0.25 to 5.25 and slides out over 5.25 to 5.5. For example, value 0.125
    /// gives per 0.5, halfway between hideStart and show.
    /// </summary>
    void _OnUpdate(float value)
    {
        const float movingTime = animTime;
        this.value = value;
        if (value < movingTime)
        {
            float per = value / movingTime;
            float x = Mathf.Lerp(hideStart, show, per);
            GetComponent<RectTransform>().anchoredPosition = new Vector2(x, GetComponent<RectTransform>().anchoredPosition.y);
        }
        else if (value > duration - movingTime)
        {
            float per = (value - (duration - movingTime)) / movingTime;
            float x = Mathf.Lerp(show, hideEnd, per);
            GetComponent<RectTransform>().anchoredPosition = new Vector2(x, GetComponent<RectTransform>().anchoredPosition.y);
        }
        else
        {
            GetComponent<RectTransform>().anchoredPosition = new Vector2(show, GetComponent<RectTransform>().anchoredPosition.y);
        }
    }
    void _OnComplete()
    {
        value = 0;
    }

    IEnumerator _ShowLater(string msg)
    {
        // Waits until _OnComplete has reset value, meaning the previous message has fully left.
        yield return new WaitUntil(() => value <= 0.001f);
        Show(msg);
    }

    IEnumerator _HideLater()
    {
        // Waits for the slide-in to finish, so the slide-out starts from the show position.
        yield return new WaitUntil(() => value > animTime);
        Hide();
    }

    public void Show(string msg)
    {
        if (textMsg == null)
        {
            return;
        }
        
        // The same text during the hold phase restarts the tween at the start of the hold. This
        // extends the display time without replaying the slide-in.
        if (textMsg.text == msg && value > animTime && value < duration - animTime)
        {
            iTween.Stop(gameObject);
            iTween.ValueTo(gameObject, iTween.Hash("from", animTime, "to", duration, "time", duration, "ignoretimescale", true, "onupdate", "_OnUpdate", "oncomplete", "_OnComplete"));
            return;
        }
        else if (value > 0)
        {
            if (value < animTime)
            {
                StartCoroutine(_HideLater());
                StartCoroutine(_ShowLater(msg));
            }
            else if (value < duration - animTime)
            {
                Hide();
                StartCoroutine(_ShowLater(msg));
            }
            else
            {
                StartCoroutine(_ShowLater(msg));
            }
            return;
        }
        // Idle path: the text is replaced only when nothing is on screen, then it plays the full
        // 0-to-duration run.
        textMsg.text = msg;
        GetComponent<RectTransform>().anchoredPosition = new Vector2(hideStart, GetComponent<RectTransform>().anchoredPosition.y);
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", duration, "time", duration, "ignoretimescale", true, "onupdate", "_OnUpdate", "oncomplete", "_OnComplete"));
        return;
    }

    void Hide()
    {
        iTween.Stop(gameObject);
        // Jumps value to the start of the slide-out phase, so _OnUpdate lerps from show to hideEnd
        // over animTime.
        iTween.ValueTo(gameObject, iTween.Hash("from", duration - animTime, "to", duration, "time", animTime, "onupdate", "_OnUpdate", "ignoretimescale", true, "oncomplete", "_OnComplete"));
    }
}
