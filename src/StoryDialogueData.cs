using UnityEngine;

/// <summary>
/// Story dialogue lines keyed by dialogue key, read by the story scene.
/// </summary>
public static class StoryDialogueData
{
    public static SerializableDictionary<string, string> storyDialogueDictionary = new SerializableDictionary<string, string>();
}
