using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class MapData : MonoBehaviour {
	
	public float maxWidth;
	
	public float zoomWidth;

	public float maxY;
	
	public string nodeData;
	
	public List<float> yCenter;
    public Material mapMaterial;
	void Awake () 
	{
	}
	
	public void buildOut() {
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
    /// <summary>
    /// 用作读取纹理图在Android和iOS端的方法
    /// </summary>
    public void ApplyMapTextureToMaterial()
    {
        // Reads a fixed file under persistentDataPath; if it is missing, ReadAllBytes logs an
        // error and returns null, and the material keeps its texture.
        string filePath = Application.persistentDataPath + "/MapTexture" + "/PNG" + ".png";
        var Bytes = ReadAllBytes(filePath);
        if (Bytes == null) return;
        Texture2D Tex2D;
        // The 1x1 size is only a placeholder, because LoadImage resizes the texture to the decoded
        // image; RGB24 means no alpha channel.
        Tex2D = new Texture2D(1, 1, TextureFormat.RGB24, false);
        Tex2D.LoadImage(Bytes);
        mapMaterial.mainTexture = Tex2D;
    }
    /// <summary>
    /// 读取纹理的方法
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public byte[] ReadAllBytes(string path)
    {
        // Returns null instead of throwing when the file is absent, so callers must handle null.
        if (File.Exists(path) == false)
        {
            Debug.LogError("File doesn't exist at path :" + path);
            return null;
        }
        FileStream file;
        byte[] result = null;
        // The stream and reader are closed after reading.
        file = new FileStream(path, FileMode.Open, FileAccess.Read);
        BinaryReader r = new BinaryReader(file);
        long numBytes = new FileInfo(path).Length;
        // The cast to int limits a single read to files under 2 GB.
        result = r.ReadBytes((int)numBytes);
        r.Close();
        file.Close();
        return result;
    }
}
