// Small working replacement for iTween, written from the library's calls: Hash, ValueTo (from, to,
// time, ignoretimescale, onupdate, oncomplete) and Stop. A ValueTo is a component on its target that
// each frame sends onupdate with the value going linearly from `from` to `to`, then oncomplete.
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private float from, to, time, elapsed;
    private bool ignoreTimeScale;
    private string onUpdate, onComplete;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.from = System.Convert.ToSingle(args["from"]);
        tween.to = System.Convert.ToSingle(args["to"]);
        tween.time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        tween.ignoreTimeScale = args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"];
        tween.onUpdate = args["onupdate"] as string;
        tween.onComplete = args["oncomplete"] as string;
    }

    public static void Stop(GameObject target)
    {
        foreach (var tween in target.components.OfType<iTween>().ToList())
        {
            Destroy(tween);
        }
    }

    void Update()
    {
        elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1;
        if (onUpdate != null)
        {
            SendMessage(onUpdate, Mathf.Lerp(from, to, t), SendMessageOptions.DontRequireReceiver);
        }
        if (t >= 1)
        {
            Destroy(this);
            if (onComplete != null)
            {
                SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
