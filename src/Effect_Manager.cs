/*
 * Pools effect objects by name: Start loads every prefab under Resources "Note/Effect" and
 * prewarms five inactive copies of each. GetEffectObject hands one out, or instantiates a fresh
 * copy when that stack is empty, and ResetEffect deactivates the object and pushes it back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Effect_Manager : MonoBehaviour, EffectManager
{
    Dictionary<string, GameObject> effectDictionary = new Dictionary<string, GameObject>();
    Dictionary<string, Stack<GameObject>> effectStackDictionary = new Dictionary<string, Stack<GameObject>>();

    private void Start()
    {
        GameObject[] effect = Resources.LoadAll<GameObject>("Note/Effect");

        for (int i = 0; i < effect.Length; i++)
        {
            effectDictionary.Add(effect[i].name, effect[i]);

            Stack<GameObject> objectPool = new Stack<GameObject>();
            for (int j = 0; j < 5; j++)
            {
                GameObject effectObj = Instantiate(effect[i]);
                effectObj.GetComponent<Effect>().effectManager = this;
                // The copy takes the prefab name in place of Unity's "(Clone)" suffix because
                // ResetEffect finds the stack by the object's name.
                effectObj.name = effect[i].name;

                effectObj.SetActive(false);
                objectPool.Push(effectObj);
            }

            effectStackDictionary.Add(effect[i].name, objectPool);
        }
    }

    public GameObject GetEffectObject(string effectName)
    {
        GameObject effectObj;
        // An unknown effectName throws KeyNotFoundException from the dictionary lookup.
        if(effectStackDictionary[effectName].Count == 0)
        {
            effectObj = Instantiate(effectDictionary[effectName]);
            effectObj.name = effectName;
            effectObj.GetComponent<Effect>().effectManager = this;
        }
        else
        {
            effectObj = effectStackDictionary[effectName].Pop();
            effectObj.SetActive(true);
        }

        return effectObj;
    }

    public void ResetEffect(GameObject effect)
    {
        effect.SetActive(false);
        effectStackDictionary[effect.name].Push(effect);
    }
}
