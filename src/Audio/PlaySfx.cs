/*
 * Sets the audio source's volume and clip from one chosen entry in sfxScrubs, then plays it.
 */
using UnityEngine;

namespace Audio
{
    public class PlaySfx : MonoBehaviour
    {
        public ScriptableObjects.SoundEffectScrub[] sfxScrubs;
        [SerializeField] private AudioSource audioSource;
        
        /// <summary>
        /// Uses selectScrub as the index into sfxScrubs. Integer Random.Range excludes its upper
        /// bound, so three clips give index 0, 1 or 2.
        /// </summary>
        public void PlaySound(int selectScrub)
        {
            // Selects volume
            audioSource.volume = sfxScrubs[selectScrub].sfxChoice.volume;
        
            // Selects sfx clip
            audioSource.clip = sfxScrubs[selectScrub].sfxChoice.audioClips[Random.Range(0, sfxScrubs[selectScrub].sfxChoice.audioClips.Length)];
        
            // Plays sfx clip
            audioSource.Play();
        }
    }
}
