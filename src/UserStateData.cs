/*
 * Serializable pair of a user id and a state type string.
 */
using UnityEngine;

[System.Serializable]
public class UserStateData
{
    public string user_id;
    public string state_type;

    public UserStateData(string id, string state)
    {
        user_id = id;
        state_type = state;
    }
}
