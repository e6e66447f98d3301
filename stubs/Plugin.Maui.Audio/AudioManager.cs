// Stand-in for the Plugin.Maui.Audio package (not served here): only the members MyDay calls.
// No audio device can be had here: a player reads the stream it is given to the end and plays nothing.
namespace Plugin.Maui.Audio;

public interface IAudioManager
{
    AsyncAudioPlayer CreateAsyncPlayer(Stream audioStream);
}

public sealed class AudioManager : IAudioManager
{
    AudioManager()
    {
    }

    public static IAudioManager Current { get; } = new AudioManager();

    public AsyncAudioPlayer CreateAsyncPlayer(Stream audioStream) => new(audioStream);
}

public sealed class AsyncAudioPlayer : IDisposable
{
    readonly Stream audioStream;

    internal AsyncAudioPlayer(Stream audioStream) => this.audioStream = audioStream;

    public Task PlayAsync(CancellationToken cancellationToken) => audioStream.CopyToAsync(Stream.Null, cancellationToken);

    // No native player is held here to release.
    public void Dispose()
    {
    }
}
