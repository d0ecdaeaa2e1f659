/*
 * Builds composite textures by placing textured quads in front of an offscreen orthographic camera
 * and rendering them once. AddTask queues tasks on an instance. FinalizeJob turns each overlay
 * into a quad at its region's pixel rectangle, lets a following recolor swap that quad to an HSV
 * material, and then renders into the destination. The camera rig and the quad and material pools
 * are static, shared by all instances until CleanUp.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextureCompositor {

	public enum Region { Body, Head, Face, Eyes, Mouth, Weapon, Back, Full }
	public static Dictionary<Region, Rectangle> dstRegions;
	public static Material Mat_Compositor;
	public static Material Mat_HSBShift;
	static List<GameObject> 	OCQuads = new List<GameObject>();
	static List<Material> 		OCMatsBlend = new List<Material>();
	static List<Material> 		OCMatsBlit 	= new List<Material>();
	static List<Material> 		OCMatsHSV = new List<Material>();
	
	static Camera cam;
	static GameObject compositor = null;

	Rectangle size;

	static TextureCompositor()
	{
		Mat_Compositor = (Material)GameObject.Instantiate(Resources.Load("Global/Materials/m_CompositorMulti"));
		Mat_HSBShift = (Material)GameObject.Instantiate(Resources.Load("Global/Materials/m_HSBShift"));

		dstRegions = new Dictionary<Region, Rectangle>();
		// Regions are pixel rectangles in a 1024x1024 layout with y counted from the top;
		// FinalizeJob flips y when it places the quads.
		dstRegions[TextureCompositor.Region.Body]	= new Rectangle(0, 	0, 		512, 512);
		dstRegions[TextureCompositor.Region.Head]	= new Rectangle(768, 0, 		256, 256);
		dstRegions[TextureCompositor.Region.Face]	= new Rectangle(878, 256, 	146, 144);
		dstRegions[TextureCompositor.Region.Eyes]	= new Rectangle(512, 0, 		142, 82);
		dstRegions[TextureCompositor.Region.Mouth]	= new Rectangle(654, 0, 		114, 82);
		dstRegions[TextureCompositor.Region.Weapon]	= new Rectangle(0, 	512, 	256, 512);
		dstRegions[TextureCompositor.Region.Back]	= new Rectangle(256,512,		341,341);
		dstRegions[TextureCompositor.Region.Full]	= new Rectangle(0,0,			1024,1024);
	}

	public TextureCompositor(Rectangle rect)
	{
		this.size = rect;
	}

	/// <summary>
	/// Jobs persist after FinalizeJob, so calling it again renders all of them again.
	/// </summary>
	List<CompositorTask> jobs = new List<CompositorTask>();
	public void AddTask(CompositorTask task)
	{
		jobs.Add(task);
	}
	

	public void FinalizeJob(Texture dstTex)
	{
		if (jobs.Count == 0) { return; }

        Assets assets = Assets.GetInstance();

		var srcJobs = jobs;
		if (compositor == null)
		{
			// The rig is built once and reused; later calls only reactivate it.
			compositor = GameObject.Instantiate(assets.compositorPrefab);
			compositor.name = "Compositor";
			compositor.transform.position = new Vector3(10,0,0);

			var ocCam = compositor.transform.Find("OCCam").gameObject;
			cam = ocCam.GetComponent<Camera>();
			ocCam.SetActive(false); //it throws some warnings otherwise
		}
		else
		{
			compositor.SetActive(true);
		}

		int quadCount = 0;
		for (int i=0; i<srcJobs.Count; i++)
		{
			if (srcJobs[i] is CompositorTaskOverlay)
			{
				quadCount++;
			}
		}

		//init compositors if there aren't any already
		for (int i=OCQuads.Count; i<quadCount; i++)
		{
			// The pools grow to the overlay count and never shrink: with 3 pooled quads and 5
			// overlays, quads 3 and 4 are made here, along with their three materials.
			var quad = GameObject.Instantiate(assets.unitQuadPrefab);
			quad.name = "quad_" + i;
			quad.transform.SetParent (compositor.transform);
			quad.layer = LayerMask.NameToLayer("Compositor");

			OCQuads.Add(quad);
			OCMatsBlend.Add((Material)GameObject.Instantiate(assets.materialCompositorCamBlend));
			OCMatsBlit.Add((Material)GameObject.Instantiate(assets.materialCompositorCamBlit));
			OCMatsHSV.Add((Material)GameObject.Instantiate(assets.materialCompositorCamHSVOpaque));
		}

		// Surplus quads left from earlier, larger jobs are hidden so they do not appear in this
		// render.
		for (int i=quadCount; i<OCQuads.Count; i++)
		{
			OCQuads[i].SetActive(false);
		}


		// A half-height ortho size with the camera centred on the rectangle makes one world unit
		// equal one pixel, so quads can be placed and scaled in pixel units.
		cam.orthographicSize = size.height / 2.0f;
		cam.transform.localPosition = new Vector3(
			size.width / 2.0f,
			size.height / 2.0f,
			-10.0f
		);

		//rendering pass
		float zOffset = -0.1f;
		// Each overlay sits 0.1 further toward the camera at z -10, so later tasks lie in front of
		// earlier ones.
		float zStart = zOffset;

		int quadIndex = -1;
		for (int i=0; i<srcJobs.Count; i++)
		{
			var job = srcJobs[i];
			if (srcJobs[i] is CompositorTaskOverlay)
			{
				var tTask = srcJobs[i] as CompositorTaskOverlay;
				quadIndex++;

				var tTransform = OCQuads[quadIndex];
				tTransform.SetActive(true);
				tTransform.name = job.dstRegion  + "_"+quadIndex;

				if ( ((CompositorTaskOverlay)srcJobs[i]).isBlended )
				{
					tTransform.GetComponent<Renderer>().sharedMaterial = OCMatsBlend[quadIndex];
				}	else {
					tTransform.GetComponent<Renderer>().sharedMaterial = OCMatsBlit[quadIndex];
				}

				Material tMat = tTransform.GetComponent<Renderer>().sharedMaterial;
				tMat.mainTexture = tTask.srcTex;
				// This sets point filtering on the source texture itself, not only for this quad.
				tMat.mainTexture.filterMode = FilterMode.Point;

				Rectangle dstRect = dstRegions[job.dstRegion];
				if (Main.halfRes)
				{
					// In half resolution the destination layout is halved: Head becomes (384, 0,
					// 128, 128).
					dstRect = new Rectangle(dstRect.x/2, dstRect.y/2, dstRect.width/2,dstRect.height/2);
				}

				// Flips the top-down region y into the camera's upward y: with a 1024 target, Head
				// (y 0, height 256) lands at y 768.
				tTransform.transform.localPosition = new Vector3(
					dstRect.x,
					size.height - dstRect.y - dstRect.height,
					zStart
				);
				tTransform.transform.localScale = new Vector3(
					dstRect.width,
					dstRect.height,
					1.0f
				);

				//remap UV to srcTex
				var srcRect = tTask.srcRect;
				var srcTex = tTask.srcTex;
				Vector4 uvRect = new Vector4();
				// MeshFilter.mesh gives each quad its own mesh instance, so rewriting its UVs does
				// not affect the other quads.
				Mesh tMesh = tTransform.GetComponent<MeshFilter>().mesh;
				Vector2[] uvs = tMesh.uv;

				zStart += zOffset;

				float resFactor = 1.0f;
				if (Main.halfRes)
				{
					resFactor = 0.5f;
				}
				// srcRect is in full-resolution pixels. In half resolution the texture is half
				// size, so dividing by 0.5 scales it back: a 512-wide texture counts as 1024, and
				// x 256 maps to u 0.25.
				Vector2 resOverride = new Vector2(srcTex.width / resFactor, srcTex.height / resFactor);
				uvRect.x = srcRect.x / resOverride.x;
				// V is counted from the top of the source: with height 1024, y 0 and height 256
				// give v from 0.75 to 1.0.
				uvRect.y = (-srcRect.y + (resOverride.y - srcRect.height)) / resOverride.y;
				uvRect.z = srcRect.width / resOverride.x;
				uvRect.w = srcRect.height / resOverride.y;

				// The corners go bottom-left, top-left, top-right, bottom-right into vertices 0 to
				// 3.
				uvs[0] = new Vector2(uvRect.x, 				uvRect.y);
				uvs[1] = new Vector2(uvRect.x, 				uvRect.y + uvRect.w);
				uvs[2] = new Vector2(uvRect.x + uvRect.z, 	uvRect.y + uvRect.w);
				uvs[3] = new Vector2(uvRect.x + uvRect.z, 	uvRect.y);
				tMesh.uv = uvs;
				tTransform.GetComponent<MeshFilter>().sharedMesh = tMesh;
			} 

			if (srcJobs[i] is CompositorTaskRecolor)
			{
				// A recolor acts on the most recent overlay's quad and ignores its own dstRegion,
				// so it must follow at least one overlay task.
				var tTransform = OCQuads[quadIndex];
				var cTask = srcJobs[i] as CompositorTaskRecolor;

				Texture tex = tTransform.GetComponent<Renderer>().sharedMaterial.mainTexture;
				tTransform.GetComponent<Renderer>().sharedMaterial = OCMatsHSV[quadIndex];
				Material tMat = tTransform.GetComponent<Renderer>().sharedMaterial;
				tMat.SetFloat("_H", cTask.offset.h);
				tMat.SetFloat("_S", cTask.offset.s);
				tMat.SetFloat("_V", cTask.offset.b);
				tMat.mainTexture = tex;
				tMat.mainTexture.filterMode = FilterMode.Point;
			}
		}

		if (dstTex is RenderTexture)
		{
			cam.targetTexture = (RenderTexture)dstTex;
			cam.Render();
		} else
		if (dstTex is Texture2D)
		{
			// A Texture2D cannot be a camera target, so the render goes to a temporary
			// RenderTexture and is then read back into the texture's pixels.
			RenderTexture tempTexture = RenderTexture.GetTemporary(size.width, size.height, 16, RenderTextureFormat.ARGB32);
			cam.targetTexture = tempTexture;
			cam.Render();
			RenderTexture.active = tempTexture;
			((Texture2D)dstTex).ReadPixels(new Rect(size.x,size.y,size.width,size.height), 0, 0, false);
			((Texture2D)dstTex).Apply ();
			RenderTexture.ReleaseTemporary(tempTexture);
		}

		compositor.SetActive(false);
		cam.targetTexture = null;
		cam.enabled = false;
	}

	public static void CleanUp()
	{
		// The quads are destroyed with the compositor because they are its children. Once
		// destroyed, the compositor compares equal to null under Unity's object equality, so the
		// next FinalizeJob rebuilds the rig and the pools.
		GameObject.Destroy(compositor);

		OCQuads.Clear();
		OCMatsBlend.Clear();
		OCMatsBlit.Clear();
		OCMatsHSV.Clear();
	}
}

public class Rectangle { 
	public int x;
	public int y;
	public int width;
	public int height;
	public Rectangle(int x, int y, int width, int height)
	{
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}
	public override string ToString()
	{
		return "x:"+x+", y:"+y+", width:"+width+", height:"+height;
	}
}

public abstract class CompositorTask {
	public TextureCompositor.Region dstRegion = TextureCompositor.Region.Body;
	public abstract void Composite(bool basepass);
}
public class CompositorTaskRecolor : CompositorTask {
	public HSBColor offset;
	public bool isHighQuality = true;

	public CompositorTaskRecolor(TextureCompositor.Region dstRegion, HSBColor offset, bool isHighQuality = true)
	{
		this.dstRegion = dstRegion;
		this.offset = offset;
		this.isHighQuality = isHighQuality;
	}
	public override void Composite(bool basepass)
	{

	}
}
public class CompositorTaskOverlay : CompositorTask {
	public Texture srcTex;
    /// <summary>
    /// Expects OpenGL coordinate system, ie origin is at the lower-left corner. When using UnityEngine.Texture2D you can 
    /// use Texture2D.pixels or Texture2D.GetPixels. When using UnityEngine.RenderTexture it assumes native format and 
    /// RenderTexture.GetPixel.
    /// </summary>
    public Rectangle srcRect;
	public bool isBlended = true;

	public CompositorTaskOverlay(TextureCompositor.Region dstRegion, Texture srcTex, Rectangle srcRect, bool isBlended = true)
	{
		this.dstRegion = dstRegion;
		this.srcTex = srcTex;
		this.srcRect = srcRect;
		this.isBlended = isBlended;
	}
	public override void Composite(bool basepass)
	{

	}
}
