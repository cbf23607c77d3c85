/*
 * Runs a skill button's cooldown and shows its icon and use count. CooldownTime hides the active
 * image and drains the fill image in 0.1-second steps, then SkillActive shows the active image and
 * its animation. SetImage loads the icon by skill name, or for a null name hides the active image
 * and clears the count.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Skill_Button : MonoBehaviour
{
    public Image skillCooldownTimeImage;
    public GameObject activeButtonImageObject;

    public Text skillCnt;

    public Animator activeAnim;

    private float time;
    /// <summary>
    /// Must be run with StartCoroutine; for 3 seconds it takes about 30 steps, and the fill drops
    /// by about 1/30 per step.
    /// </summary>
    public IEnumerator CooldownTime(float _time)
    {
        time = _time;

        activeButtonImageObject.SetActive(false);
        skillCooldownTimeImage.gameObject.SetActive(true);
        skillCooldownTimeImage.fillAmount = 1f;

        while (time > 0)
        {
            time -= 0.1f;
            skillCooldownTimeImage.fillAmount = time / _time;

            yield return new WaitForSeconds(0.1f);
        }

        SkillActive();
    }

    public void SetImage(string skillName, int cnt)
    {
        if(skillName == null)
        {
            activeButtonImageObject.SetActive(false);
            skillCnt.text = string.Empty;
            return;
        }

        skillCnt.text = cnt.ToString();
        StringBuilder resource = new StringBuilder("Skill/Image/").Append(skillName);
        this.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>(resource.ToString());
    }

    private void SkillActive()
    {
        activeAnim.gameObject.SetActive(true);
        skillCooldownTimeImage.gameObject.SetActive(false);
        activeButtonImageObject.SetActive(true);
    }
}
