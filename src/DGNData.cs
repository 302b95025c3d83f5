using UnityEngine;

/// <summary>
/// One gallery category and its example robots: the same shape as PartData (category, image, and
/// units with name, asset and texture), which it reuses.
/// </summary>
[System.Serializable]
public class DGNData : PartData
{
}
