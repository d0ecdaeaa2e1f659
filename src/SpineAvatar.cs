/*
 * Builds a mesh each frame from a Spine skeleton's region attachments. Init must run before
 * Update: it creates the dynamic mesh, the Skeleton with an optional initial skin, and the
 * AnimationState, and it assigns the material. Update advances the animation through
 * UpdateSkeleton and counts regions in draw order. It reallocates the vertex, color, UV and
 * triangle arrays only when that count changes, fills four vertices and six indices per region,
 * and assigns the arrays to the mesh.
 */
using UnityEngine;
using System.Collections.Generic;

using Spine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class SpineAvatar : MonoBehaviour{
	
	public Skeleton skeleton;
	public string initialSkinName;
	
	private Vector3[] vertices;
	private Color[] colors;
	private Vector2[] uvs;
	private int[] triangles;
	
	/// <summary>
	/// Number of region quads the buffers are currently sized for; a different count forces
	/// reallocation.
	/// </summary>
	private int quadCount = 0;

	public float timeScale = 1;
	
	private float[] vertexPositions = new float[8];
	public bool useAnimationName;
	public string animationName;
	public bool loop;

	public Spine.AnimationState state;
	private Mesh mesh;
	private MeshFilter meshFilter;

	public void Init (SkeletonData skeletonData, Material material)
	{
		meshFilter = GetComponent<MeshFilter> ();
		mesh = new Mesh();
		mesh.MarkDynamic();
		mesh.name = "Skeleton Mesh 01";
		mesh.hideFlags = HideFlags.DontSave;
		meshFilter.sharedMesh = mesh;
		
		// Setup skeleton.

		skeleton = new Skeleton(skeletonData);

		// A null or empty name keeps the data's default skin; after a skin switch, slots are reset
		// to the setup pose.
		if (initialSkinName != null && initialSkinName.Length > 0) {
			skeleton.SetSkin(initialSkinName);
			skeleton.SetSlotsToSetupPose();
		}

		
		state = new Spine.AnimationState(new AnimationStateData(skeletonData));

		GetComponent<Renderer>().sharedMaterial = material;
	}
	
	public virtual void UpdateSkeleton() {
		// When driven by name, an empty name clears the current animation, a new name starts that
		// animation, and an unknown name leaves the current one playing.
		if (useAnimationName) {
			if (animationName == null || animationName.Length == 0) {
				if (state.Animation != null){
					state.ClearAnimation();
				}
			}
			else if (state.Animation == null || animationName != state.Animation.Name) {
				Spine.Animation animation = skeleton.Data.FindAnimation(animationName);
				if (animation != null){
					state.SetAnimation(animation, loop);
				}
			}
			
			state.Loop = loop;
		}
		
		// State and skeleton both advance by the scaled frame time; the world transform is updated
		// after Apply so the bone positions read for vertices are current.
		state.Update(Time.deltaTime * timeScale);
		state.Apply(skeleton);
		
		skeleton.Update(Time.deltaTime * timeScale);
		skeleton.UpdateWorldTransform();
	}
	
	public virtual void Update() {
		UpdateSkeleton();
					
		int quadCount = 0;
		List<Slot> drawOrder = skeleton.DrawOrder;
		for (int i = 0, n = drawOrder.Count; i < n; i++) {
			Slot slot = drawOrder[i];
			Attachment attachment = slot.Attachment;
			if (attachment is RegionAttachment){
				quadCount++;
			}
		}
		
		if (quadCount != this.quadCount) {
			this.quadCount = quadCount;
			vertices = new Vector3[quadCount * 4];
			colors = new Color[quadCount * 4];
			uvs = new Vector2[quadCount * 4];
			triangles = new int[quadCount * 6];
			// The mesh is cleared so the differently sized arrays can be assigned without clashing
			// with the old triangle indices.
			mesh.Clear();
		}
		
		float[] vertexPositions = this.vertexPositions;
		int vertexIndex = 0;
		Color color = new Color();				
		
		for (int i = 0, n = drawOrder.Count; i < n; i++) {
			Slot slot = drawOrder[i];
			Attachment attachment = slot.Attachment;
			
			if (attachment is RegionAttachment) {
				RegionAttachment regionAttachment = (RegionAttachment) attachment;
				regionAttachment.ComputeVertices(slot.Bone, vertexPositions);
				
				// 0---3
				// |   |
				// |   |
				// 1---2
				
				int vertexIndex4 = vertexIndex * 4;
				// The corner order from ComputeVertices is remapped to the diagram, so mesh slot 1
				// takes the pair at offsets 6 and 7.
				vertices[vertexIndex4] = new Vector3(vertexPositions[0], vertexPositions[1], 0); // x1, y1
				vertices[vertexIndex4 + 1] = new Vector3(vertexPositions[6], vertexPositions[7], 0); // x2, y2
				vertices[vertexIndex4 + 2] = new Vector3(vertexPositions[2], vertexPositions[3], 0); // x3, y3
				vertices[vertexIndex4 + 3] = new Vector3(vertexPositions[4], vertexPositions[5], 0); // x4, y4

				// Color is premultiplied by alpha: skeleton alpha 0.5 times slot alpha 0.5 gives a
				// = 0.25, and full red becomes r = 0.25.
				color.a = skeleton.A * slot.A;
				color.r = skeleton.R * slot.R * color.a;
				color.g = skeleton.G * slot.G * color.a;
				color.b = skeleton.B * slot.B * color.a;
								
				colors[vertexIndex4] = color;
				colors[vertexIndex4 + 1] = color;
				colors[vertexIndex4 + 2] = color;
				colors[vertexIndex4 + 3] = color;
				
				float[] regionUvs = regionAttachment.UVs;
				uvs[vertexIndex4] = new Vector2(regionUvs[0], 1 - regionUvs[1]);
				uvs[vertexIndex4 + 1] = new Vector2(regionUvs[6], 1 - regionUvs[7]);
				uvs[vertexIndex4 + 2] = new Vector2(regionUvs[2], 1 - regionUvs[3]);
				uvs[vertexIndex4 + 3] = new Vector2(regionUvs[4], 1 - regionUvs[5]);

				// Six indices per quad form triangles 0-2-1 and 2-3-1; for the second quad
				// vertexIndex4 is 4, giving 4,6,5,6,7,5.
				int triangleIndex = vertexIndex * 6;
				triangles[triangleIndex] = vertexIndex4;
				triangles[triangleIndex + 1] = vertexIndex4 + 2;
				triangles[triangleIndex + 2] = vertexIndex4 + 1;
				triangles[triangleIndex + 3] = vertexIndex4 + 2;
				triangles[triangleIndex + 4] = vertexIndex4 + 3;
				triangles[triangleIndex + 5] = vertexIndex4 + 1;

				vertexIndex++;
				
			} 
		}	
		
		mesh.MarkDynamic();
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.uv = uvs;
		mesh.triangles = triangles;
	}
}
