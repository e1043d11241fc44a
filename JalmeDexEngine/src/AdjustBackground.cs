/*
 * Sizes the mesh background once at Start so its half-height equals the main camera's orthographic
 * size plus 2 units, then moves it by the negative of its bounds centre.
 */
using UnityEngine;
using UnityEngine.UI;
public class AdjustBackground : MonoBehaviour
{
    void Start()
    {
        //自动调整背景大小以适配相机
        MeshRenderer render = transform.GetComponent<MeshRenderer>();
        transform.localScale = Vector3.one;
        float scale = (Camera.main.orthographicSize + 2) / render.bounds.extents.y;
        transform.localScale *= scale;
        transform.position = -render.bounds.center;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
