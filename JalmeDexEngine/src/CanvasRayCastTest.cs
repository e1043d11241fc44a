/*
 * Tests whether a screen position hits a given UI object, using the GraphicRaycaster on this
 * GameObject and the scene object named EventSystem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CanvasRayCastTest : MonoBehaviour
{

    GraphicRaycaster m_Raycaster;
    PointerEventData m_PointerEventData;
    EventSystem m_EventSystem;

    // Start is called before the first frame update
    void Start()
    {
        m_Raycaster = GetComponent<GraphicRaycaster>();
        m_EventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public bool IsHitUI(GameObject target,Vector2 pos)
    {
        // Fetches the references again when IsHitUI runs before Start has filled them.
        if(m_Raycaster == null || m_EventSystem == null)
        {
            m_Raycaster = GetComponent<GraphicRaycaster>();
            m_EventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
        }
        m_PointerEventData = new PointerEventData(m_EventSystem);
        m_PointerEventData.position = pos;
        List<RaycastResult> results = new List<RaycastResult>();
        m_Raycaster.Raycast(m_PointerEventData, results);
        // Returns true if the target is anywhere among the raycast results, not only when it is
        // the topmost.
        foreach (var item in results)
        {
            if(item.gameObject == target)
                return true;
        }
        return false;
    }
}
