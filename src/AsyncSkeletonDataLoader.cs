/*
 * Parses a skeleton type's Spine JSON on a background task and caches the SkeletonData in
 * SkeletonType.SkeletonDataMap under its skeleton file name. It follows the same BeginCall/EndCall
 * pattern as the atlas loader and depends on that loader's cached atlas.
 */
using UnityEngine;
using System.IO;
using Spine;
using System;

public class AsyncSkeletonDataLoader : AsyncRequest
{
	private SkeletonType skeletonType;
	public AsyncSkeletonDataLoader(SkeletonType skeletonType)
	{
		this.skeletonType = skeletonType;
	}
	public override void BeginCall()
	{
		string text = (Resources.Load("Data/Skeleton/" + Assets.RemoveExtention(skeletonType.FileSkeleton)) as TextAsset).text;
		AsyncSkeletonDataLoaderDelegate loaderDelegate = new AsyncSkeletonDataLoaderDelegate(LoadSkeletonData);
		result = System.Threading.Tasks.Task.Factory.StartNew(state => loaderDelegate(text), loaderDelegate);
	}
	public override void EndCall(IAsyncResult ar)
	{
		AsyncSkeletonDataLoaderDelegate loaderDelegate = (AsyncSkeletonDataLoaderDelegate)ar.AsyncState;
		SkeletonData skeletonData = ((System.Threading.Tasks.Task<SkeletonData>)ar).Result;
		// Overwrites any earlier entry for the same skeleton file.
		SkeletonType.SkeletonDataMap[skeletonType.FileSkeleton] = skeletonData;
		OnComplete();
	}
	SkeletonData LoadSkeletonData(string text)
	{
		SkeletonData data = new SkeletonData();
		// Reads the atlas for this type's atlas file from AtlasMap, so that atlas must already be
		// cached before this task runs.
		SkeletonJson json = new SkeletonJson(SkeletonType.AtlasMap[skeletonType.FileAtlas]);
		data = json.ReadSkeletonData(new StringReader(text));
		return data;
	}
	public override bool Compare(AsyncRequest ar)
	{
		// Requests match on the skeleton file name alone.
		return ar is AsyncSkeletonDataLoader && ((AsyncSkeletonDataLoader)ar).skeletonType.FileSkeleton == skeletonType.FileSkeleton;
	}
	public override string ToString()
	{
		return "AsyncSkeletonDataLoader: " + skeletonType.FileSkeleton;
	}

	private delegate SkeletonData AsyncSkeletonDataLoaderDelegate(string text);
}
