// Stand-in for UnityEngine.AudioSource (Unity engine API): no sound; keeps clip, volume, loop and a play
// position that advances with Time.unscaledTime while playing.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool _playing;
        private bool _paused;
        // Position in seconds at _anchorTime.
        private float _position;
        private float _anchorTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        private float ClipLength => clip != null ? clip.length : 0f;

        /// <summary>
        /// True from Play until Stop or Pause, or, for a clip that does not loop, until its length has
        /// played.
        /// </summary>
        public bool isPlaying
        {
            get
            {
                UpdateEnd();
                return _playing && !_paused;
            }
        }

        /// <summary>Play position in seconds.</summary>
        public float time
        {
            get
            {
                UpdateEnd();
                if (!_playing || _paused)
                {
                    return _position;
                }
                float pos = _position + (Time.unscaledTime - _anchorTime);
                float length = ClipLength;
                if (loop)
                {
                    return length > 0f ? pos % length : 0f;
                }
                return pos;
            }
            set
            {
                _position = value;
                _anchorTime = Time.unscaledTime;
            }
        }

        /// <summary>Starts from the beginning, or from a time set while stopped; does nothing without a clip.</summary>
        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            if (_playing)
            {
                _position = 0f;
            }
            _playing = true;
            _paused = false;
            _anchorTime = Time.unscaledTime;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _position = 0f;
        }

        public void Pause()
        {
            if (_playing && !_paused)
            {
                _position = time;
                _paused = true;
            }
        }

        public void UnPause()
        {
            if (_playing && _paused)
            {
                _paused = false;
                _anchorTime = Time.unscaledTime;
            }
        }

        /// <summary>A non-looping clip that has played to its end stops and goes back to 0.</summary>
        private void UpdateEnd()
        {
            if (_playing && !_paused && !loop &&
                _position + (Time.unscaledTime - _anchorTime) >= ClipLength)
            {
                _playing = false;
                _position = 0f;
            }
        }
    }
}
