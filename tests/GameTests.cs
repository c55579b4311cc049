/*
 * Plays the example scene, built with seed 1, through the same typed commands as the console, then
 * checks cells, orbs, the HUD text and the animator state. Each test gets a new instance and so a
 * new scene, because Build first clears the engine's scene, and the constructor's two frames match
 * Main's start. Helpers read a cell by x and y, format the HUD as actions, turn and state, and
 * skip a turn by zeroing the animator's actionsLeft. The last test calls HorizontalCombo.FindCombo
 * directly on a hand-built cell array.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game played through the scene as the example builds it, with seed 1. Its board at start:
// 9 . . . F W W      5 . . . . . .      1 . . W W F W
// 8 . . . . F W      4 . . . . F F      0 . . . . E W
// 7 . F E W E E      3 . . E F E E
// 6 . F E F E W      2 . . . W F E
public class GameTests
{
    GameScene scene = GameScene.Build(1);

    /// <summary>
    /// wait 0.04 is two frames, so Start has run and the animator is in PlayerTurn before any test
    /// acts.
    /// </summary>
    public GameTests() => Play("wait 0.04");

    void Play(params string[] commands)
    {
        // Run returns null only for a valid command, so a typo in a test fails here rather than
        // doing nothing.
        foreach (var command in commands)
            Assert.Null(scene.Run(command));
    }

    Cell At(int x, int y) => scene.grid.cells[x, y];

    /// <summary>
    /// Reads as actions, turn and state, for example "3 1 PlayerTurn" at the start.
    /// </summary>
    string Hud => scene.ui.actionsLeftTxt.text + " " + scene.ui.turnTxt.text + " " + scene.animator.state;

    void SkipTurn()
    {
        // Zeroing the integer takes the PlayerTurn to SpellCasting transition without any move.
        // 1.2 s is 60 frames, enough in these tests for the turn to come back to the player.
        scene.animator.SetInteger("actionsLeft", 0);
        Play("wait 1.2");
    }

    [Fact]
    public void LayingTheGridJoinsEachCellAtItsPlace()
    {
        // 6 columns by 10 rows.
        Assert.Equal(60, scene.grid.GetComponentsInChildren<Cell>().Length);
        for (int x = 0; x < 6; x++)
            for (int y = 0; y < 10; y++)
            {
                Assert.Equal(new Vector3(x, y, 0), At(x, y).transform.localPosition);
                Assert.Same(scene.grid, At(x, y).grid);
            }
    }

    [Fact]
    public void StartFillsLinesFromTheRightEdge()
    {
        // Half the cells hold an orb, and no row has an empty cell to the right of a filled one,
        // so each row's orbs sit against x = 5.
        Assert.Equal(30, scene.grid.cells.Cast<Cell>().Count(c => c.orb != null));
        for (int y = 0; y < 10; y++)
            for (int x = 1; x < 6; x++)
            {
                Assert.False(At(x - 1, y).orb != null && At(x, y).orb == null);
                if (At(x, y).orb != null)
                    Assert.Equal(new Vector3(x, y, 0), At(x, y).orb.transform.localPosition);
            }
        Assert.Equal("3 1 PlayerTurn", Hud);
    }

    [Fact]
    public void HoverHighlightsAndPreviewsTheSelectedOrb()
    {
        Play("hover 2 4");
        Assert.True(At(2, 4).selectedBackground.activeSelf);
        // With the fire orb from (3, 9) selected, hovering the empty row 5 shows no highlight but
        // moves the orb to the row's right end as a preview.
        Play("click 3 9", "hover 1 5");
        Assert.False(At(1, 5).selectedBackground.activeSelf);
        Assert.Equal(new Vector3(5, 5, 0), At(3, 9).orb.transform.localPosition);
    }

    [Fact]
    public void MovesSpendActionsOnlyWhenAnOrbChangesPlace()
    {
        // Moving fire to row 5 costs an action; clicking water twice drops the selection and costs
        // none.
        Orb fire = At(3, 9).orb, water = At(2, 1).orb;
        Play("click 3 9", "click 0 5");
        Assert.Same(fire, At(5, 5).orb);
        Assert.Null(At(3, 9).orb);
        Assert.Equal("2 1 PlayerTurn", Hud);

        Play("click 2 1", "click 2 1");
        Assert.Same(water, At(2, 1).orb);
        Assert.False(scene.grid.isOrbSelected.Value);
        Assert.Equal("2 1 PlayerTurn", Hud);

        // Line 7 then holds six orbs and refuses another.
        Play("click 2 1", "click 0 7", "click 3 1", "click 0 7");
        // Water fills (0, 7) for one action. The orb at (3, 1) is refused, stays put and stays
        // selected, and the count stays at 1.
        Assert.Same(water, At(0, 7).orb);
        Assert.NotNull(At(3, 1).orb);
        Assert.True(scene.grid.isOrbSelected.Value);
        Assert.Equal("1 1 PlayerTurn", Hud);
    }

    [Fact]
    public void ThreeAlikeFromTheRightEdgeLockIntoACombo()
    {
        // Taking W from line 7 slides E beside the two E at its right edge.
        Play("click 3 7", "click 0 5");
        // The three E at x = 3 to 5 form the one combo, listed from the right edge inward, and
        // their orbs are marked as locked.
        Combo combo = Assert.Single(scene.grid.comboReady);
        Assert.Equal(new[] { At(5, 7), At(4, 7), At(3, 7) }, combo.cells);
        Assert.All(combo.cells, c => Assert.True(c.orb.comboActivated));

        // A locked orb cannot be selected.
        Play("click 5 7");
        Assert.False(scene.grid.isOrbSelected.Value);
    }

    [Fact]
    public void ShowGridTogglesTheBackgrounds()
    {
        Play("press ShowGrid");
        Assert.All(scene.grid.cells.Cast<Cell>(), c => Assert.False(c.background.activeSelf));
        Play("press ShowGrid");
        Assert.All(scene.grid.cells.Cast<Cell>(), c => Assert.True(c.background.activeSelf));
    }

    // Line 7's combo, then two moves that align nothing.
    void PlayComboTurn() => Play("click 3 7", "click 0 5", "click 3 9", "click 0 8", "click 4 9", "click 0 6");

    [Fact]
    public void ATurnCastsSpellsThenMonstersStepLeft()
    {
        PlayComboTurn();
        // Captured before the spell is cast, since the combo's cells change their orbs while it is
        // cast.
        Orb[] spell = scene.grid.comboReady[0].cells.Select(c => c.orb).ToArray();
        Orb fire = At(2, 7).orb;
        Assert.Equal("0 1 SpellCasting", Hud);
        Play("wait 0.5");
        // After 0.5 s (25 frames) the first orb has flown past x = 6, the orb grid's right edge,
        // and the second is already inactive.
        Assert.True(spell[0].transform.position.x > 6);
        Assert.False(spell[1].gameObject.activeSelf);

        Play("wait 1.5");
        Assert.All(spell, o => Assert.False(o.gameObject.activeSelf));
        Assert.Same(fire, At(5, 7).orb);
        Assert.Null(At(4, 7).orb);
        // The lone monster stands at (12, 5), and the HUD shows a full 3 actions on turn 2.
        Assert.Equal(new Vector3(12, 5, 0), Assert.Single(Object.FindObjectsOfType<Monster>()).transform.position);
        Assert.Equal("3 2 PlayerTurn", Hud);
    }

    [Fact]
    public void RespawnOrbsPutsRemovedOrbsBackForOneAction()
    {
        // At the start nothing has been removed and the count stays at 3; after the combo turn the
        // respawn restores all 30 orbs for one action.
        Play("press RespawnOrbs");
        Assert.Equal("3 1 PlayerTurn", Hud);
        PlayComboTurn();
        Play("wait 2", "press RespawnOrbs");
        Assert.Equal(30, scene.grid.cells.Cast<Cell>().Count(c => c.orb != null && c.orb.gameObject.activeSelf));
        Assert.Equal("2 2 PlayerTurn", Hud);
    }

    [Fact]
    public void ASpellKillsTheMonsterOnItsLine()
    {
        SkipTurn();
        Assert.Equal(5f, Assert.Single(Object.FindObjectsOfType<Monster>()).transform.position.y);
        // Three fire orbs moved to the monster's row 5 form a combo. The third move ends the turn,
        // and the spell kills the monster within a second.
        Play("click 3 9", "click 0 5", "click 1 7", "click 0 5", "click 1 6", "click 0 5", "wait 1");
        Assert.Empty(Object.FindObjectsOfType<Monster>());
    }

    [Fact]
    public void AMonsterPassingColumnZeroEndsTheGame()
    {
        // Seven skipped turns still leave the game in PlayerTurn; the eighth ends it, after which
        // clicks select nothing.
        for (int i = 0; i < 7; i++)
            SkipTurn();
        Assert.Equal("PlayerTurn", scene.animator.state);
        SkipTurn();
        Assert.Equal("GameOver", scene.animator.state);
        Play("click 2 1");
        Assert.False(scene.grid.isOrbSelected.Value);
    }

    [Fact]
    public void GizmosDrawTheMonstersGridEdges()
    {
        var output = new StringWriter();
        // Console output is captured to compare the lines printed by Gizmos.DrawLine.
        System.Console.SetOut(output);
        Play("gizmos");
        // The yellow edges at x = 5.5 and 11.5 span y from -0.5 to 9.5.
        Assert.Equal("Gizmos.DrawLine (5.5, -0.5, 0) (5.5, 9.5, 0) Color { r = 1, g = 1, b = 0, a = 1 }\n"
            + "Gizmos.DrawLine (11.5, -0.5, 0) (11.5, 9.5, 0) Color { r = 1, g = 1, b = 0, a = 1 }\n", output.ToString());
    }

    [Fact]
    public void MalformedLinesGetAMessage()
    {
        // An empty line, an unknown verb, a wrong word count, non-numbers and an unlisted button
        // each fall to the default message.
        Assert.All(new[] { "", "fly", "click 1", "hover a b", "press Jump", "wait soon" },
            line => Assert.StartsWith("not a command", scene.Run(line)));
    }

    [Fact]
    public void FindComboCountsRunsFromTheRightEdge()
    {
        Element a = ScriptableObject.CreateInstance<Element>(), b = ScriptableObject.CreateInstance<Element>();
        var combo = ScriptableObject.CreateInstance<HorizontalCombo>();
        combo.type = a;
        // A line a row, as drawn: '.' empty, L an a already locked into a combo.
        string[] lines = { "...aaa", ".aaaaa", "aaaaa.", ".aabaa", ".aaLaa" };
        // Cells are indexed [x, y], so each string is one row.
        var cells = new Cell[6, lines.Length];
        for (int y = 0; y < lines.Length; y++)
            for (int x = 0; x < 6; x++)
            {
                cells[x, y] = new GameObject().AddComponent<Cell>();
                if (lines[y][x] == '.')
                    continue;
                cells[x, y].orb = new GameObject().AddComponent<Orb>();
                cells[x, y].orb.element = lines[y][x] == 'b' ? b : a;
                if (lines[y][x] == 'L')
                    cells[x, y].orb.ActivateCombo();
            }
        // Only rows 0 and 1 give a combo, each made of the three cells from x = 5 inward. Row 1
        // holds five a but still gives three, row 2 does not touch the right edge, and the b in
        // row 3 and the locked L in row 4 break the run.
        Assert.Equal(new[] { new[] { cells[5, 0], cells[4, 0], cells[3, 0] }, new[] { cells[5, 1], cells[4, 1], cells[3, 1] } },
            combo.FindCombo(cells).Select(c => c.cells.ToArray()));
    }
}
