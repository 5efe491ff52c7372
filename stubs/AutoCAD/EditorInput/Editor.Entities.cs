// Stand-in for the CAD system's .NET API: how the Editor finds the entities that the user names: by handle,
// by a picked point (the nearest within Editor.PickTolerance), by a window or crossing window, or all.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public sealed partial class Editor
    {
        private Database Db => Document.Database;

        /// <summary>The entities of a block (erased ones left out).</summary>
        private static IEnumerable<ObjectId> EntitiesOf(ObjectId blockId)
        {
            var block = blockId.Target as BlockTableRecord;
            if (block == null)
            {
                return Enumerable.Empty<ObjectId>();
            }
            return block.Cast<ObjectId>().Where(id => id.Target is Entity).ToList();
        }

        /// <summary>The entities of the current space (model space, or the current layout's paper space).</summary>
        internal IEnumerable<ObjectId> CurrentSpaceEntities() => EntitiesOf(Db.CurrentSpaceId);

        /// <summary>The entities of model space and of every layout's paper space.</summary>
        internal IEnumerable<ObjectId> LayoutEntities()
        {
            var blocks = Db.BlockTableId.Target as BlockTable;
            if (blocks == null)
            {
                return Enumerable.Empty<ObjectId>();
            }
            var result = new List<ObjectId>();
            foreach (ObjectId blockId in blocks)
            {
                var block = blockId.Target as BlockTableRecord;
                if (block != null && !block.IsErased && block.IsLayout)
                {
                    result.AddRange(EntitiesOf(blockId));
                }
            }
            return result;
        }

        /// <summary>The extents of model space, or null when it holds nothing measurable.</summary>
        private Extents3d? ModelSpaceExtents()
        {
            var blocks = Db.BlockTableId.Target as BlockTable;
            if (blocks == null || !blocks.Has(BlockTableRecord.ModelSpace))
            {
                return null;
            }
            bool any = false;
            double minX = 0, minY = 0, minZ = 0, maxX = 0, maxY = 0, maxZ = 0;
            foreach (ObjectId id in EntitiesOf(blocks[BlockTableRecord.ModelSpace]))
            {
                Extents3d? e = ExtentsOf((Entity)id.Target);
                if (!e.HasValue)
                {
                    continue;
                }
                Point3d a = e.Value.MinPoint, b = e.Value.MaxPoint;
                if (!any)
                {
                    minX = a.X; minY = a.Y; minZ = a.Z; maxX = b.X; maxY = b.Y; maxZ = b.Z;
                    any = true;
                }
                else
                {
                    minX = Math.Min(minX, a.X); minY = Math.Min(minY, a.Y); minZ = Math.Min(minZ, a.Z);
                    maxX = Math.Max(maxX, b.X); maxY = Math.Max(maxY, b.Y); maxZ = Math.Max(maxZ, b.Z);
                }
            }
            return any ? new Extents3d(new Point3d(minX, minY, minZ), new Point3d(maxX, maxY, maxZ)) : (Extents3d?)null;
        }

        /// <summary>The entity's extents, or null when it has none (e.g. an empty polyline).</summary>
        private static Extents3d? ExtentsOf(Entity entity)
        {
            try
            {
                return entity.GeometricExtents;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>How far a point is from an entity in the XY plane, and the nearest point on it.</summary>
        private static double DistanceTo(Entity entity, Point3d point, out Point3d nearest)
        {
            nearest = point;
            if (entity is Curve curve)
            {
                try
                {
                    nearest = curve.GetClosestPointTo(point, false);
                    return Math.Sqrt((nearest.X - point.X) * (nearest.X - point.X) + (nearest.Y - point.Y) * (nearest.Y - point.Y));
                }
                catch (System.Exception)
                {
                    // Fall back on the extents.
                }
            }
            Extents3d? e = ExtentsOf(entity);
            if (!e.HasValue)
            {
                return double.PositiveInfinity;
            }
            Point3d min = e.Value.MinPoint, max = e.Value.MaxPoint;
            double dx = Math.Max(Math.Max(min.X - point.X, 0), point.X - max.X);
            double dy = Math.Max(Math.Max(min.Y - point.Y, 0), point.Y - max.Y);
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>The entity of the current space nearest to a picked point (WCS) within PickTolerance.</summary>
        internal ObjectId PickAt(Point3d point, out Point3d picked)
        {
            picked = point;
            ObjectId best = ObjectId.Null;
            double bestDistance = double.PositiveInfinity;
            foreach (ObjectId id in CurrentSpaceEntities())
            {
                double d = DistanceTo((Entity)id.Target, point, out Point3d _);
                // On a tie the later entity (drawn on top) wins.
                if (d <= PickTolerance && d <= bestDistance)
                {
                    best = id;
                    bestDistance = d;
                }
            }
            return best;
        }

        /// <summary>The entity of a handle (hex), if it is a live entity of the current space; picked is a point on it.</summary>
        internal ObjectId FindEntityByHandle(string text, out Point3d picked)
        {
            ObjectId id = FindByHandle(text);
            var entity = id.Target as Entity;
            if (entity == null || entity.OwnerId != Db.CurrentSpaceId)
            {
                picked = Point3d.Origin;
                return ObjectId.Null;
            }
            picked = PointOn(entity);
            return id;
        }

        /// <summary>A point on the entity: the nearest to the middle of its extents.</summary>
        private static Point3d PointOn(Entity entity)
        {
            Point3d picked = Point3d.Origin;
            Extents3d? e = ExtentsOf(entity);
            if (e.HasValue)
            {
                Point3d center = new Point3d((e.Value.MinPoint.X + e.Value.MaxPoint.X) / 2, (e.Value.MinPoint.Y + e.Value.MaxPoint.Y) / 2,
                                             (e.Value.MinPoint.Z + e.Value.MaxPoint.Z) / 2);
                DistanceTo(entity, center, out picked);
            }
            return picked;
        }

        /// <summary>The live object of a handle written in hex, or ObjectId.Null.</summary>
        private ObjectId FindByHandle(string text)
        {
            if (string.IsNullOrEmpty(text)
                || !long.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out long handle))
            {
                return ObjectId.Null;
            }
            ObjectId id = Db.GetObjectIdOfHandle(handle);
            return id.IsNull || id.IsErased ? ObjectId.Null : id;
        }

        /// <summary>True if an entity lies inside the window (a to b, WCS), or for crossing, inside or across it.</summary>
        internal bool IsInWindow(ObjectId id, Point3d a, Point3d b, bool crossing)
        {
            var entity = (Entity)id.Target;
            double minX = Math.Min(a.X, b.X), maxX = Math.Max(a.X, b.X), minY = Math.Min(a.Y, b.Y), maxY = Math.Max(a.Y, b.Y);
            Extents3d? e = ExtentsOf(entity);
            if (!e.HasValue)
            {
                return false;
            }
            Point3d lo = e.Value.MinPoint, hi = e.Value.MaxPoint;
            bool inside = lo.X >= minX && hi.X <= maxX && lo.Y >= minY && hi.Y <= maxY;
            if (inside || !crossing)
            {
                return inside;
            }
            bool overlaps = lo.X <= maxX && hi.X >= minX && lo.Y <= maxY && hi.Y >= minY;
            if (!overlaps)
            {
                return false;
            }
            if (!(entity is Curve))
            {
                return true;
            }
            // A curve crosses the window if a point of it lies in the window: look for one from a grid of
            // points over the window, each taken to its nearest point on the curve.
            const int steps = 8;
            for (int i = 0; i <= steps; i++)
            {
                for (int j = 0; j <= steps; j++)
                {
                    var g = new Point3d(minX + (maxX - minX) * i / steps, minY + (maxY - minY) * j / steps, 0);
                    if (double.IsInfinity(DistanceTo(entity, g, out Point3d n)))
                    {
                        return true;
                    }
                    if (n.X >= minX && n.X <= maxX && n.Y >= minY && n.Y <= maxY)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>A nested pick at a point: an attribute of the block reference picked, else the entity itself.</summary>
        private PromptNestedEntityResult PickNestedAt(Point3d point)
        {
            ObjectId top = PickAt(point, out Point3d picked);
            if (top.IsNull)
            {
                return null;
            }
            if (top.Target is BlockReference reference)
            {
                ObjectId best = ObjectId.Null;
                double bestDistance = double.PositiveInfinity;
                foreach (ObjectId attId in reference.AttributeCollection)
                {
                    var attribute = attId.Target as Entity;
                    if (attribute == null || attribute.IsErased)
                    {
                        continue;
                    }
                    double d = DistanceTo(attribute, point, out Point3d _);
                    if (d <= PickTolerance && d <= bestDistance)
                    {
                        best = attId;
                        bestDistance = d;
                    }
                }
                if (!best.IsNull)
                {
                    return new PromptNestedEntityResult(PromptStatus.OK, "", best, point, Matrix3d.Identity);
                }
            }
            return new PromptNestedEntityResult(PromptStatus.OK, "", top, picked, Matrix3d.Identity);
        }

        /// <summary>A nested pick by handle: any entity; an attribute comes with its block reference as container.</summary>
        private PromptNestedEntityResult FindNestedByHandle(string text)
        {
            ObjectId id = FindByHandle(text);
            var entity = id.Target as Entity;
            if (entity == null)
            {
                return null;
            }
            return new PromptNestedEntityResult(PromptStatus.OK, "", id, PointOn(entity), Matrix3d.Identity);
        }
    }
}
