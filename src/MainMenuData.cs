/*
 * Loads a saved background image from the app's persistent data folder and shows it on bg. The
 * current sprite is left in place when the file is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

// MainMenu BG dATA
public class MainMenuData : MonoBehaviour
{
    public Image bg;

    void Awake()
    {
    }

    public void ApplyMapTextureToMaterial()
    {
        string filePath = Application.persistentDataPath + "/MainMenuBG/BG.png";
        var bytes = ReadAllBytes(filePath);
        if (bytes == null)
            return;
        // The 1x1 size is only a starting size; LoadImage resizes the texture to the decoded
        // image.
        Texture2D tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
        tex.LoadImage(bytes);
        bg.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
    }

    public byte[] ReadAllBytes(string path)
    {
        if (!File.Exists(path))
        {
            Debug.LogError("File doesn't exist at path :" + path);
            return null;
        }

        byte[] bytes = null;

        using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            BinaryReader br = new BinaryReader(fs);

            // The whole file is read in one call using its length cast to int.
            long numBytes = new FileInfo(path).Length;
            bytes = br.ReadBytes((int)numBytes);
        }
        return bytes;
    }
}
