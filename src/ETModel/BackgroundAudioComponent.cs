/*
 * Plays ambient sound on its own GameObject in one of two modes. In loop mode it repeats a single
 * clip; otherwise it picks randomly between two clips and replays after each clip ends plus a
 * random pause. Playback is off after Start until StartPlay is called; FixedUpdate then
 * re-triggers StartPlay whenever the scheduled playTime passes, and StopPlay halts the schedule.
 */
using ETModel;
using UnityEngine;

using System;

namespace ETModel
{
	public class BackgroundAudioComponent : MonoBehaviour, IFixedUpdate
	{
		public string objectName = "BackgroundAudioSource";

		public AudioClip sunod;
		public AudioClip sunod2;

		public bool loop;

		/// <summary>
		/// Pause bounds in milliseconds passed to Random.Next, whose upper bound is exclusive; a
		/// begin above end makes Next throw.
		/// </summary>
		public int loopWaitTimeBegin;

		public int loopWaitTimeEnd;

		private GameObject audioGameObject;

		private AudioSource audioSource;

		private float playTime;
		
		private bool stop;
		
		/// <summary>
		/// Shared by all instances and reseeded by each Awake from the current millisecond.
		/// </summary>
		private static System.Random random;
	
		public void Awake()
		{
			BackgroundAudioComponent.random = new System.Random(System.DateTime.Now.Millisecond);
			this.audioGameObject = new GameObject(objectName);
			this.audioSource = this.audioGameObject.AddComponent<AudioSource>();
			this.audioSource.clip = null;
			this.audioSource.loop = false;
			this.audioSource.playOnAwake = false;
			this.playTime = 0f;
		}
		
		public void Start()
		{
			stop = true;
		}
		public void StartPlay()
		{
			this.stop = false;
			if (this.sunod == null)
			{
				return;
			}
			
			if (this.loop)
			{
				this.LoopPlay();
			}
			else
			{
				this.Play();
			}
		}
		
		public void StopPlay()
		{
			this.stop = true;
			// Only a looping clip is stopped; a one-shot already sounding plays to its end, but no
			// further one is scheduled.
			if (this.loop)
			{
				this.audioSource.Stop();
			}
		}

		public void SetVolume(float val)
		{
			this.audioSource.volume = val;
		}

		public void FixedUpdate()
		{
			if (this.stop || this.loop) 
			{
				return;
			}
			if (this.playTime < Time.time)
			{
				this.StartPlay();
			}
		}
		
		private void LoopPlay()
		{
			this.audioSource.clip = this.sunod;
			this.audioSource.loop = true;
			this.audioSource.Play();
		}
		
		private void Play()
		{
			if (this.sunod != null && this.sunod2 != null)
			{
				if(BackgroundAudioComponent.random.Next(0,2) == 1)
				{
					// The next play time is clip end plus the pause; for example, a 3 s clip at
					// Time.time 10 with a 500 ms pause gives 13.5.
					this.playTime = this.sunod.length + Time.time + BackgroundAudioComponent.random.Next(this.loopWaitTimeBegin, this.loopWaitTimeEnd) * 0.001f;
					this.audioSource.PlayOneShot(this.sunod);
				}else
				{
					this.playTime = this.sunod2.length + Time.time + BackgroundAudioComponent.random.Next(this.loopWaitTimeBegin, this.loopWaitTimeEnd) * 0.001f;
					this.audioSource.PlayOneShot(this.sunod2);
				}			
			}
			else if(this.sunod != null)
			{
				this.playTime = this.sunod.length + Time.time + BackgroundAudioComponent.random.Next(this.loopWaitTimeBegin, this.loopWaitTimeEnd) * 0.001f;
				this.audioSource.PlayOneShot(this.sunod);
			}
		}		
	}
}
