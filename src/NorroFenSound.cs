using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace NorroFen
{
    /// <summary>
    /// Wraps one SoundEffectInstance. Every method except the two setup paths assumes instanceSound
    /// was created; the parameterless constructor leaves it null until LoadContent runs.
    /// </summary>
    public class NorroFenSound
    {
        private SoundEffect soundEffect;   
        private SoundEffectInstance instanceSound;      // for playing in wav file
        private AudioEmitter emitter;      // used in order to store audio settings information
        /// <summary>
        /// A new emitter and listener are created per 3D play, and the listener stays at its
        /// default origin.
        /// </summary>
        private AudioListener listener;    // used in order to store audio settings information

        #region"CUSTRUCS"
        
        public NorroFenSound()
        {
        }

        public NorroFenSound(SoundEffect soundEffectBase)
        {
            soundEffect = soundEffectBase;            
            // One instance per wrapper, so this object plays a single voice at a time.
            instanceSound = soundEffect.CreateInstance();
        }
        // load sound from file
        public void LoadContent(ContentManager content, string soundContent)
        {
            soundEffect = content.Load<SoundEffect>(soundContent);
            instanceSound = soundEffect.CreateInstance();
        }        
        #endregion

        #region"PLAY"
        /// <summary>
        /// play a sample looped 
        /// </summary>
        public void PlaySoundBkg()
        {
            // IsLooped is set before Play. The same property on an instance that has already
            // played may throw.
            instanceSound.IsLooped = true;
            instanceSound.Play();
        }

        /// <summary>
        /// play a sample not looped 
        /// </summary>
        public void PlaySoundBkgNotLooped()
        {
            instanceSound.IsLooped = false;
            instanceSound.Play();
        }


        /// <summary>
        /// stop sound if sound exisits 
        /// </summary>
        public void StopSound()
        {
            try
            {
                // Calling Stop on a disposed instance throws, so the disposed check guards against
                // that. The immediate stop cuts the sound without a release tail.
                if (!instanceSound.IsDisposed)
                    instanceSound.Stop(true);
            }
            catch (Exception)
            {
                // ignore exception while sound releasing problems
            }
        }

        #region"PLAY EFFEKT"
        public void PlaySoundEffect()
        {
            instanceSound.Play();
        }

        public void PlaySoundEffect3D(Vector3 object3DPos)
        {
            emitter = new AudioEmitter();
            listener = new AudioListener();
            emitter.Position = object3DPos;
            // Apply3D must come before Play so the sound starts at the right position.
            instanceSound.Apply3D(listener, emitter);
            instanceSound.Play();
        }
        #endregion
        #endregion

        /// <summary>
        /// set the soundvolume
        /// </summary>
        /// <param name="fVolume"></param>
        public void SetVolume(float fVolume)
        {
            // Clamped to the 0..1 range the instance accepts; for example, 1.4 becomes 1 and -0.2
            // becomes 0.
            if (fVolume < 0)
                fVolume = 0;
            if (fVolume > 1)
                fVolume = 1;

            instanceSound.Volume = fVolume;
        }

        public void PauseSound()
        {
            instanceSound.Pause();
        }
        
        public void ResumeSound()
        {
            instanceSound.Resume();
        }

        /// <summary>
        /// check if sound is still playing
        /// </summary>
        public bool  SoundPlaying()
	    {
		    // True only while playing; paused and stopped both return false.
		    return instanceSound.State == SoundState.Playing;
	    }
    }

}
