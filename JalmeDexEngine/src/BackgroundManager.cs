/*
 * Keeps two copies of a background prefab under the main camera so they tile endlessly in y. Start
 * sizes both copies, places them one above the other and flips the second so their edges meet.
 * Update scrolls both along the camp direction while the ChessBox flags allow. It then keeps the
 * copy not indexed by curIdx directly above or below the indexed one, depending on which side of
 * this object it lies.
 */
using UnityEngine;

public class BackgroundManager : MonoBehaviour
{
    public GameObject backgroundPrefab;
    GameObject[] backgrounds = new GameObject[2];
    int curIdx = 0;
    float height;
   

    private void AdjustBackgroundSize(GameObject background)
    {
        SpriteRenderer render = background.transform.GetComponent<SpriteRenderer>();
        //重置background大小
        background.transform.localScale = Vector3.one;
        //200为镜头高度的两倍
        float newScale = 200 / render.bounds.size.y;
        background.transform.localScale *= newScale;
        //对齐
        background.transform.position -= render.bounds.center;
    }
    private void Start()
    {
        backgrounds[0] = Instantiate(backgroundPrefab, Camera.main.transform);
        backgrounds[1] = Instantiate(backgroundPrefab, Camera.main.transform);
        AdjustBackgroundSize(backgrounds[0]);
        AdjustBackgroundSize(backgrounds[1]);
        // Read after scaling, so both copies share this tile height, which is used for the
        // stacking offsets.
        height = backgrounds[0].GetComponent<SpriteRenderer>().bounds.size.y;
        backgrounds[0].transform.position = new Vector3(0, 0, 100);
        backgrounds[1].transform.position = new Vector3(0, height, 100);
        //翻转背景，此时两张背景图类似之间无缝连接
        backgrounds[1].transform.eulerAngles = new Vector3(180, 0, 0);
    }
    private void Update()
    {
        if (ChessBox.instance.backGroundScroll)
        {
            Vector3 forwardDirection = ChessLogicBase.GetCampForwardDirection(ChessBox.instance.backGroundScrollDirection);
            backgrounds[0].transform.position += forwardDirection * Time.deltaTime * ChessBox.instance.backGroundScrollSpeed;
            backgrounds[1].transform.position += forwardDirection * Time.deltaTime * ChessBox.instance.backGroundScrollSpeed;
        }
        // Once the current copy's centre is more than half a tile from this object in y, the other
        // copy is nearer, so the index switches.
        if (Mathf.Abs(transform.position.y - backgrounds[curIdx].transform.position.y) > height * 0.5f)
        {
            //下一张背景图完全消失在镜头中，切换idx
            curIdx = (curIdx + 1) % 2;
        }
        // The partner copy goes one tile above when the current copy is at or below this object,
        // and one tile below otherwise, so the view is always covered.
        if (backgrounds[curIdx].transform.position.y <= transform.position.y)
        {
            backgrounds[(curIdx+1)%2].transform.position = new Vector3(0, backgrounds[curIdx].transform.position.y + height, 100);
        }
        else
        {
            backgrounds[(curIdx + 1) % 2].transform.position = new Vector3(0, backgrounds[curIdx].transform.position.y - height, 100);
        }
    }
}
