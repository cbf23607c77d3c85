/*
 * Draws a twelve-slot revenge point bar with a count label and four chest animators. Setting
 * blanks every slot from the new total up and plays the animation of the chest for the highest
 * completed group of three. It then starts a blinking coroutine for each newly gained slot. A zero
 * gain instead shows 0/12, and Remove blanks the old slots one by one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Revenge_popup : MonoBehaviour
{
    public Text revengeCntText;
    public Sprite large_pt;
    public Sprite small_pt;
    public Sprite blankLarge_pt;
    public Sprite blankSmall_pt;
    /// <summary>
    /// Index i shows point i + 1.
    /// </summary>
    public Image[] pointImageList = new Image[12];
    public Animator[] chestList = new Animator[4];

    public void Setting(int beforeRevengePoint, int addRevengePoint)
    {
        // A zero gain clears the bar: slots from the old count up are blanked now, lower ones by
        // Remove. Large slots are every third one: 2, 5, 8 and 11.
        if(addRevengePoint == 0)
        {
            revengeCntText.text = "0/12";
            for (int i = beforeRevengePoint; i < pointImageList.Length; i++)
            {
                if ((i + 1) % 3 == 0)
                {
                    pointImageList[i].sprite = blankLarge_pt;
                }
                else
                {
                    pointImageList[i].sprite = blankSmall_pt;
                }
            }
            StartCoroutine(Remove(beforeRevengePoint));

            return;
        }
        
        // Example: 4 before and 3 added gives 7, so the label reads "7/12", slots 7 to 11 are
        // blanked, 7 / 3 = 2 plays chestList[1], and slots 4 to 6 blink, slot 5 as large.
        int changeCount = beforeRevengePoint + addRevengePoint;
        Debug.Log(changeCount);
        StringBuilder builder = new StringBuilder().Append(changeCount).Append("/12");
        revengeCntText.text = builder.ToString();
        for (int i = changeCount; i < pointImageList.Length; i++)
        {
            if ((i + 1) % 3 == 0)
            {
                pointImageList[i].sprite = blankLarge_pt;
            }
            else
            {
                pointImageList[i].sprite = blankSmall_pt;
            }
        }
        int count = changeCount / 3;
        if(count >= 1)
        {
            chestList[count - 1].CrossFade("Chest", 0f);
        }
        for (int i = beforeRevengePoint; i < changeCount; i++)
        {
            if(i != 0 && (i + 1) % 3 == 0)
            {
                StartCoroutine(ShowAddPoint(i, large_pt));
            }
            else
            {
                StartCoroutine(ShowAddPoint(i, small_pt));
            }
        }
    }

    private IEnumerator ShowAddPoint(int index, Sprite changeImage)
    {
        // Alternates between the new sprite and the one the slot had, every 0.15 s; the loop has
        // no exit, so it runs until the coroutine is stopped or the object disabled.
        Sprite defaultImage = pointImageList[index].sprite;
        while (true)
        {
            pointImageList[index].sprite = changeImage;
            yield return new WaitForSeconds(0.15f);
            pointImageList[index].sprite = defaultImage;
            yield return new WaitForSeconds(0.15f);
        }
    }

    /// <summary>
    /// After one second, blanks slots from index - 1 down to 0, one every 0.1 s; 5 old points blank
    /// slots 4, 3, 2, 1 and 0.
    /// </summary>
    private IEnumerator Remove(int index)
    {
        
        yield return new WaitForSeconds(1f);

        for (int i = index - 1; i >= 0; i--)
        {
            if ((i + 1) % 3 == 0)
            {
                pointImageList[i].sprite = blankLarge_pt;
                
            }
            else
            {
                pointImageList[i].sprite = blankSmall_pt;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }
}
