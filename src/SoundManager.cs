/*
 * Plays music and sound effects on two AudioSources, fetching clips by name from Database. PlayBGM
 * swaps the music clip and restarts it, PlaySFX overlaps effects on one source through
 * PlayOneShot, and ChangePitch sets both sources alike.
 */
using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
    public AudioSource bgmSource;
    public AudioSource sfxSource;

    protected override void UponAwake() { }
    protected override void UponDestroy() { }

    public void PlayBGM(string pieceName)
    {
        bgmSource.clip = Database.Instance.GetBackgroundPiece(pieceName);
        bgmSource.Play();
    }

    public void PauseBGM(bool pause)
    {
        if (pause)
        {
            bgmSource.Pause();
        }
        else
        {
            bgmSource.UnPause();
        }
    }

    public void PlaySFX(string soundName)
    {
        AudioClip clip = Database.Instance.GetSoundEffect(soundName);
        // A null clip is skipped, so only a found clip is played.
        if (clip != null)
        {
            sfxSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Music and sound effects follow the timescale, for example 0.13 during a knockout.
    /// </summary>
    public void ChangePitch(float pitch)
    {
        bgmSource.pitch = pitch;
        sfxSource.pitch = pitch;
    }
}
