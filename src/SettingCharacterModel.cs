/*
 * Shows one character model at each of three display slots and keeps every model it has spawned so
 * it can be shown again without reloading. SettingCharacterObjectView first asks
 * FindCharacterObject whether the slot's list already holds an object named "CharacterView_" plus
 * the character name. It then hides everything in that slot and either reactivates the match or
 * loads a prefab from Resources, using the path from GetCharacterPrefabPath, and parents it under
 * the slot's anchor. The GameObject name is the only lookup key, and Awake must run before any
 * call so the lists start empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingCharacterModel : MonoBehaviour
{
    /// <summary>
    /// Parent anchors for slots 1, 2 and 3; spawned models are placed at the anchor's local origin.
    /// </summary>
    [SerializeField]
    Transform characterViewPos1;
    [SerializeField]
    Transform characterViewPos2;
    [SerializeField]
    Transform characterViewPos3;


    /// <summary>
    /// Cache of every model spawned under slot 1; entries are added here and never removed by this
    /// class.
    /// </summary>
    public List<GameObject> characterViewObjectList1;
    public List<GameObject> characterViewObjectList2;
    public List<GameObject> characterViewObjectList3;

    /// <summary>
    /// Replaces any list contents serialized from the inspector with empty lists, so each slot
    /// starts with no cached models.
    /// </summary>
    void Awake()
    {
        characterViewObjectList1 = new List<GameObject>();
        characterViewObjectList2 = new List<GameObject>();
        characterViewObjectList3 = new List<GameObject>();
    }

    public void SettingCharacterObjectView(int position, string characterName)
    {
        // Returns before anything is hidden, so an empty name leaves the slot's current model
        // showing.
        if (characterName.Equals(string.Empty))
        {
            return;
        }

        // The lookup happens before hiding, which is fine because hiding does not change names.
        bool isFound = FindCharacterObject(position, characterName);

        // A position other than 1, 2 or 3 does nothing.
        if (position == 1)
        {
            // Hiding all first leaves at most one cached model active per slot; for example, with
            // engoon and slime cached, a call with "slime" hides both and then reactivates slime.
            for (int i = 0; i < characterViewObjectList1.Count; i++)
            {
                characterViewObjectList1[i].SetActive(false);
            }

            if (isFound) // 이전에 만든 모델링 오브젝트가 존재함
            {
                string name = "CharacterView_" + characterName;
                for (int i = 0; i < characterViewObjectList1.Count; i++)
                {
                    if (characterViewObjectList1[i].name.Equals(name))
                    {
                        characterViewObjectList1[i].SetActive(true);
                        break;
                    }
                }
            }
            else // 모델링  오브젝트 생성
            {
                // An unknown name gives an empty path here, so the load and spawn only work for
                // names listed in GetCharacterPrefabPath.
                string prefabPath = GetCharacterPrefabPath(characterName);
                GameObject characterView = Instantiate(Resources.Load<GameObject>(prefabPath));
                // SetParent keeps the world position, so localPosition is zeroed next to snap onto
                // the anchor; rotation is set in world space, so the anchor's rotation is not
                // inherited.
                characterView.transform.SetParent(characterViewPos1);
                characterView.transform.localPosition = new Vector3(0, 0, 0);
                characterView.transform.rotation = Quaternion.identity;
                // Renaming replaces the "(Clone)" suffix Instantiate adds, so later
                // FindCharacterObject calls match this object.
                characterView.name = "CharacterView_" + characterName;
                characterViewObjectList1.Add(characterView);
            }
        }
        else if (position == 2)
        {
            // Same steps as slot 1, using the slot 2 list and anchor.
            for (int i = 0; i < characterViewObjectList2.Count; i++)
            {
                characterViewObjectList2[i].SetActive(false);
            }

            if (isFound) // 이전에 만든 모델링 오브젝트가 존재함
            {
                string name = "CharacterView_" + characterName;
                for (int i = 0; i < characterViewObjectList2.Count; i++)
                {
                    if (characterViewObjectList2[i].name.Equals(name))
                    {
                        characterViewObjectList2[i].SetActive(true);
                        break;
                    }
                }
            }
            else // 모델링  오브젝트 생성
            {
                string prefabPath = GetCharacterPrefabPath(characterName);
                GameObject characterView = Instantiate(Resources.Load<GameObject>(prefabPath));
                characterView.transform.SetParent(characterViewPos2);
                characterView.transform.localPosition = new Vector3(0, 0, 0);
                characterView.transform.rotation = Quaternion.identity;
                characterView.name = "CharacterView_" + characterName;
                characterViewObjectList2.Add(characterView);
            }
        }
        else if (position == 3)
        {
            // Same steps as slot 1, using the slot 3 list and anchor.
            for (int i = 0; i < characterViewObjectList3.Count; i++)
            {
                characterViewObjectList3[i].SetActive(false);
            }

            if (isFound) // 이전에 만든 모델링 오브젝트가 존재함
            {
                string name = "CharacterView_" + characterName;
                for (int i = 0; i < characterViewObjectList3.Count; i++)
                {
                    if (characterViewObjectList3[i].name.Equals(name))
                    {
                        characterViewObjectList3[i].SetActive(true);
                        break;
                    }
                }
            }
            else // 모델링  오브젝트 생성
            {
                string prefabPath = GetCharacterPrefabPath(characterName);
                GameObject characterView = Instantiate(Resources.Load<GameObject>(prefabPath));
                characterView.transform.SetParent(characterViewPos3);
                characterView.transform.localPosition = new Vector3(0, 0, 0);
                characterView.transform.rotation = Quaternion.identity;
                characterView.name = "CharacterView_" + characterName;
                characterViewObjectList3.Add(characterView);
            }
        }
    }

    /// <summary>
    /// 포지션별 리스트에 모델링 오브젝트가 존재하는지 확인하여 리턴
    /// </summary>
    /// <param name="position">포지션</param>
    /// <param name="characterName">모델명</param>
    /// <returns>true : 리스트에 존재함 , false : 리스트에 존재하지 않음</returns>
    public bool FindCharacterObject(int position, string characterName)
    {
        // Linear scan by exact name; returns false for an empty list or an unknown position.
        bool isfind = false;
        string name = "CharacterView_" + characterName;
        if (position == 1)
        {
            for (int i = 0; i < characterViewObjectList1.Count; i++)
            {
                if (characterViewObjectList1[i].name.Equals(name))
                {
                    isfind = true;
                    break;
                }
            }
        }
        else if (position == 2)
        {
            for (int i = 0; i < characterViewObjectList2.Count; i++)
            {
                if (characterViewObjectList2[i].name.Equals(name))
                {
                    isfind = true;
                    break;
                }
            }
        }
        else if (position == 3)
        {
            for (int i = 0; i < characterViewObjectList3.Count; i++)
            {
                if (characterViewObjectList3[i].name.Equals(name))
                {
                    isfind = true;
                    break;
                }
            }
        }
        return isfind;
    }

    /// <summary>
    /// 캐릭터명으로 캐릭터 프리팹 경로 가져오기
    /// </summary>
    public string GetCharacterPrefabPath(string characterName)
    {
        string str = string.Empty;

        // Matching is exact and case-sensitive, so "Engoon" finds nothing; the results are
        // Resources-relative paths without file extensions.
        if (characterName.Equals("engoon"))
        {
            str = "Character/EnGoon";
        }
        else if (characterName.Equals("esyang"))
        {
            str = "Character/EsYang";
        }
        else if (characterName.Equals("magsilver"))
        {
            str = "Character/MagSilver";
        }
        else if (characterName.Equals("kaurkaas"))
        {
            str = "Character/kaurkaas";
        }
        else if (characterName.Equals("bullkuku"))
        {
            str = "Character/BullKuku";
        }
        else if (characterName.Equals("magx"))
        {
            str = "Character/MagX";
        }
        else if (characterName.Equals("gangsi"))
        {
            str = "Character/Gangsi";
        }
        else if (characterName.Equals("russianwrestler"))
        {
            str = "Character/RussianWrestler";
        }
        else if (characterName.Equals("slime"))
        {
            str = "Character/Slime";
        }

        // Empty when no name matched.
        return str;
    }

}
