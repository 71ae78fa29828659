using System;

namespace ETModel
{
    public enum MonoReferenceType:byte
    {
        Object,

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
