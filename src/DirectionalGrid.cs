/*
 * Lays out the nodes of a DirectionalTree as equal cells in a grid and draws elbowed lines from
 * each node to its parents. Populate sets the container's preferred height, then places one reused
 * or newly cloned element per node and hides any elements left over. SetOrAddElement records each
 * node id against its element, and LateUpdate reads that map every frame to redraw all connecting
 * lines from a pool of UILineRenderers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class DirectionalGrid : MonoBehaviour
{
    [SerializeField]
    protected RectTransform root;

    [SerializeField]
    protected Transform template;

    [SerializeField]
    protected Vector2 CellSize = new Vector2(250.0f, 250.0f);

    [SerializeField]
    protected Vector2 CellSpacing = new Vector2(100.0f, 100.0f);

    [SerializeField]
    protected RectOffset padding;

    [SerializeField]
    protected UILineRendererPool Pool = new UILineRendererPool();


    private DirectionalTree tree;

    /// <summary>
    /// Maps node ids to the element placed for them. LateUpdate depends on it having an entry for
    /// every node and parent in the tree.
    /// </summary>
    private Dictionary<int, IDataElement> elementLookup = new Dictionary<int, IDataElement>();
    private List<IDataElement> elements = new List<IDataElement>();

    /// <summary>
    /// The tree's size, which the code adds one to before multiplying by cell size plus spacing to
    /// get the grid's pixel extent.
    /// </summary>
    private Vector2 treeSize = Vector2.zero;

    public ReadOnlyCollection<IDataElement> Elements
    {
        get
        {
            return elements.AsReadOnly();
        }
    }

    public int Count
    {
        get
        {
            // Counts only active elements, because Populate hides extra elements instead of
            // destroying them.
            return elements.FindAll((element) => element.gameObject.activeSelf).Count;
        }
    }

    public Transform Root
    {
        get
        {
            return root;
        }
    }

    private void Start()
    {
        // The template stays hidden, and CreateElementFromPrefab activates each clone.
        template.gameObject.SetActive(false);
    }

    private void Reset()
    {
        root = base.transform as RectTransform;
    }

    public void Clear()
    {
        foreach (var element in elements)
        {
            Destroy(element.gameObject);
        }
        elements.Clear();


        // Returns every line to the pool. Entries in elementLookup are kept.
        Pool.ReleaseAll();
    }



    public virtual void Populate(DirectionalTree tree)
    {
        int index = 0;

        this.tree = tree;
        treeSize = tree != null ? tree.Size : Vector2.zero;

        // Rebuilding the parent's layout first makes root.sizeDelta current, which SetOrAddElement
        // uses to center the grid.
        LayoutRebuilder.ForceRebuildLayoutImmediate(root.parent as RectTransform);

        LayoutElement element = root.GetComponent<LayoutElement>();
        if(element != null)
        {
            // With treeSize (2,3), a 250 cell and 100 spacing, this is (3,4) * 350 = (1050,1400),
            // so the preferred height becomes 1400 plus vertical padding.
            Vector2 cellSize = (treeSize + Vector2.one) * (CellSize + CellSpacing);

            // A tree whose size components sum to 1 or less gets a preferred height of zero.
            if(treeSize.x + treeSize.y > 1)
            {
                element.preferredHeight = cellSize.y + padding.vertical;
            }
            else
            {
                element.preferredHeight = 0.0f;
            }
        }

        if(tree != null)
        {
            foreach (DirectionalTreeNode node in tree)
            {
                SetOrAddElement(index++, node);
            }
        }

        // Elements beyond this tree's node count are hidden, ready for reuse by a bigger tree
        // later.
        for (; index < elements.Count; index++)
        {
            elements[index].gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // All lines are released and drawn again each frame, so the line count follows the edges
        // and the current element positions.
        Pool.ReleaseAll();

        // Draw connections as lines
        if(tree != null)
        {
            foreach (DirectionalTreeNode node in tree)
            {
                foreach (DirectionalTreeNode parentId in node.parents)
                {
                    Connect(
                        elementLookup[node.id].gameObject.transform as RectTransform,
                        elementLookup[parentId.id].gameObject.transform as RectTransform
                        );
                }
            }
        }

    }


    public void SetOrAddElement(int index, DirectionalTreeNode node)
    {
        IDataElement iDataElement = null;
        Transform uiElement = null;

        if (elements.Count > index)
        {
            iDataElement = elements[index];
        }
        else
        {
            uiElement = CreateElementFromPrefab();
            iDataElement = uiElement.gameObject.GetComponent<IDataElement>();
            elements.Add(iDataElement);
        }

        if (uiElement == null)
        {
            uiElement = iDataElement.gameObject.GetComponent<Transform>();
        }

        elementLookup[node.id] = iDataElement;

        if (uiElement != null)
        {
            RectTransform transform = uiElement as RectTransform;

            // Centers the grid horizontally. With root width 1200 and treeSize.x 2 the grid is 3 *
            // 350 = 1050 wide, giving an offset of 75. The vertical part is zeroed, so the grid
            // stays top-aligned.
            Vector2 paddingOffset = root.sizeDelta - Vector2.Scale(treeSize + Vector2.one, CellSpacing + CellSize);
            paddingOffset /= 2.0f;
            paddingOffset.y = 0.0f;

            // Y is negated so rows grow downward. Node (1,2) with 250 cells and 100 spacing lands
            // at (350,-700), plus padding and the centering offset.
            Vector2 position = new Vector2(node.X, -node.Y);

            uiElement.localPosition = Vector2.Scale(position, CellSize) + Vector2.Scale(position, CellSpacing) + new Vector2(padding.left, -padding.top) + paddingOffset;

            if (transform)
            {
                transform.sizeDelta = CellSize;
            }
        }

        if (iDataElement != null)
        {
            iDataElement.gameObject.SetActive(true);
            iDataElement.Populate(node.researchableDefinition);
        }
    }

    private void Connect(RectTransform child, RectTransform parent)
    {
        UILineRenderer line = Pool.GetAvailable();
        line.transform.SetParent(transform);
        line.transform.Identity();

        Vector2 start = child.anchoredPosition;
        // The end point is the parent's position moved down by one cell height.
        Vector2 stop = parent.anchoredPosition - Vector2.Scale(Vector2.up, CellSize);
        // Both points move by the same x amount, so the line's shape does not change.
        start -= ((root.sizeDelta - CellSize) / 2.0f) * Vector2.right;
        stop -= ((root.sizeDelta - CellSize) / 2.0f) * Vector2.right;
        // The vertical midpoint where the elbow runs sideways. For start (0,-700) and stop
        // (350,-250) it is -475, giving points (0,-700), (0,-475), (350,-475), (350,-250).
        float side = ((stop.y - start.y) / 2.0f) + start.y;

        // When child and parent share a column, a straight two-point line is used instead of an
        // elbow.
        if (Mathf.Approximately(start.x, stop.x))
        {
            line.Points = new Vector2[]
            {
                start,
                stop
            };
        }
        else
        {
            line.Points = new Vector2[]
            {
                start,
                new Vector2(start.x, side),
                new Vector2(stop.x, side),
                stop
            };
        }
    }

    protected Transform CreateElementFromPrefab()
    {
        Transform transform = root.CreateChild(template, true, Vector2.zero);
        transform.gameObject.SetActive(true);
        return transform;
    }
}
