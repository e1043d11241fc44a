/*
 * Drives a two-layer health bar: the full bar jumps to the new health value while an interpolation
 * bar behind it catches up over healthInterpolationTime seconds. Start picks the enemy or own-side
 * full bar, hides the other and fills both layers. SetHealth relies on the suffix that Start
 * chooses, so it must be called after Start.
 */
using UnityEngine.UI;
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public bool isEnemy;
    string healthBarNameSubfix;
    /// <summary>
    /// Fill is mapped into the range 0.05 to 0.99 rather than 0 to 1.
    /// </summary>
    readonly float endAmount = 0.99f;
    readonly float beginAmount = 0.05f;

    float healthInterpolationSpeed = 0.05f;

    public void HurtAnimation()
    {
        GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Maps percent onto the fill range: 0.5 gives 0.05 + 0.94 × 0.5 = 0.52. It then sets the
    /// interpolation speed so the current gap closes in healthInterpolationTime seconds: a gap of
    /// 0.2 over 0.5 seconds gives 0.4 per second.
    /// </summary>
    public void SetHealth(float percent)
    {
        Image healthBar = transform.Find("Health_empty").Find("Health_full" + healthBarNameSubfix).GetComponent<Image>();
        Image interpolationBar = transform.Find("Health_empty").Find("Health_interpolation").GetComponent<Image>();

        healthBar.fillAmount = beginAmount + (endAmount - beginAmount) * percent;

        healthInterpolationSpeed = Mathf.Abs(healthBar.fillAmount - interpolationBar.fillAmount) / ChessBox.instance.healthInterpolationTime;
    }

    void HealthInterpolate()
    {
        Image healthBar = transform.Find("Health_empty").Find("Health_full" + healthBarNameSubfix).GetComponent<Image>();
        Image interpolationBar = transform.Find("Health_empty").Find("Health_interpolation").GetComponent<Image>();
        // Moves toward the health fill by speed × deltaTime each frame and snaps to it once within
        // one step, so it never overshoots.
        if (interpolationBar.fillAmount != healthBar.fillAmount)
        {
            float dis = healthBar.fillAmount - interpolationBar.fillAmount;
            if (Mathf.Abs(dis) <= healthInterpolationSpeed * Time.deltaTime)
            {
                interpolationBar.fillAmount = healthBar.fillAmount;
            }
            else
            {
                interpolationBar.fillAmount += Mathf.Sign(dis) * healthInterpolationSpeed * Time.deltaTime;
            }
        }
    }

    void Update()
    {
        HealthInterpolate();
    }

    void Start()
    {
        if (isEnemy)
        {
            healthBarNameSubfix = "_enemy";
            transform.Find("Health_empty").Find("Health_full_ownSide").gameObject.SetActive(false);
        }
        else
        {
            healthBarNameSubfix = "_ownSide";
            transform.Find("Health_empty").Find("Health_full_enemy").gameObject.SetActive(false);
        }
        // Raycasts on the empty bar register only where its alpha is at least 0.9.
        transform.Find("Health_empty").GetComponent<Image>().alphaHitTestMinimumThreshold = 0.9f;

        Image healthBar = transform.Find("Health_empty").Find("Health_full" + healthBarNameSubfix).GetComponent<Image>();
        Image interpolationBar = transform.Find("Health_empty").Find("Health_interpolation").GetComponent<Image>();

        // Both layers start full at endAmount, so nothing interpolates until the first SetHealth.
        healthBar.fillAmount = endAmount;
        interpolationBar.fillAmount = healthBar.fillAmount;
    }
}
