/*
 * Shakes a list of objects sideways around the world positions they had at Start. ShakeCamera
 * loads the frequency, strength and duration from a config and restarts the clock. Update then
 * sets each object to its stored position plus strength·cos(frequency·elapsed) in x, so any other
 * motion of these objects is overwritten every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    //镜头抖动频率
    //镜头抖动幅度
    //抖动持续时间
    public List<GameObject> shakeObjects;
    public float frequency;
    public float strength;
    public float actionContinueTime;

    List<Vector3> originalPositions;
    float actionStartTime;
    // Start is called before the first frame update
    void Start()
    {
        // Starting far in the past makes elapsed time exceed the duration, which keeps the shake
        // at rest before the first ShakeCamera call for any positive strength.
        actionStartTime = -99999f;
        originalPositions = new List<Vector3>();
        foreach (GameObject item in shakeObjects)
        {
            originalPositions.Add(item.transform.position);
        }
    }

    // Update is called once per frame
    void Update()
    {
        float actualTime = Time.time - actionStartTime;
        // Within the duration the reduction is zero, so the amplitude stays full. After it, the
        // amplitude is strength·(1 − 10·elapsed), floored at 0. With strength 1 and duration 0.5,
        // at 0.6 s this gives 1 − 6, which is floored to 0.
        float reduceCoeficient = actualTime > actionContinueTime ? 10f * strength:0;
        float actualStrength = Mathf.Max(strength - actualTime * reduceCoeficient,0);
        Vector3 offset = new Vector3(actualStrength * Mathf.Cos(frequency*actualTime),0,0);
        
        for(int i = 0;i< shakeObjects.Count;i++)
        {
            GameObject shakeObject = shakeObjects[i];
            Vector3 originalPos = originalPositions[i];
            shakeObject.transform.position = originalPos + offset;
        }
    }

   
    public void ShakeCamera(ScreenShakeConfig config)
    {
        frequency = config.frequency;
        strength = config.strength;
        actionContinueTime = config.actionContinueTime;
        actionStartTime = Time.time;
    }
}
