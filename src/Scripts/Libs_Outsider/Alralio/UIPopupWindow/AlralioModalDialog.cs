/*
 * Fills the text fields of a modal dialog with localized strings through chained calls, and keeps
 * per-dialog state: exit callbacks, a hide action and an id. AlralioMessageBox extends
 * AlralioModalDialog. Its Show resets every label and returns the box, so ShowLabel, ShowMsg,
 * ShowYes and the others can be chained after it. Each setter skips a Text field that is null and
 * falls back to an empty or default string when the key is null or empty. The base class setters
 * also return the dialog, and Clear wipes its callbacks, hide action and id.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class AlralioMessageBox : AlralioModalDialog {
    public Text textLabel;
    public Text textMessage;
    public Text textYes;
    public Text textNo;
    public Text textOK;

    /// <summary>
    /// Call this first: it blanks the label and message and sets the default button texts, and
    /// later Show* calls overwrite only the fields they target.
    /// </summary>
    public AlralioMessageBox Show()
    {
        if(textLabel != null)
            textLabel.text = string.Empty;
        if(textOK != null)
            textOK.text = AlralioLocalization.GetUI("OK");
        if (textYes != null)
            textYes.text = AlralioLocalization.GetUI("Yes");
        if (textNo != null)
            textNo.text = AlralioLocalization.GetUI("No");
        if(textMessage != null)
            textMessage.text = string.Empty;
        return this;
    }

    public AlralioMessageBox ShowLabel(string labelKey)
    {
        if (textLabel != null)
        {
            if (labelKey != null && labelKey != string.Empty)
                textLabel.text = AlralioLocalization.GetUI(labelKey);
            else
                textLabel.text = string.Empty;
        }
        return this;
    }

    /// <summary>
    /// Looks up the key and formats it with args through FormatUI; a null or empty key blanks the
    /// message without a lookup.
    /// </summary>
    public AlralioMessageBox ShowMsg(string msgKey, params object[] args)
    {
        if (textMessage != null)
        {
            if (msgKey != null && msgKey != string.Empty)
                textMessage.text = AlralioLocalization.FormatUI(msgKey, args);
            else
                textMessage.text = string.Empty;
        }
        return this;
    }
    /// <summary>
    /// ShowMsg("key") with no extra arguments binds here rather than to the params overload, so it
    /// uses GetUI with no formatting.
    /// </summary>
    public AlralioMessageBox ShowMsg(string msgKey)
    {
        if (textMessage != null)
        {
            if (msgKey != null && msgKey != string.Empty)
                textMessage.text = AlralioLocalization.GetUI(msgKey);
            else
                textMessage.text = string.Empty;
        }
        return this;
    }
    /// <summary>
    /// 直接傳入要顯示的文字來顯示
    /// </summary>
    public AlralioMessageBox ShowMsgWithText(string msg)
    {
        if (textMessage != null)
        {
            if (msg != null && msg != string.Empty)
                textMessage.text = msg;
            else
                textMessage.text = string.Empty;
        }
        return this;
    }

    /// <summary>
    /// Unlike the label and message, a null or empty key restores the default "Yes" text instead of
    /// blanking it.
    /// </summary>
    public AlralioMessageBox ShowYes(string yesKey)
    {
        if (textYes != null)
        {
            if (yesKey != null && yesKey != string.Empty)
                textYes.text = AlralioLocalization.GetUI(yesKey);
            else
                textYes.text = AlralioLocalization.GetUI("Yes");
        }
        return this;
    }
    public AlralioMessageBox ShowNo(string noKey)
    {
        if (textNo != null)
        {
            if (noKey != null && noKey != string.Empty)
                textNo.text = AlralioLocalization.GetUI(noKey);
            else
                textNo.text = AlralioLocalization.GetUI("No");
        }
        return this;
    }
    public AlralioMessageBox ShowOK(string okKey)
    {
        if (textOK != null)
        {
            if (okKey != null && okKey != string.Empty)
                textOK.text = AlralioLocalization.GetUI(okKey);
            else
                textOK.text = AlralioLocalization.GetUI("OK");
        }
        return this;
    }
}


public class AlralioModalDialog : MonoBehaviour
{
	/// <summary>
	/// Created lazily by SetExitCallback, so it stays null until the first callback is registered.
	/// </summary>
	public Dictionary<ModalDialogExitCode, ModalDialogExitCallback> callDict;
	public System.Action<AlralioModalDialog> onHide;
    public object id;
	
    public virtual T Get<T>()
    {
        return GetComponent<T>();
    }

	/// <summary>
	/// Empties callDict without setting it to null, so the dialog can be reused without
	/// reallocating the dictionary.
	/// </summary>
	public void Clear()
	{
		if (callDict != null) {
			callDict.Clear ();
		}
		onHide = null;
        id = null;
    }

	/// <summary>
	/// Hands this dialog out through v without breaking the call chain, which lets a caller capture
	/// a reference mid-chain.
	/// </summary>
	public AlralioModalDialog GetMD(out AlralioModalDialog v)
	{
		v = this;
		return this;
	}
	public AlralioModalDialog SetId(object id)
    {
        this.id = id;
        return this;
    }
    /// <summary>
    /// Registering a second callback for the same code replaces the first, so at most one callback
    /// is kept per code.
    /// </summary>
    public AlralioModalDialog SetExitCallback (ModalDialogExitCode code, ModalDialogExitCallback callback)
	{
		if (callDict == null) {
			callDict = new Dictionary<ModalDialogExitCode, ModalDialogExitCallback> ();
		}
		if (callDict.ContainsKey (code)) {
			callDict [code] = callback;
		} else {
			callDict.Add (code, callback);
		}
		return this;
	}

	/// <summary>
	/// Replaces any earlier action rather than adding to it.
	/// </summary>
	public AlralioModalDialog OnHide(System.Action<AlralioModalDialog> action)
	{
		onHide = action;
		return this;
	}

    public AlralioModalDialog DisableSound()
    {
        // Sends MC_DisableSound to this GameObject and all of its children; DontRequireReceiver
        // avoids an error when no component handles it.
        BroadcastMessage("MC_DisableSound", SendMessageOptions.DontRequireReceiver);
        return this;
    }
}
