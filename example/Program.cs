// Does the game's part: loads the mod from the repo root, paints a map and uses the mod's designators on it.
using System;
using System.Linq;
using Foundations;
using RimWorld;
using Verse;

// Each argument is one map row of space-separated terrain defNames, word index giving x and row
// index z; without arguments this 7x5 sample of soil, marsh and shallow water with three
// foundations is used.
string[] rows = args.Length > 0 ? args : new[]
{
    "Soil Soil Soil Soil Soil Soil Soil",
    "Soil Marsh Marsh WaterShallow WaterShallow WaterShallow Soil",
    "Soil Marsh LUWoodenFoundation LUConcreteFoundation LUWoodenFoundation Soil Soil",
    "Soil Soil Marsh WaterShallow WaterShallow Soil Soil",
    "Soil Soil Soil Soil Soil Soil Soil",
};
// Defs and keyed strings come from stubs/Core, then from the working directory, which must be the
// repo root.
LoadedModManager.LoadMods(new[] { typeof(Patches).Assembly }, "stubs/Core", ".");
string[][] names = rows.Select(r => r.Split(' ')).ToArray();
// Designators read their map from Find.CurrentMap; width is the longest row.
var map = Find.CurrentMap = new Map(names.Max(r => r.Length), names.Length);
var cells = names.SelectMany((row, z) => row.Select((_, x) => new IntVec3(x, 0, z))).ToList();
foreach (var c in cells)
    map.terrainGrid.SetTerrain(c, DefDatabase<TerrainDef>.GetNamed(names[c.z][c.x]));

var pawn = new Pawn { Map = map };
var floor = new ThingDef { entityDefToBuild = DefDatabase<TerrainDef>.GetNamed("WoodPlankFloor") };
foreach (var c in cells.Where(c => Patches.foundationDefs.Contains(c.GetTerrain(map))))
{
    // Asks whether a builder laying a wood plank floor here would first remove the foundation; the
    // tests expect no.
    bool remove = new WorkGiver_ConstructDeliverResourcesToBlueprints().ShouldRemoveExistingFloorFirst(pawn, new Blueprint { def = floor, Position = c });
    Console.WriteLine($"Floor blueprint on {c.GetTerrain(map).defName} at {c}: remove it first? {(remove ? "yes" : "no")}");
}

// Every designator class named by any designation category is made and tried on every cell.
foreach (Type type in DefDatabase<DesignationCategoryDef>.AllDefs.SelectMany(d => d.specialDesignatorClasses))
{
    var designator = (Designator)Activator.CreateInstance(type);
    Console.WriteLine($"{designator.defaultLabel}: {designator.defaultDesc}");
    int refused = 0;
    foreach (var c in cells)
    {
        if (!designator.CanDesignateCell(c).Accepted)
        {
            refused++;
            continue;
        }
        designator.DesignateSingleCell(c);
        Console.WriteLine($"Marked {c}: {c.GetTerrain(map).defName}");
    }
    Console.WriteLine($"Refused {refused} cells");
}

foreach (var designation in map.designationManager.allDesignations)
{
    // Carries out each mark by removing that cell's top layer.
    map.terrainGrid.RemoveTopLayer(designation.target);
    Console.WriteLine($"Removed at {designation.target}: now {designation.target.GetTerrain(map).defName}");
}
