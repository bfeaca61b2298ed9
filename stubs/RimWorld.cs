// Stand-in for the game's API (RimWorld): only what the mod and the example call.
using Verse;

namespace RimWorld
{
    public class Blueprint : Thing { }

    public static class DesignationDefOf { public static DesignationDef RemoveFloor = new() { defName = "RemoveFloor" }; }

    public static class KeyBindingDefOf { public static KeyBindingDef Misc6 = new() { defName = "Misc6" }; }

    public class Designator_RemoveFloor : Designator
    {
        /// <summary>
        /// Checks only bounds and a removable top layer; the game's designator also refuses fogged
        /// cells and cells already marked for removal.
        /// </summary>
        public override AcceptanceReport CanDesignateCell(IntVec3 c) => c.InBounds(Map) && Map.terrainGrid.CanRemoveTopLayerAt(c);

        public override void DesignateSingleCell(IntVec3 c) => Map.designationManager.AddDesignation(new Designation(c, DesignationDefOf.RemoveFloor));
    }

    public class WorkGiver_ConstructRemoveFloor
    {
        public static bool AnyBuildingBlockingFloorRemoval(IntVec3 c, Map map) => c.GetEdifice(map) != null;
    }

    public class WorkGiver_ConstructDeliverResourcesToBlueprints
    {
        public bool ShouldRemoveExistingFloorFirst(Pawn pawn, Blueprint blue) => blue.def.entityDefToBuild is TerrainDef && pawn.Map.terrainGrid.CanRemoveTopLayerAt(blue.Position);
    }

    public class WorkGiver_ConstructDeliverResourcesToFrames
    {
        public bool ShouldRemoveExistingFloorFirst(Pawn pawn, Blueprint blue) => blue.def.entityDefToBuild is TerrainDef && pawn.Map.terrainGrid.CanRemoveTopLayerAt(blue.Position);
    }
}
