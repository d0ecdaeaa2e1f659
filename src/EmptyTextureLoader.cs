/*
 * Lets a Spine atlas load without real textures: each page gets the constructor's fixed size, and
 * unloading does nothing.
 */
using Spine;

public class EmptyTextureLoader: TextureLoader {
	private int width;
	private int height;

	public EmptyTextureLoader(int width, int height) {
		this.width = width;
		this.height = height;
	}

	public void Load(AtlasPage page, string path) {
		page.width = width;
		page.height = height;
	}

	public void Unload(object texture) {
	}

}
