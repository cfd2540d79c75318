using UnityEngine;
using UnityEngine.UI;

namespace TanksMP
{
    // 토글 상태에 따라 배경과 글자 색을 바꾼다 (방 목록 줄)
    public class toggle_image : MonoBehaviour
    {
        public Image background;
        public Text[] texts;
        public Color onColor = new Color(1f, 0.85f, 0.4f, 1f);
        public Color offColor = new Color(1f, 1f, 1f, 1f);
        public Color onTextColor = new Color(0f, 0f, 0f, 1f);
        public Color offTextColor = new Color(0.3f, 0.3f, 0.3f, 1f);

        void Awake()
        {
            GetComponent<Toggle>().onValueChanged.AddListener(OnToggle);
        }

        void OnToggle(bool on)
        {
            RefreshWithState();
        }

        public void RefreshWithState()
        {
            bool on = GetComponent<Toggle>().isOn;
            if (background != null) background.color = on ? onColor : offColor;
            if (texts == null) return;
            foreach (Text t in texts)
            {
                if (t != null) t.color = on ? onTextColor : offTextColor;
            }
        }
    }
}
