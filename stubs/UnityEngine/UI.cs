// Stand-in for Unity's UI: Canvas, RectTransformUtility, UnityEngine.UI (Graphic, Image,
// GraphicRaycaster) and UnityEngine.EventSystems (EventSystem, PointerEventData, the pointer
// handler interfaces). Graphics draw nothing; raycasts test their rects on the screen.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public float alphaHitTestMinimumThreshold { get; set; }
    }

    // Hits the active, raycast-target Graphics under its object whose rect, taken to the screen
    // through the main camera, holds the pointer position.
    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>
        /// Hits keep the order GetComponentsInChildren gives, with no depth sorting, and use
        /// Camera.main; Unity sorts hits topmost first and uses the canvas's camera.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Camera cam = Camera.main;
            foreach (Graphic g in GetComponentsInChildren<Graphic>())
            {
                if (!g.isActiveAndEnabled || !g.raycastTarget || !(g.transform is RectTransform rt)) continue;
                Rect r = rt.rect;
                Vector2 a = RectTransformUtility.WorldToScreenPoint(cam, new Vector3(r.xMin, r.yMin, rt.position.z));
                Vector2 b = RectTransformUtility.WorldToScreenPoint(cam, new Vector3(r.xMax, r.yMax, rt.position.z));
                Rect screen = Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
                if (screen.Contains(eventData.position)) resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public sealed class EventSystem : MonoBehaviour { }

    public abstract class BaseRaycaster : MonoBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
