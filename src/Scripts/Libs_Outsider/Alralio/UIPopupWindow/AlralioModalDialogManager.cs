/*
 * Shows and hides modal dialogs as a stack, with the newest last. Show finds a dialog by name
 * among panelPrefab's children or loads it from Resources, brings it to the front and pushes its
 * AlralioModalDialog. Exit pops only the top dialog, hides it, parks it back under panelPrefab and
 * runs its callback for the exit code. Opening the first dialog pauses the game and sets
 * Time.timeScale to 0, and closing the last one restores the saved scale. The statics work through
 * the instance set in Awake and do nothing while it is null.
 */
using UnityEngine;
using System.Collections.Generic;


public class AlralioModalDialogManager : MonoBehaviour { 

    public const string MESSAGEBOX_OK = "MessageBoxOK";
    public const string MESSAGEBOX_YES_NO = "MessageBoxYesNo";

	public const string MESSAGEBOX_MESSAGE_GO_NAME = "Message";

	public string msgBoxResPath = "Prefab/UI/MessageBox";

	/// <summary>
	/// Holds the open dialogs in order of showing; Last is the topmost, and every Exit acts on it.
	/// </summary>
	LinkedList<AlralioModalDialog> callStack = new LinkedList<AlralioModalDialog>();
	public GameObject panelMDShown;
    public GameObject panelPrefab;
	/// <summary>
	/// Holds the Time.timeScale saved when the first dialog opens, so closing the last dialog can
	/// put it back.
	/// </summary>
	float _oldTimeScale;
	
    static public AlralioModalDialogManager instance { get; private set; }
    
	void Awake()
    {
		// Each Awake overwrites instance, so the manager that woke most recently handles all
		// static calls.
		instance = this;
		transform.localPosition = new Vector3 (0, 0, 0);
    }
    void Start()
    {
        // Dialogs parked under panelPrefab start hidden; _Show activates one only when it is asked
        // for by name.
        for (int iChild = 0; iChild < panelPrefab.transform.childCount; iChild++)
        {
        	panelPrefab.transform.GetChild(iChild).gameObject.SetActive(false);
        }
    }

	static public bool inModel
	{
		get
		{
			if (instance == null) {
				return false;
			}

			// This is true while at least one dialog is open.
			return instance.callStack.Count > 0;
		}
	}

	/// <summary>
	/// 顯示一個 Modal 視窗，並設定 callback.
	/// </summary>
	/// <returns>The MessageBox.</returns>
	/// <param name="msgBoxName">視窗名稱.</param>
	/// <param name="callbacks">包含 callback 的 dictionary; callback 的 key 是 key 的型態.</param>
	static public GameObject ShowOld(string msgBoxName, Dictionary<ModalDialogExitCode, ModalDialogExitCallback> callbacks = null)
	{
		if (instance == null) {
			return null;
		}
		AlralioModalDialog md = instance._Show (msgBoxName);
		// This is assigned after _Show has already called md.Clear, so Clear does not touch these
		// callbacks.
		md.callDict = callbacks;
		return md.gameObject;
	}
	/// <summary>
	/// 顯示一個 Modal 視窗.
	/// </summary>
	/// <returns>The MessageBox.</returns>
	/// <param name="msgBoxName">視窗名稱.</param>
	static public AlralioModalDialog Show(string msgBoxName)
	{
		if (instance == null) {
			return null;
		}
		return instance._Show (msgBoxName);
	}

	static public AlralioMessageBox Show_MessageBoxOK()
	{
		return Show (MESSAGEBOX_OK).Get<AlralioMessageBox> ().Show ();
	}
	static public AlralioMessageBox Show_MessageBoxYesNo()
	{
		return Show (MESSAGEBOX_YES_NO).Get<AlralioMessageBox> ().Show ();
	}

	static public void Exit(ModalDialogExitCode result)
	{
		if (instance == null) {
			return;
		}
		instance._Exit (result);
	}
	/// <summary>
	/// These overloads close the top dialog only when it matches the given dialog, id or name.
	/// Otherwise they return false and leave the stack unchanged.
	/// </summary>
	static public bool Exit(AlralioModalDialog md, ModalDialogExitCode result)
	{
		if (instance == null) {
			return false;
		}
		return instance._Exit (md, result);
	}
    static public bool Exit(object id, ModalDialogExitCode result)
    {
        if (instance == null)
        {
            return false;
        }
        return instance._Exit(id, result);
    }
	static public bool Exit(string name, ModalDialogExitCode result)
	{
		if (instance == null) {
			return false;
		}
		return instance._Exit (name, result);
	}
	static public bool IsInShown(string name)
	{
		if (instance == null) {
			return false;
		}
		return instance._IsInShown (name);
	}

	AlralioModalDialog _Show(string msgBoxName)
	{
        
        // Transform.Find with a plain name checks only direct children, which is where closed
        // dialogs are parked.
        Transform obj = panelPrefab.transform.Find(msgBoxName);
		GameObject msgBox = null;
		if (obj != null) {
            obj.gameObject.SetActive(true);
            obj.transform.SetParent(panelMDShown.transform);
			obj.transform.localPosition = new Vector3 (0, 0, 0);

			msgBox = obj.gameObject;
		} else {
			// For example, "MessageBoxOK" loads "Prefab/UI/MessageBox/MessageBoxOK".
			GameObject msgBoxPrefab = Resources.Load<GameObject> (msgBoxResPath + "/" + msgBoxName);
			if (msgBoxPrefab == null) {
				Debug.LogError ("Load MessageBox fail: " + msgBoxName);
				return null;
			}

			msgBox = GameObject.Instantiate (msgBoxPrefab);
			// The name is set to msgBoxName so that _Exit by name, _IsInShown and a later Find all
			// match it, rather than a "(Clone)" suffix.
			msgBox.name = msgBoxName;
			msgBox.SetActive(true);
			msgBox.transform.SetParent(transform);
			msgBox.transform.localPosition = new Vector3 (0, 0, 0);
			msgBox.transform.localScale = new Vector3 (1, 1, 1);
		}

		// This draws the newest dialog above its siblings.
		msgBox.transform.SetAsLastSibling ();

		// Only the first dialog enters the pause, so _oldTimeScale holds the scale from before any
		// dialog rather than 0.
		if (callStack.Count == 0) 
		{
			_Enter();
		}

		AlralioModalDialog md = msgBox.GetComponent<AlralioModalDialog> ();
		if (md == null) {
			md = msgBox.AddComponent<AlralioModalDialog> ();
		}
		// Clear runs on every showing, including objects that are reused.
		md.Clear ();
		callStack.AddLast (md);
		return md;
	}

	bool _Exit(AlralioModalDialog md, ModalDialogExitCode result)
	{
		if (callStack.Count == 0) {
			return false;
		}
		AlralioModalDialog top = callStack.Last.Value;

		if (md == top) {
			_Exit (result);
			return true;
		}
		return false;
	}
	bool _Exit(string MDName, ModalDialogExitCode result)
	{
		if (callStack.Count == 0) {
			return false;
		}
		AlralioModalDialog top = callStack.Last.Value;

		if (MDName == top.name) {
			_Exit (result);
			return true;
		}
		return false;
	}
    bool _Exit(object id, ModalDialogExitCode result)
    {
        if (callStack.Count == 0)
        {
            return false;
        }
        AlralioModalDialog top = callStack.Last.Value;

        // The static object.Equals accepts null on either side, so a null id matches a top dialog
        // whose id is null.
        if (Equals(id, top.id))
        {
            _Exit(result);
            return true;
        }
        return false;
    }
    void _Exit(ModalDialogExitCode result)
	{
		if (callStack.Count == 0) {
			return;
		}
		AlralioModalDialog top = callStack.Last.Value;
		// The dialog is popped before onHide runs, so inModel and the top of the stack already
		// reflect the next dialog inside onHide.
		callStack.RemoveLast();

		if (top.onHide != null) {
			top.onHide (top);
		}

		top.gameObject.SetActive(false);
		// Dialogs loaded from Resources are reparented here as well, so the next Show with that
		// name finds and reuses the object instead of loading it again.
		top.transform.SetParent(panelPrefab.transform);
		if (callStack.Count == 0) 
		{
			// Time is restored before the callback, so a callback that opens another dialog saves
			// the restored scale again.
			_Leave ();
		}
		ModalDialogExitCallback callback;

		// The callback runs last, after hiding. A null dictionary or a missing key means no
		// callback runs.
		if (top.callDict != null && top.callDict.TryGetValue (result, out callback)) {
			if (callback != null) {
				callback ();
			}
		}
	}

	bool _IsInShown(string name)
	{
		// This searches the whole stack by GameObject name, not only the top dialog.
		LinkedList<AlralioModalDialog>.Enumerator etor = callStack.GetEnumerator ();

		while (etor.MoveNext ()) {
			AlralioModalDialog msgbox = etor.Current;
			if (msgbox.name == name) {
				return true;
			}
		}

		return false;
	}

	void _Enter()
	{
		AlralioGlobal.pause = true;
		_oldTimeScale = Time.timeScale;
		Time.timeScale = 0;
	}
	void _Leave()
	{
		AlralioGlobal.pause = false;
		Time.timeScale = _oldTimeScale;
	}
}
