/*
 * A popup that grows to fit its text. It sets the text, forces the ContentSizeFitter to lay out,
 * pads the text size by 100x60, and positions itself half that size up and right of the given
 * point. It is then clamped inside its parent and made closable after a 0.25 s unscaled tween,
 * after which any touch hides it. Keyed variants fetch text through AlralioLocalization, and one
 * picks its position from the selected UI object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// 可以在指定位置自動伸長的訊息顯示視窗
/// </summary>
public class AlralioPopupTextWindow : MonoBehaviour {
	/// <summary>
	/// 顯示文字的物件
	/// </summary>
	public Text textMsg;

	/// <summary>
	/// singleton
	/// </summary>
	private static AlralioPopupTextWindow inst;
	private float value;
	private bool inShown = false;
	private bool enableClose = false;

	public static void ShowMsg(string msg, Vector2 position)
	{
		// Awake must have run on a window before any of these static calls, because it sets inst.
		inst.Show(msg, position);
	}
    
    /// <summary>
    /// ShowMsgWithKey looks text up with GetScene, while ShowMsgWithKeyUI uses GetUI.
    /// </summary>
    public static void ShowMsgWithKey(string msgKey, Vector2 position)
    {
        inst.Show(AlralioLocalization.GetScene(msgKey), position);
    }

    public static void ShowMsgWithKeyUI(string msgKey, Vector2 position)
    {
        inst.Show(AlralioLocalization.GetUI(msgKey), position);
    }

    public static void ShowMsgWithKey(string msgKey)
    {
        // This is the object the EventSystem has selected, typically the button just clicked.
        GameObject go = EventSystem.current.currentSelectedGameObject;

        Vector2 position;
    	if (go == null) 
    	{
    		// The fallback is the horizontal centre at a quarter of the height from the bottom. On
    		// 1920x1080 that gives (960, 270).
    		position = new Vector2(Screen.width / 2, Screen.height * 0.25f);
        }
        else
        {
        	if(go.GetComponent<RectTransform>())
        	{
                //獲得點擊的按鈕的矩形區域
                RectTransform rt = go.GetComponent<RectTransform>();
                // A world position is used as a screen point here, which matches on a Screen Space
                // Overlay canvas.
                position = rt.position;
                // This adds half of sizeDelta.y, which equals the height when the anchors
                // coincide, moving from a centred pivot up to the top edge.
                position.y += rt.sizeDelta.y * 0.5f;
            }
        	else
        	{
	        	position = go.transform.position;
        	}
        }

        inst.Show(AlralioLocalization.GetScene(msgKey), position);
    }

    /// <summary>
    /// Waits for the end of the frame before reading the helper's last touch point. As an iterator
    /// it does nothing unless passed to StartCoroutine.
    /// </summary>
    static IEnumerator _ShowMsg(string msg)
    {
        yield return new WaitForEndOfFrame();

        inst.Show(msg, AlralioPopupWindowHelper.GetLastScreenPoint());
    }

    void Awake()
	{
		inst = this;
		gameObject.SetActive(false);
	}

	void Update()
	{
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

	/// <summary>
	/// 在指定的位置顯示指定的文字
	/// </summary>
	/// <param name="msg"></param>
	/// <param name="position"></param>
	public void Show(string msg, Vector2 position)
	{
		gameObject.SetActive(true);
		inShown = true;

		textMsg.text = msg;
		// Forcing both layout passes now makes rtText.sizeDelta below reflect the new text in this
		// same frame.
		textMsg.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
		textMsg.GetComponent<ContentSizeFitter>().SetLayoutVertical();

		Vector2 localPosition;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(), position, null, out localPosition);

		RectTransform rt = GetComponent<RectTransform>();
		RectTransform rtText = textMsg.GetComponent<RectTransform>();
		// For example, text measuring 300x40 gives a 400x100 window, whose centre is moved 200
		// right and 50 up from the point.
		Vector2 textSizeDelta = rtText.sizeDelta + new Vector2(100, 60);

		/// 設定起始移動位置，那是起始按鈕的中心
		rt.localPosition = localPosition + textSizeDelta / 2;
		/// 設定尺寸
		rt.sizeDelta = textSizeDelta;

		// Clamping runs after the new size is set, so the limits use the window's final rect.
		_ClampToWindow();

		enableClose = false;
		iTween.Stop(gameObject);
		// Closing stays off until this unscaled tween completes, so the opening touch cannot hide
		// the popup at once.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.25f, "ignoretimescale", true, "onupdate", "_OnUpdate", "oncomplete", "_EnableClose"));
	}

	void _OnUpdate(float v)
	{
	}

	void _EnableClose()
	{
		enableClose = true;
	}

	void _ClampToWindow()
	{
		RectTransform rt = GetComponent<RectTransform>();

		Vector3 pos = rt.localPosition;

		Vector3 minPosition = transform.parent.GetComponent<RectTransform>().rect.min - rt.rect.min;
		Vector3 maxPosition = transform.parent.GetComponent<RectTransform>().rect.max - rt.rect.max;

		pos.x = Mathf.Clamp(rt.localPosition.x, minPosition.x, maxPosition.x);
		// For example, with the parent spanning -400..400 and a 400 wide window, x is limited to
		// -200..200.
		pos.y = Mathf.Clamp(rt.localPosition.y, minPosition.y, maxPosition.y);

		rt.localPosition = pos;
	}
}
