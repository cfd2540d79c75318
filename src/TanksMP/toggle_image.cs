/*
 * Recolours every Text in texts to match its Toggle's isOn state, whenever the value changes after
 * Awake registers the listener.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TanksMP
{
    // 토글 상태에 따라 글자 색을 바꾼다 (방 목록 줄)
    public class toggle_image : MonoBehaviour
    {
        public Text[] texts;
        public Color onTextColor = new Color(0f, 0f, 0f, 1f);
        public Color offTextColor = new Color(0.3f, 0.3f, 0.3f, 1f);

        void Awake()
        {
            // The lambda ignores the value it is passed and rereads isOn.
            GetComponent<Toggle>().onValueChanged.AddListener(on => RefreshWithState());
        }

        public void RefreshWithState()
        {
            bool on = GetComponent<Toggle>().isOn;
            foreach (Text t in texts)
                t.color = on ? onTextColor : offTextColor;
        }
    }
}
