/*
 * SDK selector with explicit values from NONE = 0 to Other_5 = 13, so stored numbers stay the same
 * if members are reordered.
 */
namespace ETModel
{
    public enum E_SDK
    {
        NONE = 0,

        HAO_YI_SDK = 1,

        TIKTOK_SDK = 2,

        XY_SDK = 3,

        SHOU_Q = 4,

        ZHIFUBAO_WECHAT = 5,

        LiZi = 6,

        TapTap = 7,

        Other = 8,

        HaXi = 9,

        Other_2 = 10,

        Other_3 = 11,

        Other_4 = 12,

        Other_5 = 13,
    }
}
