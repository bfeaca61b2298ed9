/*
 * Loads the stub game and the mod once, then checks on small maps from Ground what loading
 * collects, which cells the foundation designator refuses, what ground removing a foundation
 * leaves and whether a floor on a foundation needs it removed. Tests share DefDatabase and
 * Find.CurrentMap, which each Ground call replaces; xUnit runs one class's tests one at a time.
 */
using System;
using System.IO;
using System.Linq;
using Foundations;
using RimWorld;
using Verse;
using Xunit;

public class FoundationsTests
{
    static FoundationsTests()
    {
        // Four folders above the test build output is taken as the repo root, where the mod's Defs
        // and stubs/Core lie.
        string root = Path.GetFullPath("../../../..", AppContext.BaseDirectory);
        // Done in the static constructor so it happens once: a second LoadMods would add every def
        // to DefDatabase again.
        LoadedModManager.LoadMods(new[] { typeof(Patches).Assembly }, Path.Combine(root, "stubs/Core"), root);
    }

    /// <summary>
    /// The centre is index 2 * 5 + 2 = 12, the one cell Ground covers with a wooden foundation.
    /// </summary>
    static readonly IntVec3 centre = new IntVec3(2, 0, 2);

    static TerrainDef Terrain(string defName) => DefDatabase<TerrainDef>.GetNamed(defName);

    // A 5x5 map of one ground with a wooden foundation at its centre.
    static Map Ground(string defName)
    {
        var map = Find.CurrentMap = new Map(5, 5);
        for (int i = 0; i < 25; i++)
            map.terrainGrid.SetTerrain(new IntVec3(i % 5, 0, i / 5), Terrain(i == 12 ? "LUWoodenFoundation" : defName));
        return map;
    }

    [Fact]
    public void LoadingCollectsFoundationsAndPatches()
    {
        Assert.Equal(new[] { "LUWoodenFoundation", "LUConcreteFoundation" }, Patches.foundationDefs.Select(d => d.defName));
        // The stub's SetTerrain leaves nothing under the centre, its top being still null when the
        // foundation went on, so this true has to come from the loaded mod.
        Assert.True(Ground("Soil").terrainGrid.CanRemoveTopLayerAt(centre));
    }

    [Fact]
    public void DesignatorAcceptsOnlyFreeFoundations()
    {
        var designator = (Designator)Activator.CreateInstance(DefDatabase<DesignationCategoryDef>.GetNamed("Foundations").specialDesignatorClasses.Single());
        Assert.Equal("Remove foundation", designator.defaultLabel);
        Assert.StartsWith("Remove the foundation", designator.defaultDesc);
        var map = Ground("Marsh");
        // Three concrete foundations in row z = 1, each to be refused for one reason: fog, an
        // existing mark, a wall.
        var fogged = new IntVec3(1, 0, 1); var designated = new IntVec3(2, 0, 1); var walled = new IntVec3(3, 0, 1);
        foreach (var c in new[] { fogged, designated, walled })
            map.terrainGrid.SetTerrain(c, Terrain("LUConcreteFoundation"));
        map.fogGrid[map.cellIndices.CellToIndex(fogged)] = true;
        designator.DesignateSingleCell(designated);
        var wall = new ThingDef { Fillage = FillCategory.Full, passability = Traversability.Impassable };
        map.things.Add(new Building { def = wall, Position = walled });
        Assert.True(designator.CanDesignateCell(centre).Accepted);
        // (-1, 0, 2) is out of bounds and (0, 0, 2) is plain marsh.
        foreach (var c in new[] { new IntVec3(-1, 0, 2), new IntVec3(0, 0, 2), fogged, designated, walled })
            Assert.False(designator.CanDesignateCell(c).Accepted);
    }

    [Fact]
    public void RemovingAFoundationLeavesTheBridgeableGroundNear()
    {
        var map = Ground("Soil");
        map.terrainGrid.SetTerrain(new IntVec3(1, 0, 2), Terrain("Marsh"));
        map.terrainGrid.SetTerrain(new IntVec3(2, 0, 3), Terrain("WaterShallow"));
        map.terrainGrid.SetTerrain(new IntVec3(2, 0, 4), Terrain("WaterShallow"));
        // Marsh lies beside the centre and shallow water next to it at z + 1, and the water is
        // what the removal leaves.
        map.terrainGrid.RemoveTopLayer(centre);
        Assert.Equal("WaterShallow", centre.GetTerrain(map).defName);
        Assert.False(map.terrainGrid.CanRemoveTopLayerAt(centre));

        map = Ground("Soil");
        map.terrainGrid.RemoveTopLayer(centre);
        Assert.Equal("Marsh", centre.GetTerrain(map).defName);
        var corner = new IntVec3(0, 0, 0);
        map.terrainGrid.SetTerrain(corner, Terrain("LUWoodenFoundation"));
        map.terrainGrid.SetTerrain(new IntVec3(1, 0, 0), Terrain("WaterShallow"));
        // At the corner, with neighbours off the map, the adjacent water is still found.
        map.terrainGrid.RemoveTopLayer(corner);
        Assert.Equal("WaterShallow", corner.GetTerrain(map).defName);
    }

    [Fact]
    public void AFloorIsLaidOnAFoundationWithoutRemovingIt()
    {
        var map = Ground("Soil");
        var onFloor = new IntVec3(1, 0, 1);
        map.terrainGrid.SetTerrain(onFloor, Terrain("WoodPlankFloor"));
        var pawn = new Pawn { Map = map };
        var floor = new ThingDef { entityDefToBuild = Terrain("WoodPlankFloor") };
        Assert.False(new WorkGiver_ConstructDeliverResourcesToBlueprints().ShouldRemoveExistingFloorFirst(pawn, new Blueprint { def = floor, Position = centre }));
        Assert.False(new WorkGiver_ConstructDeliverResourcesToFrames().ShouldRemoveExistingFloorFirst(pawn, new Blueprint { def = floor, Position = centre }));
        // An ordinary floor laid over soil still asks for removal.
        Assert.True(new WorkGiver_ConstructDeliverResourcesToBlueprints().ShouldRemoveExistingFloorFirst(pawn, new Blueprint { def = floor, Position = onFloor }));
    }
}
