using UnityEngine;
using UnityEngine.UI;

namespace TanksMP
{
    /// <summary>
    /// 체력 바: 값은 slider, 팀 색은 barImage.
    /// </summary>
    public class dmSlider : MonoBehaviour
    {
        public Image barImage;
        public Slider slider;
    }
}
