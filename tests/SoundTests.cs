/*
 * Exercises the sound manager and the per-character sound component on a Host test fixture,
 * checking clip loading, table volumes, fades, crossfades, delays and one-shot character cues.
 * Each test plays sounds by enum value, lets time pass with Run, then reads volume and playing
 * state back from the AudioSource components on the manager's object. Source finds those
 * components by clip name, so every assertion relies on each clip having exactly one source.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests : Host
{
    readonly AudioManager _audio;

    public SoundTests() { _audio = Add<AudioManager>("AudioManager"); }

    /// <summary>
    /// Single throws when no source or more than one source carries the clip, so calling it before
    /// that sound was first played fails instead of returning null.
    /// </summary>
    AudioSource Source(string clip) { return _audio.gameObject.GetComponents<AudioSource>().Single(s => s.clip.name == clip); }

    [Fact]
    public void PlayStopAndVolumes()
    {
        _audio.Play(ESOUND_TYPE.SFX_SNAP);
        var snap = Source("general - piece snap");
        // The clip comes from Resources under SFX/Shared, and Assert.Same checks that it is the
        // very same loaded asset, not an equal copy.
        Assert.Same(Resources.Load("SFX/Shared/general - piece snap"), snap.clip);
        Assert.Equal(1f, snap.volume);
        Assert.True(_audio.IsPlaying(ESOUND_TYPE.SFX_SNAP));
        _audio.Stop(ESOUND_TYPE.SFX_SNAP);
        Assert.False(_audio.IsPlaying(ESOUND_TYPE.SFX_SNAP));

        _audio.Play(ESOUND_TYPE.ENV_WIND);
        // Wind has its own table values, 0.15 when lowered and 0.25 at normal volume, unlike the
        // snap's 1.
        _audio.LowVolume(ESOUND_TYPE.ENV_WIND);
        Assert.Equal(0.15f, Source("russia - wind").volume);
        _audio.NormalVolume(ESOUND_TYPE.ENV_WIND);
        Assert.Equal(0.25f, Source("russia - wind").volume);

        // NONE adds no source, so only the snap and wind sources remain.
        _audio.Play(ESOUND_TYPE.NONE);
        Assert.Equal(2, _audio.gameObject.GetComponents<AudioSource>().Length);
    }

    [Fact]
    public void MusicFadesInAndCrossfades()
    {
        // The fade-in is linear over three seconds toward the 0.35 table volume, so at 1.5 s it
        // reads half of that, 0.175.
        _audio.PlayMusic(ESOUND_TYPE.MUSIC_LIBERTY_LOW, true);
        var low = Source("nyc - theme 1");
        Assert.Equal(0f, low.volume);
        Run(1.5f);
        Assert.Equal(0.175f, low.volume, 3);
        Run(1.5f);
        Assert.Equal(0.35f, low.volume, 3);
        Run(0.5f);

        // Switching tracks crossfades over three seconds: the old track drops from 0.35 toward 0
        // while the new one climbs toward 0.4, so at 1.5 s they read 0.175 and 0.2.
        _audio.PlayMusic(ESOUND_TYPE.MUSIC_LIBERTY_MED, true);
        var med = Source("nyc - theme 2");
        Run(1.5f);
        Assert.Equal(0.175f, low.volume, 3);
        Assert.Equal(0.2f, med.volume, 3);
        // The extra frame lets the fade finish, after which the outgoing track is stopped but its
        // source is kept.
        Run(1.5f + Frame);
        Assert.Equal(0f, low.volume);
        Assert.False(low.isPlaying);
        Assert.Equal(0.4f, med.volume, 3);

        // Fading to NONE stops the current track after three seconds, and the sources for both
        // tracks stay on the object, hence the count of two.
        _audio.PlayMusic(ESOUND_TYPE.NONE);
        Run(3f + Frame);
        Assert.False(med.isPlaying);
        Assert.Equal(2, _audio.gameObject.GetComponents<AudioSource>().Length);
    }

    [Fact]
    public void MusicSwitchedAwayAndBackWithinTheFadeComesBack()
    {
        // Returning to the first track before its fade-out ends must bring it back to 0.35 and
        // leave the second stopped at zero.
        _audio.PlayMusic(ESOUND_TYPE.MUSIC_TAJMAHAL_LOW, true);
        Run(3.5f);
        _audio.PlayMusic(ESOUND_TYPE.MUSIC_TAJMAHAL_MED, true);
        Run(1f);
        _audio.PlayMusic(ESOUND_TYPE.MUSIC_TAJMAHAL_LOW, true);
        Run(6f);
        var low = Source("india - theme 1");
        var med = Source("india - theme 2");
        Assert.Equal(0.35f, low.volume, 3);
        Assert.True(low.isPlaying);
        Assert.Equal(0f, med.volume);
        Assert.False(med.isPlaying);
    }

    [Fact]
    public void PlayWithFadeInRisesToTheTableVolume()
    {
        // A fade-in SFX rises linearly over three seconds to its table volume of 1. Playing it
        // again restarts the fade from 0.
        _audio.Play(ESOUND_TYPE.SFX_BIRDS, true);
        var birds = Source("india - birds");
        Assert.Equal(0f, birds.volume);
        Run(1.5f);
        Assert.Equal(0.5f, birds.volume, 3);

        _audio.Play(ESOUND_TYPE.SFX_BIRDS, true);
        Assert.Equal(0f, birds.volume);
        Run(1.5f);
        Assert.Equal(0.5f, birds.volume, 3);
        Run(1.5f + Frame);
        Assert.Equal(1f, birds.volume);
    }

    [Fact]
    public void AFadeInAfterLowVolumeTakesItsFullTime()
    {
        // Lowering the music mid-fade and then starting another fade must not shorten the new
        // fade: the SFX still reads 0.5 after 1.5 s of its three, and the music holds its 0.15 low
        // volume.
        _audio.PlayMusic(ESOUND_TYPE.MUSIC_LIBERTY_LOW, true);
        Run(1f);
        _audio.LowVolume(ESOUND_TYPE.MUSIC_LIBERTY_LOW);
        _audio.Play(ESOUND_TYPE.SFX_MONUMENT_OUT, true);
        Run(1.5f);
        Assert.Equal(0.5f, Source("general - monument out").volume, 3);
        Assert.Equal(0.15f, Source("nyc - theme 1").volume);
    }

    [Fact]
    public void DelayedPlayStartsLaterUnlessStopped()
    {
        // The fourth argument delays the start by two seconds, so nothing plays at 1.9 s.
        _audio.Play(ESOUND_TYPE.SFX_WIN, false, false, 2f);
        Run(1.9f);
        Assert.False(_audio.IsPlaying(ESOUND_TYPE.SFX_WIN));
        Run(0.1f);
        Assert.True(_audio.IsPlaying(ESOUND_TYPE.SFX_WIN));

        _audio.Play(ESOUND_TYPE.SFX_APPLAUSE, false, false, 2f);
        Run(1f);
        // StopAll cancels a pending delayed play and removes every source from the manager.
        _audio.StopAll();
        Run(2f);
        Assert.False(_audio.IsPlaying(ESOUND_TYPE.SFX_APPLAUSE));
        Assert.Empty(_audio.gameObject.GetComponents<AudioSource>());
    }

    [Fact]
    public void CharacterSoundsPlayAndTiredAndScaredPlayOnce()
    {
        var sounds = Obj("Lana", null, typeof(AudioSource)).AddComponent<PlayCharacterAnimationSound>();
        var source = sounds.GetComponent<AudioSource>();
        AudioClip victory = new AudioClip(), tired = new AudioClip(), scared = new AudioClip(), wheel = new AudioClip();
        sounds.victorySound = victory; sounds.tiredSound = tired; sounds.scaredSound = scared; sounds.wheelSound = wheel;
        sounds.metalStairsSound = new[] { new AudioClip(), new AudioClip() };

        sounds.PlayWheelSound();
        Assert.Same(wheel, source.clip);
        Assert.True(source.isPlaying);
        sounds.PlayMetalStairsSound();
        Assert.Contains(source.clip, sounds.metalStairsSound);

        // Tired and scared each play only once until ResetStates, so their repeat calls after
        // victory leave the victory clip on the source.
        sounds.PlayTiredSound();
        Assert.Same(tired, source.clip);
        sounds.PlayScaredSound();
        Assert.Same(scared, source.clip);
        sounds.PlayVictorySound();
        sounds.PlayTiredSound();
        sounds.PlayScaredSound();
        Assert.Same(victory, source.clip);

        sounds.ResetStates();
        sounds.PlayTiredSound();
        Assert.Same(tired, source.clip);
        sounds.PlayScaredSound();
        Assert.Same(scared, source.clip);
    }
}
