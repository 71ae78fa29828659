/*
 * Plays game audio through one shared object that survives scene loads and holds two AudioSources:
 * a looping one for background music and a non-looping one for one-shot effects. Awake builds them
 * on the first instance and publishes that instance as Instance. The name-based play methods
 * search two prefab references loaded from asset bundles: skill sounds are loaded once, and scene
 * sounds are replaced per scene. The async overloads instead take clips straight from a bundle. A
 * reference must be loaded before its play methods can sound anything.
 */
using ETModel;
using UnityEngine;
using UnityEngine.Audio;
namespace ETModel
{
	/// <summary>
	/// 音频组件，用于播放所有音频
	/// </summary>
	public class AudioComponent : Component, IAwake
	{
		/// <summary>
		/// The _audio game object
		/// </summary>
		private GameObject _AudioGameObject;
		/// <summary>
		/// bg的AudioSource组件
		/// </summary>
		private AudioSource _BgAudioSource;
		/// <summary>
		/// sg的AudioSource组件
		/// </summary>
		private AudioSource _SgAudioSource;

		/// <summary>
		/// Scene clip lookup; each LoadSceneAudioReference call replaces it and unloads its bundle.
		/// </summary>
		private MonoReference sceneAudioReference;
		/// <summary>
		/// Skill clip lookup; LoadSkillAudioRefernce sets it once and this class never replaces it.
		/// </summary>
		private MonoReference skillAudioReference;

		/// <summary>
		/// 单例
		/// </summary>
		/// <value></value>
		public static AudioComponent Instance { get; private set; }
		
		public AudioSource BackgroundAudioSource => _BgAudioSource;
		public AudioSource SingleAudioSource => _SgAudioSource;

		public void Awake()
		{
			// Only the first instance builds the audio object; a later one leaves Instance on the
			// first and creates nothing.
			if (Instance == null)
			{
				Instance = this;

				_AudioGameObject = new GameObject("AudioSource");
				// Kept across scene loads so music and effects continue after a scene change.
				GameObject.DontDestroyOnLoad(this._AudioGameObject);
				_BgAudioSource = _AudioGameObject.AddComponent<AudioSource>();
				_BgAudioSource.loop = true;
				_BgAudioSource.clip = null;
				_BgAudioSource.playOnAwake = false;

				_SgAudioSource = _AudioGameObject.AddComponent<AudioSource>();
				_SgAudioSource.loop = false;
				_SgAudioSource.clip = null;
				_SgAudioSource.playOnAwake = false;
			}
		}

		/// <summary>
		/// Runs the load only while no skill reference exists, so a second call with other names
		/// does nothing.
		/// </summary>
		public async ETVoid LoadSkillAudioRefernce(string assetbundleName, string assetName)
		{
			if (this.skillAudioReference == null)
			{
				await AssetBundleComponent.Instance.LoadBundleAsync(assetbundleName);
				GameObject preb = AssetBundleComponent.Instance.GetAsset(assetbundleName, assetName) as GameObject;
				skillAudioReference = UnityEngineExtend.GetMonoReference(preb);
			}
		}

		public void LoadSceneAudioReference(string assetbundleName, string assetName)
		{
			if (sceneAudioReference != null)
			{
				// The old bundle name is rebuilt from the previous prefab's GameObject name with
				// ToABExtension, and that bundle is unloaded with its loaded objects before the
				// new one loads.
				AssetBundleComponent.Instance.UnloadBundle(AssetBundleHelper.ToABExtension(sceneAudioReference.gameObject.name), true);
				this.sceneAudioReference = null;
			}
			// Synchronous load, unlike the skill loader, so clips can be looked up as soon as this
			// returns.
			AssetBundleComponent.Instance.LoadBundle(assetbundleName);
			GameObject preb = AssetBundleComponent.Instance.GetAsset(assetbundleName, assetName) as GameObject;
			sceneAudioReference = UnityEngineExtend.GetMonoReference(preb);
		}
		
		/// <summary>
		/// 设置BG的音量大小
		/// </summary>
		/// <param name="volume">Volume.</param>
		public void SetBGVolume(float volume)
		{
			// Keeps volume in 0 to 1; for example, 1.5 becomes 1 and -0.2 becomes 0.
			volume = Mathf.Clamp01(volume);
			
			_BgAudioSource.volume = volume;
		}

		/// <summary>
		/// 设置SG的音量大小
		/// </summary>
		/// <param name="volume">Volume.</param>
		public void SetSGVolume(float volume)
		{
			volume = Mathf.Clamp01(volume);
			_SgAudioSource.volume = volume;
		}

		public void PlaySkill(string clipName, float volumeScale = 1f)
		{
			if (this.skillAudioReference == null)
			{
				return;
			}
			var clip = skillAudioReference.GetAudioClip(clipName);
			if (clip == null)
			{
				return;
			}
			// Pitch is reset to 1 before each one-shot because one-shots play at the source's
			// current pitch; volumeScale multiplies the source volume.
			_SgAudioSource.pitch = 1;
			_SgAudioSource.PlayOneShot(clip, volumeScale);
		}

		/// <summary>
		/// 播放场景音效
		/// </summary>
		public void PlaySG(string clipName)
		{
			if (sceneAudioReference == null)
			{
				return;
			}

			var clip = this.sceneAudioReference.GetAudioClip(clipName);

			if (clip != null)
			{
				_SgAudioSource.pitch = 1;
				_SgAudioSource.PlayOneShot(clip, 1f);
			}
		}

		public void PlaySG(string clipName, Vector3 point)
		{
			if (sceneAudioReference == null)
			{
				return;
			}

			var clip = this.sceneAudioReference.GetAudioClip(clipName);

			if (clip != null)
			{
				_SgAudioSource.pitch = 1;
				// Played through Unity's static PlayClipAtPoint at the world position rather than
				// through the single-sound source, so its volume does not follow SetSGVolume.
				AudioSource.PlayClipAtPoint(clip, point);
			}
		}

		public void PlayBG(string clipName)
		{
			if (sceneAudioReference == null)
			{
				return;
			}
			var clip = this.sceneAudioReference.GetAudioClip(clipName);
			if (clip != null)
			{
				// Swapping the clip and calling Play restarts the looping music from the clip's
				// start, even if the same clip was already playing.
				_BgAudioSource.clip = clip;
				_BgAudioSource.Play();
			}
		}

		/// <summary>
		/// 播放场景音效
		/// </summary>
		public async ETVoid PlaySG(string abName, string audioName)
		{
			try
			{
				// abName is passed without the bundle extension; ToABExtension adds it for both
				// the load and the asset lookup, and neither prefab reference is used.
				await AssetBundleComponent.Instance.LoadBundleAsync(AssetBundleHelper.ToABExtension(abName));

				var clip = AssetBundleComponent.Instance.GetAsset(AssetBundleHelper.ToABExtension(abName), audioName) as AudioClip;
				if (clip != null)
				{
					_SgAudioSource.pitch = 1;
					_SgAudioSource.PlayOneShot(clip, 1f);
				}
			}
			catch (System.Exception)
			{
				// Any load or lookup failure is logged with both names and swallowed, so the
				// caller never sees the exception.
				Log.Error("Audio Loading Error abName:" + abName + " audioName:" + audioName);
				return;
			}
		}

		/// <summary>
		/// 播放背景音乐
		/// </summary>
		public async ETVoid PlayBG(string abName, string audioName)
		{
			try
			{
				await AssetBundleComponent.Instance.LoadBundleAsync(AssetBundleHelper.ToABExtension(abName));

				var clip = AssetBundleComponent.Instance.GetAsset(AssetBundleHelper.ToABExtension(abName), audioName) as AudioClip;
				if (clip != null)
				{
					_BgAudioSource.clip = clip;
					_BgAudioSource.Play();
				}
			}
			catch (System.Exception)
			{
				Log.Error("Audio Loading Error abName:" + abName + " audioName:" + audioName);
				return;
			}
		}
	}
}
