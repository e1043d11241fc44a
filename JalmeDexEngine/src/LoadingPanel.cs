/*
 * Animates a centred "loading" caption built from three character images and three dot images.
 * Every 0.25 seconds Update advances the dot count and calls Arrange, which lays out the named
 * children left to right and then shifts them all back by half the total width.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour
{
    private readonly float max_cd = 0.25f;
    /// <summary>
    /// Starts at 0, so the first Update arranges at once.
    /// </summary>
    private float cd;
    string[] ChildNameList = { "loading_firstCharacter", "loading_secondCharacter", "loading_thirdCharacter" };
    string loadingDotName = "loading_dot";
    int loadingDotCount = 3;
    readonly int maxLoadingDotCount = 3;
   

    void Start()
    {
       
    }

    // Update is called once per frame
    /// <summary>
    /// 实现出“正在加载中...”加载的三个小点闪烁效果
    /// </summary>
    void Update()
    {
        cd -= Time.deltaTime;
        if (cd <= 0f)
        {
            cd = max_cd;
            // The count cycles 0, 1, 2, and dots with index up to the count are shown, so 1, 2 and
            // 3 dots appear in turn. Starting from 3, the first tick gives 1, which shows two
            // dots.
            loadingDotCount = (loadingDotCount + 1) % maxLoadingDotCount;
            Arrange();
        }
    }

    /// <summary>
    /// 让文料居中排列
    /// （通过设置了Content Size Filter组件来实现文字文字框根据内部文件动态调整框的大小）
    ///实现思路：main下包含三组汉字（一共11个），再包含一组数组用来替换加载中的小点，分别定义一个width变量，遍历所有的子节点，依次摆放位置，在遍历完之后把整体向左移动width*0.5即可
    ///算法时间复杂度：最高就O(n)
    /// </summary>
    private void Arrange()
    {
        float width = 0;
        //处理汉字
        foreach (string childName in ChildNameList)
        {
            Transform transform = this.transform.Find(childName);
            Image image = transform.GetComponent<Image>();
            width += image.sprite.rect.width;
            // Each child is placed at the running width after adding its own width. Widths come
            // from the sprite rect in pixels.
            transform.localPosition = new Vector3(width, 0.0f, 0.0f);
        }

        //处理加载中的小点
        for (int i = 0; i < maxLoadingDotCount; i++)
        {

            string childName = loadingDotName + i;
            Transform transform = this.transform.Find(childName);
            bool isActive = i <= loadingDotCount ? true : false;
            transform.gameObject.SetActive(isActive);
            if (isActive)
            {
                Image image = transform.GetComponent<Image>();
                width += image.sprite.rect.width;
            }
            // Hidden dots still get positions but add no width.
            transform.localPosition = new Vector3(width, 0.0f, 0.0f);
        }


        Debug.Log(width);
        //将整个层次向左移动width* 0.5f 即可
        foreach (string childName in ChildNameList)
        {
            Transform transform = this.transform.Find(childName);
            transform.localPosition -= new Vector3(width * 0.5f, 0.0f, 0.0f);
        }
        for (int i = 0; i < maxLoadingDotCount; i++)
        {
            Transform transform = this.transform.Find(loadingDotName + i);
            transform.localPosition -= new Vector3(width * 0.5f, 0.0f, 0.0f);
        }
    }

}
