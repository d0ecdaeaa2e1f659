/*
 * Builds a one-quad Unity mesh lying in the plane at depth z. It spans width along x and height
 * along y from corner (x, y), with white vertex colors and every normal facing -z.
 */
using UnityEngine;
using System.Collections.Generic;

class SimpleQuadMaker
{
	 
	public static Mesh make(float x = 0f, float y = 0f, float width = 1f, float height = 1f, float z = 100f)
	{
		Mesh mesh = 						new Mesh();
		List<Vector3> points = 				new List<Vector3>();
		List<Vector3> normals = 			new List<Vector3>();
		List<Color> colors = 				new List<Color>();
		List<Vector2> uvs = 				new List<Vector2>();
		List<int> indicies = 				new List<int>();
		
		// The vertex order is 0 at (x, y), 1 at (x, y+height), 2 at (x+width, y+height) and 3 at
		// (x+width, y). The uvs below follow the same order, so (0,0), (0,1), (1,1) and (1,0) map
		// the texture onto the quad without stretching or flipping.
		Vector3 SPUnderLeft = 				new Vector3(x, y, z);
		Vector3 SPUnderRight = 				new Vector3(x, y+height, z);
		Vector3 SPTopRight = 				new Vector3(x+width, y+height, z);
		Vector3 SPTopLeft = 				new Vector3(x+width, y, z);

		points.Add(SPUnderLeft);
		points.Add(SPUnderRight);
		points.Add(SPTopRight);
		points.Add(SPTopLeft);
		
		Vector3 SPNormal = 					new Vector3(0f, 0f, -1f);
		
		normals.Add(SPNormal);
		normals.Add(SPNormal);
		normals.Add(SPNormal);
		normals.Add(SPNormal);
		
		uvs.Add(Vector2.zero);
		uvs.Add(Vector2.up);
		uvs.Add(Vector2.one);
		uvs.Add(Vector2.right);
		
		colors.Add(new Color(1f, 1f, 1f, 1f));
		colors.Add(new Color(1f, 1f, 1f, 1f));
		colors.Add(new Color(1f, 1f, 1f, 1f));
		colors.Add(new Color(1f, 1f, 1f, 1f));
		
		// The triangles 0-1-2 and 0-2-3 share the diagonal 0-2. Seen from -z they wind clockwise,
		// which Unity renders as the front face, matching the normals.
		indicies.Add(0);
		indicies.Add(1);
		indicies.Add(2);
		
		indicies.Add(0);
		indicies.Add(2);
		indicies.Add(3);
		
		mesh.name = 						"mesh_background";
		mesh.vertices = 					points.ToArray();
		mesh.normals = 						normals.ToArray();
		mesh.colors =						colors.ToArray();
		mesh.uv =							uvs.ToArray();
		// Triangles are assigned after vertices because Unity checks each index against the vertex
		// array already set.
		mesh.triangles =					indicies.ToArray();
		
  		return mesh;
	}
}
