/*
 * Unity component that holds a serialized list of keyed asset references, each tagged with a
 * category, and serves typed lookups over them. After Unity deserializes the list,
 * OnAfterDeserialize rebuilds a two-level dictionary from category to key to object. Every getter
 * reads only that dictionary, so entries added to the list at runtime stay invisible until the
 * next deserialization. Getters log an error and return null when the category or key is missing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ETModel
{
    public class MonoReference : MonoBehaviour, ISerializationCallbackReceiver
    {
        /// <summary>
        /// This list is the serialized form; dict is rebuilt from it and is not itself serialized
        /// by Unity.
        /// </summary>
        public List<MonoReferenceData> data = new List<MonoReferenceData>();
        private readonly Dictionary<MonoReferenceType, Dictionary<string, Object>> dict = new Dictionary<MonoReferenceType, Dictionary<string, Object>>();

        /// <summary>
        /// Nothing to write back, because the list is edited directly and dict is only a lookup
        /// built from it.
        /// </summary>
        public void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// When the key exists but holds an object of another type, the as cast yields null with no
        /// error logged; the other typed getters behave the same way.
        /// </summary>
        public GameObject GetGameObject(string key)
        {
            if (dict.TryGetValue(MonoReferenceType.GameObject, out Dictionary<string, Object> bdict))
                if (bdict.TryGetValue(key, out Object obj))
                    return obj as GameObject;

            Log.Error("Resource Not Assigned gameobject:" + gameObject.name + "  key:" + key);
            return null;
        }

        public Image GetImage(string key)
        {
            if (dict.TryGetValue(MonoReferenceType.Image, out Dictionary<string, Object> bdict))
                if (bdict.TryGetValue(key, out Object obj))
                    return obj as Image;

            Log.Error("Resource Not Assigned gameobject:" + gameObject.name + "  key:" + key);
            return null;
        }

        public Text GetText(string key)
        {
            if (dict.TryGetValue(MonoReferenceType.Text, out Dictionary<string, Object> bdict))
                if (bdict.TryGetValue(key, out Object obj))
                    return obj as Text;

            Log.Error("Resource Not Assigned gameobject:" + gameObject.name + "  key:" + key);
            return null;
        }

        public Button GetButton(string key)
        {
            if (dict.TryGetValue(MonoReferenceType.Button, out Dictionary<string, Object> bdict))
                if (bdict.TryGetValue(key, out Object obj))
                    return obj as Button;

            Log.Error("Resource Not Assigned gameobject:" + gameObject.name + "  key:" + key);
            return null;
        }

        public Toggle GetToggle(string key)
        {
            if (dict.TryGetValue(MonoReferenceType.Toggle, out Dictionary<string, Object> bdict))
                if (bdict.TryGetValue(key, out Object obj))
                    return obj as Toggle;

            Log.Error("Resource Not Assigned gameobject:" + gameObject.name + "  key:" + key);
            return null;
        }

        public InputField GetInputField(string key)
        {
            if (dict.TryGetValue(MonoReferenceType.InputField, out Dictionary<string, Object> bdict))
                if (bdict.TryGetValue(key, out Object obj))
                    return obj as InputField;

            Log.Error("Resource Not Assigned gameobject:" + gameObject.name + "  key:" + key);
            return null;
        }

        public Sprite GetSprite(string key)
        {
            if (dict.TryGetValue(MonoReferenceType.Sprite, out Dictionary<string, Object> bdict))
                if (bdict.TryGetValue(key, out Object obj))
                    return obj as Sprite;

            Log.Error("Resource Not Assigned gameobject:" + gameObject.name + "  key:" + key);
            return null;
        }

        public TextAsset GetTextAsset(string key)
        {
            if (dict.TryGetValue(MonoReferenceType.TextAsset, out Dictionary<string, Object> bdict))
                if (bdict.TryGetValue(key, out Object obj))
                    return obj as TextAsset;

            Log.Error("Resource Not Assigned gameobject:" + gameObject.name + "  key:" + key);
            return null;
        }

        /// <summary>
        /// Unlike the other getters, a missing audio clip returns null without logging an error.
        /// </summary>
        public AudioClip GetAudioClip(string key)
        {
            if (dict.TryGetValue(MonoReferenceType.AudioClip, out Dictionary<string, Object> bdict))
                if (bdict.TryGetValue(key, out Object obj))
                    return obj as AudioClip;

            return null;
        }

        public SpriteAtlas GetSpriteAtlas(string key)
        {
            if (dict.TryGetValue(MonoReferenceType.SpriteAtlas, out Dictionary<string, Object> bdict))
                if (bdict.TryGetValue(key, out Object obj))
                    return obj as SpriteAtlas;

            Log.Error("Resource Not Assigned gameobject:" + gameObject.name + "  key:" + key);
            return null;
        }
        
        public RenderTexture GetRenderTexture(string key)
        {
            if (dict.TryGetValue(MonoReferenceType.RenderTexture, out Dictionary<string, Object> bdict))
                if (bdict.TryGetValue(key, out Object obj))
                    return obj as RenderTexture;

            Log.Error("Resource Not Assigned gameobject:" + gameObject.name + "  key:" + key);
            return null;
        }

        /// <summary>
        /// Returns a new array of the category's objects, or null with an error when no entry of
        /// that category was deserialized; an existing category always holds at least one entry.
        /// </summary>
        public Object[] GetAssets(MonoReferenceType monoType)
        {
            if (dict.TryGetValue(monoType, out Dictionary<string, Object> d_))
                return d_.Values.ToArray();

            Log.Error($"Resource Not Assigned gameobject:{gameObject.name}  type:{monoType}");
            return null;
        }

        /// <summary>
        /// Same lookup as GetAssets, but keeps each key paired with its object.
        /// </summary>
        public KeyValuePair<string, Object>[] GetKVAssets(MonoReferenceType monoType)
        {
            if (dict.TryGetValue(monoType, out Dictionary<string, Object> d_))
                return d_.ToArray();

            Log.Error($"Resource Not Assigned gameobject:{gameObject.name}  type:{monoType}");
            return null;
        }

        /// <summary>
        /// Only the GameObject category is searched, whatever T is: GetAsset&lt;Image&gt;(key)
        /// finds nothing for an entry stored under Image, and for a GameObject entry the cast to
        /// Image yields null.
        /// </summary>
        public T GetAsset<T>(string key) where T : class
        {
            if (dict.TryGetValue(MonoReferenceType.GameObject, out Dictionary<string, Object> bdict))
                if (bdict.TryGetValue(key, out Object obj))
                    return obj as T;

            Log.Error("Resource Not Assigned gameobject:" + gameObject.name + "  key:" + key);
            return default(T);
        }

        public void OnAfterDeserialize()
        {
            // Clearing first keeps keys from an earlier pass from tripping the duplicate check
            // when Unity deserializes again.
            dict.Clear();
            foreach (MonoReferenceData item in data)
            {
                // A category is created together with its first entry, so no category maps to an
                // empty dictionary.
                if (!dict.ContainsKey(item.type)) dict.Add(item.type, new Dictionary<string, Object>());
                dict.TryGetValue(item.type, out Dictionary<string, Object> d_);
                // Keys are unique only within a category, so the same key may appear under Image
                // and under Text. A repeat within one category keeps the first object and logs the
                // key, and a null key throws from ContainsKey.
                if (!d_.ContainsKey(item.key))
                    d_.Add(item.key, item.obj);
                else
                    Log.Error("MonoReference Duplicate Resource : " + item.key);
            }
        }
    }
}
