/*
 * Records where a touch last moved and computes screen points beside a RectTransform for placing
 * popups. GetLastScreenPoint creates the helper on demand through Init. Init attaches it to the
 * modal dialog manager when one exists, and otherwise to a root object named after the class.
 */
using UnityEngine;


/// <summary>
/// 提供 AlralioPopupWindow 一些說明捲動以及預設顯示位置
/// </summary>
public class AlralioPopupWindowHelper : MonoBehaviour {
	/// <summary>
	/// Update writes this only for touches in the Moved phase, so a tap without movement leaves the
	/// previous value.
	/// </summary>
	[HideInInspector]public Vector2 lastScreenPoint;

	static AlralioPopupWindowHelper _instance;

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// 讀取上一次從螢幕按下或離開的位置
	/// </summary>
	public static Vector2 GetLastScreenPoint()
	{
		if(_instance == null)
		{
			Init ();
		}
		return _instance.lastScreenPoint;
	}

	/// <summary>
	/// 由指定的方向取得改方向矩形範圍的 world position
	/// </summary>
	/// <returns>The popup world point.</returns>
	/// <param name="target">Target.</param>
	/// <param name="dir">Dir.</param>
	/// <param name="distanceAdd">Distance add.</param>
	public static Vector2 GetPopupWorldPoint(RectTransform target, Vector2Int dir, float distanceAdd = 0)
	{
		Vector3[] corners = new Vector3[4];
		target.GetWorldCorners(corners);
			
		// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so [1]-[0] is the
		// height and [3]-[0] the width.
		float halfY = (corners [1].y - corners [0].y) / 2;
		float halfX = (corners [3].x - corners [0].x) / 2;

		// For example, a 200x100 target with dir (1,1) and distanceAdd 10 gives an offset of (110,
		// 60), just beyond the top-right corner.
		Vector3 popupAddition = new Vector3((halfX + distanceAdd) * dir.x, (halfY + distanceAdd) * dir.y, 0f);

		// A null camera converts for an overlay canvas, giving a screen point despite the method's
		// name.
		return RectTransformUtility.WorldToScreenPoint (null, target.position + popupAddition);
	}

	/// <summary>
	/// The float direction allows fractional offsets; for example, (0.5, 1) sits above the target,
	/// halfway toward its right edge.
	/// </summary>
	public static Vector2 GetPopupWorldPoint(RectTransform target, Vector2 dir, float distanceAdd = 0)
	{
		Vector3[] corners = new Vector3[4];
		target.GetWorldCorners(corners);
			
		float halfY = (corners [1].y - corners [0].y) / 2;
		float halfX = (corners [3].x - corners [0].x) / 2;

		Vector3 popupAddition = new Vector3((halfX + distanceAdd) * dir.x, (halfY + distanceAdd) * dir.y, 0f);

		return RectTransformUtility.WorldToScreenPoint (null, target.position + popupAddition);
	}

	public static void Init()
	{
		if(AlralioModalDialogManager.instance != null)
		{
			if(AlralioModalDialogManager.instance.GetComponent<AlralioPopupWindowHelper>() == null)
			{
				_instance = AlralioModalDialogManager.instance.gameObject.AddComponent<AlralioPopupWindowHelper> ();
			}
			return;
		}
		// A leading "/" limits the search to root objects.
		GameObject go = GameObject.Find("/AlralioPopupWindowHelper");

		if(go == null)
		{
			go = new GameObject("AlralioPopupWindowHelper");
			_instance = go.AddComponent<AlralioPopupWindowHelper>();
		}
	}

	void Update ()
	{
		if (Input.touches.Length > 0) {
			for (int iTouch = 0; iTouch < Input.touches.Length; iTouch++) {
				if (Input.GetTouch (iTouch).phase == TouchPhase.Moved) {
					lastScreenPoint = Input.GetTouch (iTouch).position;
					// Only the first moving touch in index order is recorded each frame.
					break;
				}
			}
		}
	}
}
