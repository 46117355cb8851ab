/*
 * Tests the modal dialog system and the UI sound helpers against the stubs. The constructor resets
 * the scene and builds an AlralioUISoundPlayer whose clips are named after its AUDIO values, so
 * Played() lists sounds in the order the stub AudioSource recorded them. Manager() builds a canvas
 * whose manager takes dialogs from a prefab object and parents shown ones under panelMDShown.
 * Shown dialogs pause the game with Time.timeScale at 0, and only the top dialog can be exited.
 * The last test points Application.dataPath at a temporary folder and restores it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Sound set names for the clip manager test; Error is index 1, which GetClip(1) relies on.
/// </summary>
public enum Sfx { Click, Error, Close }

public class DialogTests
{
    AudioSource speaker;
    GameObject prefab;

    public DialogTests()
    {
        Lang.Init();
        Scene.Clear();
        // Made inactive so the clips array is filled before the player is enabled; the loop leaves
        // index 0 unset.
        var go = Scene.Make("Sound", active: false);
        var player = go.AddComponent<AlralioUISoundPlayer>();
        for (int i = 1; i < player.clips.Length; i++)
        {
            player.clips[i] = new AudioClip { name = ((AlralioUISoundPlayer.AUDIO)i).ToString() };
        }
        go.SetActive(true);
        speaker = go.GetComponent<AudioSource>();
    }

    string Played() { return string.Join(",", speaker.played.Select(c => c.name)); }

    // a canvas with a dialog manager, its dialogs under panelPrefab
    AlralioModalDialogManager Manager(params string[] dialogs)
    {
        // The manager's object stays inactive until panelPrefab and panelMDShown are set.
        var go = Scene.Make("Manager", Scene.Make("Canvas"), false);
        prefab = Scene.Make("Prefab", go);
        foreach (var name in dialogs)
        {
            Scene.Make(name, prefab).AddComponent<AlralioModalDialog>();
        }
        var manager = go.AddComponent<AlralioModalDialogManager>();
        manager.panelPrefab = prefab;
        manager.panelMDShown = Scene.Make("Shown", go);
        go.SetActive(true);
        Scene.Frames(1);
        return manager;
    }

    // dialogs shown, stacked and closed with their callbacks; the game paused meanwhile.
    [Fact]
    public void ShowsStacksAndExitsDialogs()
    {
        var manager = Manager("A", "B");
        Assert.False(prefab.transform.Find("A").gameObject.activeSelf);
        var hidden = new List<string>();
        var a = AlralioModalDialogManager.Show("A").SetExitCallback(ModalDialogExitCode.Yes, () => hidden.Add("yes A")).OnHide(md => hidden.Add("hide " + md.name));
        var b = AlralioModalDialogManager.Show("B");
        Assert.Same(manager.panelMDShown.transform, b.transform.parent);
        // Each shown dialog moves under panelMDShown in showing order, so B, shown second, is
        // child 1.
        Assert.Same(b.transform, manager.panelMDShown.transform.GetChild(1));
        Assert.True(a.gameObject.activeInHierarchy && AlralioModalDialogManager.inModel && AlralioGlobal.pause);
        Assert.Equal(0, Time.timeScale);

        // A is not the top dialog, so exiting it fails. Exit with only a code closes the top one,
        // B, which goes back inactive to the prefab while A keeps the game paused.
        Assert.False(AlralioModalDialogManager.Exit(a, ModalDialogExitCode.Yes));
        AlralioModalDialogManager.Exit(ModalDialogExitCode.Yes);
        Assert.False(AlralioModalDialogManager.IsInShown("B"));
        Assert.Same(prefab.transform, b.transform.parent);
        Assert.False(b.gameObject.activeSelf);
        Assert.True(AlralioGlobal.pause);
        Assert.True(AlralioModalDialogManager.Exit(a, ModalDialogExitCode.Yes));
        // A's OnHide runs before its Yes callback; with no dialog left, the pause ends and the
        // time scale is back to 1.
        Assert.Equal(new[] { "hide A", "yes A" }, hidden);
        Assert.False(AlralioModalDialogManager.inModel || AlralioGlobal.pause);
        Assert.Equal(1, Time.timeScale);

        // a dialog shown from another's exit callback restores the time scale when it closes
        Time.timeScale = 0.5f;
        AlralioModalDialogManager.Show("A").SetExitCallback(ModalDialogExitCode.Yes, () => AlralioModalDialogManager.Show("B"));
        AlralioModalDialogManager.Exit(ModalDialogExitCode.Yes);
        Assert.True(AlralioModalDialogManager.IsInShown("B") && AlralioGlobal.pause);
        Assert.True(AlralioModalDialogManager.Exit("B", ModalDialogExitCode.OK));
        Assert.Equal(0.5f, Time.timeScale);
    }

    [Fact]
    public void ExitsTheTopDialogByIdOrNameAndUnknownNameLogsError()
    {
        Manager("A", "B");
        bool closed = false;
        AlralioModalDialogManager.ShowOld("A", new Dictionary<ModalDialogExitCode, ModalDialogExitCallback> { { ModalDialogExitCode.No, () => closed = true } });
        AlralioModalDialogManager.Show("B").SetId(7);
        // While B with id 7 is on top, A cannot be exited by name; after B exits by its id, A can,
        // and its No callback from ShowOld runs.
        Assert.False(AlralioModalDialogManager.Exit("A", ModalDialogExitCode.No));
        Assert.True(AlralioModalDialogManager.Exit((object)7, ModalDialogExitCode.No));
        Assert.True(AlralioModalDialogManager.Exit("A", ModalDialogExitCode.No));
        Assert.True(closed);
        // An unknown name gives null and an error log without entering the modal state.
        Assert.Null(AlralioModalDialogManager.Show("Missing"));
        Assert.Contains("Error: Load MessageBox fail: Missing", Scene.log);
        Assert.False(AlralioModalDialogManager.inModel);
    }

    [Fact]
    public void DialogButtonAndBlockPanelExitWithTheirSounds()
    {
        Manager("A");
        // The button and the block panel are children of A in the prefab, so they come with it
        // each time A is shown.
        var button = Scene.Make("Close", prefab.transform.Find("A").gameObject).AddComponent<AlralioModalDialogButton>();
        button.mb = ModalDialogExitCode.Close;
        var block = Scene.Make("Block", prefab.transform.Find("A").gameObject).AddComponent<AlralioModalDialogBlockPanel>();
        block.mb = ModalDialogExitCode.No;
        AlralioModalDialogManager.Show("A");
        Scene.Frames(1);
        button.GetComponent<Button>().onClick.Invoke();
        Assert.False(AlralioModalDialogManager.inModel);
        // The second show is silent after DisableSound, so the button's CLOSE and the third show's
        // NO are the only sounds.
        AlralioModalDialogManager.Show("A").DisableSound();
        block.OnPointerClick(new PointerEventData(null));
        AlralioModalDialogManager.Show("A");
        block.OnPointerClick(new PointerEventData(null));
        Assert.False(AlralioModalDialogManager.inModel);
        Assert.Equal("CLOSE,NO", Played());
        // The block panel takes clicks only, not pointer enter.
        Assert.False(block is IPointerEnterHandler);
    }

    // a Yes/No message box with localized labels; Yes calls back and closes it.
    [Fact]
    public void MessageBoxYesNoShowsLabelsAndCallsYes()
    {
        Manager();
        // Given the name that Show_MessageBoxYesNo looks for among the prefab's dialogs.
        var go = Scene.Make(AlralioModalDialogManager.MESSAGEBOX_YES_NO, prefab);
        var box = go.AddComponent<AlralioMessageBox>();
        box.textLabel = Scene.Make("Label", go).AddComponent<Text>();
        box.textMessage = Scene.Make("Message", go).AddComponent<Text>();
        box.textYes = Scene.Make("YesText", go).AddComponent<Text>();
        box.textNo = Scene.Make("NoText", go).AddComponent<Text>();
        var yes = Scene.Make("Yes", go).AddComponent<AlralioModalDialogButton>();
        yes.mb = ModalDialogExitCode.Yes;
        go.SetActive(false);

        bool saidYes = false;
        var shown = AlralioModalDialogManager.Show_MessageBoxYesNo();
        shown.ShowLabel("OK").ShowMsgWithText("Quit?").SetExitCallback(ModalDialogExitCode.Yes, () => saidYes = true);
        // ShowLabel takes a key looked up to localized text ("OK" becomes 确定), while
        // ShowMsgWithText shows its text as given; the Yes and No labels are filled without being
        // asked for.
        Assert.Equal(new[] { "确定", "Quit?", "是", "否" }, new[] { box.textLabel.text, box.textMessage.text, box.textYes.text, box.textNo.text });
        shown.ShowMsg("Yes").ShowYes("No").ShowNo("");
        // ShowMsg and ShowYes also take keys; an empty key leaves No as it was.
        Assert.Equal(new[] { "是", "否", "否" }, new[] { box.textMessage.text, box.textYes.text, box.textNo.text });
        shown.ShowMsg("", 1).ShowLabel(null).ShowOK("Yes");
        // An empty key with a second argument and a null label both end as empty text.
        Assert.Equal("", box.textMessage.text + box.textLabel.text);
        yes.GetComponent<Button>().onClick.Invoke();
        Assert.True(saidYes);
        // The Yes button runs the callback, hides the box and plays YES.
        Assert.False(go.activeSelf);
        Assert.Equal("YES", Played());
    }

    // the current tab's page alone is shown; another tab shows its page with a click sound.
    [Fact]
    public void MultiPageFrameChangesPages()
    {
        // Only Tab1 joins the group here, yet turning it on turns Tab0 off; the stub Toggle only
        // switches off group members, so the frame put Tab0 in the group when it was enabled.
        var go = Scene.Make("Frame", active: false);
        var frame = go.AddComponent<AlralioMultiPageFrame>();
        frame.toggleGroup = go.AddComponent<ToggleGroup>();
        frame.toggle = new[] { Scene.Make("Tab0", go).AddComponent<Toggle>(), Scene.Make("Tab1", go).AddComponent<Toggle>() };
        frame.panelSub = new[] { Scene.Make("Page0", go).AddComponent<AlralioMultiPageSub>(), Scene.Make("Page1", go).AddComponent<AlralioMultiPageSub>() };
        frame.toggle[1].group = frame.toggleGroup;
        go.SetActive(true);
        Assert.True(frame.toggle[0].isOn && frame.panelSub[0].gameObject.activeSelf);
        Assert.False(frame.toggle[1].isOn || frame.panelSub[1].gameObject.activeSelf);
        frame.toggle[1].isOn = true;
        Assert.False(frame.toggle[0].isOn || frame.panelSub[0].gameObject.activeSelf);
        Assert.True(frame.panelSub[1].gameObject.activeSelf);
        // Only the switch to Tab1 plays a click; enabling the frame is silent.
        Assert.Equal("BUTTON_CLICK", Played());
    }

    // clicks with sounds, listeners and the check that sets interactable.
    [Fact]
    public void ButtonClicksChecksAndErrors()
    {
        var go = Scene.Make("Buy", active: false);
        var title = Scene.Make("Text", go).AddComponent<Text>();
        title.color = Color.black;
        Scene.Make("Tips", go).AddComponent<Text>();
        Scene.Make("Icon", go).AddComponent<Image>();
        Scene.Make("Light", go).AddComponent<Image>();
        var button = go.AddComponent<AlralioButton>();
        go.SetActive(true);
        // After a frame, the button has filled textTips, imageIcon and imageLight from its
        // children.
        Scene.Frames(1);
        Assert.NotNull(button.textTips);
        Assert.NotNull(button.imageIcon);
        Assert.NotNull(button.imageLight);
        var calls = new List<string>();
        bool canBuy = false;
        button.AddListener(b => calls.Add("click"), b => canBuy, b => calls.Add("error"));
        var click = go.GetComponent<Button>().onClick;
        // Two clicks while the check fails give one click call and one error call, play
        // BUTTON_CLICK then ERROR, and turn the title red; UpdateState with the check passing
        // makes the button interactable and the title black again.
        click.Invoke();
        Assert.Equal(Color.red, title.color);
        click.Invoke();
        canBuy = true;
        button.UpdateState();
        Assert.True(button.interactable);
        Assert.Equal(Color.black, title.color);
        Assert.Equal(new[] { "click", "error" }, calls);
        Assert.Equal("BUTTON_CLICK,ERROR", Played());
    }

    // UI sounds by id and by enum; nothing without a clip or a player.
    [Fact]
    public void SoundPlayerPlaysAskedSound()
    {
        AlralioUISoundPlayer.Play(AlralioUISoundId.Yes);
        AlralioUISoundPlayer.Play(AlralioUISoundPlayer.AUDIO.CLOSE);
        // None plays nothing, and once the speaker's object is destroyed, Play neither sounds nor
        // fails.
        AlralioUISoundPlayer.Play(AlralioUISoundId.None);
        Assert.Equal("YES,CLOSE", Played());
        UnityEngine.Object.Destroy(speaker.gameObject);
        AlralioUISoundPlayer.Play(AlralioUISoundId.Yes);
        Assert.Equal(2, speaker.played.Count);
    }

    [Fact]
    public void ClipManagersLoadSoundSetsByName()
    {
        string old = Application.dataPath;
        Application.dataPath = Path.Combine(Path.GetTempPath(), "alralio-sfx-" + Guid.NewGuid().ToString("N"));
        string dir = Application.dataPath + "/Resources/Sfx/";
        Directory.CreateDirectory(dir);
        // Files are named Name_volume: Click and click both count for Click, while bad.wav, which
        // has no volume, fails to parse.
        foreach (var f in new[] { "Click_50.wav", "click_80.ogg", "Error_100.mp3", "bad.wav" })
        {
            File.WriteAllText(dir + f, "");
        }
        Directory.CreateDirectory(dir + "../Menu");
        File.WriteAllText(dir + "../Menu/Close_100.wav", "");
        try
        {
            var managers = new[] { AlralioAudioClipManager.CreateListManager("Sfx", typeof(Sfx)), AlralioAudioClipManager.CreateDictManager("Sfx", typeof(Sfx)) };
            // a second set of each kind keeps its own table
            AlralioAudioClipManager.CreateListManager("Menu", typeof(Sfx));
            AlralioAudioClipManager.CreateDictManager("Menu", typeof(Sfx));
            foreach (var manager in managers)
            {
                // Volumes are percentages, so 50 becomes 0.5 and 80 becomes 0.8; forty draws
                // gather the distinct clips Click can give, here both files.
                var clicks = Enumerable.Range(0, 40).Select(i => manager.GetClip(Sfx.Click)).Select(c => c.clip.name + " " + c.volume).Distinct().OrderBy(s => s);
                Assert.Equal(new[] { "Click_50 0.5", "click_80 0.8" }, clicks);
                Assert.Equal("Error_100", manager.GetClip(1).clip.name);
                // Close has a file only in Menu, so the Sfx managers give no clip for it.
                Assert.Null(manager.GetClip(Sfx.Close).clip);
            }
            // bad.wav fails once for each of the two Sfx managers.
            Assert.Equal(2, Scene.log.Count(l => l.StartsWith("Error: AlralioAudioClipManager_") && l.Contains("parse clip fail")));
            AlralioAudioClipManager.CreateDictManager("Sfx", typeof(string));
            Assert.Contains("Error: AlralioAudioClipManager_Dict.LoadFromRes enumType is not Enum", Scene.log);
        }
        finally
        {
            // dataPath is static, so it is restored for the other tests.
            Application.dataPath = old;
        }
    }
}
