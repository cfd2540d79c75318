using UnityEngine;
using UnityEngine.UI;

// FPS 표시: 켜져 있는 동안 초당 프레임 수를 세어 fpsText 에 보여준다 (콘솔 FPSCounterEnable)
public class dmFPSCounter : MonoBehaviour
{
    public Text fpsText;
    private int frames;
    private float elapsed;

    void OnEnable()
    {
        frames = 0;
        elapsed = 0f;
        fpsText.gameObject.SetActive(true);
    }

    void OnDisable()
    {
        fpsText.gameObject.SetActive(false);
    }

    void Update()
    {
        frames++;
        elapsed += Time.deltaTime;
        if (elapsed >= 1f)
        {
            fpsText.text = "FPS: " + (frames / elapsed).ToString("0");
            frames = 0;
            elapsed = 0f;
        }
    }
}
