// The host's part: the game scene's world as the Unity editor had set it up (the tile grid, the
// player, the camera rig, the ground and ocean, the pools with their prefabs, the trees and stones
// placed with the editor-time tool, the monolith, and the building roster with its previews).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        public const int Seed = 48;                        // Random seed the trees and stones were placed with
        public const float PlayerX = 100, PlayerZ = 100;    // the player's start tile
        /// <summary>
        /// The monolith's tile (90, 110) is the centre of the 5 by 5 block the grid loop marks as
        /// Building, and BuildMonolith places its object on that same spot.
        /// </summary>
        public const float MonolithX = 90, MonolithZ = 110; // where the monolith stands

        /// <summary>
        /// What BuildWorld returns to its caller: the Builder added to the player and the
        /// CameraMovement added to the camera rig. Every other part is wired into the managers
        /// passed in.
        /// </summary>
        public class WorldParts
        {
            public Builder Builder;
            public CameraMovement CameraMovement;
        }

        /// <summary>
        /// Builds in a fixed order: tile grid, player with its grid overlay, camera rig, ground and
        /// ocean, then the pools, the seeded tree and stone placement, the monolith and the
        /// building roster. The tree and stone pools are given to world and res before
        /// SpawnEnviroments is called.
        /// </summary>
        static WorldParts BuildWorld(WorldManager world, ResourcesManager res, CitizenManager citizens,
            BuilderManager builderManager, PoolOfBuildings poolOfBuildings)
        {
            var parts = new WorldParts();

            // The tile grid, as Unity's loader gives it: every tile present, status Nothing, but the
            // monolith's footprint (Building's own 2 tiles each side), which the editor saved as Building
            // since no pool spawns the monolith.
            world.WorldData = new WorldArray[200];
            // The grid is 200 by 200 tiles indexed 0 to 199 on x and z, the same span the Ground
            // box covers from 0 to 200 on each axis.
            for (int x = 0; x < 200; x++)
            {
                world.WorldData[x] = new WorldArray();
                for (int z = 0; z < 200; z++)
                {
                    // A tile is in the footprint when it is within 2 of the monolith on both axes:
                    // x 88 to 92 and z 108 to 112, 25 tiles in all. For example, x 88 gives |88 -
                    // 90| = 2 and is included.
                    bool monolith = Math.Abs(x - MonolithX) <= 2 && Math.Abs(z - MonolithZ) <= 2;
                    world.WorldData[x].Row[z] = new WorldData(x, z, monolith ? TileType.Building : TileType.Nothing);
                }
            }

            // The player, its grid overlay and the camera rig that follows it.
            var player = Go("Player", null, PlayerX, 0.5f, PlayerZ);
            player.tag = "Player";
            var p = player.AddComponent<Player>();
            var builder = parts.Builder = player.AddComponent<Builder>();
            var movement = player.AddComponent<PlayerMovement>();
            // Player and Builder are both handed this one Animator, so parameters that one sets
            // are seen by the other.
            var animator = player.AddComponent<Animator>();
            var box = player.AddComponent<BoxCollider>();
            box.size = new Vector3(1f, 1f, 1f);
            box.center = Vector3.zero;
            player.AddComponent<Rigidbody>();
            Go("Mesh", player.transform).AddComponent<MeshRenderer>();
            p.Animator = animator;
            builder.Animator = animator;
            builder.BlockedColor = Rgb(1f, 0.3f, 0.3f);
            builder.ResourcedColor = Rgb(0.3f, 1f, 0.3f);
            builder.BuildModeColor = Rgb(0.3f, 0.6f, 1f);
            movement.Speed = 5f;

            // The overlay sits 0.01 above y 0, the top face of the Ground box, and FollowTarget
            // keeps it on the player. It starts hidden, with PlayerMovement holding it in Grid.
            var grid = Go("Grid", null, PlayerX, 0.01f, PlayerZ);
            grid.AddComponent<MeshFilter>().mesh = new Mesh();
            builder.Renderer = grid.AddComponent<MeshRenderer>();
            builder.Renderer.material = new Material();
            grid.AddComponent<FollowTarget>().TargetToFollow = player.transform;
            grid.SetActive(false);
            movement.Grid = grid;

            // The rig starts over the player's tile and chases it through FollowMovement, damped
            // by 0.2 and held on the Y axis.
            var rig = Go("CameraRig", null, PlayerX, 0f, PlayerZ);
            var follow = rig.AddComponent<FollowMovement>();
            follow.TargetToFollow = player.transform;
            follow.DampTime = 0.2f;
            follow.LockYAxis = true;
            var cameraMovement = parts.CameraMovement = rig.AddComponent<CameraMovement>();
            cameraMovement.PanSpeed = 2f;
            rig.AddComponent<Rigidbody>();
            // The camera sits 40 above the rig looking straight down. Orthographic size 20 is half
            // the view height, so the camera shows 40 world units from top to bottom.
            var cameraGo = Go("Main Camera", rig.transform, 0f, 40f, 0f);
            cameraGo.tag = "MainCamera";
            cameraGo.transform.forward = new Vector3(0f, -1f, 0f);
            var camera = cameraGo.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 20f;

            // The Ground box is 200 by 1 by 200, centred at (100, -0.5, 100), so it spans 0 to 200
            // on x and z and -1 to 0 on y. As a trigger it reports contacts but blocks no body.
            var ground = Go("Ground", null, 100f, -0.5f, 100f);
            var groundBox = ground.AddComponent<BoxCollider>();
            groundBox.size = new Vector3(200f, 1f, 200f);
            groundBox.isTrigger = true;
            // The ocean lies at y -1, level with the Ground box's bottom, and TextureMovement
            // scrolls its texture at 0.02 on both axes.
            var ocean = Go("Ocean", null, 100f, -1f, 100f);
            ocean.AddComponent<MeshFilter>().mesh = new Mesh();
            ocean.AddComponent<MeshRenderer>().material = new Material();
            var waves = ocean.AddComponent<TextureMovement>();
            waves.HorizontalSpeed = 0.02f;
            waves.VerticalSpeed = 0.02f;

            // Pools, filled at edit time.
            var pools = Go("Pools", null).transform;
            // There are 280 trees of 60 Green each and 100 stones of 80 Grey each, all copies of
            // the inactive templates that ResourcePrefab builds.
            var trees = MakePool("Trees", pools, ResourcePrefab("Tree", ResourceType.Green, 60), 280);
            var stones = MakePool("Stones", pools, ResourcePrefab("Stone", ResourceType.Grey, 80), 100);
            // The chained assignment gives WorldManager and ResourcesManager the same Pool object
            // for each kind.
            world.Trees = res.PoolOfTrees = trees;
            world.Stones = res.PoolOfStones = stones;
            citizens.CitizenPool = MakePool("Citizens", pools, CitizenPrefab(), 20);
            citizens.TrailPool = MakePool("Trails", pools, TrailPrefab(), 40);

            // Trees and stones, placed by the editor-time tool under a fixed seed.
            UnityEngine.Random.InitState(Seed);
            // Calling InitState right before SpawnEnviroments makes the placement repeat for the
            // same Seed. Any other UnityEngine.Random call placed between the two would shift it.
            world.SpawnEnviroments();

            BuildMonolith();
            BuildRoster(builderManager, poolOfBuildings);
            return parts;
        }

        /// <summary>
        /// Makes an object named after the pool under parent, gives it the prefab, the size and an
        /// empty item list, and fills it with PopulatePool. All of these settings are made before
        /// that call.
        /// </summary>
        static Pool MakePool(string name, Transform parent, GameObject prefab, int size)
        {
            var pool = Go(name, parent).AddComponent<Pool>();
            pool.ItemPrefab = prefab;
            pool.PoolSize = size;
            pool.ItensOnPool = new List<PoolItem>();
            pool.PopulatePool();
            return pool;
        }

        /// <summary>
        /// Builds the inactive template for a tree or a stone: amount units to start, regeneration
        /// after 240 seconds, and Normal and Depleted children with only Normal shown. Because it
        /// is inactive, the host does not awake it when the scene loads.
        /// </summary>
        static GameObject ResourcePrefab(string name, ResourceType type, int amount)
        {
            var g = Go(name, null);
            g.AddComponent<PoolItem>();
            var r = g.AddComponent<Resource>();
            r.ResourceType = type;
            r.InitialAmount = amount;
            r.TimeToRegenerate = 240f;
            r.ForceAddResourceToWorld = true;
            var box = g.AddComponent<BoxCollider>();
            box.size = new Vector3(6f, 4f, 6f);   // touched from the nearest free tile only in build mode
            r.NormalMesh = Go("Normal", g.transform).transform;
            if (type == ResourceType.Green) r.NormalMesh.gameObject.AddComponent<TreeWindEffect>();   // trees sway
            r.DepletedMesh = Go("Depleted", g.transform).transform;
            r.DepletedMesh.gameObject.SetActive(false);
            g.SetActive(false);
            return g;
        }

        /// <summary>
        /// Builds the inactive citizen template: stamina 340, and a Movement at speed 0.5 that
        /// turns a pivot child driven by PivotMovement, plus a Brain.
        /// </summary>
        static GameObject CitizenPrefab()
        {
            var g = Go("Citizen", null);
            g.AddComponent<PoolItem>();
            g.AddComponent<Citizen>().Stamina = 340;
            var movement = g.AddComponent<Movement>();
            movement.MovementSpeed = 0.5f;
            g.AddComponent<Brain>();
            Go("Mesh", g.transform).AddComponent<MeshRenderer>();
            var pivot = Go("pivot", g.transform);
            pivot.AddComponent<PivotMovement>();
            movement.Pivot = pivot.transform;
            g.SetActive(false);
            return g;
        }

        static GameObject TrailPrefab()
        {
            var g = Go("Trail", null);
            g.AddComponent<PoolItem>();
            var trail = g.AddComponent<Trail>();
            // The null parameter makes the host schedule this event each time a trail becomes
            // active, so 2 seconds later Despawn runs on every script of the trail that has it.
            // Deactivating the trail first bumps the animator's epoch, which drops the call, and
            // Animator.CopyFrom carries the event list over to copies.
            g.AddComponent<Animator>().AddEvent(null, "Despawn", 2f);   // the fade clip ends in Despawn
            trail.MySprite = Go("Sprite", g.transform).AddComponent<SpriteRenderer>();
            g.SetActive(false);
            return g;
        }

        /// <summary>The children every building has: Mesh, Warnings, ProductionIcons.</summary>
        static void BuildingChildren(GameObject g, bool icons = true)
        {
            // The Mesh child holds the building's visual Animator and a ParticleControl pointed at
            // a ParticleSystem on the same object.
            var mesh = Go("Mesh", g.transform);
            mesh.AddComponent<Animator>();
            mesh.AddComponent<ParticleControl>().ParticleSystem = mesh.AddComponent<ParticleSystem>();
            var warnings = Go("Warnings", g.transform, 0f, 3f, 0f).AddComponent<Warning>();
            warnings.Exclamation = Go("Exclamation", warnings.transform);
            warnings.Upgrade = Go("Upgrade", warnings.transform);
            warnings.NoWorker = Go("NoWorker", warnings.transform);
            warnings.Exclamation.SetActive(false);
            warnings.Upgrade.SetActive(false);
            warnings.NoWorker.SetActive(false);
            // Only the monolith passes false, so it alone has no ProductionIcons child.
            if (icons)
            {
                var pi = Ui("ProductionIcons", g.transform).AddComponent<ProductionIcon>();
                pi.transform.localPosition = new Vector3(0f, 4f, 0f);
                pi.gameObject.AddComponent<Animator>();
                pi.Icon = Ui("Icon", pi.transform).AddComponent<Image>();
                pi.AmountProduce = Label(pi.transform, "Amount");
                pi.Green = Rgb(0.3f, 0.7f, 0.2f);
                pi.Blue = Rgb(0.5f, 0.6f, 0.8f);
                pi.ResourceIcon = new Sprite { name = "Resource" };
            }
        }

        /// <summary>
        /// Builds the monolith directly in the scene at its fixed spot. It stays active and has no
        /// pool, and it is a Workshop-type Building with up to 3 workers and no production icons.
        /// No costs or upkeep are set on it.
        /// </summary>
        static void BuildMonolith()
        {
            var g = Go("Monolith", null, MonolithX, 0f, MonolithZ);
            g.layer = 12;
            g.AddComponent<PoolItem>();
            var b = g.AddComponent<Building>();
            b.Type = BuildingType.Workshop;
            b.BuildingName = "STRING_MONOLITH";
            g.AddComponent<Animator>();
            g.AddComponent<BoxCollider>().size = new Vector3(3f, 1f, 3f);
            var m = g.AddComponent<Monolith>();
            m.MaxWorkers = 3;
            m.MonolithMesh = Go("MonolithMesh", g.transform).transform;
            BuildingChildren(g, false);
        }

        // ---- the building roster ----

        static PoolOfBuildings buildingPools;

        static void BuildRoster(BuilderManager bm, PoolOfBuildings pob)
        {
            // Finish reads this field to parent each building pool, so the field is set before any
            // prefab is finished.
            buildingPools = pob;
            // C makes an empty child of the BuilderManager and returns its transform. These tier
            // containers hold the previews that Finish creates.
            Transform C(string name) => Go(name, bm.transform).transform;
            bm.ResidencesBuildings = C("Residences");
            bm.ProducersBuildings = C("Producers");
            bm.FactoriesBuildings = C("Factories");
            bm.ExtractorsBuildings = C("Extractors");
            bm.Lvl2ProducersBuildings = C("Lvl2Producers");
            bm.Lvl2FactoriesBuildings = C("Lvl2Factories");
            bm.Lvl3ProducersBuildings = C("Lvl3Producers");
            bm.Lvl3FactoriesBuildings = C("Lvl3Factories");

            // Residence: 100/50/50, no upkeep, 10 yellow a level per tax period, 2 citizens.
            var house = Prefab("Residence", "STRING_RESIDENCE", BuildingType.Residence, 100, 50, 50, 0);
            var consumer = house.AddComponent<GoodsConsumer>();
            // There is one demand row per step of the index, and each row is one entry longer than
            // the last: 2 entries in the first row, up to 5 in the fourth.
            consumer.Demands = new[]
            {
                new NeedsDemands { GoodsDemands = new[] { 2, 2 } },
                new NeedsDemands { GoodsDemands = new[] { 3, 3, 2 } },
                new NeedsDemands { GoodsDemands = new[] { 4, 4, 3, 2 } },
                new NeedsDemands { GoodsDemands = new[] { 5, 5, 4, 3, 2 } },
            };
            var residence = house.AddComponent<Residence>();
            consumer.Owner = residence;
            residence.YellowProduction = 10;
            residence.Level = 1;
            residence.CitizensSpawnPoint = new[]
            {
                Go("SpawnPoint0", house.transform, -2f, 0.5f, 0f).transform,
                Go("SpawnPoint1", house.transform, -2f, 0.5f, 2f).transform,
                Go("SpawnPoint2", house.transform, -2f, 0.5f, -2f).transform,
            };
            // FindChild finds the Mesh child that BuildingChildren made inside Prefab. The three
            // level meshes go under it, with Level1 shown and the other two hidden.
            var mesh = house.transform.FindChild("Mesh");
            residence.ResidencesMesh = new[] { Go("Level1", mesh), Go("Level2", mesh), Go("Level3", mesh) };
            residence.ResidencesMesh[1].SetActive(false);
            residence.ResidencesMesh[2].SetActive(false);
            // This is the root Animator added by Prefab, not the Mesh one. When UpgradeResidence
            // turns true through SetBool or SetTrigger while the house is active,
            // ChangeResidenceMesh runs on the house's scripts 0.5 seconds later.
            house.GetComponent<Animator>().AddEvent("UpgradeResidence", "ChangeResidenceMesh", 0.5f);
            // Residences get a pool of 6; every other building keeps Finish's default of 4.
            Finish(house, bm.ResidencesBuildings, 6);

            // Producers: name, key, level container, yellow, green, grey, upkeep, workers, material, amount, seconds.
            Producer("Farm", "STRING_FARM", bm.ProducersBuildings, 150, 80, 40, -2, 2, MaterialType.Grain, 3, 15f);
            // Read the Farm row above as: costs of 150 yellow, 80 green and 40 grey, upkeep -2
            // stored as a negative YellowExpense, 2 workers, and 3 Grain every 15 seconds.
            Producer("Well", "STRING_WELL", bm.ProducersBuildings, 150, 60, 60, -2, 2, MaterialType.Water, 3, 15f);
            Producer("PaperMill", "STRING_PAPER_MILL", bm.Lvl2ProducersBuildings, 200, 100, 60, -3, 2, MaterialType.Paper, 2, 20f);
            Producer("InkMaker", "STRING_INK_MAKER", bm.Lvl3ProducersBuildings, 220, 80, 100, -3, 2, MaterialType.Ink, 2, 20f);
            Producer("MarbleMine", "STRING_MARBLE_MINE", bm.Lvl3ProducersBuildings, 250, 60, 150, -4, 3, MaterialType.Marble, 2, 25f);

            // Factories: ..., goods, amount, seconds, then the materials used a batch (Grain, Water, Paper, Ink, Marble).
            Factory("Bakery", "STRING_BAKERY", bm.FactoriesBuildings, 200, 100, 80, -3, 2, GoodsType.Food, 3, 20f, 2, 0, 0, 0, 0);
            // The trailing numbers fill the params array in order, so Brewery uses 1 Grain and 2
            // Water per batch and Bakery uses 2 Grain.
            Factory("Brewery", "STRING_BREWERY", bm.FactoriesBuildings, 200, 100, 80, -3, 2, GoodsType.Drink, 3, 20f, 1, 2, 0, 0, 0);
            Factory("Temple", "STRING_TEMPLE", bm.Lvl2FactoriesBuildings, 300, 120, 150, -4, 3, GoodsType.Faith, 2, 25f, 0, 0, 2, 0, 0);
            Factory("School", "STRING_SCHOOL", bm.Lvl3FactoriesBuildings, 350, 150, 150, -5, 3, GoodsType.Education, 2, 30f, 0, 0, 1, 2, 0);
            Factory("Theatre", "STRING_THEATRE", bm.Lvl3FactoriesBuildings, 400, 150, 200, -5, 3, GoodsType.Culture, 2, 30f, 0, 0, 0, 1, 2);

            // Extractors, built beside a tree or a stone.
            Extractor("Woodcutter", "STRING_WOODCUTTER", bm.ExtractorsBuildings, 120, 40, 40, -1, ResourceType.Green, 5, 10f);
            // Quarry yields 5 Grey every 12 seconds; Extractor sets every extractor to one worker.
            Extractor("Quarry", "STRING_QUARRY", bm.ExtractorsBuildings, 120, 60, 20, -1, ResourceType.Grey, 5, 12f);
        }

        /// <summary>
        /// A building prefab (inactive): PoolItem, Building, Animator, BoxCollider, then the caller adds
        /// its own scripts; children Mesh, Warnings, ProductionIcons.
        /// </summary>
        static GameObject Prefab(string name, string key, BuildingType type, int yellow, int green, int grey, int upkeep)
        {
            // yellow, green and grey become the Building's three values and upkeep becomes its
            // YellowExpense. The caller adds its own scripts afterwards, to the inactive object.
            var g = Go(name, null);
            g.layer = 12;   // a tap on a building walks to its tile
            g.AddComponent<PoolItem>();
            var b = g.AddComponent<Building>();
            b.BuildingName = key;
            b.Type = type;
            b.YellowValue = yellow;
            b.GreenValue = green;
            b.GreyValue = grey;
            b.YellowExpense = upkeep;
            g.AddComponent<Animator>();
            g.AddComponent<BoxCollider>().size = new Vector3(3f, 1f, 3f);
            BuildingChildren(g);
            // The object is made inactive so the template is not woken with the scene; the pool
            // copies it and the preview links to it.
            g.SetActive(false);
            return g;
        }

        /// <summary>The building's pool under PoolOfBuildings (named after it) and its preview in the container.</summary>
        static void Finish(GameObject prefab, Transform container, int poolSize = 4)
        {
            // The pool is named after the prefab and sits under PoolOfBuildings. The preview,
            // named with a Preview suffix, goes into the tier container, and its PreviewPoolLink
            // refers to both the pool and the prefab.
            var pool = MakePool(prefab.name, buildingPools.transform, prefab, poolSize);
            var preview = Go(prefab.name + "Preview", container);
            var link = preview.AddComponent<PreviewPoolLink>();
            preview.AddComponent<Animator>();
            link.ToBuildPool = pool;
            link.BuildingPrefab = prefab.transform;
            link.BlockedColor = Rgb(1f, 0.3f, 0.3f);
            var model = Go("Model", preview.transform);
            // The preview model is made of two placeholder parts, each with its own mesh and
            // material; the preview starts hidden.
            for (int i = 0; i < 2; i++)
            {
                var part = Go("Part" + i, model.transform);
                part.AddComponent<MeshFilter>().mesh = new Mesh();
                part.AddComponent<MeshRenderer>().material = new Material();
            }
            preview.SetActive(false);
        }

        static void Producer(string name, string key, Transform container, int yellow, int green, int grey, int upkeep,
            int workers, MaterialType type, int amount, float seconds)
        {
            var g = Prefab(name, key, BuildingType.Workshop, yellow, green, grey, upkeep);
            var p = g.AddComponent<MaterialsProducer>();
            p.MaxWorkers = workers;
            p.Production = new RawMaterialToProduce { Type = type, Amount = amount, ProductionTime = seconds };
            Finish(g, container);
        }

        static void Factory(string name, string key, Transform container, int yellow, int green, int grey, int upkeep,
            int workers, GoodsType type, int amount, float seconds, params int[] materials)
        {
            var g = Prefab(name, key, BuildingType.Workshop, yellow, green, grey, upkeep);
            // The params array is stored as given: five counts, in the order Grain, Water, Paper,
            // Ink, Marble.
            g.AddComponent<MaterialsConsumer>().MaterialsDemands = materials;
            var p = g.AddComponent<GoodsProducer>();
            p.MaxWorkers = workers;
            p.Production = new GoodsToProduce { Type = type, Amount = amount, ProductionTime = seconds };
            Finish(g, container);
        }

        static void Extractor(string name, string key, Transform container, int yellow, int green, int grey, int upkeep, ResourceType type, int amount, float seconds)
        {
            var g = Prefab(name, key, BuildingType.Workshop, yellow, green, grey, upkeep);
            var e = g.AddComponent<Extractor>();
            e.MaxWorkers = 1;
            e.ResourceToExtract = new ResourceToExtract { Type = type, Amount = amount, ExtractionTime = seconds };
            // The Warnings child exists because Prefab already ran BuildingChildren, so Extractor
            // gets its Warning directly.
            e.Warnings = g.transform.FindChild("Warnings").GetComponent<Warning>();
            Finish(g, container);
        }
    }
}
