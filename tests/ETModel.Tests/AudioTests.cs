/*
 * Tests the audio components through the TestEnv log, whose "[Audio]" lines name the source, the
 * call, the clip and a volume. Sounds builds a bundle of clips plus a prefab whose MonoReference
 * keys them by capitalised name, and Clip loads a single clip from its own bundle for fields that
 * take a clip directly. Coroutine calls are not awaited, so tests tick frames before reading the
 * log, and two tests count frames to show when a component plays again or stays silent.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace ETModel.Tests
{
    public class AudioTests
    {
        /// <summary>
        /// Keeps only the "[Audio]" lines, in log order, so assertions can compare whole play
        /// sequences.
        /// </summary>
        private static string[] Plays(TestEnv env) => env.Output.Split('\n').Where(l => l.StartsWith("[Audio]")).ToArray();

        // <name>.unity3d: the clips and a prefab <name> whose MonoReference keys each by its capitalised name.
        private static void Sounds(string name, params string[] clips)
        {
            // Each clip becomes an entry such as key "Hit", obj "hit"; a name already capitalised,
            // like "Theme", keeps key and obj equal.
            string data = string.Join(",", clips.Select(c => "{\"type\":\"AudioClip\",\"key\":\"" + char.ToUpper(c[0]) + c.Substring(1) + "\",\"obj\":\"" + c + "\"}"));
            TestEnv.Bundle(Path.Combine(Application.streamingAssetsPath, name + ".unity3d"), clips.Select(c => (c + ".wav", TestEnv.Wav(0.5f)))
                .Append((name + ".prefab", TestEnv.Text("{\"components\":[{\"type\":\"ETModel.MonoReference\",\"fields\":{\"data\":[" + data + "]}}]}"))).ToArray());
        }

        private static AudioClip Clip(string name, float seconds)
        {
            // Its own "<name>-clip" bundle, loaded with AssetBundle directly rather than through
            // AssetBundleComponent.
            string path = TestEnv.Bundle(Path.Combine(Application.streamingAssetsPath, name + "-clip.unity3d"), (name + ".wav", TestEnv.Wav(seconds)));
            return (AudioClip)AssetBundle.LoadFromFile(path).LoadAsset(name);
        }

        private static AudioComponent StartAudio()
        {
            Game.Scene.AddComponent<AssetBundleComponent>();
            Game.Scene.AddComponent<AudioComponent>();
            AudioComponent.Instance.SetBGVolume(1);
            AudioComponent.Instance.SetSGVolume(1);
            Sounds("sounds", "theme", "hit", "move");
            return AudioComponent.Instance;
        }

        [Fact]
        public void PlayBGAndPlaySGLoadTheBundleClampVolumesAndLogAMissingOne()
        {
            using (TestEnv env = new TestEnv())
            {
                AudioComponent audio = StartAudio();
                // 1.5 and -1 show up below as volumes 1 and 0, so both setters clamp to 0..1.
                audio.SetBGVolume(1.5f);
                audio.SetSGVolume(-1);
                // Passed as "Sounds" while the file is sounds.unity3d; the expected Play line
                // shows the bundle is still found.
                audio.PlayBG("Sounds", "theme").Coroutine();
                audio.PlaySG("Sounds", "hit").Coroutine();
                audio.PlayBG("missing", "theme").Coroutine();
                audio.PlaySG("missing", "hit").Coroutine();
                // Two frames let the unawaited loads finish before the log is read.
                TestEnv.Tick(2);

                Assert.Equal(new[] { "[Audio] AudioSource: Play theme 1", "[Audio] AudioSource: PlayOneShot hit 0" }, Plays(env));
                // A missing bundle is logged as an error naming both bundle and clip, and adds no
                // play line.
                Assert.Contains("[Error] Audio Loading Error abName:missing audioName:theme", env.Output);
                Assert.Contains("[Error] Audio Loading Error abName:missing audioName:hit", env.Output);
            }
        }

        [Fact]
        public void SceneReferencePlaysByKeyAndTheNextUnloadsItsBundle()
        {
            using (TestEnv env = new TestEnv())
            {
                AudioComponent audio = StartAudio();
                Sounds("other", "Theme");
                audio.LoadSceneAudioReference("sounds.unity3d", "sounds");
                audio.PlayBG("Theme");
                audio.PlaySG("Hit");
                // With a position the clip goes out through PlayClipAtPoint instead of the
                // AudioSource.
                audio.PlaySG("Hit", new Vector3(1, 2, 3));
                // Unknown keys add no line: six plays here yield the four expected entries.
                audio.PlayBG("Nope");
                audio.PlaySG("Nope", Vector3.zero);
                // Loading another reference unloads sounds.unity3d, as the KeyNotFoundException
                // below shows, and "Theme" now names the other bundle's clip, logged with a
                // capital T.
                audio.LoadSceneAudioReference("other.unity3d", "other");
                audio.PlayBG("Theme");

                Assert.Equal(new[]
                {
                    "[Audio] AudioSource: Play theme 1", "[Audio] AudioSource: PlayOneShot hit 1",
                    "[Audio] One shot audio: PlayClipAtPoint hit 1", "[Audio] AudioSource: Play Theme 1"
                }, Plays(env));
                Assert.Throws<KeyNotFoundException>(() => AssetBundleComponent.Instance.GetAsset("sounds.unity3d", "theme"));
            }
        }

        [Fact]
        public void SkillReferencePlaysScaledOneShotsByKey()
        {
            using (TestEnv env = new TestEnv())
            {
                AudioComponent audio = StartAudio();
                // Loaded as a coroutine, unlike the scene reference, so two frames are ticked
                // before PlaySkill.
                audio.LoadSkillAudioRefernce("sounds.unity3d", "sounds").Coroutine();
                TestEnv.Tick(2);
                // The second argument scales the one shot: 0.5 is logged as its volume, and "Nope"
                // plays nothing.
                audio.PlaySkill("Hit", 0.5f);
                audio.PlaySkill("Nope");

                Assert.Equal(new[] { "[Audio] AudioSource: PlayOneShot hit 0.5" }, Plays(env));
            }
        }

        [Fact]
        public void ZouLuSoundPlaysMoveForTheLocalRoleOrCallsTheHook()
        {
            using (TestEnv env = new TestEnv())
            {
                AudioComponent audio = StartAudio();
                audio.LoadSkillAudioRefernce("sounds.unity3d", "sounds").Coroutine();
                TestEnv.Tick(2);
                GameObject role = new GameObject("Role");
                ZouLuSoundEvent steps = role.AddComponent<ZouLuSoundEvent>();
                // Of the four messages only the third, with isLocalRole and isSoundOn both true
                // and no hook set, logs a play.
                role.SendMessage("ZouLuSound", null);
                steps.isLocalRole = true;
                steps.isSoundOn = false;
                role.SendMessage("ZouLuSound", null);
                steps.isSoundOn = true;
                role.SendMessage("ZouLuSound", null);
                int hooked = 0;
                ZouLuSoundEvent.PlayMoveFootstep = () => ++hooked;
                // With the hook set it is called instead, adding no play line.
                role.SendMessage("ZouLuSound", null);
                ZouLuSoundEvent.PlayMoveFootstep = null;

                Assert.Equal(new[] { "[Audio] AudioSource: PlayOneShot move 1" }, Plays(env));
                Assert.Equal(1, hooked);
                UnityEngine.Object.Destroy(role);
            }
        }

        [Fact]
        public void AudioPlayRestartsItsClipAfterWaitTime()
        {
            using (TestEnv env = new TestEnv())
            {
                GameObject go = new GameObject("Speaker");
                // Kept inactive while clip and waitTime are set, so activation already finds both.
                go.SetActive(false);
                AudioPlay play = go.AddComponent<AudioPlay>();
                play.clip = Clip("loop", 2);
                play.waitTime = 0.5f;
                go.SetActive(true);
                // Thirty frames without a line: the component does not start its source by itself.
                TestEnv.Tick(30);
                Assert.Empty(Plays(env));

                go.GetComponent<AudioSource>().Play();
                // The manual Play is the only line after 14 frames; the repeat appears within 3
                // more.
                TestEnv.Tick(14);
                Assert.Single(Plays(env));
                TestEnv.Tick(3);
                Assert.Equal(new[] { "[Audio] Speaker: Play loop 1", "[Audio] Speaker: Play loop 1" }, Plays(env));
                UnityEngine.Object.Destroy(go);
            }
        }

        [Fact]
        public void BackgroundAudioLoopsOrAlternatesBetweenStartPlayAndStopPlay()
        {
            using (TestEnv env = new TestEnv())
            {
                AudioClip a = Clip("a", 0.1f), b = Clip("b", 0.1f);
                GameObject go = new GameObject("Background");
                BackgroundAudioComponent music = go.AddComponent<BackgroundAudioComponent>();
                BackgroundAudioComponent birds = go.AddComponent<BackgroundAudioComponent>();
                music.sunod = birds.sunod = a;
                music.loop = true;
                birds.sunod2 = b;
                birds.loopWaitTimeBegin = 1000;
                birds.loopWaitTimeEnd = 2000;
                TestEnv.Tick(30);
                Assert.Empty(Plays(env));

                music.StartPlay();
                birds.StartPlay();
                TestEnv.Tick(30);
                // The pattern fixes the order: one Play of a, then one PlayOneShot of a or b.
                Assert.Matches("^\\[Audio] BackgroundAudioSource: Play a 1,\\[Audio] BackgroundAudioSource: PlayOneShot [ab] 1$", string.Join(",", Plays(env)));
                TestEnv.Tick(35);
                // Exactly one more line appears within 35 further frames.
                Assert.Equal(3, Plays(env).Length);

                birds.loopWaitTimeBegin = 0;
                birds.loopWaitTimeEnd = 1;
                // With the wait range cut to 0..1, 150 frames produce one-shots of both a and b.
                TestEnv.Tick(150);
                Assert.Contains("[Audio] BackgroundAudioSource: PlayOneShot a 1", Plays(env));
                Assert.Contains("[Audio] BackgroundAudioSource: PlayOneShot b 1", Plays(env));
                music.StopPlay();
                birds.StopPlay();
                // The last line after both stops is a Stop of a, and 30 more frames add nothing.
                Assert.Equal("[Audio] BackgroundAudioSource: Stop a 1", Plays(env).Last());
                int count = Plays(env).Length;
                TestEnv.Tick(30);
                Assert.Equal(count, Plays(env).Length);
                UnityEngine.Object.Destroy(go);
            }
        }

        [Fact]
        public void MonoAnimatorProxyForwardsAnimationEvents()
        {
            GameObject go = new GameObject("Hero");
            MonoAnimatorProxy proxy = go.AddComponent<MonoAnimatorProxy>();
            string seen = "";
            proxy.Event_Effect = () => seen += "E";
            proxy.AtkEvent_Effect = () => seen += "A";
            proxy.Event_Sound = () => seen += "S";
            // The message names Effect, AtkEffect and Sound reach Event_Effect, AtkEvent_Effect
            // and Event_Sound, in call order.
            go.SendMessage("Effect", null);
            go.SendMessage("AtkEffect", null);
            go.SendMessage("Sound", null);

            Assert.Equal("EAS", seen);
            UnityEngine.Object.Destroy(go);
        }
    }
}
