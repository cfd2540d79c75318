using System.Collections.Generic;
using UnityEngine;

namespace TanksMP
{
    /// <summary>
    /// 효과음/음악 관리. 효과음은 자식 오브젝트의 AudioSource 들을 돌아가며 재생한다.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager instance;

        public AudioClip[] musicClips;
        public AudioClip[] buttonSounds;
        public AudioClip[] soundEffectClips;   // SoundEffect 값 순서
        public int sourceCount = 8;

        private List<AudioSource> sources = new List<AudioSource>();
        private int next;
        private Dictionary<SoundEffect, AudioClip> placeholders = new Dictionary<SoundEffect, AudioClip>();

        public static AudioManager GetInstance()
        {
            return instance;
        }

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            if (instance == this) instance = null;
        }

        // 재생할 AudioSource (없으면 매니저를 만든다)
        static AudioSource NextSource(Vector3 position)
        {
            if (instance == null) instance = new GameObject("AudioManager").AddComponent<AudioManager>();
            AudioManager m = instance;
            for (int i = m.sources.Count - 1; i >= 0; i--)
                if (m.sources[i] == null) m.sources.RemoveAt(i);
            AudioSource src;
            if (m.sources.Count < System.Math.Max(1, m.sourceCount))
            {
                GameObject go = new GameObject("OneShotAudio");
                go.transform.SetParent(m.transform);
                src = go.AddComponent<AudioSource>();
                m.sources.Add(src);
            }
            else
            {
                m.next = (m.next + 1) % m.sources.Count;
                src = m.sources[m.next];
            }
            src.transform.position = position;
            return src;
        }

        public static void Play2D(AudioClip clip)
        {
            if (clip == null) return;
            AudioSource src = NextSource(Vector3.zero);
            src.clip = clip;
            src.volume = 1f;
            src.Play();
        }

        // pitch: 음 높이 흔들림 폭 (소리 장치가 없으므로 기록만)
        public static void Play3D(AudioClip clip, Vector3 position, float pitch)
        {
            if (clip == null) return;
            AudioSource src = NextSource(position);
            src.clip = clip;
            src.volume = 1f;
            src.Play();
        }

        public void PlaySoundEffect(SoundEffect effect)
        {
            int i = (int)effect;
            AudioClip clip = soundEffectClips != null && i >= 0 && i < soundEffectClips.Length ? soundEffectClips[i] : null;
            if (clip == null)
            {
                if (!placeholders.TryGetValue(effect, out clip))
                    placeholders[effect] = clip = new AudioClip(effect.ToString());
            }
            Play2D(clip);
        }
    }
}
