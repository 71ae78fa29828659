// Stand-in for UnityEngine's AudioClip and AudioSource (the Unity engine cannot run here): nothing is heard;
// each play is written to standard output as "[Audio] <object>: <what> <clip> <volume>".
using System;
using System.Buffers.Binary;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        // Seconds.
        public float length { get; }

        // The length is the size of the "data" chunk over the byte rate of the "fmt " chunk.
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            long dataSize = 0;
            int byteRate = 0;
            if (wav.Length >= 12 && Encoding.ASCII.GetString(wav, 0, 4) == "RIFF" && Encoding.ASCII.GetString(wav, 8, 4) == "WAVE")
            {
                int position = 12;
                while (position + 8 <= wav.Length)
                {
                    string id = Encoding.ASCII.GetString(wav, position, 4);
                    uint size = BinaryPrimitives.ReadUInt32LittleEndian(wav.AsSpan(position + 4));
                    if (id == "fmt " && position + 20 <= wav.Length)
                    {
                        byteRate = BinaryPrimitives.ReadInt32LittleEndian(wav.AsSpan(position + 16));
                    }
                    else if (id == "data")
                    {
                        dataSize = size;
                    }
                    long next = position + 8L + size + (size & 1);
                    if (next > wav.Length)
                    {
                        break;
                    }
                    position = (int)next;
                }
            }
            return new AudioClip(name, byteRate > 0 ? (float)((double)dataSize / byteRate) : 0f);
        }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip playing;
        private float startTime;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        /// <summary>
        /// Unity starts the clip when the source awakes and this is set; nothing in this class
        /// reads it.
        /// </summary>
        public bool playOnAwake { get; set; } = true;

        // From Play until the clip's length has passed; for ever while looping.
        public bool isPlaying
        {
            // Pitch is ignored here, so a clip counts as playing for its plain length, whereas in
            // Unity a pitch above 1 ends it sooner.
            get { return playing != null && (loop || Time.time < startTime + playing.length); }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            playing = clip;
            startTime = Time.time;
            Report(gameObject.name, "Play", clip, volume);
        }

        public void Stop()
        {
            if (playing != null)
            {
                Report(gameObject.name, "Stop", playing, volume);
                playing = null;
            }
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null)
            {
                Report(gameObject.name, "PlayOneShot", clip, volume * volumeScale);
            }
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            if (clip != null)
            {
                // No object is made here; Unity creates a game object named "One shot audio" that
                // plays the clip and is destroyed when the clip ends.
                Report("One shot audio", "PlayClipAtPoint", clip, 1f);
            }
        }

        private static void Report(string owner, string what, AudioClip clip, float volume)
        {
            Console.Out.WriteLine("[Audio] " + owner + ": " + what + " " + clip.name + " " + volume.ToString(CultureInfo.InvariantCulture));
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
