/*
 * Acts as a long-press button. A press records the time, and a release more than two seconds later
 * loads the scene named "ErrorLog".
 */
using UnityEngine;
using UnityEngine.EventSystems;
class AlralioErrorLogButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler
{
    bool startIn = false;
    float time;
    void GotoLogShow()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("ErrorLog");
    }

     public void OnBeginDrag(PointerEventData eventData)
    {
        
    }

    public void OnEndDrag(PointerEventData eventData)
    {
       
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        startIn = true;
        time = Time.time;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
       // startIn requires a press on this object first. A press at 10.0 s and a release at 12.5 s
       // gives 2.5 > 2, so the scene loads; exactly 2 s does not.
       if(Time.time - time > 2f && startIn){
           GotoLogShow();
       }
       startIn = false;
    }
}
