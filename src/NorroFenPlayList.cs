/*
 * Loads a fixed set of named sound effects, each with a base volume, into a static table, then
 * plays a new instance of one whenever asked. LoadContent must run before any play call, because
 * every play call looks its name up in the table that LoadContent creates. One-shot effects go
 * into a list so that ClearAllSounds can stop them and Update can drop the ones that have ended.
 * The single background sound is kept in its own field instead. Unknown names are ignored, and
 * errors during playback are swallowed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace NorroFen
{
    public class NorroFenPlayList
    {

        // system sound dixtionary
        private struct SoundListData
        {
            public SoundEffect soundEffect;
            /// <summary>
            /// Base volume that every play request multiplies in; for example menu_bkg's 0.2 with a
            /// requested 0.5 gives 0.1.
            /// </summary>
            public float fVolume;

            public SoundListData(SoundEffect soundeffect, float fvolume)
            {
                soundEffect = soundeffect;
                fVolume = fvolume;
            }
        }

        /// <summary>
        /// Null until LoadContent creates it; keys are the short names that the play methods take.
        /// </summary>
        private static Dictionary<string, SoundListData> soundList;
    
        // sound effekt played appart from playlist
        private static List<NorroFenSound> soundPlayList = new List<NorroFenSound>();
        /// <summary>
        /// Each background play call replaces this reference; it is never added to soundPlayList,
        /// so ClearAllSounds and Update do not touch it.
        /// </summary>
        public static NorroFenSound soundBackground;
        #region Content
        #region"AddMarkerListData"
        private static void AddSoundToList(ContentManager content, string soundName, string strContentName)
        {
            AddSoundToList(content, soundName, strContentName, 1.0f);
        }

        private static void AddSoundToList(ContentManager content, string soundName, string strContentName, float fVolume)
        {
            SoundListData soundData = 
                new SoundListData(
                    content.Load<SoundEffect>(strContentName),
                    fVolume);

            // Assigning by index means a repeated soundName replaces the earlier entry instead of
            // throwing.
            soundList[soundName] = soundData;

            // The struct holds a reference, so this renames the loaded SoundEffect itself; since
            // ContentManager caches by asset name, button_select and menu_select share one object,
            // which ends up named by whichever key was added last.
            soundList[soundName].soundEffect.Name = soundName;
        }
        #endregion
        /// <summary>
        /// fill list with some default sounds
        /// </summary>
        /// <param name="content">ContentManager of the game</param>
        public static void LoadContent(ContentManager content)
        {
            // A new dictionary on each call discards entries from any earlier load.
            soundList = new Dictionary<string, SoundListData>();

            AddSoundToList(content, "title_bkg", "SoundBkg/FenrabexIntroSound", 1.0f);
            AddSoundToList(content, "menu_bkg", "SoundBkg/bg_music", 0.2f);
            AddSoundToList(content, "menu_focus", "SoundEffect/menu_scroll", 1.0f);
            AddSoundToList(content, "menu_select", "SoundEffect/menu_select", 0.7f);
            AddSoundToList(content, "button_select", "SoundEffect/menu_select", 0.3f);
            AddSoundToList(content, "game_bkg", "SoundBkg/bg_bubbling", 1f);
            AddSoundToList(content, "player_attack", "SoundEffect/player_attack", 1f);
            AddSoundToList(content, "powerup_hp", "SoundEffect/powerup_pickup_hp", 1f);
            AddSoundToList(content, "powerup_shield", "SoundEffect/powerup_pickup_attack", 1f);
            AddSoundToList(content, "powerup_attack", "SoundEffect/powerup_pickup_attack", 1f);
            AddSoundToList(content, "powerup_shield_use", "SoundEffect/powerup_use_shield", 1f);
            AddSoundToList(content, "powerup_attack_use", "SoundEffect/powerup_use_attack", 1f);
            AddSoundToList(content, "enemykill", "SoundEffect/hit_sound", 1f);
            AddSoundToList(content, "levelcomplete", "SoundEffect/levelcomplete_sound", 1f);
            AddSoundToList(content, "gameover", "SoundEffect/gameover_sound", 1f);
            


        }
        #endregion

        /// <summary>
        /// stop all sounds 
        /// </summary>
        public static void ClearAllSounds()
        {
            // The background sound is not in this list, so this method does not stop it.
            foreach (NorroFenSound soundEffekt in soundPlayList)
            {
                soundEffekt.StopSound();
            }
            soundPlayList.Clear();
        }

        /// <summary>
        /// play sound effekt with 3D positioning if changed
        /// </summary>
        /// <param name="soundName"></param>
        public static void PlaySoundEffektPlayList(string soundName)
        {
            // An Xpos of 0 selects the plain, unpositioned playback path.
            PlaySoundEffektPlayList(soundName, 1.0f, 0f);
        }

        public static void PlaySoundEffektPlayList(string soundName, float fVolume, float Xpos)
        {
            if (soundList.ContainsKey(soundName))
            {
                try
                {
                    // Each call builds its own instance, so the same effect can overlap with
                    // itself.
                    NorroFenSound soundEffekt = new NorroFenSound(soundList[soundName].soundEffect);

                    // set audiopos if changed
                    if (Xpos != 0f)
                    {
                        // Only the X axis is set, against a listener at the default origin, so the
                        // sign and size of Xpos decide the side and strength of the panning.
                        Vector3 LautsprecherPos = new Vector3(Xpos, 0, 0);
                        soundEffekt.PlaySoundEffect3D(LautsprecherPos);
                    }
                    else
                    {
                        soundEffekt.PlaySoundEffect();
                    }

                    // Volume is set after Play has started and is clamped by SetVolume; a request
                    // of 2.0 times menu_select's 0.7 gives 1.4, which becomes 1.
                    soundEffekt.SetVolume(fVolume * soundList[soundName].fVolume);
                    // The sound is added only if playback started without throwing; Update removes
                    // it once it stops.
                    soundPlayList.Add(soundEffekt);
                }
                catch (Exception)
                {
                    // do not react on exceptions while sound problemos
                }
            }
        }

        /// <summary>
        /// play a background sound looped 
        /// </summary>
        /// <param name="soundName"></param>
        public static void PlaySoundBackground(string soundName)
        {
            PlaySoundBackground(soundName, 1.0f);
        }


        public static void PlaySoundBackground(string soundName, float fVolume)
        {
            if (soundList.ContainsKey(soundName))
            {
                try
                {
                    // The instance is looped, so it keeps playing until something stops it.
                    soundBackground = new NorroFenSound(soundList[soundName].soundEffect);
                    soundBackground.PlaySoundBkg();
                    soundBackground.SetVolume(fVolume * soundList[soundName].fVolume);
                }
                catch (Exception)
                {                
                    // do not react on exceptions while sound problemos
                }
            }
        }

        /// <summary>
        /// play a background sound not looped 
        /// </summary>
        /// <param name="soundName"></param>
        public static void PlaySoundBackgroundNotLooped(string soundName)
        {
            PlaySoundBackgroundNotLooped(soundName, 1.0f);
        }


        public static void PlaySoundBackgroundNotLooped(string soundName, float fVolume)
        {
            if (soundList.ContainsKey(soundName))
            {
                try
                {
                    soundBackground = new NorroFenSound(soundList[soundName].soundEffect);
                    soundBackground.PlaySoundBkgNotLooped();
                    soundBackground.SetVolume(fVolume * soundList[soundName].fVolume);
                }
                catch (Exception)
                {
                    // do not react on exceptions while sound problemos
                }
            }
        }


        /// <summary>
        /// call this function to release finished sounds
        /// </summary>
        /// <param name="gameTime"></param>
        public static void Update(GameTime gameTime)
        {
            #region detect closed sounds
            // collect the sounds that are no longer playing
            List<NorroFenSound> soundReleaseMarkers = new List<NorroFenSound>();

            #region"RELEAS MARKER"
            foreach (NorroFenSound playingSound in soundPlayList)
            {
                // Paused sounds also report not playing, so they are dropped from the list as
                // well.
                if (!playingSound.SoundPlaying())
                    soundReleaseMarkers.Add(playingSound);
            }
            #endregion

            // Removal happens in a second loop because changing soundPlayList while enumerating it
            // would throw.
            foreach (NorroFenSound releasSound in soundReleaseMarkers)
            {
                soundPlayList.Remove(releasSound);
            }
            #endregion
        }
    }
}
