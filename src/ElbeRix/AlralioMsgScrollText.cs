/*
 * Shows one message per instance. Each instance slides its text in from the left, holds it for the
 * requested time, slides it out to the right, then destroys its parent object. Show depends on
 * textMsg cached in Awake. It recomputes the positions from the current rect and uses the same
 * three-phase timing as AlralioMsgScrollSimple.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlralioMsgScrollText : MonoBehaviour
{
    private Text textMsg = null;
    private const float animTime = 0.25f;
    private float show = 0;
    private float hideStart = 0;
    private float hideEnd = 0;

    private float value = 0;
    /// <summary>
    /// Overwritten by every Show call.
    /// </summary>
    private float duration = 5.5f;

	void Awake ()
    {
        textMsg = GetComponent<Text>();
    }
	
	void Update ()
    {
	}

    /// <summary>
    /// Phases with duration 3.5: 0 to 0.25 slides in, 0.25 to 3.25 holds, and 3.25 to 3.5 slides
    /// out to hideEnd.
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
        // Removes the whole parent object, not just this text, so each message needs its own
        // container.
        DestroyObject(transform.parent.gameObject);
    }

    public void Show(string msg, float time)
    {
        RectTransform rt = GetComponent<RectTransform>();
        show = GetComponent<RectTransform>().anchoredPosition.x;
        // Uses rect.width, so a width of 300 slides from -300 to the designed x and then to 300.
        hideStart = -rt.rect.width;
        hideEnd = rt.rect.width;
        GetComponent<RectTransform>().anchoredPosition = new Vector2(hideStart, GetComponent<RectTransform>().anchoredPosition.y);
        // Adds both slide times to the hold time, so time 3 gives a duration of 3.5.
        duration = time + animTime * 2;
        value = 0;
        textMsg.text = msg;
        GetComponent<RectTransform>().anchoredPosition = new Vector2(hideStart, GetComponent<RectTransform>().anchoredPosition.y);
        iTween.Stop(gameObject);
        // No ignoretimescale is passed here, unlike the iTween calls in AlralioMsgScrollSimple.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", duration, "time", duration, "onupdate", "_OnUpdate", "oncomplete", "_OnComplete"));
    }
}
