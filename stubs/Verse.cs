// Stand-in for the game's API (Verse): only what the mod and the example call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Verse
{
    [AttributeUsage(AttributeTargets.Class)]
    public class StaticConstructorOnStartup : Attribute { }

    public class DefModExtension { }

    public class Def
    {
        public string defName, label;
        public List<DefModExtension> modExtensions;

        public bool HasModExtension<T>() where T : DefModExtension => GetModExtension<T>() != null;

        public T GetModExtension<T>() where T : DefModExtension => modExtensions?.OfType<T>().FirstOrDefault();
    }

    public class TerrainDef : Def { public bool layerable; public List<TerrainAffordanceDef> affordances; }

    public class ThingDef : Def
    {
        public FillCategory Fillage;
        public Traversability passability;
        public Def entityDefToBuild;
    }

    public class TerrainAffordanceDef : Def { }
    public class DesignationDef : Def { }
    public class KeyBindingDef : Def { }

    public class DesignationCategoryDef : Def { public List<Type> specialDesignatorClasses; }

    public enum FillCategory { None, Full }
    public enum Traversability { Standable, Impassable }

    public static class DefDatabase<T> where T : Def
    {
        static readonly List<T> defs = new();
        public static IEnumerable<T> AllDefs => defs;
        public static void Add(T def) => defs.Add(def);
        /// <summary>
        /// A missing defName throws here; the game's GetNamed logs an error and returns null
        /// instead.
        /// </summary>
        public static T GetNamed(string defName) => defs.First(d => d.defName == defName);
    }

    public struct IntVec3
    {
        public int x, y, z;
        public IntVec3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct AcceptanceReport
    {
        public bool Accepted;
        public static AcceptanceReport WasAccepted => true;
        public static AcceptanceReport WasRejected => false;
        public static implicit operator AcceptanceReport(bool accepted) => new() { Accepted = accepted };
    }

    public class Thing { public ThingDef def; public IntVec3 Position; public Map Map; }

    public class Building : Thing { }
    public class Pawn : Thing { }

    public class Designation
    {
        public IntVec3 target;
        public DesignationDef def;
        public Designation(IntVec3 target, DesignationDef def) { this.target = target; this.def = def; }
    }

    public class DesignationManager
    {
        public List<Designation> allDesignations = new();
        public Designation DesignationAt(IntVec3 c, DesignationDef def) => allDesignations.FirstOrDefault(d => d.target.Equals(c) && d.def == def);
        public void AddDesignation(Designation d) => allDesignations.Add(d);
    }

    public class CellIndices
    {
        readonly int sizeX;
        public CellIndices(int sizeX) => this.sizeX = sizeX;
        public int CellToIndex(IntVec3 c) => c.z * sizeX + c.x;
    }

    public class Map
    {
        public IntVec3 Size;
        public CellIndices cellIndices;
        public TerrainGrid terrainGrid;
        public DesignationManager designationManager = new();
        public bool[] fogGrid;
        public List<Thing> things = new();

        public Map(int sizeX, int sizeZ)
        {
            Size = new IntVec3(sizeX, 1, sizeZ);
            cellIndices = new CellIndices(sizeX);
            fogGrid = new bool[sizeX * sizeZ];
            terrainGrid = new TerrainGrid(this);
        }
    }

    public static class Find { public static Map CurrentMap; }

    public class TerrainGrid
    {
        private Map map;
        public TerrainDef[] topGrid;
        private TerrainDef[] underGrid;

        public TerrainGrid(Map map)
        {
            this.map = map;
            topGrid = new TerrainDef[map.fogGrid.Length];
            underGrid = new TerrainDef[map.fogGrid.Length];
        }

        public void SetTerrain(IntVec3 c, TerrainDef newTerr)
        {
            int i = map.cellIndices.CellToIndex(c);
            underGrid[i] = newTerr.layerable ? underGrid[i] ?? topGrid[i] : null;
            topGrid[i] = newTerr;
            DoTerrainChangedEffects(c);
        }

        public bool CanRemoveTopLayerAt(IntVec3 c) => underGrid[map.cellIndices.CellToIndex(c)] != null;

        /// <summary>
        /// doLeavings is ignored and GenLeaving is never called here; the game drops the removed
        /// terrain's leavings when it is true.
        /// </summary>
        public void RemoveTopLayer(IntVec3 c, bool doLeavings = true)
        {
            int i = map.cellIndices.CellToIndex(c);
            topGrid[i] = underGrid[i];
            underGrid[i] = null;
            DoTerrainChangedEffects(c);
        }

        /// <summary>
        /// Empty here, unlike the game, which updates what depends on the cell's terrain.
        /// </summary>
        private void DoTerrainChangedEffects(IntVec3 c) { }
    }

    public static class GridsUtility
    {
        public static TerrainDef GetTerrain(this IntVec3 c, Map map) => map.terrainGrid.topGrid[map.cellIndices.CellToIndex(c)];
        public static bool InBounds(this IntVec3 c, Map map) => c.x >= 0 && c.z >= 0 && c.x < map.Size.x && c.z < map.Size.z;
        public static bool Fogged(this IntVec3 c, Map map) => map.fogGrid[map.cellIndices.CellToIndex(c)];
        /// <summary>
        /// Returns any Building at the cell; the game reads an edifice grid that holds only
        /// buildings whose def counts as an edifice.
        /// </summary>
        public static Building GetEdifice(this IntVec3 c, Map map) => map.things.OfType<Building>().FirstOrDefault(b => b.Position.Equals(c));
    }

    public static class GenLeaving
    {
        // No items to drop here.
        public static void DoLeavingsFor(TerrainDef terrainDef, IntVec3 cell, Map map) { }
    }

    public static class GenRadial
    {
        public static IEnumerable<IntVec3> RadialCellsAround(IntVec3 center, float radius, bool useCenter)
        {
            // Cells come in row order, not nearest first as from the game's precomputed radial
            // pattern.
            int r = (int)radius;
            for (int x = -r; x <= r; x++)
                for (int z = -r; z <= r; z++)
                    if (x * x + z * z <= radius * radius && (useCenter || x != 0 || z != 0))
                        yield return new IntVec3(center.x + x, center.y, center.z + z);
        }
    }

    public static class Log
    {
        public static void Message(string text) => Console.WriteLine(text);
        public static void Error(string text) => Console.Error.WriteLine(text);
    }

    public static class ContentFinder<T> where T : new()
    {
        /// <summary>
        /// Always a new empty object; the game loads the asset at the path and gives null with an
        /// error when none exists.
        /// </summary>
        public static T Get(string itemPath) => new();
    }

    public static class Translator
    {
        public static string Translate(this string key) => LoadedModManager.keyed.TryGetValue(key, out string text) ? text : key;
    }

    public abstract class Designator
    {
        public string defaultLabel, defaultDesc;
        public Texture2D icon;
        public KeyBindingDef hotKey;
        public Map Map => Find.CurrentMap;
        public abstract AcceptanceReport CanDesignateCell(IntVec3 c);
        public virtual void DesignateSingleCell(IntVec3 c) { }
    }
}
