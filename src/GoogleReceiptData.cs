/*
 * Holds a receipt's JSON text and its signature as two plain strings.
 */
using UnityEngine;

public class GoogleReceiptData
{
    public string json;
    public string signature;
}
