/*
 * Static tables for character customization: HSB color offsets for skin, eyes and hair, plus lists
 * of texture paths, all filled by the static constructor. The getters turn an index into an offset
 * or an asset path. Too large an index falls back to the first entry or to an empty string. Paths
 * get a "Small" prefix in half-resolution mode, so they match the names the avatar loader
 * requests.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CustomizationOptions
{
	/// <summary>
	/// Ten entries each, indexed by the color choice stored on the entity data.
	/// </summary>
	private static List<HSBColor> skinOffsets;
	private static List<HSBColor> eyeOffsets;
	private static List<HSBColor> hairOffsets;

    


    public static List<string> eyes;
	public static List<string> mouths;
	public static List<string> hairs_m;
	public static List<string> hairs_f;

	static CustomizationOptions()
	{
		// skin
		skinOffsets = new List<HSBColor>();
		skinOffsets.Add(new HSBColor(0.94f, 0.03f, 0.14f, 0));
		skinOffsets.Add(new HSBColor(0.97f, 0.17f, -0.07f, 0));
		skinOffsets.Add(new HSBColor(0.97f, 0.05f, 0.08f, 0));
		skinOffsets.Add(new HSBColor(0.97f, 0.24f, -0.15f, 0));
		skinOffsets.Add(new HSBColor(0.94f, 0.39f, -0.35f, 0));
		skinOffsets.Add(new HSBColor(0.89f, 0.55f, 0, 0));
		skinOffsets.Add(new HSBColor(0.46f, 0.55f, -0.17f, 0));
		skinOffsets.Add(new HSBColor(0.23f, 0.55f, -0.31f, 0));
		skinOffsets.Add(new HSBColor(0.67f, 0.53f, -0.24f, 0));
		skinOffsets.Add(new HSBColor(0, -1, 0.11f, 0));

		// eyes
		eyeOffsets = new List<HSBColor>();
		eyeOffsets.Add(new HSBColor(0.52f, 0.28f, -0.02f, 0));
		eyeOffsets.Add(new HSBColor(0.37f, 0.06f, -0.1f, 0));
		eyeOffsets.Add(new HSBColor(0.25f, 0.5f, -0.1f, 0));
		eyeOffsets.Add(new HSBColor(0.12f, 0.33f, 0, 0));
		eyeOffsets.Add(new HSBColor(0.02f, 0.99f, 0.1f, 0));
		eyeOffsets.Add(new HSBColor(-0.05f, 0.5f, 0, 0));
		eyeOffsets.Add(new HSBColor(0.89f, 0.66f, 0.05f, 0));
		eyeOffsets.Add(new HSBColor(0.74f, 0.5f, 0.1f, 0));
		eyeOffsets.Add(new HSBColor(0.62f, 0.26f, 0, 0));
		eyeOffsets.Add(new HSBColor(0, -1f, 0.1f, 0));

		//hair
		hairOffsets = new List<HSBColor>();
		hairOffsets.Add(new HSBColor(0.0f, 0.26f, 0.1f, 0));
		hairOffsets.Add(new HSBColor(0.94f, 0.31f, -0.07f, 0));
		hairOffsets.Add(new HSBColor(0.94f, 0.66f, 0.01f, 0));
		hairOffsets.Add(new HSBColor(0, -1, -0.4f, 0));
		hairOffsets.Add(new HSBColor(0, -0.43f, 0, 0));
		hairOffsets.Add(new HSBColor(0.89f, 0.43f, 0.01f, 0));
		hairOffsets.Add(new HSBColor(0.83f, 0.28f, 0, 0));
		hairOffsets.Add(new HSBColor(0.74f, 0.33f, -0.07f, 0));
		hairOffsets.Add(new HSBColor(0.56f, 0.33f, -0.03f, 0));
		hairOffsets.Add(new HSBColor(0.21f, 0.36f, -0.1f, 0));

		// eyes
		eyes = new List<string>(new string[] {
        "Data/Character/eyes",
        "Data/Character/eyes_male_1" ,
        "Data/Character/eyes_male_2",
        "Data/Character/eyes_male_3",
        "Data/Character/eyes_male_4",
        "Data/Character/eyes_male_5",
    });

		mouths = new List<string>(new string[] {
        "Data/Character/mouth",
        "Data/Character/mouth_male_1",
        "Data/Character/mouth_male_2"
    });

		// The male and female lists share the same eight N entries, at indices 12 to 19.
		hairs_m = new List<string>(new string[] {
			"M/Hair_M_1",
			"M/Hair_M_2",
			"M/Hair_M_3",
			"M/Hair_M_4",
			"M/Hair_M_5",
			"M/Hair_M_6",
			"M/Hair_M_7",
			"M/Hair_M_8",
			"M/Hair_M_9",
			"M/Hair_M_10",
			"M/Hair_M_11",
			"M/Hair_M_12",
			"N/Hair_N_1",
			"N/Hair_N_2",
			"N/Hair_N_3",
			"N/Hair_N_4",
			"N/Hair_N_5",
			"N/Hair_N_6",
			"N/Hair_N_7",
			"N/Hair_N_8"
		});

		hairs_f = new List<string>(new string[] {
			"F/Hair_F_1",
			"F/Hair_F_2",
			"F/Hair_F_3",
			"F/Hair_F_4",
			"F/Hair_F_5",
			"F/Hair_F_6",
			"F/Hair_F_7",
			"F/Hair_F_8",
			"F/Hair_F_9",
			"F/Hair_F_10",
			"F/Hair_F_11",
			"F/Hair_F_12",
			"N/Hair_N_1",
			"N/Hair_N_2",
			"N/Hair_N_3",
			"N/Hair_N_4",
			"N/Hair_N_5",
			"N/Hair_N_6",
			"N/Hair_N_7",
			"N/Hair_N_8"
		});
	}

	public static HSBColor GetSkinHSBOffset(int i)
	{
		// An index past the end falls back to the first offset, but a negative index is not
		// redirected and the list indexer throws. The eye and hair getters below behave the same
		// way.
		if (i >= skinOffsets.Count) return skinOffsets[0];
		return skinOffsets[i];
	}

	public static HSBColor GetEyeHSBOffset(int i)
	{
		if (i >= eyeOffsets.Count) return eyeOffsets[0];
		return eyeOffsets[i];
	}

	public static HSBColor GetHairHSBOffset(int i)
	{
		if (i >= hairOffsets.Count) return hairOffsets[0];
		return hairOffsets[i];
	}

	public static string GetEyeTexture(int i, string gender)
	{
		// Any gender other than "M" selects the female folder. Example: i = 2, gender "F", half
		// resolution gives "SmallData/Character/Eyes/F/eyes_female_2.png"; i = 6 gives an empty
		// string.
		string path = (gender == "M") ? "Data/Character/Eyes/M/eyes_male_":"Data/Character/Eyes/F/eyes_female_";
		string isSmall = (Main.halfRes) ? "Small":string.Empty;
		if (i >= 0 && i <= 5)
		{
			return isSmall + path + i + ".png";
		}
		return string.Empty;
	}

	public static string GetMouthTexture(int i)
	{
		string isSmall = (Main.halfRes) ? "Small":string.Empty;
		// Both bounds are checked, so any out-of-range index yields an empty string.
		if (i >= 0 && i < mouths.Count)
		{
			return isSmall + mouths[i] + ".png";
		}
		return string.Empty;
	}

	public static string GetHairTexture(int i, string gender)
	{
		string isSmall = (Main.halfRes) ? "Small":string.Empty;
		List<string> hairs = (gender == "M") ? hairs_m : hairs_f;

        // Example: i = 12 with gender "M" gives "Data/Character/Hair/N/Hair_N_1.png". Any i of 20
        // or more falls back to index 0, and a negative i throws.
        if (i < hairs.Count)
        {
            return isSmall + "Data/Character/Hair/" + hairs[i] + ".png";
        }
        else {

            return isSmall + "Data/Character/Hair/" + hairs[0] + ".png";
        }

	}
}
