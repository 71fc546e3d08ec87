/*
 * Builds a random 2D tree under GFX from prefab pieces: a base, then a trunk on the base's attach
 * point, then a tip on the trunk's, each tilted slightly. The pieces' SFTreeCreatorTrunk
 * connectors are gathered into BranchPoint, a random set of distinct slots gets big branches, and
 * CreateBranches adds two or three smaller branches to each. CreateLeaves and CreateLeavesBig then
 * hang one tinted leaf sprite per branch. Sorting orders are set by depth, then every sprite under
 * this object is moved to Layer and shifted by SortingOffset; UpdateSortings can later rebase
 * them.
 */
using UnityEngine;

public class SFTreeCreator : MonoBehaviour 
{
    public Transform[] Bases;
    public Transform[] Trunks;
    public Transform[] Tips;
    public Transform[] BranchesA;
    public Transform[] Leaves;
    public Transform[] LeavesBig;
    /// <summary>
    /// Every connector of the current tree: slot 0 is the tip's attach point, followed by the
    /// base's, the trunk's and the tip's Branches in that order; each CreateTree call rebuilds it.
    /// </summary>
    Transform[] BranchPoint;
    public Transform GFX;
    public int MinBaseBranches = 2;
    public int MaxBaseBranches = 4;
    public Color Color1 = Color.white;
    public Color Color2 = Color.white;
    public string Layer;
    public int SortingOffset;

    Transform[] _branchesA;
    /// <summary>
    /// Marks which BranchPoint slots already hold a big branch, so no slot gets two.
    /// </summary>
    bool[] _branchesApos;

    public void CreateTree()
    {
        // GetComponentsInChildren includes GFX itself, hence the skip below. The aux[i] check
        // passes over children that already went with a parent destroyed earlier in the loop,
        // since DestroyImmediate removes them at once.
        Transform[] aux = GFX.GetComponentsInChildren<Transform>();

        for(int i = 0; i < aux.Length; i++)
        {
            if(aux[i] && aux[i] != GFX)
            {
                DestroyImmediate(aux[i].gameObject);
            }
        }


        // Integer Random.Range excludes its max, so tilts run from -20 to 19 degrees and the
        // random array indices stay in range.
        Transform bse = Instantiate(Bases[Random.Range(0, Bases.Length)], transform.position, transform.rotation);
        bse.parent = GFX;
        bse.localEulerAngles = new Vector3(0, 0, Random.Range(-20, 20));
        SFTreeCreatorTrunk sftcBse = bse.GetComponent<SFTreeCreatorTrunk>();

        // Each piece spawns at the previous piece's AttachPoint and is parented to it, so the
        // tilts add up toward the tip.
        Transform trunk = Instantiate(Trunks[Random.Range(0, Trunks.Length)], sftcBse.AttachPoint.position, bse.rotation);
        trunk.parent = bse;
        trunk.localEulerAngles = new Vector3(0, 0, Random.Range(-20, 20));
        SFTreeCreatorTrunk sftcTrunk = trunk.GetComponent<SFTreeCreatorTrunk>();

        Transform tip = Instantiate(Tips[Random.Range(0, Tips.Length)], sftcTrunk.AttachPoint.position, trunk.rotation);
        tip.parent = trunk;
        tip.localEulerAngles = new Vector3(0, 0, Random.Range(-20, 20));
        SFTreeCreatorTrunk sftcTip = tip.GetComponent<SFTreeCreatorTrunk>();

        // Example: a base with 2 branches, a trunk with 3 and a tip with 1 give 7 slots. Slot 0 is
        // the tip attach point, 1–2 belong to the base, 3–5 to the trunk and 6 to the tip; for i =
        // 4 the loop takes trunk branch 4 - 1 - 2 = 1.
        int totalConnectors = 1 + sftcBse.Branches.Length + sftcTrunk.Branches.Length + sftcTip.Branches.Length;

        BranchPoint = new Transform[totalConnectors];
        BranchPoint[0] = sftcTip.AttachPoint;

        for(int i = 1; i < BranchPoint.Length; i++)
        {
            if(i < sftcBse.Branches.Length + 1)
            {
                BranchPoint[i] = sftcBse.Branches[i-1];
            }
            else if(i < sftcBse.Branches.Length + sftcTrunk.Branches.Length + 1)
            {
                BranchPoint[i] = sftcTrunk.Branches[i-1 - sftcBse.Branches.Length];
            }
            else
            {
                BranchPoint[i] = sftcTip.Branches[i-1 - sftcBse.Branches.Length - sftcTrunk.Branches.Length];
            }
        }

        // Base branches
        int baseBranch = Random.Range(MinBaseBranches, MaxBaseBranches + 1);
        // Max is raised by one because integer Random.Range excludes it, so the defaults give 2, 3
        // or 4 big branches.
        _branchesA = new Transform[baseBranch];
        _branchesApos = new bool[BranchPoint.Length];

        for(int i = 0; i < _branchesApos.Length; i++)
        {
            _branchesApos[i] = false;
        }

        for (int i = 0; i < baseBranch; i++)
        {
            // The search starts at slot 0 and redraws only while the slot is taken, so the first
            // big branch always goes on the tip attach point; later picks draw at random until a
            // free slot comes up.
            int randomPosAux = 0;
            while(_branchesApos[randomPosAux])
            {
                randomPosAux = Random.Range(0, BranchPoint.Length);
            }

            Transform trans = BranchPoint[randomPosAux];

            _branchesA[i] = Instantiate(BranchesA[Random.Range(0, BranchesA.Length)], trans.position, trans.rotation);
            // Branch size follows the connector's own x scale with up to 20% jitter either way,
            // e.g. 0.5 × 1.1 = 0.55.
            float scale = BranchPoint[randomPosAux].localScale.x * Random.Range(0.8f, 1.2f);
            _branchesA[i].localScale = new Vector3(scale, scale, scale);
            _branchesA[i].parent = BranchPoint[randomPosAux];
            _branchesApos[randomPosAux] = true;
            // The tilt is added after parenting, on top of the connector's rotation.
            _branchesA[i].eulerAngles += new Vector3(0, 0, Random.Range(-20, 20));

            CreateBranches(_branchesA[i]);
            // Big branches sort at 1 and sub-branches at 2. Small leaves get 30 plus their
            // connector index and big leaves 40 plus the branch index, so leaves draw above wood.
            _branchesA[i].GetComponentInChildren<SpriteRenderer>().sortingOrder = 1;
            CreateLeavesBig(_branchesA[i], 40 + i);
        }
        
        // Asignar Sortings
        int layerAux = SortingLayer.NameToID(Layer);
        // This covers every sprite under this object, not only GFX, and adds the offset to
        // whatever order each sprite already has.
        SpriteRenderer[] srs = this.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < srs.Length; i++)
        {
            srs[i].sortingLayerID = layerAux;
            srs[i].sortingOrder += this.SortingOffset;
        }              

        // Sets the base back to unit scale once all its children are placed.
        bse.localScale = Vector3.one;
    }

    void CreateBranches(Transform parentBranch)
    {

        SFTreeCreatorBranch sftcBranch = parentBranch.GetComponent<SFTreeCreatorBranch>();

        if(sftcBranch)
        {
            // Integer range, so each big branch gets two or three sub-branches, each on a distinct
            // connector tracked by tempBranches.
            int branches = Random.Range(2, 4);
            Transform[] _branches = new Transform[branches];

            bool[] tempBranches = new bool[sftcBranch.Branches.Length];
            for(int i = 0; i < tempBranches.Length; i++)
            {
                tempBranches[i] = false;
            }

            for(int i = 0; i < branches; i++)
            {
                int tempBranchRandom = 0;
                while(tempBranches[tempBranchRandom])
                {
                    tempBranchRandom = Random.Range(0, sftcBranch.Branches.Length);
                }

                Transform tempBranch = sftcBranch.Branches[tempBranchRandom];

                Transform a = Instantiate(BranchesA[Random.Range(0, BranchesA.Length)], tempBranch.position, tempBranch.rotation);
                a.parent = parentBranch;

                // Sub-branch scale is the parent's x scale times the connector's x scale times
                // 0.8–1, divided by 3, e.g. 1 × 0.9 × 0.9 / 3 = 0.27.
                float scale = parentBranch.localScale.x * sftcBranch.Branches[tempBranchRandom].localScale.x * Random.Range(0.8f, 1f) / 3;
                a.localScale = new Vector3(scale, scale, scale);

                tempBranches[tempBranchRandom] = true;
                a.eulerAngles += new Vector3(0, 0, Random.Range(-45, 45));
                a.GetComponentInChildren<SpriteRenderer>().sortingOrder = 2;
                CreateLeaves(a, 30 + tempBranchRandom);
            }
        }
    }


    void CreateLeaves(Transform parentBranch, int sorting)
    {
        SFTreeCreatorBranch sftcBranch = parentBranch.GetComponent<SFTreeCreatorBranch>();

        if(sftcBranch)
        {
            Transform tempBranch = sftcBranch.Branches[0];

            // Leaves spawn with identity rotation at connector 0, so they stay upright however the
            // branch is tilted, and each gets a random tint between Color1 and Color2.
            Transform l = Instantiate(Leaves[Random.Range(0, Leaves.Length)], tempBranch.position, Quaternion.identity);
            float scale = Random.Range(0.8f, 1);
            l.localScale = new Vector3(scale, scale, scale);
            l.parent = parentBranch;
            l.GetComponentInChildren<SpriteRenderer>().sortingOrder = sorting;
            l.GetComponentInChildren<SpriteRenderer>().color = Color.Lerp(this.Color1, this.Color2, Random.Range(0.0f, 1.0f));
        }
    }

    void CreateLeavesBig(Transform parentBranch, int sorting)
    {
        SFTreeCreatorBranch sftcBranch = parentBranch.GetComponent<SFTreeCreatorBranch>();

        if(sftcBranch)
        {
            Transform tempBranch = sftcBranch.Branches[0];

            // Same as CreateLeaves but draws from LeavesBig; only big branches use it.
            Transform l = Instantiate(LeavesBig[Random.Range(0, LeavesBig.Length)], tempBranch.position, Quaternion.identity);
            float scale = Random.Range(0.8f, 1);
            l.localScale = new Vector3(scale, scale, scale);
            l.parent = parentBranch;
            l.GetComponentInChildren<SpriteRenderer>().sortingOrder = sorting;
            l.GetComponentInChildren<SpriteRenderer>().color = Color.Lerp(this.Color1, this.Color2, Random.Range(0.0f, 1.0f));
        }
    }

    public void UpdateSortings()
    {
        // Reapplies Layer to every sprite under this object without rebuilding the tree.
        int layerAux = SortingLayer.NameToID(Layer);
        SpriteRenderer[] srs = this.GetComponentsInChildren<SpriteRenderer>();
        // Orders are rebased on the first renderer found: each becomes its old order minus that
        // first order plus SortingOffset, e.g. 5, 7, 45 with offset 10 become 10, 12, 50.
        int lastOrder = 0;
        for (int i = 0; i < srs.Length; i++)
        {
            if (i == 0)
            {
                lastOrder = srs[i].sortingOrder; 
            }
            srs[i].sortingLayerID = layerAux;
            srs[i].sortingOrder = srs[i].sortingOrder - lastOrder + SortingOffset;
        }
    }
}
