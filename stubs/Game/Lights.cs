// Stand-in for the game's lights (LevelGeneration): a light with a colour and intensity that the plug-ins change,
// and its animator.
using UnityEngine;

namespace LevelGeneration
{
    public class LG_Light : MonoBehaviour
    {
        public Color m_color = new(1f, 1f, 1f, 1f);

        public float m_intensity = 1f;

        public float GetIntensity() => m_intensity;

        public void ChangeIntensity(float intensity) => m_intensity = intensity;

        public void ChangeColor(Color color) => m_color = color;
    }

    public class LG_LightAnimator : MonoBehaviour { }
}
