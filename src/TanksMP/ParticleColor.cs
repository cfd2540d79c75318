/*
 * Recolors every particle system in the assigned array to one color, while each system keeps the
 * alpha of its own current start color.
 */
using UnityEngine;

namespace TanksMP
{
    public class ParticleColor : MonoBehaviour
    {
        public ParticleSystem[] particles;

        public void SetColor(Color color)
        {
            for (int i = 0; i < particles.Length; i++)
            {
                var main = particles[i].main;
                color.a = main.startColor.color.a;
                main.startColor = color;
            }
        }
    }
}
