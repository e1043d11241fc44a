/*
 * Moves the camera only along y toward a piece of the camp named by ChessBox.cameraFollowCamp,
 * chosen through RandomChooseTarget on each call. Update runs only while ChessBox.cameraFollow is
 * set, and it uses the lagging DelayFollow. KeepFollow, which snaps straight to the target, is not
 * called here.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour
{
    void Start()
    {
        
    }

    //保持不断追踪
    void KeepFollow()
    {
        ChessLogicBase target = null;
        switch (ChessBox.instance.cameraFollowCamp)
        {
            case ChessLogicBase.Camp.Up: target = ChessBox.instance.logic.RandomChooseTarget(ChessBox.instance.logic.upCamp); break;
            case ChessLogicBase.Camp.Down: target = ChessBox.instance.logic.RandomChooseTarget(ChessBox.instance.logic.downCamp); break;
        }
        // RandomChooseTarget may give null here, and then the camera stays put.
        if (target == null)
            return;
        transform.position = new Vector3(transform.position.x,target.entity.transform.position.y,transform.position.z);
    }

    //滞后一步高度追踪
    void DelayFollow()
    {
        // If the camp is neither Up nor Down, the target stays at y 0.
        float targetY = 0f;
        switch (ChessBox.instance.cameraFollowCamp)
        {
            case ChessLogicBase.Camp.Up: targetY = ChessBox.instance.logic.RandomChooseTarget(ChessBox.instance.logic.upCamp).entity.transform.position.y ;break;
            case ChessLogicBase.Camp.Down: targetY = ChessBox.instance.logic.RandomChooseTarget(ChessBox.instance.logic.downCamp).entity.transform.position.y ;break;
        }
        float distance = Mathf.Abs(transform.position.y - targetY);
        
        // Moves only when the gap exceeds the trigger distance, and then steps at cameraMoveSpeed
        // per second.
        if (distance > ChessBox.instance.triggerCameraMoveDistance)
        {
            // Snaps when the gap is under one frame's step, so the camera does not overshoot. For
            // example, at speed 10 and a 0.02 s frame, the step is 0.2, so a 0.15 gap snaps.
            if (distance < Time.deltaTime * ChessBox.instance.cameraMoveSpeed)
            {
                transform.position = new Vector3(transform.position.x, targetY, transform.position.z);
                return;
            }
            int mutiper = targetY - transform.position.y>0?1:-1;
            transform.position += new Vector3(0, Time.deltaTime * ChessBox.instance.cameraMoveSpeed * mutiper, 0);
        }
    }
    void Update()
    {
        if (!ChessBox.instance.cameraFollow)
            return;
        DelayFollow();
    }
}
