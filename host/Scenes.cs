/*
 * Builds in code the scenes and prefabs that the game's scripts load. Register gives
 * Engine.AddAsset a builder for each prefab path, and Engine.AddScene one builder per scene name;
 * Program.Start calls it before loading TitleScene. Each scene builder makes a camera, a Canvas
 * named Canvas and the scene's manager components. It sets the fields and fills the lists the
 * scripts rely on, then calls Fill last. Fill gives every object reference still empty a blank
 * child named after the field, and repeats this inside the game's own components it creates.
 * Because builders assign fields before Fill runs, what they set is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds, in code, what the game's scenes and prefabs would hold: the objects the scripts look up by
/// name, the lists they index, and a blank placeholder child for every object field left unassigned.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Prefab paths are registered before the scene builders, some of which load them, such as
        // BuildStage's Cube and Text - Number.
        RegisterPrefabs();
        Engine.AddScene("TitleScene", BuildTitle);
        Engine.AddScene("LobbyScene", BuildLobby);
        Engine.AddScene("LoadingScene", BuildLoading);
        Engine.AddScene("StageScene", BuildStage);
    }

    /// <summary>A child object with a RectTransform, as UI objects have.</summary>
    public static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        // SetParent with false keeps the child's local position, rotation and scale instead of its
        // world ones.
        go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(Transform parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    /// <summary>
    /// Gives each unassigned GameObject or component field a placeholder child named after the
    /// field; the game's own components made this way are filled in turn.
    /// </summary>
    public static T Fill<T>(T component) where T : Component
    {
        // Walks from the concrete type up to, but not including, MonoBehaviour. DeclaredOnly takes
        // each class's own fields, so private fields of base classes are reached too. The walk
        // ends only at MonoBehaviour, so the component must derive from it.
        for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only public or SerializeField fields are filled; other private fields stay as
                // the script leaves them.
                var serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
                var kind = field.FieldType;
                // Skips fields that hold no object reference, such as ints, strings and lists. It
                // also skips any field already set, which keeps the values builders assign before
                // calling Fill.
                if (!serialized || !(kind == typeof(GameObject) || typeof(Component).IsAssignableFrom(kind)) || (Object)field.GetValue(component) != null)
                {
                    continue;
                }
                // The child is named after the field, so a field dialogueText gets a child
                // dialogueText.
                var child = Child(component.transform, field.Name);
                // A GameObject field gets the child itself. A component field gets the child's
                // existing component of that type, such as its RectTransform for a RectTransform
                // field, or else a new one.
                Object value = kind == typeof(GameObject) ? child : child.GetComponent(kind) ?? child.AddComponent(kind);
                field.SetValue(component, value);
                // Recurses only into components from the assembly that holds LobbyManager, so
                // library components such as Text or Button are not filled. The new component
                // starts empty, so each of its qualifying fields gets a child.
                if (value is MonoBehaviour game && kind.Assembly == typeof(LobbyManager).Assembly)
                {
                    Fill(game);
                }
            }
        }
        return component;
    }

    static GameObject Canvas()
    {
        var canvas = new GameObject("Canvas");
        // GameUtility.OpenPanel finds this object by the name Canvas and stretches panels over it;
        // its size is 1080 × 1920.
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1080f, 1920f);
        canvas.AddComponent<Canvas>();
        return canvas;
    }

    static Camera Camera(string name, Vector3 position, float size, bool main)
    {
        var camera = new GameObject(name).AddComponent<Camera>();
        camera.transform.position = position;
        camera.orthographicSize = size;
        // Only the main camera is tagged MainCamera, the tag Camera.main looks for; Program.Show
        // prints that camera's position.
        camera.tag = main ? "MainCamera" : "Untagged";
        return camera;
    }

    static void BuildTitle()
    {
        Camera("Main Camera", new Vector3(0f, 0f, -10f), 5f, true);
        var title = Add<TitleManager>(Canvas().transform, "TitleManager");
        // introGo and introTitle are set before Fill, so Fill keeps them and the title text sits
        // under introGo instead of under TitleManager.
        title.introGo = Child(title.transform, "introGo");
        title.introTitle = Add<Text>(title.introGo.transform, "introTitle");
        Fill(title);
    }

    static void BuildLoading()
    {
        Camera("Main Camera", new Vector3(0f, 0f, -10f), 5f, true);
        var loading = Add<LoadingManager>(Canvas().transform, "LoadingManager");
        // Lists are filled here by hand, because Fill leaves list fields alone.
        loading.titleStringIdList.Add(80);
        loading.detailStringIdList.AddRange(new[] { 81, 82, 83 });
        Fill(loading);
    }

    /// <summary>
    /// Worlds sit 40 units apart on x with their stage markers 4 units apart; the tower stands at
    /// x = 200. The camera scrolls within each world's markers.
    /// </summary>
    static void BuildLobby()
    {
        Camera("Main Camera", new Vector3(0f, 10f, -9f), 6f, true);
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var canvas = Canvas().transform;
        var lobby = Add<LobbyManager>(canvas, "LobbyManager");
        // Each world's stage ids come from StageTable, in row order.
        var stages = Resources.Load<StageTable>("DataTable/StageTable").dataArray;
        foreach (var worldId in new[] { 1, 2, 3, 4 })
        {
            var world = new GameObject("World" + worldId);
            // World n sits at x = 40·(n − 1): World1 at 0, World2 at 40, World3 at 80 and World4
            // at 120.
            world.transform.position = new Vector3(40f * (worldId - 1), 0f, 0f);
            world.AddComponent<WorldController>().worldId = worldId;
            var ids = stages.Where(s => s.Worldid == worldId).Select(s => s.Stageid).ToList();
            for (var i = 0; i < ids.Count; i++)
            {
                var marker = Marker(world.transform, ids[i]);
                // Markers are children placed in the world's local space, so world 2's third
                // marker lands at x = 40 + 8 = 48.
                marker.transform.localPosition = new Vector3(4f * i, 0f, 0f);
            }
            lobby.worldList.Add(world);
            lobby.minXList.Add(world.transform.position.x);
            // minXList and maxXList line up with worldList by index. With five stages, world 2
            // spans 40 to 56. A world with no stages gets max equal to min, through Max(0, …).
            lobby.maxXList.Add(world.transform.position.x + 4f * Math.Max(0, ids.Count - 1));
        }
        lobby.towerWorld = new GameObject("Tower");
        lobby.towerWorld.transform.position = new Vector3(200f, 0f, 0f);
        lobby.towerWorld.AddComponent<WorldController>().worldId = ResourceManager.TowerWorldId;
        lobby.worldControl = Child(canvas, "worldControl");
        lobby.worldTitleText = Add<Text>(lobby.worldControl.transform, "worldTitleText");
        lobby.prevWorldButton = Add<Button>(lobby.worldControl.transform, "prevWorldButton");
        lobby.nextWorldButton = Add<Button>(lobby.worldControl.transform, "nextWorldButton");
        for (var i = 0; i < 10; i++)
        {
            // Ten images, hpImage0 to hpImage9, placed under the lobby manager in list order.
            lobby.hpImageList.Add(Add<Image>(lobby.transform, "hpImage" + i));
        }
        lobby.stageUI = Add<StageUI>(canvas, "stageUI");
        Add<GridLayoutGroup>(lobby.stageUI.transform, "stageContent");
        // Add returns the GridLayoutGroup, so the child's RectTransform is found again by its
        // name.
        lobby.stageUI.stageContent = (RectTransform)lobby.stageUI.transform.Find("stageContent");
        Fill(lobby.stageUI);
        // stageUI is filled first. Since lobby.stageUI is already set, Fill(lobby) neither
        // replaces it nor recurses into it.
        Fill(lobby);
    }

    static GameObject Marker(Transform parent, int stageId)
    {
        var marker = new GameObject("Stage" + stageId);
        marker.transform.SetParent(parent, false);
        marker.layer = LayerMask.NameToLayer("Stage");
        marker.AddComponent<StageController>().stageId = stageId;
        // The box spans ±1 around a marker spaced 4 apart, so neighbouring boxes leave a gap of 2.
        // Being colliders, markers also appear in Program.Show's object list.
        marker.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
        return marker;
    }

    /// <summary>
    /// The puzzle lies around the origin under the main camera; the fighters stand 6 units apart at
    /// x = 100, watched by the Dungeon Camera.
    /// </summary>
    static void BuildStage()
    {
        var main = Camera("Main Camera", new Vector3(2f, 9f, -18f), 12f, true);
        // The dungeon camera sits at x = 103, midway between the fighters at 100 and 106.
        var dungeon = Camera("Dungeon Camera", new Vector3(103f, 2f, -8f), 4f, false);
        var canvas = Canvas().transform;
        var puzzle = new GameObject("PuzzleManager").AddComponent<PuzzleManager>();
        puzzle.puzzleCamera = main;
        puzzle.cubePrefab = Resources.Load<GameObject>("Prefabs/Cube");
        puzzle.textPrefab = Resources.Load<GameObject>("Prefabs/Text - Number");
        puzzle.dragPrefab = Resources.Load<GameObject>("Prefabs/DragQuad");
        puzzle.modePrefab = Resources.Load<GameObject>("Prefabs/ModeButton");

        var stage = Add<StageManager>(canvas, "StageManager");
        stage.puzzleManager = puzzle;
        stage.dungeonCamera = dungeon;
        stage.playerRoot = Spot("PlayerRoot", 100f);
        stage.enemyRoot = Spot("EnemyRoot", 106f);
        stage.playerBase = Spot("PlayerBase", 100f);
        stage.enemyBase = Spot("EnemyBase", 106f);
        for (var i = 1; i <= 4; i++)
        {
            var background = new GameObject("Background" + i);
            background.SetActive(false);
            // Four backgrounds, Background1 to Background4, all inactive, kept in bgList in that
            // order.
            stage.bgList.Add(background);
        }
        stage.monsterInfoGo = Child(canvas, "monsterInfoGo");
        stage.monsterName = Add<Text>(stage.monsterInfoGo.transform, "monsterName");

        var clear = stage.stageClearUI = Add<StageClearUI>(canvas, "stageClearUI");
        clear.completeRoot = Child(clear.transform, "completeRoot");
        clear.defeatRoot = Child(clear.transform, "defeatRoot");
        var complete = clear.completeRoot.transform;
        // Labeled returns the button and sets its label field through out, so each pair is wired
        // in one call.
        clear.lobbyButton = Labeled(complete, "lobbyButton", out clear.lobbyButtonText);
        clear.nextButton = Labeled(complete, "nextButton", out clear.nextButtonText);
        clear.restartButton = Labeled(complete, "restartButton", out clear.restartButtonText);
        clear.defeatLobbyButton = Labeled(clear.defeatRoot.transform, "defeatLobbyButton", out clear.defeatLobbyButtonText);
        clear.defeatRestartButton = Labeled(clear.defeatRoot.transform, "defeatRestartButton", out clear.defeatRestartButtonText);
        clear.scoreText = Add<Text>(complete, "scoreText");
        clear.rewardGoldText = Add<Text>(complete, "rewardGoldText");
        clear.rewardExpText = Add<Text>(complete, "rewardExpText");
        for (var i = 1; i <= 3; i++)
        {
            clear.starEffectList.Add(Child(complete, "starEffect" + i));
            clear.starImageList.Add(Child(complete, "starImage" + i));
            // Items i − 1 in both lists belong to star i. Each image gets a sprite named star, and
            // both start hidden.
            clear.starImageList[i - 1].AddComponent<Image>().sprite = new Sprite { name = "star" };
            clear.starEffectList[i - 1].SetActive(false);
            clear.starImageList[i - 1].SetActive(false);
        }
        // Fill covers what the lines above left empty. puzzleManager and stageClearUI are already
        // set, so Fill neither replaces them nor enters them.
        Fill(stage);
    }

    static Transform Spot(string name, float x)
    {
        var spot = new GameObject(name).transform;
        spot.position = new Vector3(x, 0f, 0f);
        return spot;
    }

    static Button Labeled(Transform parent, string name, out Text label)
    {
        var button = Add<Button>(parent, name);
        label = Add<Text>(button.transform, name + "Text");
        return button;
    }

    /// <summary>The prefabs the scripts load or the scenes hold; any other path stays a blank placeholder.</summary>
    static void RegisterPrefabs()
    {
        Engine.AddAsset("Prefabs/Cube", () =>
        {
            var cube = new GameObject("Cube");
            cube.layer = LayerMask.NameToLayer("Cube");
            cube.AddComponent<BoxCollider>().size = new Vector3(1.4f, 1.4f, 1.4f);
            var colorCube = new GameObject("colorCube");
            colorCube.AddComponent<Renderer>();
            colorCube.transform.SetParent(cube.transform, false);
            // The controller holds the colorCube child, which carries the renderer. The root
            // carries the Cube layer and a 1.4-unit box collider.
            cube.AddComponent<CubeController>().colorCube = colorCube;
            return cube;
        });
        // Bare TextMeshPro objects; Program.ShowPuzzle and Show find them by the prefixes of these
        // names.
        Engine.AddAsset("Prefabs/Text - Number", () => new GameObject("Text - Number").AddComponent<TextMeshPro>().gameObject);
        Engine.AddAsset("Prefabs/Text - Clear", () => new GameObject("Text - Clear").AddComponent<TextMeshPro>().gameObject);
        Engine.AddAsset("Prefabs/DragQuad", () =>
        {
            var quad = new GameObject("DragQuad");
            quad.AddComponent<MeshFilter>();
            quad.AddComponent<Renderer>();
            return quad.AddComponent<DragQuad>().gameObject;
        });
        Engine.AddAsset("Prefabs/ModeButton", () =>
        {
            var mode = new GameObject("ModeButton");
            mode.layer = LayerMask.NameToLayer("Mode");
            mode.AddComponent<BoxCollider>();
            return mode.AddComponent<ModeController>().gameObject;
        });
        Engine.AddAsset("Prefabs/Stars", () =>
        {
            var stars = new GameObject("Stars").AddComponent<StarController>();
            // Three children, star1 to star3, in order; Program.Show counts the active ones.
            stars.starList = Enumerable.Range(1, 3).Select(i => Child(stars.transform, "star" + i)).ToList();
            return stars.gameObject;
        });
        foreach (var floor in new[] { "TowerFloor", "TowerFloorCleared", "TowerFloorYet" })
        {
            // foreach gives each iteration its own floor variable, so each builder names its own
            // prefab.
            Engine.AddAsset("Prefabs/" + floor, () =>
            {
                var tower = new GameObject(floor).AddComponent<TowerController>();
                // Each floor carries a marker with stage id 0, renamed after the floor.
                tower.stageController = Marker(tower.transform, 0).GetComponent<StageController>();
                tower.stageController.name = floor;
                return tower.gameObject;
            });
        }
        Panel<ShopItemElement>("Prefabs/ShopItemElement");
        Panel<PuzzleElement>("Prefabs/PuzzleElement");
        Engine.AddAsset("Prefabs/Panel - Help", () =>
        {
            var help = Child(null, "Panel - Help").AddComponent<HelpUI>();
            foreach (var tab in new[] { "control", "rule" })
            {
                var panel = Child(help.transform, tab + "Panel");
                // HelpUI must have public fields with these names: controlPanel and rulePanel,
                // plus controlSection1Text up to ruleSection3Text. GetField without binding flags
                // finds public members only.
                typeof(HelpUI).GetField(tab + "Panel").SetValue(help, panel);
                for (var i = 1; i <= 3; i++)
                {
                    var name = tab + "Section" + i + "Text";
                    typeof(HelpUI).GetField(name).SetValue(help, Add<Text>(panel.transform, name));
                }
            }
            // Fill afterwards gives HelpUI's other empty fields their children.
            return Fill(help).gameObject;
        });
        Panel<BalloonGUI>("Prefabs/BalloonGUI");
        Panel<MessageBoxGUI>("Prefabs/Panel - MessageBox");
        Panel<DialogueGUI>("Prefabs/Panel - Dialogue");
        Panel<BlockGUI>("Prefabs/Panel - Block");
        Panel<LevelUpGUI>("Prefabs/Panel - LevelUp");
        Panel<LoadingGUI>("Prefabs/LoadingGUI");
        Engine.AddAsset("Animator - Model", () => new RuntimeAnimatorController());
        // Each ShopTable row gets a player builder under Prefabs/Players, named by its Prefab
        // column. Each StageTable row gets a monster builder from its Monsterprefab column.
        foreach (var shop in Resources.Load<ShopTable>("DataTable/ShopTable").dataArray)
        {
            Fighter("Prefabs/Players/" + shop.Prefab, "Player");
        }
        foreach (var stage in Resources.Load<StageTable>("DataTable/StageTable").dataArray)
        {
            Fighter("Prefabs/Monsters/" + stage.Monsterprefab, "Enemy");
        }
    }

    static void Panel<T>(string path) where T : Component
    {
        Engine.AddAsset(path, () =>
        {
            // Named after the path's last part, so Prefabs/Panel - MessageBox gives "Panel -
            // MessageBox". The RectTransform is added first because GameUtility.OpenPanel reads
            // one from each panel it opens.
            var panel = new GameObject(path.Split('/').Last());
            panel.AddComponent<RectTransform>();
            return Fill(panel.AddComponent<T>()).gameObject;
        });
    }

    static void Fighter(string path, string tag)
    {
        Engine.AddAsset(path, () =>
        {
            var fighter = new GameObject(path.Split('/').Last());
            // The tag sets players apart from monsters. The Animator makes the object one that
            // Program.Show lists in the lobby.
            fighter.tag = tag;
            fighter.AddComponent<Animator>();
            var hand = new GameObject("hand_r");
            hand.transform.SetParent(fighter.transform, false);
            // hand_r is a named child at local (0.3, 1, 0), offset from the fighter's root.
            hand.transform.localPosition = new Vector3(0.3f, 1f, 0f);
            return fighter;
        });
    }
}
