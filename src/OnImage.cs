/*
 * Tracks a time-limited press on a UI element. Pointer down sets IsStart and stamps Time.time.
 * IsStart is then cleared either on pointer up or by Update once more than Ping seconds have
 * passed.
 */
using UnityEngine;
using UnityEngine.EventSystems;//引用事件接口 

public class OnImage : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
{

    public float Ping;//响应时间
    private bool IsStart;
    private float LastTime;

    //手指按下
    public void OnPointerDown(PointerEventData eventData)
    {
        LongPress(true);
    }

    //手指抬起
    public void OnPointerUp(PointerEventData eventData)
    {
        if (IsStart)
        {
            IsStart = false;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    /// <summary>
    /// This method can also be called directly; passing false clears the flag but still restamps
    /// LastTime.
    /// </summary>
    public void LongPress(bool bStart)
    {
        IsStart = bStart;
        LastTime = Time.time;
    }

    void Update()
    {
        if (IsStart && Time.time - LastTime > Ping)
        {
            IsStart = false;
        }
    }

}
