/*
 * Builds a scene by hand on the stub engine and prints what the library does with it. A Canvas and
 * an inactive dialog manager are wired up and then activated for one frame; the manager's prefab
 * holds a Yes/No box with three texts and two buttons carrying exit codes. The box is opened with
 * a message and a Yes callback. Its texts, shown state and pause flag are printed before and after
 * the Yes button's onClick is invoked. Last, a scroll manager shows a message, and 0.125 s frames
 * run until its extra child is gone, printing x each time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// Plays the engine's part for a Yes/No message box and a scrolling message, and prints what happens.
public class Program
{
    static GameObject Make(string name, GameObject parent)
    {
        var go = new GameObject(name);
        // A null parent makes a root object, and passing false keeps the local position unchanged
        // instead of the world one.
        go.transform.SetParent(parent == null ? null : parent.transform, false);
        return go;
    }

    static Text MakeText(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<Text>();
    }

    public static int Main()
    {
        AlralioLocalization.Init();
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(800, 600);

        // the dialog manager, its panelPrefab holding a MessageBoxYesNo, built inactive as a scene is loaded
        var managerGo = Make("ModalDialogManager", canvas);
        // The object stays inactive while its fields are set, so AddComponent defers Awake and
        // OnEnable to the SetActive(true) below, and by then panelPrefab and panelMDShown are
        // already in place.
        managerGo.SetActive(false);
        var prefab = Make("Prefab", managerGo);
        var boxGo = Make(AlralioModalDialogManager.MESSAGEBOX_YES_NO, prefab);
        var box = boxGo.AddComponent<AlralioMessageBox>();
        box.textMessage = MakeText("Message", boxGo);
        box.textYes = MakeText("TextYes", boxGo);
        box.textNo = MakeText("TextNo", boxGo);
        var yes = Make("Yes", boxGo).AddComponent<AlralioModalDialogButton>();
        yes.mb = ModalDialogExitCode.Yes;
        Make("No", boxGo).AddComponent<AlralioModalDialogButton>().mb = ModalDialogExitCode.No;
        var manager = managerGo.AddComponent<AlralioModalDialogManager>();
        manager.panelPrefab = prefab;
        manager.panelMDShown = Make("Shown", managerGo);
        managerGo.SetActive(true);
        EngineLoop.Step(0.02f);

        string answer = "no answer";
        AlralioModalDialogManager.Show_MessageBoxYesNo().ShowMsgWithText("Save the game?")
            .SetExitCallback(ModalDialogExitCode.Yes, () => answer = "the Yes callback saved the game");
        Console.WriteLine("Message box: \"" + box.textMessage.text + "\" [" + box.textYes.text + "] [" + box.textNo.text + "]");
        Console.WriteLine("Shown: " + AlralioModalDialogManager.IsInShown(AlralioModalDialogManager.MESSAGEBOX_YES_NO) + ", game paused: " + AlralioGlobal.pause);
        yes.GetComponent<Button>().onClick.Invoke();
        Console.WriteLine("Pressed Yes: " + answer + "; shown: " + AlralioModalDialogManager.IsInShown(AlralioModalDialogManager.MESSAGEBOX_YES_NO) + ", game paused: " + AlralioGlobal.pause);

        // a scrolling message: its item template holds a child with a Text and AlralioMsgScrollText
        var scrollGo = Make("MsgScroll", canvas);
        // Same order as above, so showDuration is already 1 when the manager wakes.
        scrollGo.SetActive(false);
        var msg = Make("Msg", Make("Item", scrollGo));
        msg.AddComponent<RectTransform>().sizeDelta = new Vector2(300, 40);
        msg.AddComponent<Text>();
        msg.AddComponent<AlralioMsgScrollText>();
        scrollGo.AddComponent<AlralioMsgScrollManager>().showDuration = 1;
        scrollGo.SetActive(true);
        AlralioMsgScrollManager.ShowMsg("Game saved");
        // Child 0 of scrollGo is the Item template, so the shown message is read from under the
        // next child.
        var shown = (RectTransform)scrollGo.transform.GetChild(1).GetChild(0);
        Console.WriteLine("Scrolling \"" + shown.GetComponent<Text>().text + "\" from x = " + shown.anchoredPosition.x + ":");
        float time = 0;
        // Ends once scrollGo is back to its template alone, with each pass running one 0.125 s
        // frame.
        while (scrollGo.transform.childCount > 1)
        {
            EngineLoop.Step(0.125f);
            time += 0.125f;
            Console.WriteLine(string.Format("  {0:F3} s: x = {1}", time, shown.anchoredPosition.x));
        }
        Console.WriteLine("The message is gone after " + time + " s.");
        return 0;
    }
}
