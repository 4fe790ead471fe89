using UnityEngine;

namespace WellaZo
{
    public class SoundManager : MonoBehaviour
    {

        static public SoundManager Instance;

        public AudioClip coin;
        public AudioClip jump;
        public AudioClip hit;
        public AudioClip gameOver;
        public AudioClip background;

        AudioSource musicSource;
        AudioSource soundSource;

        void Awake()
        {
            if (Instance)
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);

                // One source for the music, one for the sounds, so a sound never cuts the music.
                musicSource = gameObject.AddComponent<AudioSource>();
                soundSource = gameObject.AddComponent<AudioSource>();
            }
        }

        /// <summary>
        /// Plays the clip once; interrupt first stops the sound still playing.
        /// </summary>
        public void PlaySound(AudioClip clip, bool interrupt)
        {
            if (interrupt)
                soundSource.Stop();
            soundSource.PlayOneShot(clip);
        }

        public void PlayMusic(AudioClip clip, bool loop)
        {
            musicSource.clip = clip;
            musicSource.loop = loop;
            musicSource.Play();
        }

        public void StopMusic()
        {
            musicSource.Stop();
        }
    }
}
