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
    // while enabled: frames per second, this process's memory and this machine's device info, each counter that is on a line of text
    public class AFPSCounter : MonoBehaviour
    {
        public FPSCounterData fpsCounter = new FPSCounterData();
        public MemoryCounterData memoryCounter = new MemoryCounterData();
        public DeviceInfoCounterData deviceInfoCounter = new DeviceInfoCounterData();
        public UnityEngine.UI.Text text;   // the overlay, given by the host
        int frames;
        float elapsed;

        void OnEnable() { frames = 0; elapsed = 0f; text.gameObject.SetActive(true); }
        void OnDisable() { text.gameObject.SetActive(false); }

        void Update()
        {
            frames++;
            elapsed += Time.deltaTime;
            if (elapsed < 1f) return;
            var lines = new System.Collections.Generic.List<string>();
            if (fpsCounter.Enabled) lines.Add("FPS: " + (frames / elapsed).ToString("0"));
            if (memoryCounter.Enabled) lines.Add("Memory: " + System.Diagnostics.Process.GetCurrentProcess().WorkingSet64 / (1024 * 1024) + " MB");
            if (deviceInfoCounter.Enabled) lines.Add("Device: " + System.Environment.OSVersion + ", " + System.Environment.ProcessorCount + " processors");
            text.text = string.Join("\n", lines);
            frames = 0;
            elapsed = 0f;
        }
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
