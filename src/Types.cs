namespace TS4SoundTool
{
    /// <summary>
    /// The kind of an audio configuration. An AudioNameMap stores it as the id of its "AudioType"
    /// entry (0 to 8), so the order must stay as it is.
    /// </summary>
    public enum AudioType
    {
        SoundEvent,
        MusicStation,
        MusicModal,
        MusicInstrument,
        AudioBumper,
        AudioSting,
        AudioSFX,
        Ambience,
        UISound
    }

    public enum SoundFormat
    {
        snr,
        sns,
        mp3,
        wav
    }

    public enum EALayer3Action
    {
        Encode,
        Decode
    }

    /// <summary>
    /// One temp file slot. sInstance is empty while the slot is free; Reserved keeps the sample's
    /// header flags.
    /// </summary>
    public class TempAUD
    {
        public string sInstance;
        public string tempFileName;
        public ulong Instance;
        public uint Reserved;
    }

    /// <summary>
    /// Field codes of an MPEG audio frame header.
    /// </summary>
    public class MPEG
    {
        public enum Version
        {
            MPEG25 = 0,
            MPEG2 = 2,
            MPEG1 = 3
        }

        public enum Mode
        {
            Stereo = 0,
            JointStereo = 1,
            DualChannel = 2,
            Mono = 3
        }
    }
}
