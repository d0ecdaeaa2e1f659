using UnityEngine;
using System.IO;

public class CharacterCustomization : MonoBehaviour {

	public Material characterCustomizationBGMaterial;

	void Awake () 
	{
	}

	/// <summary>
	/// 用作读取纹理图在Android和iOS端的方法
	/// </summary>
	public void ApplyMapTextureToMaterial(){
		// Same load as MapData, but from a JPG; a missing file leaves the material's texture.
		string filePath =  Application.persistentDataPath + "/CharacterCustomization" + "/Background" + ".jpg";
		var Bytes = ReadAllBytes(filePath);
		if (Bytes == null) return;
		Texture2D Tex2D;
		Tex2D = new Texture2D(1,1,TextureFormat.RGB24,false);
		Tex2D.LoadImage(Bytes);
		characterCustomizationBGMaterial.mainTexture = Tex2D;
	}
	/// <summary>
	/// 读取纹理的方法
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public byte[] ReadAllBytes(string path)
	{
		if (File.Exists (path) == false) 
		{
			Debug.LogError ("File doesn't exist at path :" + path);
			return null;
		}
		FileStream file;
		byte[] result = null;
		// The stream is closed after reading; the int cast limits reads to 2 GB.
		file = new FileStream(path, FileMode.Open, FileAccess.Read);
		BinaryReader r = new BinaryReader(file);
		long numBytes = new FileInfo(path).Length;
		result = r.ReadBytes((int)numBytes);
		r.Close();
		file.Close();
		return result;
	}
}
