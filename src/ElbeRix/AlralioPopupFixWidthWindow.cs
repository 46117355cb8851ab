/*
 * A popup that shows text near a screen point, sized to the text plus padding and kept inside its
 * parent's rect. The next touch closes it. The static inst is set in Awake, which also deactivates
 * the object, so ShowMsg works only after the object has awoken. A 0.25-second iTween run delays
 * setting enableClose, so touches during that time do not close the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlralioPopupFixWidthWindow : MonoBehaviour
{
    public Text textMsg = null;

    static AlralioPopupFixWidthWindow inst = null;
    private float value = 0;

    private bool inShown = false;
    private bool enableClose = false;

    public static void ShowMsg(string msg, Vector2 position)
    {
        inst.Show(msg, position);
    }

    void Awake()
    {
        inst = this;
        gameObject.SetActive(false);
    }

    void Update()
    {
        // Only Input.touches is read, so any touch closes the popup once enableClose is set.
        if (inShown && enableClose && Input.touches.Length > 0)
        {
            Hide();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        inShown = false;
        enableClose = false;
        value = 0;
    }

    void _ClampToWindow()
    {
        RectTransform rt = GetComponent<RectTransform>();
        Vector3 pos = rt.localPosition;
        // Gives the range of localPosition that keeps the popup inside its parent. A parent
        // spanning -500 to 500 and a popup spanning -150 to 150 clamp x to -350 to 350.
        var min = transform.parent.GetComponent<RectTransform>().rect.min - rt.rect.min;
        var max = transform.parent.GetComponent<RectTransform>().rect.max - rt.rect.max;
        pos.x = Mathf.Clamp(rt.localPosition.x, min.x, max.x);
        pos.y = Mathf.Clamp(rt.localPosition.y, min.y, max.y);
        rt.localPosition = pos;
    }

    public void Show(string msg, Vector2 position)
    {
        gameObject.SetActive(true);
        inShown = true;
        textMsg.text = msg;
        // Forces the ContentSizeFitter to size the text immediately, so sizeDelta reflects the new
        // message in this frame.
        textMsg.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        textMsg.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        Vector2 localPos;
        // A null camera is the value used for a Screen Space Overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(), position, null, out localPos);
        RectTransform rt = GetComponent<RectTransform>();
        RectTransform rtMsg = textMsg.GetComponent<RectTransform>();
        // Shifts the popup by half the text size, moving it right and up from the point. It then
        // pads the text by 100 in width and 60 in height.
        rt.localPosition = localPos + rtMsg.sizeDelta / 2;
        rt.sizeDelta = new Vector2(rtMsg.sizeDelta.x + 100, rtMsg.sizeDelta.y + 60);
        _ClampToWindow();
        enableClose = false;
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1.0f, "time", 0.25f, "ignoretimescale", true, "onupdate", "_OnUpdate", "oncomplete", "_EnableClose"));
    }

    void _EnableClose()
    {
        enableClose = true;
    }

    /// <summary>
    /// Empty onupdate target; the tween only serves as a delay before _EnableClose.
    /// </summary>
    void _OnUpdate(float v)
    { }
}
