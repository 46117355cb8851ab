/*
 * Drives the popup windows, the touch helper, the two scrolling message banners and the paged item
 * grid, checking where they place themselves, when they open and close and how they move frame by
 * frame. Each test builds its objects inactive under an 800×600 canvas centred on screen point
 * (400,300). It sets their fields, activates them, then steps frames of fixed length with
 * Scene.Frames. NumberGrid supplies the game-side item display and exposes the grid's protected
 * calls to the tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The game's part of a paged grid: what an item shows.
public class NumberGrid : AlralioPageGridView
{
    /// <summary>
    /// Counts OnItemShow calls; a test zeroes it before Refresh to count just the items that call
    /// redraws.
    /// </summary>
    public int showCalls;

    /// <summary>
    /// Names each item after its index so the tests can read the shown indices from the hierarchy,
    /// e.g. item3 is the first item of page two at three per page.
    /// </summary>
    protected override void OnItemShow(int index, GameObject item)
    {
        item.name = "item" + index;
        showCalls++;
    }

    public void Show(int count) { ShowView(count); }
    public void Reload(int count) { ReloadView(count); }
    public void Refresh() { RefreshView(); }
    /// <summary>
    /// Collects the indices the grid visits through ForEach, in visiting order.
    /// </summary>
    public List<int> Shown() { var list = new List<int>(); ForEach((i, item) => list.Add(i)); return list; }
}

public class FrameTests
{
    GameObject canvas;

    /// <summary>
    /// Each test starts from an empty scene and no scene name. With the canvas centre at (400,300),
    /// a screen point maps to local coordinates by subtracting (400,300), which the popup tests
    /// rely on.
    /// </summary>
    public FrameTests()
    {
        Lang.Init();
        Scene.Clear();
        canvas = Scene.Make("Canvas");
        var rt = canvas.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(800, 600);
        rt.localPosition = new Vector3(400, 300, 0);
    }

    static RectTransform Rect(GameObject go, float w, float h)
    {
        var rt = go.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    /// <summary>
    /// Builds a 200×100 popup of type T left inactive, so its Text with a ContentSizeFitter and its
    /// textMsg field are in place before activation runs its start-up code. The field is set by
    /// reflection because T is only known as a MonoBehaviour.
    /// </summary>
    T Popup<T>() where T : MonoBehaviour
    {
        var go = Scene.Make(typeof(T).Name, canvas, false);
        Rect(go, 200, 100);
        var text = Scene.Make("Text", go).AddComponent<Text>();
        text.gameObject.AddComponent<ContentSizeFitter>();
        var popup = go.AddComponent<T>();
        typeof(T).GetField("textMsg").SetValue(popup, text);
        go.SetActive(true);
        return popup;
    }

    /// <summary>
    /// Replaces the whole touch list with a single touch in the given phase.
    /// </summary>
    static void Touch(TouchPhase phase, float x = 0, float y = 0)
    {
        Input.touches = new[] { new Touch { phase = phase, position = new Vector2(x, y) } };
    }

    // a popup at a screen point, kept in its parent, closed by a touch after it has opened.
    [Fact]
    public void FixWindowShowsAtPointAndClosesOnLateTouch()
    {
        // Popup activates the object, yet it reads as inactive at once: the window hides itself on
        // start until ShowMsg.
        var popup = Popup<AlralioPopupFixWindow>();
        Assert.False(popup.gameObject.activeSelf);
        AlralioPopupFixWindow.ShowMsg("hi", new Vector2(500, 350));
        Assert.Equal("hi", popup.textMsg.text);
        // The point (500,350) less the canvas centre gives (100,50).
        Assert.Equal(new Vector3(100, 50, 0), popup.transform.localPosition);
        // The touch stays held while frames run. After 0.2 s the popup is still open and after 0.4
        // s it has closed, so a touch only closes it some time after it opened.
        Touch(TouchPhase.Began);
        Scene.Frames(2, 0.1f);
        Assert.True(popup.gameObject.activeSelf);
        Scene.Frames(2, 0.1f);
        Assert.False(popup.gameObject.activeSelf);
        Input.touches = new Touch[0];
        // At (790,590) the raw position (390,290) would pass the canvas edge. It is clamped to 300
        // = 400 − 100 and 250 = 300 − 50, half the canvas less half the popup.
        AlralioPopupFixWindow.ShowMsg("edge", new Vector2(790, 590));
        Assert.Equal(new Vector3(300, 250, 0), popup.transform.localPosition);
    }

    [Fact]
    public void TextWindowsAreSizedToTheTextBesideThePoint()
    {
        var text = Popup<AlralioPopupTextWindow>();
        // With the point at the canvas centre, the window is sized to the text (150×80). Its
        // centre lands half that size, (75,40), from the point, which puts the point at a corner.
        AlralioPopupTextWindow.ShowMsg("hello", new Vector2(400, 300));
        Assert.Equal(new Vector2(150, 80), ((RectTransform)text.transform).sizeDelta);
        Assert.Equal(new Vector3(75, 40, 0), text.transform.localPosition);
        var fixWidth = Popup<AlralioPopupFixWidthWindow>();
        AlralioPopupFixWidthWindow.ShowMsg("hello\nworld", new Vector2(400, 300));
        Assert.Equal(new Vector2(150, 100), ((RectTransform)fixWidth.transform).sizeDelta);
        Assert.Equal(new Vector3(25, 20, 0), fixWidth.transform.localPosition);

        // Looks the key up in the UI table, so the text is the shipped table's entry for Yes.
        AlralioPopupTextWindow.ShowMsgWithKeyUI("Yes", new Vector2(400, 300));
        Assert.Equal("是", text.textMsg.text);
        // No scene name is set, so Back comes from the Scene table's Default section. With an
        // EventSystem but nothing selected the window goes to (310,−80). Once a 40×40 object at
        // (−100,0) is selected, it is placed from that object instead, at (−30,60).
        var events = Scene.Make("EventSystem").AddComponent<EventSystem>();
        AlralioPopupTextWindow.ShowMsgWithKey("Back");
        Assert.Equal("Back", text.textMsg.text);
        Assert.Equal(new Vector3(310, -80, 0), text.transform.localPosition);
        var selected = Scene.Make("Selected", canvas);
        Rect(selected, 40, 40).localPosition = new Vector3(-100, 0, 0);
        events.SetSelectedGameObject(selected);
        AlralioPopupTextWindow.ShowMsgWithKey("Back");
        Assert.Equal(new Vector3(-30, 60, 0), text.transform.localPosition);
    }

    [Fact]
    public void HelperKeepsLastTouchAndGivesSidePoints()
    {
        // Init adds a root object named AlralioPopupWindowHelper, which records the touch position
        // as frames run.
        AlralioPopupWindowHelper.Init();
        Assert.NotNull(GameObject.Find("/AlralioPopupWindowHelper"));
        Touch(TouchPhase.Moved, 10, 20);
        Scene.Frames(1);
        Assert.Equal(new Vector2(10, 20), AlralioPopupWindowHelper.GetLastScreenPoint());
        var target = Rect(Scene.Make("Target", canvas), 100, 40);
        // The 100×40 target sits at world (400,300). To the right it gives 400 + 50 half width + 5
        // gap = 455; below with no gap it gives 300 − 20 half height = 280.
        Assert.Equal(new Vector2(455, 300), AlralioPopupWindowHelper.GetPopupWorldPoint(target, new Vector2Int(1, 0), 5));
        Assert.Equal(new Vector2(400, 280), AlralioPopupWindowHelper.GetPopupWorldPoint(target, new Vector2(0, -1)));
    }

    // a message slides in from the left, stays, slides out and is destroyed.
    [Fact]
    public void ScrollManagerSlidesMessagesThrough()
    {
        // Item is the template the manager copies for each message, so a shown message becomes a
        // second child.
        var go = Scene.Make("Scroll", canvas, false);
        var msg = Scene.Make("Msg", Scene.Make("Item", go));
        Rect(msg, 200, 30);
        msg.AddComponent<Text>();
        msg.AddComponent<AlralioMsgScrollText>();
        go.AddComponent<AlralioMsgScrollManager>().showDuration = 1;
        go.SetActive(true);
        AlralioLocalization.sceneName = "Battle";
        AlralioMsgScrollManager.ShowSceneMsgWithKey("Start");
        Assert.Equal(2, go.transform.childCount);
        var shown = go.transform.GetChild(1).GetChild(0);
        Assert.Equal("Fight!", shown.GetComponent<Text>().text);
        var xs = new List<float>();
        // Frames are 0.2 s with showDuration 1. x is −40 after the first frame and 0 for the next
        // five while the message stays. It then reads 120 and 200 as it slides out, after which
        // the copy is destroyed.
        for (int i = 0; i < 8; i++)
        {
            Scene.Frames(1, 0.2f);
            xs.Add(((RectTransform)shown).anchoredPosition.x);
        }
        Assert.Equal(new double[] { -40, 0, 0, 0, 0, 0, 120, 200 }, xs.Select(x => Math.Round(x)));
        Assert.Equal(1, go.transform.childCount);
        // With the manager destroyed, the static ShowMsg still runs; the test needs only that it
        // does not throw.
        UnityEngine.Object.Destroy(go);
        AlralioMsgScrollManager.ShowMsg("nobody");
    }

    [Fact]
    public void ScrollSimpleRestartsSameMessageAndQueuesAnother()
    {
        var go = Scene.Make("Banner", canvas, false);
        var rt = Rect(go, 300, 40);
        var text = go.AddComponent<Text>();
        go.AddComponent<AlralioMsgScrollSimple>().duration = 1;
        go.SetActive(true);
        // After one frame the 300-wide banner waits off to the left at −300.
        Scene.Frames(1);
        Assert.Equal(-300, rt.anchoredPosition.x);
        AlralioLocalization.sceneName = "Battle";
        AlralioMsgScrollSimple.ShowMsg("Start");
        Scene.Frames(5, 0.1f);
        Assert.Equal(0, rt.anchoredPosition.x);
        // Showing the same key while it is up keeps it at 0 through 0.6 s more instead of sliding
        // it away.
        AlralioMsgScrollSimple.ShowMsg("Start");
        Scene.Frames(6, 0.1f);
        Assert.Equal(0, rt.anchoredPosition.x);
        // A different key does not replace the text at once: Fight! stays until the current
        // message is done. After 0.3 s the queued Turn appears as its raw format string, since no
        // parameter is given. After 2 s more the banner has left to the right at 300.
        AlralioMsgScrollSimple.ShowMsg("Turn");
        Assert.Equal("Fight!", text.text);
        Scene.Frames(3, 0.1f);
        Assert.Equal("Turn {0}", text.text);
        Scene.Frames(20, 0.1f);
        Assert.Equal(300, rt.anchoredPosition.x);
    }

    /// <summary>
    /// Two 300×100 views and three items per page; paging alternates between the two views.
    /// </summary>
    NumberGrid Grid()
    {
        var go = Scene.Make("Grid", canvas, false);
        var grid = go.AddComponent<NumberGrid>();
        grid.itemButtonType = Scene.Make("ItemButton", active: false);
        grid.viewContent = new[] { Rect(Scene.Make("View0", go), 300, 100), Rect(Scene.Make("View1", go), 300, 100) };
        grid.buttonPrevPage = Scene.Make("Prev", go).AddComponent<Button>();
        grid.buttonNextPage = Scene.Make("Next", go).AddComponent<Button>();
        grid.textPageState = Scene.Make("Page", go).AddComponent<Text>();
        grid.itemCountPerPage = 3;
        go.SetActive(true);
        return grid;
    }

    // pages of items, slid to the next and back, reloaded, refreshed and resized.
    [Fact]
    public void PageGridPagesThroughItems()
    {
        var grid = Grid();
        // Names of the active children of view v, so hidden pooled items are left out.
        Func<int, string> items = v => string.Join(",", Enumerable.Range(0, grid.viewContent[v].childCount).Select(grid.viewContent[v].GetChild).Where(t => t.gameObject.activeSelf).Select(t => t.name));
        // Page text, then whether the previous and next buttons are interactable.
        Func<string> state = () => grid.textPageState.text + " " + grid.buttonPrevPage.interactable + " " + grid.buttonNextPage.interactable;

        // Seven items at three per page make 3 pages, the ceiling of 7/3.
        grid.Show(7);
        Assert.Equal("item0,item1,item2", items(0));
        Assert.Equal("1/3 False True", state());
        // Two frames into the slide, view 1 is at x 180 on its way in, and both buttons stay off
        // until the slide ends. Four frames later it holds items 3–5 and view 0 has moved to −300.
        grid.buttonNextPage.onClick.Invoke();
        Scene.Frames(2);
        Assert.Equal(180, grid.viewContent[1].localPosition.x, 3);
        Assert.Equal("1/3 False False", state());
        Scene.Frames(4);
        Assert.Equal("item3,item4,item5", items(1));
        Assert.Equal(new Vector3(-300, 0, 0), grid.viewContent[0].localPosition);
        Assert.Equal("2/3 True True", state());
        grid.buttonNextPage.onClick.Invoke();
        Scene.Frames(6);
        // The third page reuses view 0 and holds only item6, the one item left after six.
        Assert.Equal("item6", items(0));
        Assert.Equal("3/3 True False", state());
        grid.buttonPrevPage.onClick.Invoke();
        Scene.Frames(6);
        Assert.Equal("2/3 True True", state());
    }

    [Fact]
    public void PageGridReloadsRefreshesAndResizes()
    {
        var grid = Grid();
        // No items still make one page, 1/1.
        grid.Show(0);
        Assert.Equal("1/1", grid.textPageState.text);
        grid.Show(8);
        grid.buttonNextPage.onClick.Invoke();
        Scene.Frames(6);
        grid.buttonNextPage.onClick.Invoke();
        Scene.Frames(6);
        // From page 3 of 8 items, reloading with 5 leaves 2 pages, so the page drops to 2 and
        // shows items 3 and 4.
        grid.Reload(5);
        Assert.Equal("2/2", grid.textPageState.text);
        Assert.Equal(new[] { 3, 4 }, grid.Shown());
        grid.showCalls = 0;
        // Refresh redraws only the two shown items.
        grid.Refresh();
        Assert.Equal(2, grid.showCalls);
        // At two per page, view 0 keeps two item objects and 5 items make 3 pages. Page 2 stays
        // current and shows items 2 and 3.
        grid.Resize(2);
        Assert.Equal(2, grid.viewContent[0].childCount);
        Assert.Equal("2/3", grid.textPageState.text);
        Assert.Equal(new[] { 2, 3 }, grid.Shown());
    }
}
