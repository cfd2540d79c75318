/*
 * Plays clips through a ring of eight child AudioSources built in Awake, so successive one-shot
 * sounds do not cut each other off until the ring wraps. Play3D advances the shared index before
 * using it, moves that source to the given position and starts the clip; Play2D does the same at
 * the manager's own position. The static calls need Awake to have set the instance first.
 */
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

        private AudioSource[] sources = new AudioSource[8];
        private int next;

        public static AudioManager GetInstance()
        {
            return instance;
        }

        void Awake()
        {
            instance = this;
            for (int i = 0; i < sources.Length; i++)
            {
                GameObject go = new GameObject("OneShotAudio");
                go.transform.SetParent(transform);
                sources[i] = go.AddComponent<AudioSource>();
            }
        }

        public static void Play2D(AudioClip clip)
        {
            Play3D(clip, instance.transform.position, 0f);
        }

        public static void Play3D(AudioClip clip, Vector3 position, float pitch)
        {
            instance.next = (instance.next + 1) % instance.sources.Length;
            AudioSource src = instance.sources[instance.next];
            src.transform.position = position;
            src.clip = clip;
            src.Play();
        }

        public void PlaySoundEffect(SoundEffect effect)
        {
            Play2D(soundEffectClips[(int)effect]);
        }
    }
}
