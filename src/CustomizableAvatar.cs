/*
 * Builds a player-customized avatar. Load gathers the body texture and, for skeleton types 0, 1
 * and 10, the eye, hair and equipped item textures, then hands them to the base loader. Once they
 * arrive, Build composites them into one atlas texture with TextureCompositor for those types, or
 * uses the body texture unchanged for any other type. It then continues with the base skeleton
 * setup. Reload repeats Load with the stored entity data.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using DBEntities;

public class CustomizableAvatar : Avatar
{
	/// <summary>
	/// Side length of the composited atlas: 1024, or 512 in half-resolution mode.
	/// </summary>
	private int texsize = 1024;
	private EntityData entityData;
	private List<Item> equippedItems;
	private bool isHighQuality;

    public CustomizableAvatar()
    {
        if (Main.halfRes)
        {
            texsize = 512;
        }
    }



    public void Load(EntityData entityData)

    {

        Debug.Log("Load Method Called");
        // Ignored while a load is pending, and that includes a Reload during loading.
        if (isLoading)
        {
            Debug.Log("Avatar is loading... Couldnt reload");
            return;
        }

   

        isLoading = true;

		IsLoaded = false;
		this.entityData = entityData;
		equippedItems = DataManager.GetInstance().GetEquippedItems(entityData);
		fileAtlasTexture = AssetPath.GetEntityTexture(entityData);
		SkeletonTypeID = entityData.SkeletonTypeID;

        List<string> assets = new List<string>();

        assets.Add(fileAtlasTexture);

		if (entityData.SkeletonTypeID == 1 || entityData.SkeletonTypeID == 10 || entityData.SkeletonTypeID == 0) // human or Blank
		{
			// Eye textures are requested only for indices 0 to 4, the same range UpdateEquips
			// checks before using them.
			if (entityData.Eyes >= 0 && entityData.Eyes <= 4)
			{
				assets.Add(CustomizationOptions.GetEyeTexture(entityData.Eyes, entityData.Gender));
			}

			// Hair is requested only when Helm is 0. UpdateEquips applies the same test, so it
			// never looks up a hair texture that was not requested.
			if (entityData.Helm == 0) // only show hair when no helm equipped
			{
				assets.Add(CustomizationOptions.GetHairTexture(entityData.Hair, entityData.Gender));
			}


			foreach (Item i in equippedItems)
			{
				// Pet items get no texture; the slot switch in UpdateEquips has no pet case
				// either.
				if (i.Slot != EquipSlots.Pet) // dont load pets
				{
					assets.Add(AssetPath.GetItemTexture(i, entityData.Gender));
				}
			}
		}
		LoadAssets(assets);
	}

    public void Reload()
    {

        Debug.Log("Reload Method Called");
        // Uses the entityData from the last Load, so Load must have run at least once.
        Load(this.entityData);
        Debug.Log("Reload Method succuesfully executed");

    }

	void UpdateEquips()
	{
		// Created once and then reused, so a reload paints into the same texture.
		if (atlasTexture == null) atlasTexture = new Texture2D(texsize, texsize, TextureFormat.ARGB32, false);
		TextureCompositor compositor = new TextureCompositor(new Rectangle(0, 0, texsize, texsize));
        // Body, face and eyes are composited only for types 0 and 1; type 10 gets hair and items
        // alone.
        if (entityData.SkeletonTypeID == 1 || entityData.SkeletonTypeID == 0)
        {
			// Tasks are queued in this order and run by FinalizeJob into atlasTexture. The body
			// sheet comes first, then the body and face regions, each recolored with the skin
			// offset.
			Texture2D bodyTex = GetAsset(fileAtlasTexture) as Texture2D;
			// Overlay body onto blank atlas
			compositor.AddTask(new CompositorTaskOverlay(
				TextureCompositor.Region.Full,
				bodyTex,
				TextureCompositor.dstRegions[TextureCompositor.Region.Full]));

			// Add base body texture & recolor
			compositor.AddTask(new CompositorTaskOverlay(
				TextureCompositor.Region.Body,
				bodyTex,
				TextureCompositor.dstRegions[TextureCompositor.Region.Body]));

			compositor.AddTask(new CompositorTaskRecolor(
				TextureCompositor.Region.Body,
				CustomizationOptions.GetSkinHSBOffset(
					entityData.SkinColor
					),
				isHighQuality
				));


			// Add base face texture & recolor
			compositor.AddTask(new CompositorTaskOverlay(
				TextureCompositor.Region.Face,
				bodyTex,
				TextureCompositor.dstRegions[
					TextureCompositor.Region.Face
				]));


			compositor.AddTask(new CompositorTaskRecolor(
				TextureCompositor.Region.Face,
				CustomizationOptions.GetSkinHSBOffset(entityData.SkinColor),
					isHighQuality
				));

			// Add eyes & recolor
			if (entityData.Eyes >= 0 && entityData.Eyes <= 4)
			{
				compositor.AddTask(new CompositorTaskOverlay(
					TextureCompositor.Region.Eyes,
					GetAsset(CustomizationOptions.GetEyeTexture(entityData.Eyes, entityData.Gender)) as Texture2D,
					new Rectangle(0, 0, 142, 82)));

				compositor.AddTask(new CompositorTaskRecolor(
					TextureCompositor.Region.Eyes,
					CustomizationOptions.GetEyeHSBOffset(entityData.EyeColor),
					isHighQuality
					));
			}
			
		}

        if (entityData.SkeletonTypeID == 10) {

			Debug.Log("Blankanoid");
        }


		// The hair overlay is recolored with the offset chosen by HairColor.
		if (entityData.Helm == 0) // only show hair when no helm equipped
		{
			compositor.AddTask(new CompositorTaskOverlay(
				TextureCompositor.Region.Head,
				GetAsset(CustomizationOptions.GetHairTexture(entityData.Hair, entityData.Gender)) as Texture2D,
				new Rectangle(0, 0, 256, 256)));
			compositor.AddTask(new CompositorTaskRecolor(
				TextureCompositor.Region.Head,
				CustomizationOptions.GetHairHSBOffset(entityData.HairColor),
				isHighQuality
				));
		}

		// Each equipped item goes to its slot's region with a fixed rectangle; slots not listed
		// here, such as pets, are skipped.
		foreach (Item i in equippedItems)
		{
			switch (i.Slot)
			{
				case EquipSlots.Weapon:
					compositor.AddTask(new CompositorTaskOverlay(
							TextureCompositor.Region.Weapon,
							GetAsset(AssetPath.GetItemTexture(i, entityData.Gender)) as Texture2D,
							new Rectangle(0, 0, 256, 512)));
					break;
				case EquipSlots.Armor:
					compositor.AddTask(new CompositorTaskOverlay(
							TextureCompositor.Region.Body,
							GetAsset(AssetPath.GetItemTexture(i, entityData.Gender)) as Texture2D,
							new Rectangle(0, 0, 512, 512),true));
					break;
				case EquipSlots.BackPack:
					compositor.AddTask(new CompositorTaskOverlay(
							TextureCompositor.Region.Back,
							GetAsset(AssetPath.GetItemTexture(i, entityData.Gender)) as Texture2D,
							new Rectangle(0, 0, 341, 341)));
					break;
				case EquipSlots.Helm:
					compositor.AddTask(new CompositorTaskOverlay(
							TextureCompositor.Region.Head,
							GetAsset(AssetPath.GetItemTexture(i, entityData.Gender)) as Texture2D,
							new Rectangle(0, 0, 256, 256)));
					break;
			}
		}
            
        

		compositor.FinalizeJob(atlasTexture);

    
	}

	override protected void Build()
	{
        // Types 0, 1 and 10 need compositing; any other type uses its body texture directly as the
        // atlas.
        if (entityData.SkeletonTypeID == 1 || entityData.SkeletonTypeID == 0) // human or Blank
        {
			UpdateEquips();
        }
        else if (entityData.SkeletonTypeID == 10) // Blankanoid 
        {
			UpdateEquips();
        }
        else // anoid
        {
			atlasTexture = GetAsset(fileAtlasTexture) as Texture2D;
        }

		Debug.Log("Texture Built: " + (Time.realtimeSinceStartup - time) * 1000);

        //render avatar
        SetAtlasTexture(atlasTexture);
        SetSkeleton();
	}
}
