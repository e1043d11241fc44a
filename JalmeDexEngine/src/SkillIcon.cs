/*
 * Shows a skill's cooldown on its icon by toggling and filling child objects, which are looked up
 * by name on every call.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkillIcon : MonoBehaviour
{
    private readonly string colorTag = "#f7ebd1";
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    /// <summary>
    /// A cooldown of zero or less hides all three overlays. Otherwise the mask fills by the
    /// remaining share and the text shows whole seconds rounded up; for example, cd 2.1 of 10 gives
    /// a fill of 0.21 and a coloured "3". Child names must match as written.
    /// </summary>
    public void SetColdDownTime(float cd, float max_cd)
    {
        if (cd <= 0)
        {
            transform.Find("coldDownMask").gameObject.SetActive(false);
            transform.Find("coldDownMaks_middle").gameObject.SetActive(false);
            transform.Find("coldDownTimeText").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("coldDownMaks_middle").gameObject.SetActive(true);
            Transform coldDownMask = transform.Find("coldDownMask");
            var coldDownTimeText = transform.Find("coldDownTimeText");
            coldDownTimeText.gameObject.SetActive(true);
            coldDownMask.gameObject.SetActive(true);
            coldDownMask.GetComponent<Image>().fillAmount = cd / max_cd;
            
            var timeText = ((int)Mathf.Ceil(cd)).ToString();
            timeText = "<color=" + this.colorTag + ">" + timeText + "</color>";
            coldDownTimeText.GetComponent<TextMeshProUGUI>().text = timeText;
        }
    }
}
