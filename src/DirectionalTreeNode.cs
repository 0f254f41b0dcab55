/*
 * Node of DirectionalTree: the parameterless constructor makes the root (isHead true, id 0, no
 * definition), the other wraps a research definition and takes its ID. Both start with empty
 * parent and child lists, and the tree's layout pass fills in Y, X, C and isVisited.
 */
using System.Collections.Generic;

public class DirectionalTreeNode
{
    public readonly int id;

    public readonly bool isHead;

    public int Y;
    public float X;
    public int C;

    /// <summary>
    /// Lets the layout pass place a node reachable through several parents only once.
    /// </summary>
    public bool isVisited;

    public ServiceResearchableDefinition researchableDefinition;

    public List<DirectionalTreeNode> children;
    public List<DirectionalTreeNode> parents;

    public DirectionalTreeNode()
    {
        this.id = 0;

        this.Y = 0;
        this.X = 0f;
        this.C = 0;

        this.isVisited = false;

        this.isHead = true;

        this.researchableDefinition = null;

        this.children = new List<DirectionalTreeNode>();
        this.parents = new List<DirectionalTreeNode>();
    }

    public DirectionalTreeNode(ServiceResearchableDefinition definition)
    {
        this.id = definition.ResearchID;

        this.Y = 0;
        this.X = 0f;
        this.C = 0;

        this.isVisited = false;

        this.isHead = false;

        this.researchableDefinition = definition;

        this.children = new List<DirectionalTreeNode>();
        this.parents = new List<DirectionalTreeNode>();
    }
}
