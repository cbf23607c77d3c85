using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating number text (e.g. "+30"). Its animator's "Varying" state moves the text; VaryingNumber
/// puts it back and hides it when the state is left.
/// </summary>
public class VaryingNumberText_Manager : MonoBehaviour
{
    public static VaryingNumberText_Manager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(VaryingNumberText_Manager)) as VaryingNumberText_Manager;
            }

            return instance;
        }
    }
    static VaryingNumberText_Manager instance = null;

    [SerializeField] Text varyingNumberText;

    Vector3 defaultLocalPosition;

    void Awake()
    {
        instance = this;
        defaultLocalPosition = varyingNumberText.transform.localPosition;
    }

    /// <summary>
    /// 텍스트를 처음 위치로 되돌린다.
    /// </summary>
    public void VaryingNumberDefaultTrans()
    {
        varyingNumberText.transform.localPosition = defaultLocalPosition;
    }

    public void VaryingNumberActive(bool active)
    {
        varyingNumberText.gameObject.SetActive(active);
    }
}
