/*
 * Builds game pieces in code with the Build helpers and checks them alone or on the start scene.
 * The pieces are the tree creator assembling and sorting a tree from prefab pieces, the play
 * button's hover, the loading bar on the way to the lottery, and the list's scrolling and tap to
 * expand. The constructor's three-second wait lets the start scene load before each test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Build;

public class PieceTests : GameTest
{
    public PieceTests() => Run("wait 3");

    /// <summary>
    /// Makes a piece with a SpriteRenderer, the component T and the given number of child Point
    /// objects. A branch or trunk takes the points as its Branches, and a trunk also gets an Attach
    /// child as its AttachPoint.
    /// </summary>
    static Transform Piece<T>(string name, int points) where T : Component
    {
        var g = Go(name);
        g.Add<SpriteRenderer>();
        var piece = g.Add<T>();
        var at = new Transform[points];
        for (int i = 0; i < points; i++) at[i] = Go("Point", g.transform, i - 1, 1).transform;
        if (piece is SFTreeCreatorBranch b) b.Branches = at;
        if (piece is SFTreeCreatorTrunk t) { t.Branches = at; t.AttachPoint = Go("Attach", g.transform, 0, 2).transform; }
        return g.transform;
    }

    [Fact]
    public void TheTreeCreatorBuildsATreeOfPiecesAndSortsIt()
    {
        var tree = Go("Tree").Add<SFTreeCreator>(t =>
        {
            t.Bases = new[] { Host.Prefab(() => Piece<SFTreeCreatorTrunk>("Base", 2)) };
            t.Trunks = new[] { Host.Prefab(() => Piece<SFTreeCreatorTrunk>("Trunk", 2)) };
            t.Tips = new[] { Host.Prefab(() => Piece<SFTreeCreatorTrunk>("Tip", 1)) };
            t.BranchesA = new[] { Host.Prefab(() => Piece<SFTreeCreatorBranch>("Branch", 3)) };
            t.Leaves = new[] { Host.Prefab(() => Go("Leaf").Add<SpriteRenderer>().transform) };
            t.LeavesBig = new[] { Host.Prefab(() => Go("BigLeaf").Add<SpriteRenderer>().transform) };
            t.GFX = Go("GFX", t.transform).transform;
            t.Layer = "Trees";
            t.SortingOffset = 10;
        });
        // Building twice also checks that the second build replaces the first, since GFX must end
        // with one child.
        tree.CreateTree();
        tree.CreateTree();
        var srs = tree.GetComponentsInChildren<SpriteRenderer>();
        int[] Orders(string name) => srs.Where(r => r.name == name + "(Clone)").Select(r => r.sortingOrder).ToArray();
        var tip = srs.Single(r => r.name == "Tip(Clone)").transform;
        // The tip hangs on a trunk whose parent's parent is GFX.
        Assert.True(tip.parent.name == "Trunk(Clone)" && tip.parent.parent.parent == tree.GFX && tree.GFX.childCount == 1);
        // With SortingOffset 10, the base, trunk and tip sort at 10.
        Assert.Equal(new[] { 10, 10, 10 }, Orders("Base").Concat(Orders("Trunk")).Concat(Orders("Tip")));
        int n = Orders("BigLeaf").Length;
        Assert.InRange(n, 2, 4);
        // Big leaves take consecutive orders from 50, one each; for example, n = 3 gives 50, 51
        // and 52.
        Assert.Equal(Enumerable.Range(50, n), Orders("BigLeaf").OrderBy(o => o));
        // Exactly n branches sort at 11.
        Assert.Equal(n, Orders("Branch").Count(o => o == 11));
        // There are two to three small leaves per big leaf, each sorting from 40 to 42.
        Assert.InRange(Orders("Leaf").Length, 2 * n, 3 * n);
        Assert.All(Orders("Leaf"), o => Assert.InRange(o, 40, 42));
        Assert.All(srs, r => Assert.Equal(SortingLayer.NameToID("Trees"), r.sortingLayerID));

        tree.SortingOffset = 0;
        // Setting the offset back to 0 and re-sorting moves the orders down by 10: the big leaves
        // start at 40 and the first renderer sorts at 0.
        tree.UpdateSortings();
        Assert.Equal(Enumerable.Range(40, n), Orders("BigLeaf").OrderBy(o => o));
        Assert.Equal(0, srs[0].sortingOrder);
    }

    [Fact]
    public void ThePlayButtonHoversAroundItsPlace()
    {
        var play = Find("PlayButton").transform;
        var start = play.parent.position;
        var dy = new List<float>();
        // Seventy samples 0.1 s apart cover seven seconds of hovering.
        for (int i = 0; i < 70; i++)
        {
            Run("wait 0.1");
            Assert.Equal(start.x, play.position.x);
            dy.Add(play.position.y - start.y);
        }
        // The button moves only vertically, reaching between 9 and 10 above and below its parent's
        // position.
        Assert.InRange(dy.Max(), 9, 10);
        Assert.InRange(dy.Min(), -10, -9);
    }

    [Fact]
    public void TheLotteryButtonLoadsItsSceneBehindTheLoadingBar()
    {
        var bar = SFLevelLoader.Instance.ProgressBar;
        var shown = new List<float>();
        Run("click LotteryButton");
        for (int frame = 0; frame < 100; frame++)
        {
            // The bar's text is read as a number after its percent sign is dropped, only on frames
            // where the bar is active.
            if (bar.gameObject.activeSelf) shown.Add(float.Parse(bar.ProgressText.text.TrimEnd('%')));
            Host.Frame();
        }
        Assert.True(shown.Count > 1 && shown.Last() > shown.First());
        // Progress must rise overall and never fall; within 100 frames the bar is hidden and the
        // lottery scene loaded.
        Assert.Equal(shown.OrderBy(p => p), shown);
        Assert.False(bar.gameObject.activeSelf);
        Assert.Equal("CakeGame", Host.SceneName);
    }

    [Fact]
    public void TheListScrollsWithinItsContentAndExpandsOneTappedItem()
    {
        var rect = Ui("List", null, 0, 0, 200, 200);
        var items = new RectTransform[3];
        // Three items 100 high go in a 200 by 200 list, each with an Animator that carries the
        // IsExpanded flag.
        for (int i = 0; i < 3; i++) items[i] = Ui("Item", rect, 0, 0, 200, 100).gameObject.Add<Animator>().transform as RectTransform;
        rect.gameObject.Add<SFList>(l => l.Items = items);
        Host.Frame();
        var trigger = rect.GetComponent<EventTrigger>();
        PointerEventData At(float y) => new PointerEventData { position = new Vector2(0, y) };
        // The items are laid out 5 from the top and 105 apart: −5, −110 and −215.
        Assert.Equal(new[] { -5f, -110f, -215f }, items.Select(t => t.anchoredPosition.y));

        trigger.OnBeginDrag(At(0));
        trigger.OnDrag(At(50));
        // A drag of 50 moves the items up by 50: −5 + 50 = 45.
        Assert.Equal(45f, items[0].anchoredPosition.y);
        trigger.OnDrag(At(1000));
        // Scrolling is clamped: the first item stops at 110 going up and at its starting −5 going
        // down.
        Assert.Equal(110f, items[0].anchoredPosition.y);
        trigger.OnDrag(At(-1000));
        Assert.Equal(-5f, items[0].anchoredPosition.y);

        bool[] Expanded() => items.Select(t => t.GetComponent<Animator>().GetBool("IsExpanded")).ToArray();
        // Each case gives a press height, a release height and the item expected to be expanded. A
        // tap expands its item alone and collapses the other. The last press, released 15 higher,
        // leaves item 0 expanded.
        foreach (var (down, up, expanded) in new[] { (-110f, -110f, 1), (-5f, -5f, 0), (-215f, -200f, 0) })
        {
            trigger.OnPointerDown(At(down));
            trigger.OnPointerUp(At(up));
            Assert.Equal(Enumerable.Range(0, 3).Select(i => i == expanded), Expanded());
        }
    }
}
