// Stand-ins for small plug-ins: Advanced FPS Counter, All The Tags, VibrationManager (device vibration), AES256Cipher, and the Lean / MasterAudio namespaces.
using System.Collections.ObjectModel;
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter.CountersData
{
    public class FPSCounterData { public bool Enabled = true; }
    public class MemoryCounterData { public bool Enabled = true; }
    public class DeviceInfoCounterData { public bool Enabled = true; }
}

namespace CodeStage.AdvancedFPSCounter
{
    using CodeStage.AdvancedFPSCounter.CountersData;
    public class AFPSCounter : MonoBehaviour
    {
        public FPSCounterData fpsCounter = new FPSCounterData();
        public MemoryCounterData memoryCounter = new MemoryCounterData();
        public DeviceInfoCounterData deviceInfoCounter = new DeviceInfoCounterData();
    }
}

namespace PigeonCoopToolkit.AllTheTags
{
    public static class Tags
    {
        public static ReadOnlyCollection<GameObject> FindGameObjectsWithTag(string tag)
        {
            return new ReadOnlyCollection<GameObject>(GameObject.FindGameObjectsWithTag(tag));
        }
    }
}

public static class VibrationManager
{
    public static void Vibrate(long milliseconds) { Debug.Log("Vibrate " + milliseconds + " ms"); }
}

public class AES256Cipher { }

namespace Lean { internal class LeanPlaceholder { } }
namespace DarkTonic.MasterAudio { internal class MasterAudioPlaceholder { } }
