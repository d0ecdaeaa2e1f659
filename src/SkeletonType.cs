/*
 * Describes each skeleton layout by the files it loads from, its atlas size and its AI ruleset
 * number. Loading runs in two asynchronous steps, atlas first and then skeleton data, and each
 * step is skipped when the static cache already holds that file name. After both steps the Loaded
 * callback fires with the type. SkeletonTypes holds the fixed table of types by ID.
 */
using System;
using System.Collections.Generic;
using Spine;

public class SkeletonType {

    /// <summary>
    /// These caches are shared by every type and keyed by file name, so types that reuse the same
    /// files, such as IDs 1 and 10, share one load.
    /// </summary>
    public static Dictionary<string, Atlas> AtlasMap = new Dictionary<string, Atlas>();
    public static Dictionary<string, SkeletonData> SkeletonDataMap = new Dictionary<string, SkeletonData>();

    // Maps Type of Skeleton to file names
    // May not be the best scource for file locations!

    public int ID;
    public string Name;
    public string FileSkeleton;
    public string FileAtlas;
    public int AtlasWidth;
    public int AtlasHeight;
    public int AIRuleSet;

    /// <summary>
    /// A plain delegate field, not an event. Assign it before calling Load, since a load with both
    /// files already cached calls it synchronously.
    /// </summary>
    public Action<SkeletonType> Loaded;
    
    public SkeletonType() {
    }

    public SkeletonType(int id, string name, string fileSkeleton, string fileAtlas, int atlasWidth, int atlasHeight, int aiRuleSet) {
        ID = id;
        Name = name;
        FileSkeleton = fileSkeleton;
        FileAtlas = fileAtlas;
        AtlasWidth = atlasWidth;
        AtlasHeight = atlasHeight;
        AIRuleSet = aiRuleSet;
    }

    /// <summary>
    /// Checks only the skeleton cache, not the atlas cache.
    /// </summary>
    public bool IsLoaded {
        get {
            return SkeletonDataMap.ContainsKey(FileSkeleton);
        }
    }
    public SkeletonData GetSkeletonData() {
        if (SkeletonDataMap.ContainsKey(FileSkeleton))
            return SkeletonDataMap[FileSkeleton];
        return null;
    }

    /// <summary>
    /// When both files are already cached, the chain finishes at once and Loaded fires before Load
    /// returns.
    /// </summary>
    public void Load() {
        // Async
        if (AtlasMap.ContainsKey(FileAtlas)) {
            AtlasLoaded();
        } else {
            AsyncAtlasLoader atlasLoader = new AsyncAtlasLoader(this);
            atlasLoader.Completed += AtlasLoaded;
            AsyncManager.AddRequest(atlasLoader);
        }
    }

    private void AtlasLoaded() {
        if (SkeletonDataMap.ContainsKey(FileSkeleton)) {
            SkeletonLoaded();
        } else {
            AsyncSkeletonDataLoader skeletonLoader = new AsyncSkeletonDataLoader(this);
            skeletonLoader.Completed += SkeletonLoaded;
            AsyncManager.AddRequest(skeletonLoader);
        }
    }

    private void SkeletonLoaded() {
        if (Loaded != null) {
            Loaded(this);
        }
    }
}

public static class SkeletonTypes {

    public static Dictionary<int, SkeletonType> map;

    static SkeletonTypes() {
        map = new Dictionary<int, SkeletonType>();
        map[0]  = new SkeletonType(0, "Humanoid", "HumanoidTitle.skeleton.txt", "Humanoid.atlas.txt", 1024, 1024, 0);
        map[1]  = new SkeletonType(1, "Humanoid", "Humanoid.skeleton.txt", "Humanoid.atlas.txt", 1024, 1024, 0);
        map[2]  = new SkeletonType(2, "Behemoth", "Behemoth.skeleton.txt", "Behemoth.atlas.txt", 512, 1024, 1);
        map[3]  = new SkeletonType(3, "Pet", "Pet.skeleton.txt", "Pet.atlas.txt", 256, 512, -1);
        map[4]  = new SkeletonType(4, "Flying", "Flying.skeleton.txt", "Flying.atlas.txt", 512, 1024, 2);
        map[5]  = new SkeletonType(5, "Pile", "Pile.skeleton.txt", "Pile.atlas.txt", 512, 1024, 4);
        map[6]  = new SkeletonType(6, "Dino", "Dino.skeleton.txt", "Dino.atlas.txt", 512, 1024, 5);
        map[7]  = new SkeletonType(7, "Dragon", "Dragon.skeleton.txt", "Dragon.atlas.txt", 1024, 1024, 6);
        map[8]  = new SkeletonType(8, "Floaty", "Floaty.skeleton.txt", "Floaty.atlas.txt", 512, 1024, 7);
        map[9]  = new SkeletonType(9, "Quad", "Quad.skeleton.txt", "Quad.atlas.txt", 512, 512, 3);
        map[10] = new SkeletonType(10, "Blankanoid", "Humanoid.skeleton.txt", "Humanoid.atlas.txt", 1024, 1024, 0);
    }

    /// <summary>
    /// Returns null for IDs outside the table rather than throwing.
    /// </summary>
    public static SkeletonType Get(int ID) {
        if (map.ContainsKey(ID))
            return map[ID];

        return null;
    }
}
