/*
 * Fills one row of a ranking list. SetRankingData stores the entry's rank, id, name, points and
 * Facebook id, then shows either a rank sprite for ranks 1 to 3 or a localized rank text for any
 * other rank, and finally requests the profile picture. SetDefaultRankingData blanks the stored
 * data and hides both rank widgets. The picture reaches the row through SetFacebookProfileImage,
 * either directly with the default sprite or as a callback from FaceBookManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Text;

public class RankingDataChanger : MonoBehaviour
{
    [SerializeField] int ranking;
    [SerializeField] string userId;
    [SerializeField] string userName;
    [SerializeField] string facebookId;
    [SerializeField] int magPoint;
    [SerializeField] Image rankingImage;
    [SerializeField] Text rankingText;
    [SerializeField] Image facebookProfileImage;
    [SerializeField] Text userNameText;
    [SerializeField] Text magPointText;

    /// <summary>
    /// 기본 랭킹 데이터를 설정한다.
    /// </summary>
    public void SetDefaultRankingData()
    {
        // -1 means no rank, and it falls outside the 1 to 3 sprite range.
        ranking = -1;
        userId = string.Empty;
        userName = string.Empty;
        facebookId = string.Empty;
        magPoint = 0;
        rankingImage.sprite = null;
        rankingText.text = string.Empty;
        magPointText.text = string.Empty;
        rankingImage.gameObject.SetActive(false);
        rankingText.gameObject.SetActive(false);
    }

    /// <summary>
    /// 랭킹 데이터를 설정한다.
    /// </summary>
    public void SetRankingData(int _ranking, string _id, string _name, int _point, string _facebook)
    {
        ranking = _ranking;
        userId = _id;
        userName = _name;
        magPoint = _point;
        facebookId = _facebook;

        // Ranks 1 to 3 get a sprite and hide the text. For example, 2 shows a sprite, while 4 or
        // -1 shows text.
        if(ranking >= 1 && ranking <= 3)
        {
            rankingText.text = string.Empty;
            rankingText.gameObject.SetActive(false);

            rankingImage.sprite = Social_Manager.Instance.GetRankingImageSprite(ranking);
            rankingImage.gameObject.SetActive(true);
        }
        else
        {
            rankingImage.sprite = null;
            rankingImage.gameObject.SetActive(false);

            StringBuilder builder = new StringBuilder();
            // The "rank_data" entry is used as a format string, with the rank filling its first
            // placeholder.
            builder.Append(string.Format(Local_UGUI_Text.language_ui_text["rank_data"], ranking));

            rankingText.text = builder.ToString();
            rankingText.gameObject.SetActive(true);
        }

        userNameText.text = userName;
        magPointText.text = magPoint.ToString();

        // This must run after facebookId is assigned, because GetFacebookProfileImage reads the
        // field rather than a parameter.
        GetFacebookProfileImage();
    }

    /// <summary>
    /// 페이스북 프로필 이미지를 가져옵니다.
    /// </summary>
    public void GetFacebookProfileImage()
    {
        // 페이스북 id를 등록하지 않았다면 기본이미지로 처리합니다.
        if (string.IsNullOrEmpty(facebookId))
        {
            SetFacebookProfileImage(Social_Manager.Instance.facebookDefaultProfileSprite);
        }
        // 아닌 경우 서버로부터 페이스북 프로필 사진을 가져옵니다.
        else
        {
            FaceBookManager.Instance.GetFacebookUserProfilePicture(facebookId, SetFacebookProfileImage);
        }
    }

    /// <summary>
    /// 페이스북 프로필 이미지를 설정합니다.
    /// </summary>
    void SetFacebookProfileImage(Sprite facebookProfileSprite)
    {
        facebookProfileImage.sprite = facebookProfileSprite;
    }
}
