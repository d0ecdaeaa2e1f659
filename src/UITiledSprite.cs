/*
 * Sliced sprite that reports its type as Tiled, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite
{
    override public Type type { get { return Type.Tiled; } }
}
