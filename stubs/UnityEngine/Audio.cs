// Stand-in for the Unity engine (UnityEngine): audio clips and sources. Nothing is played: a source keeps its play state and clip time.
namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        // A blank clip (one the repo doesn't hold) lasts no time.
        public float length { get; internal set; }
    }

    public partial class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        // Playing from Play until Stop, or until a non-looping clip's length has passed.
        public bool isPlaying => playing && (loop || (clip != null && Time.time - startedAt < clip.length));
        public void Play() { playing = true; startedAt = Time.time; }
        public void Stop() { playing = false; }
    }
}
