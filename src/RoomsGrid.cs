/*
 * Builds a grid of cells cloned from a prefab under this object, centred horizontally with rows
 * running downward, and finds cells by column and row. CreateGrid fills the cells list row by row,
 * which is the order IndexFromLocation relies on. LateUpdate keeps the grid at matchTransform's
 * position when one is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex;
using DorvaDex.AbstractManagers;

public class RoomsGrid : MonoBehaviour
{
    [SerializeField]
    protected Transform cellPrefab;
    [SerializeField]
    protected Transform matchTransform;
    [SerializeField]
    protected Vector2 cellSize = new Vector2(200, 100);

    protected int _width = 4;
    protected int _height = 7;

    private List<Transform> cells = new List<Transform>();

    public void CreateGrid(int width, int height)
    {
        _width = width;
        _height = height;

        // The template is made active while it is cloned and hidden again afterwards, so the
        // template itself stays out of view.
        cellPrefab.gameObject.SetActive(true);
        for (int i = 0; i < _height; i++)
        {
            for (int j = 0; j < _width; j++)
            {
                CreateCell(j, i);
            }
        }
        cellPrefab.gameObject.SetActive(false);
    }

    private void CreateCell(int x, int y)
    {
        Transform cell = AssetUtils.CreateChild(transform, cellPrefab);
        // Columns are centred on x = 0 and each row sits half a cell below its index: with width
        // 4, column 0 lands at -1.5 cell widths and row 0 at -0.5 cell heights.
        cell.transform.localPosition = Vector2.Scale(new Vector2(x - ((_width - 1)/2f), -(y + .5f)), cellSize);
        cells.Add(cell);
    }

    public int IndexFromLocation(int x, int y)
    {
        // Row-major index: with width 4, (1, 2) gives 9. GetCell checks only this index against
        // the list.
        return x + y * _width;
    }

    public Transform GetCell(int x, int y)
    {
        int index = IndexFromLocation(x, y);
        if (index >= 0 && index < cells.Count)
        {
            return cells[index];
        }
        return null;
    }

    void LateUpdate()
    {
        if (matchTransform != null)
        {
            transform.position = matchTransform.position;
        }
    }
}
