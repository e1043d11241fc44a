using UnityEngine;

public class ChessboxLoader : MonoBehaviour
{
    public GameObject ChessboxPrefab;

    private GameObject box;

    private void Start()
    {
        box = GameObject.Instantiate(ChessboxPrefab);
        box.transform.position = Vector3.zero;
        StartCoroutine(box.GetComponent<ChessBox>().InitChessbox());
    }

    // Update is called once per frame
    void Update()
    {
    }

    void Awake()    // 执行顺位 Awake, OnEnable, Start
    {

    }
}
