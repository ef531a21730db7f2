// Stand-in for the MediaManager (Plugin.MediaManager) audio player (not served here): a state
// machine that raises StateChanged on each state change and plays no sound. FinishCurrent() ends
// the current item as the device would at its end, raising MediaItemFinished.
using System;
using System.Threading.Tasks;
using MediaManager.Library;
using MediaManager.Media;
using MediaManager.Playback;
using MediaManager.Player;

namespace MediaManager
{
    public static class CrossMediaManager
    {
        public static MediaManagerImplementation Current { get; } = new MediaManagerImplementation();
    }

    public class MediaManagerImplementation
    {
        private IMediaItem current;

        public MediaManagerImplementation()
        {
            MediaPlayer = new MediaPlayer(this);
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public event EventHandler<MediaItemEventArgs> MediaItemFinished;

        public MediaPlayerState State { get; private set; } = MediaPlayerState.Stopped;

        public MediaPlayer MediaPlayer { get; }

        public MediaExtractor Extractor { get; } = new MediaExtractor();

        public Task<IMediaItem> Play(IMediaItem mediaItem)
        {
            current = mediaItem;
            SetState(MediaPlayerState.Playing);
            return Task.FromResult(mediaItem);
        }

        public Task Pause()
        {
            if (State == MediaPlayerState.Playing)
            {
                SetState(MediaPlayerState.Paused);
            }
            return Task.CompletedTask;
        }

        public Task Stop()
        {
            SetState(MediaPlayerState.Stopped);
            return Task.CompletedTask;
        }

        public void FinishCurrent()
        {
            if (current != null)
            {
                MediaItemFinished?.Invoke(this, new MediaItemEventArgs(current));
            }
        }

        internal void SetState(MediaPlayerState state)
        {
            if (State != state)
            {
                State = state;
                StateChanged?.Invoke(this, new StateChangedEventArgs(state));
            }
        }
    }
}

namespace MediaManager.Player
{
    /// <summary>
    /// The plug-in's MediaPlayerState also has Loading, Buffering and Failed; this stub has only
    /// these three, so Play goes straight to Playing.
    /// </summary>
    public enum MediaPlayerState
    {
        Stopped,
        Playing,
        Paused
    }

    public class MediaPlayer
    {
        private readonly MediaManagerImplementation manager;

        internal MediaPlayer(MediaManagerImplementation manager)
        {
            this.manager = manager;
        }

        public Task Play()
        {
            manager.SetState(MediaPlayerState.Playing);
            return Task.CompletedTask;
        }
    }
}

namespace MediaManager.Playback
{
    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(MediaPlayerState state)
        {
            State = state;
        }

        public MediaPlayerState State { get; }
    }
}

namespace MediaManager.Library
{
    public interface IMediaItem
    {
        string MediaUri { get; set; }
        string Title { get; set; }
    }

    public class MediaItem : IMediaItem
    {
        public string MediaUri { get; set; }
        public string Title { get; set; }
    }
}

namespace MediaManager.Media
{
    public class MediaItemEventArgs : EventArgs
    {
        public MediaItemEventArgs(IMediaItem mediaItem)
        {
            MediaItem = mediaItem;
        }

        public IMediaItem MediaItem { get; }
    }

    public class MediaExtractor
    {
        public Task<IMediaItem> CreateMediaItem(string url)
        {
            // Only MediaUri is set, so Title stays null; the plug-in's extractor also reads the
            // item's metadata.
            return Task.FromResult<IMediaItem>(new MediaItem { MediaUri = url });
        }
    }
}
