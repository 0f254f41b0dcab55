/*
 * Lays out research definitions as a layered tree: each definition becomes a node, linked to the
 * research prerequisites of the level the user would research next, and nodes without
 * prerequisites hang under a synthetic root. A depth-first pass assigns each node a row (Y) and an
 * X that centres parents over their children. A second pass recentres nodes with several parents,
 * and a final pass shifts everything so the leftmost laid-out node sits at X 0 and records the
 * extents in Size. Enumeration yields every node except the root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DirectionalTree : IEnumerable
{
    private List<DirectionalTreeNode> nodes = new List<DirectionalTreeNode>();
    private Dictionary<int, DirectionalTreeNode> nodeQuickRef = new Dictionary<int, DirectionalTreeNode>();
    private Dictionary<int, List<DirectionalTreeNode>> rows = new Dictionary<int, List<DirectionalTreeNode>>();
    /// <summary>
    /// Largest X placed so far on each row, so later subtrees reaching that row start to its right.
    /// </summary>
    private Dictionary<int, float> rightMost = new Dictionary<int, float>();

    public DirectionalTreeNode root = new DirectionalTreeNode();
    public Vector2 Size = Vector2.zero;

    private float spaceX = 1f;
    private int spaceY = 1;

    private Vector2 treeXRange = Vector2.zero;

    public DirectionalTree(List<ServiceResearchableDefinition> researchableDefinitions)
    {
        this.rows = new Dictionary<int, List<DirectionalTreeNode>>();

        this.root.children = new List<DirectionalTreeNode>();

        this.Size = Vector2.zero;

        for (int i = 0; i < researchableDefinitions.Count; i++)
        {
            var tmp = new DirectionalTreeNode(researchableDefinitions[i]);

            this.nodes.Add(tmp);
            this.nodeQuickRef[researchableDefinitions[i].ResearchID] = tmp;
        }

        foreach (DirectionalTreeNode currentNode in this.nodes)
        {
            if (currentNode.researchableDefinition == null)
            {
                continue;
            }

            if (currentNode.researchableDefinition.Levels.Count <= 0)
            {
                continue;
            }

            var requiredResearch = Managers.Research.GetUserResearch(currentNode.id);
            // Target level is one above the user's level, or 1 when none is recorded, clamped to
            // MaxLevel; e.g. level 3 of 5 gives 4, and level 5 of 5 stays 5.
            var requiredResearchLevel = requiredResearch != null ? requiredResearch.Level + 1 : 0;

            requiredResearchLevel = Mathf.Clamp(requiredResearchLevel, 1, currentNode.researchableDefinition.MaxLevel);

            ServiceResearchableLevelDefinition levelData = null;

            currentNode.researchableDefinition.Levels.TryGetValue(requiredResearchLevel, out levelData);

            var requirements = levelData ? levelData.Cost : null;

            if (requirements == null || AssetUtils.IsNullOrEmpty(requirements.ResearchReqs))
            {
                this.root.children.Add(currentNode);

                continue;
            }

            foreach (var item in requirements.ResearchReqs)
            {
                // Prerequisites without a node are skipped, so a node whose requirements all point
                // outside the list gets no parent, is never reached from the root, and keeps
                // default X and Y before the final shift.
                if (this.nodeQuickRef.ContainsKey(item.ResearchID))
                {
                    currentNode.parents.Add(this.nodeQuickRef[item.ResearchID]);

                    this.nodeQuickRef[item.ResearchID].children.Add(currentNode);
                }
            }
        }

        // Root sits on row -1 so its children land on row 0.
        this.RecursivePropertySetter(this.root, 0f, -1);
        this.treeXRange = new Vector2(float.MaxValue, float.MinValue);
        foreach (DirectionalTreeNode childNode in this.root.children)
        {
            this.RecursiveRealignment(childNode);
        }

        var rootX = this.treeXRange.x;

        foreach (DirectionalTreeNode node in this.nodes)
        {
            // Subtracts the leftmost X seen during realignment; unreached nodes did not count
            // toward that minimum but are shifted too.
            node.X -= rootX;
            this.Size.x = Mathf.Max(node.X, this.Size.x);
            this.Size.y = Mathf.Max(node.Y, this.Size.y);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return (IEnumerator)GetEnumerator();
    }

    public List<DirectionalTreeNode>.Enumerator GetEnumerator()
    {
        return nodes.GetEnumerator();
    }

    /// <summary>
    /// Returns the X given to treeNode, which the caller passes as the start for the next sibling.
    /// An already visited node returns the incoming x unchanged, so each node is placed once, under
    /// the first parent that reaches it.
    /// </summary>
    private float RecursivePropertySetter(DirectionalTreeNode treeNode, float x, int y)
    {
        if (treeNode.isVisited)
        {
            return x;
        }

        treeNode.isVisited = true;
        treeNode.Y = y;

        if (!this.rows.ContainsKey(y))
        {
            this.rows.Add(y, new List<DirectionalTreeNode>());
        }

        this.rows[y].Add(treeNode);

        y += this.spaceY;

        // startX is the larger of x plus spacing and the next row's rightmost X plus spacing, or
        // half spacing if that row is empty. With spacing 1, root gets max(0.5, 0+1) = 1; a leaf
        // first child called with x 1 gets X max(0.5, 2) = 2, and its leaf sibling gets 3.
        var rowStart = this.rightMost.ContainsKey(y) ? this.rightMost[y] + this.spaceX : this.spaceX / 2f;
        var startX = Mathf.Max(rowStart, x + this.spaceX);

        float? minChildX = null;

        if (!AssetUtils.IsNullOrEmpty(treeNode.children))
        {
            float childX = startX;
            for (int i = 0; i < treeNode.children.Count; i++)
            {
                treeNode.children[i].C = i;

                childX = this.RecursivePropertySetter(treeNode.children[i], childX, y);

                minChildX = minChildX != null ? Mathf.Min(childX, minChildX.Value) : childX;
            }

            // A parent sits midway between its smallest child X and the last returned X; e.g.
            // children at 2 and 4 put it at 3. If every child was already placed elsewhere, the
            // result is startX.
            treeNode.X = minChildX != null ? (childX - minChildX.Value) / 2f + minChildX.Value : startX;
        }
        else
        {
            treeNode.X = startX;
        }

        this.rightMost[treeNode.Y] = this.rightMost.ContainsKey(treeNode.Y) ? Mathf.Max(treeNode.X, this.rightMost[treeNode.Y]) : treeNode.X;

        return treeNode.X;
    }

    private void RecursiveRealignment(DirectionalTreeNode treeNode)
    {
        // A node with several parents moves, with its whole subtree, to the midpoint of their X
        // range, but only when none of those parents has another child; e.g. parents at 2 and 6
        // move it to 4.
        if (treeNode.parents.Count > 1)
        {
            bool parentHasSiblings = false;
            var parentRange = new Vector2(float.MaxValue, float.MinValue);

            treeNode.parents.ForEach(delegate (DirectionalTreeNode x)
            {
                parentHasSiblings |= x.children.Count > 1;
                parentRange.x = Mathf.Min(parentRange.x, x.X);
                parentRange.y = Mathf.Max(parentRange.y, x.X);
            });

            if (!parentHasSiblings)
            {
                var centerX = (parentRange.y - parentRange.x) / 2f + parentRange.x;
                if (!Mathf.Approximately(treeNode.X, centerX))
                {
                    this.RecursiveOffset(treeNode, centerX - treeNode.X);
                }
            }
        }

        this.treeXRange.x = Mathf.Min(this.treeXRange.x, treeNode.X);
        this.treeXRange.y = Mathf.Max(this.treeXRange.y, treeNode.X);

        foreach (DirectionalTreeNode childNode in treeNode.children)
        {
            this.RecursiveRealignment(childNode);
        }
    }

    private void RecursiveOffset(DirectionalTreeNode treeNode, float value)
    {
        treeNode.X += value;
        foreach (DirectionalTreeNode childNode in treeNode.children)
        {
            this.RecursiveOffset(childNode, value);
        }
    }
}
