// Stand-in for the TapticPlugin: this device (an Android phone) has no Taptic engine.
namespace TapticPlugin
{
    public enum ImpactFeedback { Light, Medium, Heavy }

    public static class TapticManager
    {
        public static bool IsSupport() => false;

        public static void Impact(ImpactFeedback feedback) => UnityEngine.Engine.Print("vibrate");
    }
}
