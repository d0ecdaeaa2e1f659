/*
 * Projects a world-space box through Main.MainCamera to a 2D screen or viewport rectangle. Two
 * extension helpers set a layer on a whole transform tree or destroy a transform's children.
 */
using UnityEngine;

public static class Utilities
{

	public static Bounds GetScreenBounds(Bounds bounds)
	{
		// center holds bounds.min, and every corner is built by adding one of the offsets below to
		// it.
		Vector3 center =					bounds.min;
		Vector3 extents =					bounds.max;
		Vector3 size =						bounds.size;
	
		Vector3 _center =					Vector3.zero;
		Vector3 _extents =					new Vector3(0f,0f,size.z);
		Vector3 _extentsB =					new Vector3(size.x,0f,size.z);
		Vector3 _extentsC = 				new Vector3(size.x,0f,0f);
		Vector3 _extentsD = 				new Vector3(0f,size.y,0f);
		Vector3 _extentsE = 				new Vector3(0f,size.y,size.z);
		Vector3 _extentsF = 				new Vector3(size.x,size.y,size.z);
		Vector3 _extentsG = 				new Vector3(size.x,size.y,0f);
		
		// These start values are replaced by the first projected corner. z is never updated, so
		// the returned bounds span ±9999999 in depth.
		Vector3 min =						new Vector3(9999999f,9999999f,9999999f);
		Vector3 max =						new Vector3(-9999999f,-9999999f,-9999999f);
		
		// The eight offsets are every mix of 0 or size on each axis, so all corners of the box are
		// projected.
		Vector3[] boundPoints = 			new Vector3[8]{_center,_extents,_extentsB,_extentsC,_extentsD,_extentsE,_extentsF,_extentsG};
		
		for(int i = 0; i < 8; i++)
		{
			Vector3 p = 					(center+boundPoints[i]);
			
			// The result is in pixels, measured from the bottom-left of the screen. Its z, the
			// distance from the camera, is ignored by the min/max checks.
			p = 							Main.MainCamera.WorldToScreenPoint(p);
			
			if(p.x < min.x )
				min.x =						p.x;
			
			if(p.y < min.y )
				min.y =						p.y;

			if(p.x > max.x)
				max.x =						p.x;
			
			if(p.y > max.y)
				max.y =						p.y;
		}
			
		Bounds returnBounds =				new Bounds();
		
		returnBounds.SetMinMax(min, max);
		
		return returnBounds;
	}
	
	public static Bounds GetViewportBounds(Bounds bounds)
	{
		Vector3 center =					bounds.min;
		Vector3 extents =					bounds.max;
		Vector3 size =						bounds.size;
	
		Vector3 _center =					Vector3.zero;
		Vector3 _extents =					new Vector3(0f,0f,size.z);
		Vector3 _extentsB =					new Vector3(size.x,0f,size.z);
		Vector3 _extentsC = 				new Vector3(size.x,0f,0f);
		Vector3 _extentsD = 				new Vector3(0f,size.y,0f);
		Vector3 _extentsE = 				new Vector3(0f,size.y,size.z);
		Vector3 _extentsF = 				new Vector3(size.x,size.y,size.z);
		Vector3 _extentsG = 				new Vector3(size.x,size.y,0f);
		
		Vector3 min =						new Vector3(9999999f,9999999f,9999999f);
		Vector3 max =						new Vector3(-9999999f,-9999999f,-9999999f);
		
		Vector3[] boundPoints = 			new Vector3[8]{_center,_extents,_extentsB,_extentsC,_extentsD,_extentsE,_extentsF,_extentsG};
		
		for(int i = 0; i < 8; i++)
		{
			Vector3 p = 					(center+boundPoints[i]);
			
			// Viewport coordinates run from 0 to 1 across the camera's view and can fall outside
			// that range for off-screen corners.
			p = 							Main.MainCamera.WorldToViewportPoint(p);
			
			if(p.x < min.x )
				min.x =						p.x;
			
			if(p.y < min.y )
				min.y =						p.y;

			if(p.x > max.x)
				max.x =						p.x;
			
			if(p.y > max.y)
				max.y =						p.y;
		}
			
		Bounds returnBounds =				new Bounds();
		
		returnBounds.SetMinMax(min, max);
		
		return returnBounds;
	}
	
	public static void SetLayerRecursively(this GameObject go, int layerNumber)
     {
         // Passing true includes inactive descendants. The result also includes go's own
         // Transform, so the root's layer changes too.
         foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
         {
             if(trans.gameObject.layer != layerNumber)
             {
                 trans.gameObject.layer = layerNumber;                   
             }
         }
     }
	 
	 public static void DestroyChildren(this Transform tform)
     {
         // Enumerating a Transform visits only its direct children. Destroy is deferred to the end
         // of the frame, so the children stay in place while the loop runs.
         foreach(Transform t in tform)
         {
             Object.Destroy(t.gameObject);
         }
     }
}
