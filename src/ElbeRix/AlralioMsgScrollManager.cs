/*
 * Shows short-lived messages by cloning a hidden template child once per message and handing the
 * text to the clone. The static entry points go through the single instance set in Awake and
 * cleared in OnDestroy, so messages sent while no manager exists are dropped.
 */
using UnityEngine;

public class AlralioMsgScrollManager : MonoBehaviour
{
    static private AlralioMsgScrollManager inst;
    private GameObject _itemType = null;
    public float showDuration;

    public static void ShowSceneMsgWithKey(string msgKey)
    {
        if (inst != null)
        {
            inst.Show(AlralioLocalization.GetScene(msgKey));
        }
    }

    public static void ShowMsg(string msg)
    {
        if (inst != null)
        {
            inst.Show(msg);
        }
    }

	void Awake ()
    {
        inst = this;
        // The first child serves as the template and is hidden, so only clones appear.
        _itemType = transform.GetChild(0).gameObject;
        transform.GetChild(0).gameObject.SetActive(false);
	}

    void OnDestroy()
    {
        inst = null;
    }
	
	void Update ()
    {
	
	}

    public void Show(string msg)
    {
        var go = GameObject.Instantiate(_itemType);
        go.SetActive(true);
        go.transform.SetParent(transform);
        go.transform.SetAsLastSibling();
        go.transform.localScale = Vector3.one;
        // Each clone's first child must carry AlralioMsgScrollText, which gets the text and
        // showDuration.
        go.transform.GetChild(0).GetComponent<AlralioMsgScrollText>().Show(msg, showDuration);
    }
}
