/*
 * Holds three integer color choices, for skin, eyes and hair, set by the constructor.
 */
using UnityEngine;

public class CustomizationData
{
    public int skinColor = 0;
    public int eyeColor = 0;
    public int hairColor = 0;

    public CustomizationData(int skin, int eye, int hair)
    {
        skinColor = skin;
        eyeColor = eye;
        hairColor = hair;
    }
}
