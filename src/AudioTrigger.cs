/*
 * On enable, loads a clip from Resources at audiopath plus audioclip, wraps it in an AudioTrack
 * with the set type and volume, and registers it with the AudioMan instance. Start then plays that
 * track by name with the configured fade. Both steps are skipped when audioclip is empty.
 */
using UnityEngine;


	public class AudioTrigger : MonoBehaviour
    {
        public string audiopath="Global/Audio/Clips/";
        public string audioclip=string.Empty;
        public float fade = 0.0f;
        public TrackType type;
        public float volume = 0.5f;

        protected AudioMan audioman;
        protected AudioTrack audiotrack;
        protected string trackname;
        protected GameObject go;

		void OnEnable ()
		{
		    this.audioman = AudioMan.GetInstance();
            if (audioclip!=string.Empty)
            {
                // Start looks the track up by this name, so both methods must build it the same
                // way; prefixing the object name keeps two objects using one clip apart.
                trackname = this.gameObject.name + audioclip;
                Debug.Log("AUDIOTRIGGER LOAD?  => " + trackname + " : " + audioclip);
                this.audiotrack = new AudioTrack(trackname, (AudioClip)Resources.Load(audiopath + audioclip),type,volume);
                this.audioman.addTrack(this.audiotrack);
            }
		}

        // Use this for initialization
        void Start () 
		{
            if (audioclip != string.Empty)
            {
                this.audioman.play(trackname, this.fade);
            }
        }
		
        // Update is called once per frame
        void Update () {
		
		}
    }
