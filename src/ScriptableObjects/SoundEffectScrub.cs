using System;
using UnityEngine;

namespace ScriptableObjects
{
    /// <summary>
    /// One sound effect: its volume and the clips that PlaySfx picks from at random.
    /// </summary>
    public class SoundEffectScrub : ScriptableObject
    {
        public SfxChoice sfxChoice;

        [Serializable]
        public struct SfxChoice
        {
            public float volume;
            public AudioClip[] audioClips;
        }
    }
}
