// Stand-in for SimpleSpritePacker's SPSpriteInfo: the type of SPAction.spriteInfo; nothing reads its members.
using System;

namespace SimpleSpritePacker
{
    [Serializable]
    public class SPSpriteInfo
    {
    }
}
