/*
 * Describes one terrain kind; CreateTile instantiates a random prefab from Tiles.
 */
using System;
using UnityEngine;

public class TerrainTileType : ScriptableObject {
    [SerializeField]
    public GameObject[] Tiles;

    [SerializeField]
    public bool Walkable;

    public GameObject CreateTile() {
        // Any index from 0 to Length-1 can be picked; an empty Tiles throws.
        int tileVariant = UnityEngine.Random.Range(0, Tiles.Length);
        GameObject tile = Instantiate(Tiles[tileVariant]);
        return tile;
    }
}
