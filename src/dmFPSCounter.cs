using UnityEngine;

// FPS 표시 켜기/끄기 대상 (콘솔 FPSCounterEnable)
public class dmFPSCounter : MonoBehaviour
{
}
