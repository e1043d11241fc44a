using UnityEngine;

public class ExplodeEffect : MonoBehaviour
{
    float remainedTime = 0f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        remainedTime -= Time.deltaTime;
        if (remainedTime <= 0f)
        {
            GameObject.Destroy(gameObject);
        }
    }

    public void InitExplode()
    {
        remainedTime = ChessBox.instance.ExplodionContinueTime;
    }

    public void InitExplode(float ExplodionContinueTime)
    {
        remainedTime = ExplodionContinueTime;
    }
}
