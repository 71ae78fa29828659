/*
 * Kinds of referenced Unity objects, backed by byte so each value takes a single byte.
 */
using System;

namespace ETModel
{
    public enum MonoReferenceType:byte
    {
        GameObject,

        Image,

        Text,

        Button,

        Toggle,

        InputField,

        Sprite,

        TextAsset,

        AudioClip,

        SpriteAtlas,

        RenderTexture,
    }
}
