/*
 * Shows the board's remaining time as minutes and seconds, refreshed every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System;

public class GameRemainTimeIcon : MonoBehaviour
{
    TextMeshProUGUI remainTimeText;

    void Start()
    {
        remainTimeText = transform.Find("RemainTime").GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        // TimeSpan's default text is hh:mm:ss with an optional fraction, so characters 3 to 7 are
        // mm:ss for times under an hour: 125.4 seconds gives "00:02:05.4000000" and shows "02:05".
        remainTimeText.text = (TimeSpan.FromSeconds(ChessBox.instance.remainTime).ToString()).Substring(3, 5);
    }
}
