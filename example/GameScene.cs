// The start: does the host's part with the engine stand-in. It builds what the scene file and
// its assets would hold, runs frames, takes typed commands and prints the board.
using System;
using System.Globalization;
using System.Linq;
using TALVADOR;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Holds the scene's grid, animator, monsters' grid and HUD, so that Run, Board and the tests can
/// reach the objects Build wires up.
/// </summary>
public class GameScene
{
    public GridSystem grid;
    public Animator animator;
    public MonstersGrid monsters;
    public GameUI ui;

    public static void Main(string[] args)
    {
        // The seed comes from the first argument (int.Parse throws on anything that is not an
        // integer) or else from the clock. Two frames then let every behaviour's Start run and the
        // animator enter its first state before the first board is printed.
        var scene = Build(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        Frames(2);
        Console.Write(scene.Board());
        // Reads commands until end of input. A line that is not a command prints the help message
        // instead of the board.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            string message = scene.Run(line);
            Console.Write(message != null ? message + "\n" : scene.Board());
        }
    }

    public static GameScene Build(int seed)
    {
        // Clears the previous scene's roots, routines and input, because each test builds a fresh
        // scene in the same process.
        Engine.NewScene();
        // Seeding Random makes runs repeatable for a given seed; the tests rely on seed 1.
        UnityEngine.Random.InitState(seed);
        var scene = new GameScene();
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        // The camera sits at z = -5 and ScreenPointToRay keeps the screen x and y. So mouse (2, 4)
        // casts along +z through world (2, 4) and meets the cell collider at z 0 after 0 - 0.5 -
        // (-5) = 4.5 units.
        camera.transform.position = new Vector3(2.5f, 4.5f, -5);

        var showGrid = ScriptableObject.CreateInstance<BooleanVariable>();
        showGrid.SetValue(true);
        var orbSelected = ScriptableObject.CreateInstance<BooleanVariable>();
        var actionsLeft = ScriptableObject.CreateInstance<IntVariable>();
        // InitialValue is what Reset restores; Value itself stays 0 until something calls Reset.
        actionsLeft.InitialValue = 3;
        var turn = ScriptableObject.CreateInstance<IntVariable>();
        var respawnOrbs = ScriptableObject.CreateInstance<GameEvent>();

        // Prefabs.
        var cellObject = new GameObject("Cell", true);
        // A 3D Collider makes the cell a target of the mouse ray, so the cell gets OnMouseEnter,
        // OnMouseExit and OnMouseDown.
        cellObject.AddComponent<Collider>();
        var cell = cellObject.AddComponent<Cell>();
        cell.showGrid = showGrid;
        cell.orbSelected = orbSelected;
        // Child parents these objects under the prefab. Instantiate therefore copies them with
        // each cell, and the copied Cell points at its own copies.
        cell.background = Child(cellObject, "background");
        cell.selectedBackground = Child(cellObject, "selectedBackground");
        // The highlight starts hidden; Board draws '<' only while it is active.
        cell.selectedBackground.SetActive(false);
        var spell = new GameObject("Spell", true).AddComponent<Spell>();
        spell.speed = 4;
        // One material object is shared by all orbs. Board compares a renderer's material to it by
        // reference to draw '*'.
        var selected = new Material { name = "selected" };
        // One prefab per element, each with its own material and Element asset named after it;
        // Board prints the name's first letter, F, W or E.
        Orb[] orbs = new[] { "Fire", "Water", "Earth" }.Select(name =>
        {
            var orbObject = new GameObject(name, true);
            orbObject.AddComponent<MeshRenderer>().material = new Material { name = name };
            // A Collider2D but no Collider: orbs take part in trigger contacts, but the mouse ray
            // never hits them, only the cell under them.
            orbObject.AddComponent<Collider2D>();
            var orb = orbObject.AddComponent<Orb>();
            orb.element = ScriptableObject.CreateInstance<Element>();
            orb.element.element = name;
            orb.selectedMaterial = selected;
            return orb;
        }).ToArray();
        var monsterObject = new GameObject("Monster", true);
        // Monsters also get only a Collider2D, so they can touch orbs through OnTriggerEnter2D and
        // are never hit by the mouse ray.
        monsterObject.AddComponent<Collider2D>();
        var monster = monsterObject.AddComponent<Monster>();
        monster.speed = 4;

        // The orb grid, laid while inactive so that Awake finds its cells.
        var gridObject = new GameObject("OrbGrid");
        gridObject.SetActive(false);
        var grid = scene.grid = gridObject.AddComponent<GridSystem>();
        grid.cellPrefab = cell;
        grid.orbPrefabs = orbs;
        grid.isOrbSelected = orbSelected;
        grid.actionsLeft = actionsLeft;
        grid.horizontalCombos = orbs.Select(orb =>
        {
            var combo = ScriptableObject.CreateInstance<HorizontalCombo>();
            combo.type = orb.element;
            combo.spell = spell;
            return combo;
        }).ToArray();
        grid.CreateGrid();
        // Added while the object is inactive, so OnEnable, which registers with Event, waits for
        // the activation below. On an active object it would run inside AddComponent with Event
        // still null.
        var listener = gridObject.AddComponent<GameEventListener>();
        listener.Event = respawnOrbs;
        listener.Response = new UnityEvent();
        // Raising the respawnOrbs event then calls grid.RespawnOrbs through this listener.
        listener.Response.AddListener(grid.RespawnOrbs);

        // The turns, with the monsters' grid just right of the orbs.
        var turns = new GameObject("Turns");
        // Turns stands at x = grid.width, so with a 6-wide grid the monsters' grid begins at world
        // x 6, plus the 0.5 offset set below.
        turns.transform.position = new Vector3(grid.width, 0, 0);
        // One Animator is shared by the grid, the caster, the monsters and the scene, so all of
        // them drive or read the same turn state.
        var animator = scene.animator = grid.animator = turns.AddComponent<Animator>();
        var caster = turns.AddComponent<SpellCaster>();
        caster.grid = grid;
        caster.animator = animator;
        var monsters = scene.monsters = turns.AddComponent<MonstersGrid>();
        monsters.monsterPrefab = monster;
        monsters.animator = animator;
        monsters.offset = new Vector3(0.5f, 0.5f, 0);
        var playerTurn = ScriptableObject.CreateInstance<PlayerTurnBehaviour>();
        playerTurn.actionsLeft = actionsLeft;
        playerTurn.turn = turn;
        // Added first, PlayerTurn is the entry state the animator enters on its first tick.
        animator.AddState("PlayerTurn", playerTurn);
        animator.AddState("SpellCasting", ScriptableObject.CreateInstance<SpellCastingBehaviour>());
        animator.AddState("MonstersTurn", ScriptableObject.CreateInstance<MonstersTurnBehaviour>());
        animator.AddState("GameOver");
        // Taken while the animator's actionsLeft integer is below 1, that is once it reaches 0; an
        // integer that was never set also reads as 0.
        animator.AddTransition("PlayerTurn", "SpellCasting", "actionsLeft", 1);
        animator.AddTransition("SpellCasting", "MonstersTurn", "next");
        animator.AddTransition("MonstersTurn", "PlayerTurn", "next");
        // A null source means from any state. Such transitions are checked before the current
        // state's own, so the GameOver trigger wins over next.
        animator.AddTransition(null, "GameOver", "GameOver");

        var input = new GameObject("Input").AddComponent<InputManager>();
        input.showGrid = showGrid;
        input.respawnOrbs = respawnOrbs;
        var hud = new GameObject("HUD");
        var ui = scene.ui = hud.AddComponent<GameUI>();
        ui.actionsLeft = actionsLeft;
        ui.turn = turn;
        ui.actionsLeftTxt = Child(hud, "actionsLeft").AddComponent<TextMeshProUGUI>();
        ui.turnTxt = Child(hud, "turn").AddComponent<TextMeshProUGUI>();

        // Activation sends Awake and then OnEnable to the grid's components in the order they were
        // added (GridSystem before the listener), then to the child cells.
        gridObject.SetActive(true);
        return scene;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        // Passing false keeps the local position at zero, so the child sits at its parent's
        // position. Reparenting also takes it off the scene roots, so children of a prefab stay
        // out of the scene with it.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>Runs a typed command; returns a message when the line is not one.</summary>
    public string Run(string line)
    {
        // Runs of spaces are dropped, so an empty line has no first word and falls to default.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int x = 0, y = 0;
        float seconds = 0;
        // at holds only for exactly three words whose last two are integers, as in "click 3 9";
        // "click 1" or "hover a b" leave it false.
        bool at = words.Length == 3 && int.TryParse(words[1], out x) && int.TryParse(words[2], out y);
        switch (words.FirstOrDefault())
        {
            case "hover" when at:
                Input.mousePosition = new Vector3(x, y);
                Frames(2);
                break;
            case "click" when at:
                Input.mousePosition = new Vector3(x, y);
                // One frame first moves the hover (OnMouseExit, then OnMouseEnter). The engine
                // clears mouseDown at the end of the next frame, so the press sends OnMouseDown
                // once.
                Frames(1);
                Input.mouseDown = true;
                Frames(2);
                break;
            case "press" when words.Length == 2 && (words[1] == "ShowGrid" || words[1] == "RespawnOrbs"):
                // Buttons are cleared at the end of each frame, so GetButtonDown sees the press
                // for one frame only.
                Input.buttonsDown.Add(words[1]);
                Frames(2);
                break;
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds):
                // Rounds up to whole frames of Time.deltaTime: wait 0.04 runs 2 frames of 0.02 s,
                // and a negative time runs none.
                Frames((int)Math.Ceiling(seconds / Time.deltaTime));
                break;
            case "gizmos" when words.Length == 1:
                monsters.gameObject.SendMessage("OnDrawGizmosSelected");
                break;
            default:
                // Also reached by a known verb with wrong arguments, since that case's when clause
                // fails.
                return $"not a command: '{line}' (click X Y, hover X Y, press ShowGrid|RespawnOrbs, wait SECONDS, gizmos)";
        }
        return null;
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.RunFrame();
    }

    /// <summary>
    /// What a renderer would show: the HUD and the state, then rows top down. An orb is its
    /// element's first letter, * when it shows the selected material; '.' an empty cell whose
    /// background shows, '<' a highlighted cell; M a monster.
    /// </summary>
    public string Board()
    {
        // Leaves room for the orb grid, the monsters' grid and two spare columns. Each column is
        // two characters wide: the left one for the object and the right one for a marker.
        int columns = grid.width + monsters.width + 2;
        char[][] rows = Enumerable.Range(0, grid.height).Select(_ => new string(' ', columns * 2).ToCharArray()).ToArray();
        void Draw(Vector3 p, int side, char c)
        {
            // Positions round to the nearest column and row, so objects in motion snap and
            // anything outside the board is dropped. Later draws overwrite earlier ones: orbs
            // cover '.', and monsters cover orbs.
            int x = (int)MathF.Round(p.x), y = (int)MathF.Round(p.y);
            if (x >= 0 && x < columns && y >= 0 && y < grid.height)
                rows[y][2 * x + side] = c;
        }
        foreach (var cell in grid.GetComponentsInChildren<Cell>())
        {
            if (cell.background.activeSelf)
                Draw(cell.transform.position, 0, '.');
            if (cell.selectedBackground.activeSelf)
                Draw(cell.transform.position, 1, '<');
        }
        // Finds only active orbs in the scene, so prefabs and deactivated orbs never show.
        foreach (var orb in UnityEngine.Object.FindObjectsOfType<Orb>())
        {
            Draw(orb.transform.position, 0, orb.element.element[0]);
            if (orb.GetComponent<MeshRenderer>().material == orb.selectedMaterial)
                Draw(orb.transform.position, 1, '*');
        }
        foreach (var monster in UnityEngine.Object.FindObjectsOfType<Monster>())
            Draw(monster.transform.position, 0, 'M');
        // Rows print from y = height - 1 down to 0, each led by its y, then a footer of column
        // digits x % 10.
        return $"actions {ui.actionsLeftTxt.text}  turn {ui.turnTxt.text}  {animator.state}\n"
            + string.Concat(Enumerable.Range(0, grid.height).Reverse().Select(y => $"{y} {new string(rows[y])}\n"))
            + "  " + string.Concat(Enumerable.Range(0, columns).Select(x => $"{x % 10} ")) + "\n";
    }
}
