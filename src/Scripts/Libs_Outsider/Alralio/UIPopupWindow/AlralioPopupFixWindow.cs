/*
 * A single text popup placed at a screen point and kept inside its parent's rect. Awake registers
 * the instance for ShowMsg and hides the object. Show sets the text, converts the point to the
 * parent's local space and clamps it. A 0.25 s unscaled iTween then allows closing, after which
 * any touch in Update hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 將視窗固定在指定的位置顯示
/// </summary>
public class AlralioPopupFixWindow : MonoBehaviour {
	/// <summary>
	/// 顯示文字的物件
	/// </summary>
	public Text textMsg;

	/// <summary>
	/// singleton
	/// </summary>
	private static AlralioPopupFixWindow inst;
	private float value;
	private bool inShown = false;
	private bool enableClose = false;

	/// <summary>
	/// A window's Awake must have run before this is called, because it sets inst.
	/// </summary>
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

		// For example, with the parent spanning -400..400 and the window -100..100, x is limited
		// to -300..300, which keeps both edges inside.
		Vector3 minPosition = transform.parent.GetComponent<RectTransform>().rect.min - rt.rect.min;
		Vector3 maxPosition = transform.parent.GetComponent<RectTransform>().rect.max - rt.rect.max;

		pos.x = Mathf.Clamp(rt.localPosition.x, minPosition.x, maxPosition.x);
		pos.y = Mathf.Clamp(rt.localPosition.y, minPosition.y, maxPosition.y);

		rt.localPosition = pos;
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

		Vector2 localPosition;
		// A null camera is the form used for a Screen Space Overlay canvas.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(), position, null, out localPosition);

		RectTransform rt = GetComponent<RectTransform>();
		rt.localPosition = localPosition;
		_ClampToWindow();

		enableClose = false;
		iTween.Stop(gameObject);
		// ignoretimescale lets the delay finish even while a modal dialog holds Time.timeScale at
		// 0. Until it completes, touches, including the one that opened the popup, do not close
		// it.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.25f, "ignoretimescale", true, "onupdate", "_OnUpdate", "oncomplete", "_EnableClose"));
	}

	void _EnableClose()
	{
		enableClose = true;
	}

	void _OnUpdate(float v)
	{
	}
}
