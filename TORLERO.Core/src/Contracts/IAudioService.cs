/*
 * Audio playback contract with a callback for when playback ends.
 */
using System;

namespace TORLERO.Core.Contracts;

public interface IAudioService
{
    void Play(string audioFile);
    void Play();
    void Pause();

    Action OnFinishedPlaying { get; set; }
}
