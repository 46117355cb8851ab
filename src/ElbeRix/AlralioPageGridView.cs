/*
 * An abstract paged grid built on two content panels, each holding itemCountPerPage pooled item
 * objects. One panel sits centred and shows the current page. The other is filled with the
 * neighbouring page and slid in with DOTween while the first slides out. curContentIndex marks the
 * visible panel, and _CompleteMove flips it and commits dstPage. Subclasses supply OnItemShow and
 * optional frame hooks. They call ShowView to start at page 0, or ReloadView to keep the current
 * page after the count changes. Awake records the slot positions and clears editor children. _Init
 * then builds both pools on the first show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

abstract public class AlralioPageGridView : MonoBehaviour
{
    public GameObject itemButtonType;
    /// <summary>
    /// Two panels are assumed throughout, addressed as 0 and 1 or as curContentIndex and 1 -
    /// curContentIndex.
    /// </summary>
    public RectTransform[] viewContent = new RectTransform[2];
    public Button buttonNextPage;
    public Button buttonPrevPage;
    public Text textPageState;
    public int itemCountPerPage;

    private int curContentIndex = 0;
    private int curPage = 0;
    private int dstPage = 0;
    private int pageCount = 0;
    private int totalCount = 0;
    private Vector3 posPrev;
    private Vector3 posCenter;
    private Vector3 posNext;
    private bool _init = false;
    private bool inMove = false;

    private const float moveTime = 0.25f;

    /// <summary>
    /// Guarded by _init, so the pools are built once, on the first ShowView or ReloadView.
    /// </summary>
    private void _Init()
    {
        if (_init)
        {
            return;
        }
        _init = true;
        for (int i = 0; i < itemCountPerPage; ++i)
        {
            GameObject item = Instantiate(itemButtonType);
            item.transform.SetParent(viewContent[0]);
            item.transform.localScale = Vector3.one;
            OnGridFrameInit(item);
            // New items start hidden. _FillPage enables only the items that have data.
            OnGridFrameDisable(item);
        }
        for (int i = 0; i < itemCountPerPage; ++i)
        {
            GameObject item = Instantiate(itemButtonType);
            item.transform.SetParent(viewContent[1]);
            item.transform.localScale = Vector3.one;
            OnGridFrameInit(item);
            OnGridFrameDisable(item);
        }
    }

    /// <summary>
    /// Adds or removes one item per panel at each loop step. It then reloads so that pageCount and
    /// the visible page follow the new size.
    /// </summary>
    public void Resize(int countPerPage)
    {
        while (itemCountPerPage < countPerPage)
        {
            var item = Instantiate(itemButtonType);
            item.transform.SetParent(viewContent[0]);
            item.transform.localScale = Vector3.one;
            OnGridFrameInit(item);
            OnGridFrameDisable(item);

            item = Instantiate(itemButtonType);
            item.transform.SetParent(viewContent[1]);
            item.transform.localScale = Vector3.one;
            OnGridFrameInit(item);
            OnGridFrameDisable(item);
            ++itemCountPerPage;
        }
        while (itemCountPerPage > countPerPage)
        {
            Destroy(viewContent[0].GetChild(itemCountPerPage - 1).gameObject);
            Destroy(viewContent[1].GetChild(itemCountPerPage - 1).gameObject);
            --itemCountPerPage;
        }
        itemCountPerPage = countPerPage;
        ReloadView(totalCount);
    }

    protected abstract void OnItemShow(int index, GameObject item);

    public void Awake()
    {
        curContentIndex = 0;
        posCenter = viewContent[0].localPosition;
        // The neighbour slots sit exactly one panel width left and right of centre, so each slide
        // moves one panel width.
        posPrev = posCenter - new Vector3(viewContent[0].rect.size.x, 0, 0);
        posNext = posCenter + new Vector3(viewContent[0].rect.size.x, 0, 0);
        buttonNextPage.onClick.AddListener(OnClickNextPage);
        buttonPrevPage.onClick.AddListener(OnClickPrevPage);
        // Clears children placed in the editor, so only the pooled items from _Init remain.
        for (int i = viewContent[0].childCount - 1; i >= 0; --i)
        {
            Destroy(viewContent[0].GetChild(i).gameObject);
        }
        for (int i = viewContent[1].childCount - 1; i >= 0; --i)
        {
            Destroy(viewContent[1].GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Visits only the current page's items that map to real indices. With 4 per page, page 2 and a
    /// total of 10, only indices 8 and 9 are visited.
    /// </summary>
    protected void ForEach(Action<int, GameObject> action)
    {
        int startIndex = itemCountPerPage * curPage;
        for (int j = 0; j < viewContent[curContentIndex].childCount; ++j)
        {
            if (startIndex + j < totalCount)
            {
                action(startIndex + j, viewContent[curContentIndex].GetChild(j).gameObject);
            }
        }
    }

    protected virtual void OnGridFrameEnable(GameObject item)
    {
        item.SetActive(true);
    }

    protected virtual void OnGridFrameDisable(GameObject item)
    {
        item.SetActive(false);
    }

    protected virtual void OnGridFrameInit(GameObject item)
    {
    }

    protected void ShowView(int totalCount)
    {
        _Init();
        // Passing false kills any running slide without completing it. Its _CompleteMove callback
        // does not run, so curContentIndex is not flipped.
        DOTween.Kill(this, false);
        this.totalCount = totalCount;
        curPage = 0;
        // Ceiling division with a minimum of one page. With 10 items at 4 per page, (10 - 1) / 4 +
        // 1 = 3. With 0 items, pageCount is 1 so the label reads 1/1.
        pageCount = totalCount > 0 ? (totalCount - 1) / itemCountPerPage + 1 : 1;
        curContentIndex = 0;
        inMove = false;
        _FillPage(0, 0, posCenter);
        viewContent[1].localPosition = posNext;
        _UpdateState();
    }

    protected void ReloadView(int totalCount)
    {
        _Init();
        DOTween.Kill(this, false);
        this.totalCount = totalCount;
        pageCount = totalCount > 0 ? (totalCount - 1) / itemCountPerPage + 1 : 1;
        // Clamps to the last page when items were removed. On page index 2 with a total dropping
        // to 8 at 4 per page, the page becomes 1.
        if (curPage >= pageCount)
        {
            curPage = pageCount - 1;
        }
        inMove = false;
        _FillPage(curContentIndex, curPage, posCenter);
        viewContent[1 - curContentIndex].localPosition = posNext;
        _UpdateState();
    }

    /// <summary>
    /// Re-runs OnItemShow on the current page without enabling or disabling frames, for data
    /// changes that keep totalCount.
    /// </summary>
    protected void RefreshView()
    {
        int startIndex = itemCountPerPage * curPage;
        for (int j = 0; j < viewContent[curContentIndex].childCount; ++j)
        {
            int index = startIndex + j;
            if (index < totalCount)
            {
                OnItemShow(startIndex + j, viewContent[curContentIndex].GetChild(j).gameObject);
            }
        }
    }

    /// <summary>
    /// Used both to redraw the centred panel and to stage the incoming panel in an off-screen slot.
    /// </summary>
    private void _FillPage(int index, int page, Vector3 pos)
    {
        int startIndex = itemCountPerPage * page;
        for (int j = 0; j < viewContent[index].childCount; ++j)
        {
            GameObject item = viewContent[index].GetChild(j).gameObject;
            if (startIndex + j < totalCount)
            {
                OnGridFrameEnable(item);
                OnItemShow(startIndex + j, item);
            }
            else
            {
                OnGridFrameDisable(item);
            }
        }
        viewContent[index].localPosition = pos;
    }

    private void _UpdateState()
    {
        // Both buttons are disabled while sliding, so no second move can start from a
        // half-finished state.
        if (inMove)
        {
            buttonPrevPage.interactable = false;
            buttonNextPage.interactable = false;
        }
        else
        {
            buttonPrevPage.interactable = curPage > 0;
            buttonNextPage.interactable = curPage < pageCount - 1;
        }
        // The page label is one-based, so page index 0 of 3 reads 1/3.
        textPageState.text = (curPage + 1).ToString() + "/" + pageCount;
    }

    private void _CompleteMove()
    {
        curPage = dstPage;
        // The incoming panel is now the visible one.
        curContentIndex = 1 - curContentIndex;
        inMove = false;
        _UpdateState();
    }

    private void OnClickPrevPage()
    {
        if (curPage > 0)
        {
            AlralioUISoundPlayer.Play(AlralioUISoundPlayer.AUDIO.BUTTON_CLICK);
            dstPage = curPage - 1;
            DOTween.Kill(this, false);
            // Stages the incoming panel in the left slot, then both panels slide right. Only the
            // incoming panel's tween calls _CompleteMove.
            _FillPage(1 - curContentIndex, dstPage, posPrev);
            inMove = true;
            _UpdateState();
            // SetId(this) ties these tweens to DOTween.Kill(this), and SetUpdate(true) runs them
            // independently of Time.timeScale.
            viewContent[1 - curContentIndex].DOLocalMove(posCenter, moveTime).SetId(this).SetUpdate(true).OnComplete(()=> { _CompleteMove(); });
            viewContent[curContentIndex].DOLocalMove(posNext, moveTime).SetId(this).SetUpdate(true);
        }
    }

    private void OnClickNextPage()
    {
        if (curPage < pageCount - 1)
        {
            AlralioUISoundPlayer.Play(AlralioUISoundPlayer.AUDIO.BUTTON_CLICK);
            dstPage = curPage + 1;
            DOTween.Kill(this, false);
            // Mirror of the previous-page case: the incoming panel starts on the right and the
            // current one slides left.
            _FillPage(1 - curContentIndex, dstPage, posNext);
            inMove = true;
            _UpdateState();
            viewContent[1 - curContentIndex].DOLocalMove(posCenter, moveTime).SetId(this).SetUpdate(true).OnComplete(() => { _CompleteMove(); });
            viewContent[curContentIndex].DOLocalMove(posPrev, moveTime).SetId(this).SetUpdate(true);
        }
    }
}
