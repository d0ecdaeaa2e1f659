/*
 * Assigns a UI Image the sprite at index imageID in Main.images when the scene starts. The Image
 * component is fetched first because the spriteImage setter writes to it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class HDSD_UIImageResHandler : MonoBehaviour
{
    public int imageID;
    public UnityEngine.UI.Image uiImage;
    [SerializeField]
    private Sprite _spriteImage;
    public Sprite spriteImage
    {
        get
        {
            return _spriteImage;
        }
        set
        {
            _spriteImage = value;
            uiImage.sprite = _spriteImage;
        }
    }
    // Use this for initialization
    void Start()
    {
        uiImage = GetComponent<Image>();
        // An error is logged, and the image left as it is, when the array is null or imageID is
        // not below its length.
        if (Main.images != null && imageID < Main.images.Length)
        {
            spriteImage = Main.images[imageID];
        }
        else Debug.LogError("Sprite ID missing ERROR");
    }
}
