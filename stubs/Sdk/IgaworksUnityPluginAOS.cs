// Stand-in for the IGAWorks Unity plugin for Android: the start calls are printed.
using UnityEngine;

namespace IgaworksUnityAOS
{
    public static class IgaworksUnityPluginAOS
    {
        public static void InitPlugin()
        {
            Debug.Log("[igaworks] InitPlugin");
        }

        public static class Common
        {
            public static void startApplication()
            {
                Debug.Log("[igaworks] startApplication");
            }

            public static void startSession()
            {
                Debug.Log("[igaworks] startSession");
            }
        }
    }
}
