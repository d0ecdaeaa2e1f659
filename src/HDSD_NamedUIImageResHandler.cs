/*
 * Sets a UI Image's sprite at startup by picking, from Main.Atlas, the first sprite whose name
 * equals spriteName. It leaves the image unchanged when there is no atlas or no match.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

[RequireComponent(typeof(Image))]
class HDSD_NamedUIImageResHandler : MonoBehaviour
{
    public string spriteName;
    public UnityEngine.UI.Image uiImage;
    [SerializeField]
    private Sprite _spriteImage;
    public Sprite spriteImage
    {
        get
        {
            return _spriteImage;
        }
        // The setter pushes the sprite straight to uiImage, so uiImage must be assigned before it
        // is used; Start assigns it first.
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
        if (Main.Atlas == null) return;

        Sprite value = Main.Atlas.Where(p => { return p.name == spriteName; }).FirstOrDefault();

        if (value == null) return;
        spriteImage =   value;
    }
}
