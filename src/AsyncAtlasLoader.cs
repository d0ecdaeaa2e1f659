/*
 * Parses a skeleton type's Spine atlas text on a background task and caches the result in the
 * shared SkeletonType.AtlasMap, keyed by atlas file name. BeginCall reads the text and starts the
 * task, and EndCall, given that task, stores the atlas and signals completion.
 */
using UnityEngine;
using System.IO;
using Spine;
using System;

public class AsyncAtlasLoader : AsyncRequest
{
	private SkeletonType skeletonType;
	public AsyncAtlasLoader(SkeletonType skeletonType)
	{
		this.skeletonType = skeletonType;
	}
	public override void BeginCall()
	{
		// The text is read before the task starts, so only the parsing runs off the calling
		// thread.
		string text = (Resources.Load("Data/Skeleton/" + Assets.RemoveExtention(skeletonType.FileAtlas)) as TextAsset).text;
		AsyncAtlasLoaderDelegate atlasLoader = new AsyncAtlasLoaderDelegate(LoadAtlas);
		// The delegate itself is passed as the async state; EndCall takes the atlas from the task's
		// result.
		result = System.Threading.Tasks.Task.Factory.StartNew(state => atlasLoader(text), atlasLoader);
	}
	public override void EndCall(IAsyncResult ar)
	{
		AsyncAtlasLoaderDelegate atlasLoader = (AsyncAtlasLoaderDelegate)ar.AsyncState;
		Atlas atlas = ((System.Threading.Tasks.Task<Atlas>)ar).Result;
		SkeletonType.AtlasMap[skeletonType.FileAtlas] = atlas;
		OnComplete();
	}
	Atlas LoadAtlas(string text)
	{
		// The texture loader is given only the type's atlas width and height, not a loaded
		// texture.
		return new Atlas(new StringReader(text), string.Empty, new EmptyTextureLoader(skeletonType.AtlasWidth, skeletonType.AtlasHeight));
	}
	public override bool Compare(AsyncRequest ar)
	{
		// Two requests for the same atlas file count as equal, whatever their skeleton type.
		return ar is AsyncAtlasLoader && ((AsyncAtlasLoader)ar).skeletonType.FileAtlas == skeletonType.FileAtlas;
	}
	public override string ToString()
	{
		return "AsyncAtlasLoader: " + skeletonType.FileAtlas;
	}
	private delegate Atlas AsyncAtlasLoaderDelegate(string text);
}
