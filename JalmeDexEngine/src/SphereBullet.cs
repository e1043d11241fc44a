/*
 * Flies a bullet in a straight line to a stored target point, with its step scaled by
 * ChessBox.Bullet_Speed_Scale. When it gets close enough it calls the hit callback and destroys
 * itself. Fire aims at a given point, DelayExplode aims at the point reached after a set flight
 * time, and SetDstPosition retargets the bullet in flight.
 */
using UnityEngine;

public class SphereBullet : MonoBehaviour
{
    // 子弹命中时的回调
    public delegate void HitCallback(Vector3 hitPosition);

    private HitCallback hitCallback;
    private Vector3 dstPosition;                // 子弹的目标位置

    /// <summary>
    /// Base speed in units per second, before the global speed scale.
    /// </summary>
    private readonly float speed = 50f;

    void Start()
    {

    }

    void Update()
    {
        Vector3 destination = dstPosition;

        // 本帧可以到达目标，触发命中并销毁子弹
        if ((transform.position - destination).magnitude < speed * Time.deltaTime * ChessBox.instance.Bullet_Speed_Scale)
        {
            // The callback gets the target point, not the bullet's current position.
            if (hitCallback != null) { hitCallback(destination); }

            Destroy(gameObject);
        }

        transform.position += (destination - transform.position).normalized * speed * Time.deltaTime * ChessBox.instance.Bullet_Speed_Scale;
    }

    // 从起点向目标位置发射
    public void Fire(Vector3 startPosition, Vector3 destinationPosition, HitCallback callback)
    {
        transform.position = startPosition;
        hitCallback = callback;
        dstPosition = destinationPosition;
        transform.forward = (dstPosition - transform.position).normalized;
    }

    // 沿方向飞行，经过explodeTime之后到达的位置作为目标位置
    public void DelayExplode(Vector3 startPosition, Vector3 direction, float bulletSpeedScale, float explodeTime, HitCallback callback)
    {
        transform.position = startPosition;
        hitCallback = callback;
        // The target is start + direction × explodeTime × bulletSpeedScale × 50. Direction is not
        // normalized here, so its length scales the distance. A unit direction with 0.5 s and
        // scale 2 gives 50 units.
        dstPosition = startPosition + direction * explodeTime * bulletSpeedScale * speed;
        transform.forward = direction.normalized;
    }

    public void SetDstPosition(Vector3 destinationPosition)
    {
        dstPosition = destinationPosition;
        transform.forward = (dstPosition - transform.position).normalized;
    }

    public void InitBullet()
    {

    }
}
