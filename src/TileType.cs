/*
 * Pairs a tile name with the prefab used to show that tile.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TileType
{
    public string name;
    public GameObject tileVisualPrefab;

    public TileType()
    {
    }
}
