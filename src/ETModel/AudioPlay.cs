/*
 * Replays a clip on this object's AudioSource, adding one if missing. Time is counted only while
 * the clip is playing; once it passes waitTime seconds, the clip restarts from the beginning and
 * the count resets.
 */
using ETModel;
using UnityEngine;
using UnityEngine.Audio;
namespace ETModel
{
	public class AudioPlay : MonoBehaviour
	{
		public AudioClip clip;

		public float waitTime = 10f;
		private float curTime;

		private AudioSource audioSource;

		// Use this for initialization
		void Awake()
		{
			this.audioSource = this.GetComponent<AudioSource>();
			if (this.audioSource == null)
			{
				this.audioSource = this.gameObject.AddComponent<AudioSource>();
			}
			this.audioSource.clip = this.clip;
			this.audioSource.loop = false;
		}

		void Update()
		{
			if (!this.audioSource.isPlaying)
			{
				return;
			}
			this.curTime += Time.deltaTime;
			if (curTime > waitTime)
			{
				curTime = 0f;
				this.audioSource.Play();
			}
		}
	}
}
