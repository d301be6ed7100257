// The combat stage prefabs (jobs B1 to B6): the stage a dungeon tile's fight is played on, as its saved Unity prefab
// holds it. Its art is left out; the combat grid (the Dungeon scene's CellGrid) is moved onto it for each fight. And
// the art the skills load, with the parts and the clip events their code reads.
using UnityEngine;
using static IronOath.Start.Build;

namespace IronOath.Start
{
    static class CombatPrefabs
    {
        /// <summary>The stage of every tileset's "Basic" theme (TilesetDetails.Themes, TileEngineHelper.GetTilePrefab).</summary>
        public const string Stage = "Prefabs/Dungeons/_SCENES/Stage.prefab";

        /// <summary>The arrow at the screen's edge pointing at a unit off screen (TioDungeons.CharacterPointer*Prefab).</summary>
        public const string Pointer = "Prefabs/UI/Combat/CharacterPointer.prefab";

        public static void Register()
        {
            UnityHost.RegisterPrefab(Stage, BuildStage);
            UnityHost.RegisterPrefab(Pointer, () => Go("CharacterPointer", null, true));
            // the deployment panel: its button starts the fight (as the "Confirm Action" key does)
            UnityHost.RegisterPrefab("Prefabs/UI/Combat/DeploymentPhaseUI.prefab", () =>
            {
                GameObject g = Go("DeploymentPhaseUI", null, true);
                Button(g.transform, "StartCombat", g.AddComponent<DeploymentPhaseUI>(), nameof(DeploymentPhaseUI.OnStartButton));
                return g;
            });
            // the art the class skills and the enemies' skills show (Loader.LoadAsset), each gone after its clip (a time
            // in seconds) or kept (0) until the skill removes it; the skill hands the first child's AbilityArtPrefabBase
            // itself, and the clip of an art that deals its own hit (a time > 0) calls its AdditionalDamageCallback
            Art("Stormcaller/Arclightning/arcLightning", 1f);   // over each cell Arc Lightning strikes
            Art("Stormcaller/Arclightning/arcLightningLine", 1f, 0f, "Diagonal", "Side");   // the arc between two: one of its lines shown
            Art("Stormcaller/Cyclone/cycloneAnim", 2f);   // the whirlwind the Stormcaller rides
            Art("Stormcaller/Conduit/conduit", 1f);
            Art("Stormcaller/Rainfall/rainfall", 1f);
            Art("Stormcaller/Tempest/tempest", 1f);
            Art("Guardian/BlindingStrike/BlindingStrike", 1f, 0.1f);
            Art("Guardian/CleansingLight/CleansingLight", 1f, 0.1f);
            Art("Guardian/HolyBarrage/HolyBarrage", 1f, 0.1f);   // Rush of Light: a blow of light on each cell of its line
            Art("Guardian/Safeguard/SafeguardGlyph", 0f);   // under the Guardian while he channels
            Art("Pyrolancer/FloorExplosion/floorExplosion", 1f, 0.2f);   // Infernal Pillar: a burst of flame on each cell of its line
            Art("Pyrolancer/Heatwave/Heatwave", 1f, 0f, "side", "down", "up");   // Crossfire: the wave toward one cell
            Art("Pyrolancer/ReturnToCinder/ReturnToCinder", 0f);   // the trap's pentagram (its clip "Exit" when sprung)
            Art("Pyrolancer/Pyromania/pyromaniaAnim", 1f);
            Art("Pyrolancer/Pyromania/pyromaniaProcAnim", 1f);
            Art("Valkyrie/Aegis/AegisShield", 1f);
            Art("Valkyrie/ChampionsOrder/ChampionsOrder", 1f);
            Art("Valkyrie/GuardianAngelWings/GuardianAngelShout", 1f);
            Art("Valkyrie/GuardianAngelWings/GuardianAngelWings", 1f, 0.2f);
            Art("Pugilist/LeapDust", 1f);
            Art("Pugilist/DashTrace", 1f);
            Art("Enemies/DeathLord/Attack1/WitherHitEffect", 1f);
            UnityHost.RegisterPrefab("Prefabs/Combat/Objects/ArrowProjectile.prefab", () => Go("ArrowProjectile"));   // flown and removed by the shot
            UnityHost.RegisterPrefab("Prefabs/Combat/Objects/NetProjectile.prefab", () => Go("NetProjectile"));   // Restraining Order's net, on the one caught
            UnityHost.RegisterPrefab("Prefabs/Combat/GeneralEffects/IcePillar/IcePillarEffect.prefab", () => Go("IcePillarEffect"));   // Frostcall's shatter
            // the frozen ground a Hoarwulf leaves (DireHoarwulf.AddSlowEffectToCell): it fades in, slows who steps on it
            UnityHost.RegisterPrefab("Prefabs/Combat/GeneralEffects/FrozenTerrain.prefab", () =>
            {
                GameObject g = Go("FrozenTerrain");
                g.AddComponent<SpriteRenderer>();
                g.AddComponent(typeof(AvoidCell).Assembly.GetType("IceTerrainCell", true));
                return g;
            });
            // a unit's health bar over its head, put under the canvas's HealthBarOverlays
            UnityHost.RegisterPrefab("Prefabs/UI/Combat/HealthOverlay.prefab", () =>
            {
                GameObject g = Go("HealthOverlay", null, true, "HPOverlay");   // found by its tag (BaseClass.GetHpBarOverlay)
                g.AddComponent<PlayerHealthbarOverlay>();
                return g;
            });
        }

        /// <summary>The path of an ability's art prefab.</summary>
        public static string Effect(string name) => "Prefabs/Combat/CharacterAbilities/" + name + ".prefab";

        /// <summary>An ability's art (Effect(name)): its first child holds the AbilityArtPrefabBase, the animator and the
        /// parts named; gone after `life` seconds (0: kept); at `hit` seconds (0: none) its clip calls its
        /// AdditionalDamageCallback.</summary>
        static void Art(string name, float life, float hit = 0f, params string[] parts) => UnityHost.RegisterPrefab(Effect(name), () =>
        {
            GameObject g = Go(name.Substring(name.LastIndexOf('/') + 1));
            GameObject art = Go("Art", g.transform);
            art.AddComponent<AbilityArtPrefabBase>();
            Animator clip = art.AddComponent<Animator>();
            if (hit > 0f) clip.clipEvents.Add(new AnimatorClipEvent { functionName = nameof(AbilityArtPrefabBase.AdditionalDamageCallback), time = hit });
            foreach (string part in parts) Go(part, art.transform);
            if (life > 0f) g.AddComponent<UiDestroyThis>().DestroyTime = life;
            return g;
        });

        /// <summary>The fight's grid in the Dungeon scene: 9 rows of 20 hexes, every other row shifted half a hex, each
        /// with its outline (the collider clicks and the pointer reach) and its MyHexagon. CellGrid collects them.</summary>
        public static void Hexes(Transform grid)
        {
            float w = CellGrid.WIDTH_OF_CELL * 0.5f, h = CellGrid.HEIGHT_OF_CELL / 3f;   // rows are HEIGHT_OF_CELL / 2 apart
            var outline = new[] { new Vector2(0, h), new Vector2(w, h * 0.5f), new Vector2(w, -h * 0.5f), new Vector2(0, -h), new Vector2(-w, -h * 0.5f), new Vector2(-w, h * 0.5f) };
            for (int row = 0; row < 9; row++)
                for (int col = 0; col < 20; col++)
                {
                    GameObject hex = Go("Hexagon", grid);
                    hex.transform.localPosition = new Vector3(col * CellGrid.WIDTH_OF_CELL + (row % 2) * w, row * CellGrid.HEIGHT_OF_CELL * 0.5f, 0);
                    hex.AddComponent<PolygonCollider2D>().points = outline;
                    hex.AddComponent<MyHexagon>();
                }
        }

        /// <summary>The stage: its layout's scene (DungeonTile, two below the stage's root, by which TioDungeons.HidePartyView
        /// destroys the stage when the map comes back) the size of the grid, and the spots the party and an event's
        /// people stand on, left and right of the grid (CombatEngineTIO.PositionCellGrid puts the grid at -1071,-1717).</summary>
        static GameObject BuildStage()
        {
            GameObject g = Go("Stage");
            DungeonTile tile = Go("Scene", Go("Layout", g.transform).transform).AddComponent<DungeonTile>();
            g.AddComponent<TioDungeonSceneTheme>().Layout.Scene = tile;
            GameObject tutorial = Go("Tutorial", g.transform);   // switched off: only the tutorial's stage runs one
            tutorial.SetActive(false);
            tile.Tutorial = tutorial.AddComponent<CombatTutorial>();
            tile.TileWidth = 2200f;
            tile.TileHeight = 1200f;
            tile.SpawnLocation = Go("SpawnLocation", g.transform).transform;
            tile.SpawnLocation.localPosition = new Vector3(-1071f + 2 * CellGrid.WIDTH_OF_CELL, -1717f + 4 * CellGrid.HEIGHT_OF_CELL * 0.5f, 0f);
            for (int i = 0; i < 6; i++)   // the spots an event's people take (BasicEvent.AddNPC: NPC<n>), mid-grid whichever side the party is on
                Go("NPC" + i, tile.SpawnLocation).transform.localPosition = new Vector3((7 + i % 3) * CellGrid.WIDTH_OF_CELL, (i / 3 * 2 - 1) * CellGrid.HEIGHT_OF_CELL, 0f);
            tile.SpawnLocationAlt = Go("SpawnLocationAlt", g.transform).transform;
            tile.SpawnLocationAlt.localPosition = new Vector3(-1071f + 17 * CellGrid.WIDTH_OF_CELL, -1717f + 4 * CellGrid.HEIGHT_OF_CELL * 0.5f, 0f);

            // on the floor mid-field: a stack of crates that blocks sight until a blow breaks it (CellGrid puts the
            // obstacles of the place on the hex under them), a pool of water and a tar pit, each finding its hex by its
            // trigger when the grid is laid on the stage
            GameObject crates = Go("Crates", g.transform);
            crates.transform.localPosition = OnCell(10, 4);
            GenericShatterObstacle crate = crates.AddComponent<GenericShatterObstacle>();
            crate.IsTargettable = true;
            crate.ObstructionType = ObstructionTypeEnum.FULL;
            FloorTile(g.transform, "Water", 7, 6);
            FloorTile(g.transform, "TarPit", 13, 2);
            return g;
        }

        /// <summary>Where the centre of the grid's cell (col, row) is on the stage.</summary>
        static Vector3 OnCell(int col, int row) =>
            new Vector3(-1071f + col * CellGrid.WIDTH_OF_CELL + (row % 2) * CellGrid.WIDTH_OF_CELL * 0.5f, -1717f + row * CellGrid.HEIGHT_OF_CELL * 0.5f, 0f);

        /// <summary>A tile of the floor (WaterTile, TarPitTile): its small trigger box and body on the cell's centre.</summary>
        static void FloorTile(Transform stage, string kind, int col, int row)
        {
            GameObject t = Go(kind, stage);
            t.transform.localPosition = OnCell(col, row);
            BoxCollider2D box = t.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(10f, 10f);
            t.AddComponent<Rigidbody2D>().isKinematic = true;
            t.AddComponent(typeof(EffectedTile).Assembly.GetType(kind + "Tile", true));
        }
    }
}
