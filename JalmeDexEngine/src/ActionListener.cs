/*
 * Turns pointer events on a UI element into a click callback and a press-shrink effect. The Unity
 * pointer handlers only set the down and inside flags. Update then turns those flags into timers
 * and a scale factor, one frame at a time. On release, the callback passed to RegisterClickEvent
 * runs only when the pointer has stayed inside at least as long as it was held, and the element is
 * active.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ActionListener : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{

    //是否能够缩放
    public bool scaleAble = true;
    private float pointerDownTime = 0;
    private bool isPointerDown = false;
    private float pointerInTime = 0f;
    private bool isPointerIn = false;
    //中心点的缩放系数
    private float curScaleCoeficent = 1;
    private readonly float minScaleCoefficent = 0.9f;
    private readonly float maxScaleCoefficent = 1;
    private readonly float scaleDecreaseSpeed = 0.5f;
    //图片初始的scalar
    private Vector3 oringalScale;
    //是否激活(残血色子特效)
    public bool isActive = true;
    /// <summary>
    /// Holds a single callback; RegisterClickEvent replaces any earlier one.
    /// </summary>
    private IconCallBack callback;
    public void OnBeginDrag(PointerEventData eventData)
    {

    }

    public void OnDrag(PointerEventData eventData)
    {

    }


    public void OnEndDrag(PointerEventData eventData)
    {

    }

    public void OnPointerClick(PointerEventData eventData)
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isPointerDown = true;

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isPointerIn = true;

    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isPointerIn = false;

    }

    /// <summary>
    /// The timers were last updated in Update, so they reflect the previous frame. If the pointer
    /// left and re-entered while held, pointerInTime restarted and is now smaller than
    /// pointerDownTime, so no click fires.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        isPointerDown = false;
        if (pointerDownTime > pointerInTime)
            return;
        if (!isActive)
            return;
        //DoClickEvent
        if (callback != null)
            callback();
    }

    void Start()
    {
        oringalScale = transform.localScale;
    }

    private void UpdatePointerTimeInfo()
    {
        if (isPointerDown)
        {
            // The timers grow by frame time while their flag is set and reset to zero as soon as
            // it clears.
            pointerDownTime += Time.deltaTime;
        }
        else
        {
            pointerDownTime = 0f;
        }
        if (isPointerIn)
        {
            pointerInTime += Time.deltaTime;
        }
        else
        {
            pointerInTime = 0f;
        }
    }

    private void UpdateIconScale()
    {
        // The scale falls 0.5 per second while pressed inside and rises at the same rate
        // otherwise. For example, going from 1 to the 0.9 floor takes 0.2 seconds.
        if (isPointerIn && isPointerDown && scaleAble && isActive)
            curScaleCoeficent -= scaleDecreaseSpeed * Time.deltaTime;
        else
            curScaleCoeficent += scaleDecreaseSpeed * Time.deltaTime;
        curScaleCoeficent = Mathf.Clamp(curScaleCoeficent, minScaleCoefficent, maxScaleCoefficent);
        // This scales the size captured in Start, so the shrink never compounds across frames.
        transform.localScale = oringalScale * curScaleCoeficent;
    }

    void Update()
    {
        UpdatePointerTimeInfo();
        UpdateIconScale();
    }

    public delegate void IconCallBack();
    public void RegisterClickEvent(IconCallBack callback)
    {
        this.callback = callback;
    }
}
