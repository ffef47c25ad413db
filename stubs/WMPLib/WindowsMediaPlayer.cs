// Stand-in for the Windows Media Player COM library (WMPLib): plays a WAV file through SoundPlayer.
using System.Media;

namespace WMPLib
{
    public class WindowsMediaPlayer
    {
        SoundPlayer player;

        /// <summary>
        /// Starts playing the WAV file at url and returns without waiting.
        /// </summary>
        public void openPlayer(string url)
        {
            close();
            player = new SoundPlayer(url);
            player.Play();
        }

        public void close()
        {
            if (player == null)
                return;
            player.Stop();
            player.Dispose();
            player = null;
        }
    }
}
