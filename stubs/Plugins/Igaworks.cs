// Stand-in for the IGAWorks analytics plugin (IgaworksUnityAOS): session and event calls are only logged.
using UnityEngine;

namespace IgaworksUnityAOS
{
    public class IgaworksUnityPluginAOS : MonoBehaviour
    {
        public static void InitPlugin()
        {
            Debug.Log("Igaworks: InitPlugin");
        }

        public static class Common
        {
            public static void startSession()
            {
                Debug.Log("Igaworks: startSession");
            }

            public static void endSession()
            {
                Debug.Log("Igaworks: endSession");
            }
        }

        public static class Adbrix
        {
            public static void firstTimeExperience(string name)
            {
                Debug.Log("Igaworks: firstTimeExperience " + name);
            }
        }
    }
}
