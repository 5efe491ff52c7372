/*
 * Converts hatch boundaries, polylines and Clipper polygon trees into one another so that hatches
 * can be merged and cut with Clipper's integer polygon operations, and adds small string, number
 * and coordinate helpers. Boundaries are sampled into points and multiplied into integer
 * IntPoints, and loops are reoriented so that outer paths have positive orientation and holes
 * negative. Join and Split grow or shrink the paths by a small offset, run a Clipper union or
 * difference, and rebuild hatch loops through ToHatchLoops, which cleans each contour and divides
 * by the same multiplier. The multiplier used to build a path must also be used to turn it back
 * into points, or coordinates come back scaled.
 */
using System;
using System.Collections.Generic;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;
using ClipperLib;
using System.Globalization;
using System.Linq;
using Bricscad.ApplicationServices;
using Teigha.Colors;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Builds Clipper paths from a hatch's loops and sets each path's orientation from the loop
        /// flags. A single loop is always made positive. With several loops, the first External
        /// loop becomes the current outer path. A later External loop whose vertices all lie in
        /// that path is turned into a hole; otherwise it becomes the new outer path. An Outermost
        /// loop clears LoOrient and is made positive if it also has NotClosed, otherwise negative.
        /// A loop with neither flag alternates by HiOrient, so three such loops come out positive,
        /// negative, positive.
        /// </summary>
        public static List<List<IntPoint>> ToClippPaths(this Hatch H, long DoubleToLongMultiplier = 100000)
        {
            List<List<IntPoint>> Paths = new List<List<IntPoint>>();
            int n = H.NumberOfLoops;
            if (n == 1)
            {
                HatchLoop hl = H.GetLoopAt(0);
                List<IntPoint> OutPath = hl.ToClippPath(DoubleToLongMultiplier);
                bool orient = Clipper.Orientation(OutPath);
                if (!orient) OutPath.Reverse();
                Paths.Add(OutPath);
            }
            else
            {
                List<IntPoint> OutPath = new List<IntPoint>();
                bool LoOrient = true;
                bool HiOrient = true;

                for (int i = 0; i < n; i++)
                {
                    HatchLoop hl = H.GetLoopAt(i);

                    List<IntPoint> InPath = hl.ToClippPath(DoubleToLongMultiplier);
                    bool orient = Clipper.Orientation(InPath);
                    // Despite its name, Int marks an External loop; Low marks a NotClosed loop.
                    bool Int = hl.LoopType.HasFlag(HatchLoopTypes.External);
                    bool ResetIn = hl.LoopType.HasFlag(HatchLoopTypes.Outermost);
                    bool Low = hl.LoopType.HasFlag(HatchLoopTypes.NotClosed);

                    if (Int)
                    {
                        // LoOrient true means no outer reference is held yet, so this External
                        // loop becomes that reference.
                        if (LoOrient)
                        {
                            if (!orient) InPath.Reverse();
                            OutPath = InPath;
                            LoOrient = false;
                        }
                        else
                        {
                            // Only the loop's vertices are tested against the current outer path,
                            // and vertices on its boundary count as inside.
                            if (InPath.IsInClipperPolygon(OutPath))
                            {
                                if (orient) InPath.Reverse();
                            }
                            else
                            {
                                if (!orient) InPath.Reverse();
                                OutPath = InPath;
                            }
                        }
                    }
                    else if (ResetIn)
                    {
                        LoOrient = true;
                        if (Low)
                        {
                            if(!orient) InPath.Reverse();
                        }
                        else
                        {
                            if (orient) InPath.Reverse();
                        }
                    }
                    else
                    {
                        if (HiOrient)
                        {
                            if (!orient) InPath.Reverse();
                            HiOrient = false;
                        }
                        else
                        {
                            if (orient) InPath.Reverse();
                            HiOrient = true;
                        }
                    }
                    Paths.Add(InPath);
                }
            }

            return Paths;
        }

        /// <summary>
        /// Converts one hatch loop to an integer path: the loop is sampled by ToPoints2d with the
        /// argument 0.001, and each coordinate is multiplied and cut to a whole number by
        /// IntPoint's double constructor. For example, x = 12.3456789 with the default 100000 gives
        /// 1234567.89, stored as 1234567.
        /// </summary>
        public static List<IntPoint> ToClippPath(this HatchLoop hl, long DoubleToLongMultiplier = 100000)
        {
            List<IntPoint> InPath = new List<IntPoint>();

            var Points = hl.ToPoints2d(0.001);

            foreach (var P in Points)
            {
                InPath.Add(new IntPoint(P.X * DoubleToLongMultiplier, P.Y * DoubleToLongMultiplier));
            }
            return InPath;
        }

        /// <summary>
        /// Appends each straight boundary edge of the hatch to LSColl, tagged with the hatch's
        /// ObjectId and optionally its layer. Polyline loops give one chord per vertex, and bulges
        /// are ignored. Other loops contribute only their LineSegment2d curves, so arcs, ellipses
        /// and splines add nothing.
        /// </summary>
        public static void AddLineSegmentsToColl(this Hatch H, ref List<TopologyLineSegment2d> LSColl, bool WithLayerName = false)
        {
            ObjectId id = H.ObjectId;
            for (int j = 0; j < H.NumberOfLoops; j++)
            {
                HatchLoop hl = H.GetLoopAt(j);
                if (hl.IsPolyline)
                {
                    BulgeVertexCollection bvc = hl.Polyline;

                    int NumberEdges = 0;
                    // NumberEdges is the index of the last vertex, so the loop below runs once per
                    // vertex; an empty collection gives -1, and no edge is added.
                    NumberEdges = bvc.Count - 1;
                    for (int i = 0; i <= NumberEdges; i++)
                    {
                        Point2d StartPoint;
                        Point2d EndPoint;
                        StartPoint = bvc[i].Vertex;
                        if (i < NumberEdges)
                        {
                            EndPoint = bvc[i + 1].Vertex;
                        }
                        else
                        {
                            // The last vertex is joined back to vertex 0, which closes the ring.
                            EndPoint = bvc[0].Vertex;
                        }
                        TopologyLineSegment2d TLS = new TopologyLineSegment2d(new LineSegment2d(StartPoint, EndPoint), true, true, id);
                        if (WithLayerName)
                            TLS.Layer = H.Layer;
                        LSColl.Add(TLS);
                    }
                }
                else
                {
                    var crvs = hl.Curves;
                    foreach (Curve2d crv in crvs)
                    {
                        if (crv is LineSegment2d) 
                        {
                            var LS = new LineSegment2d(crv.StartPoint, crv.EndPoint);
                            TopologyLineSegment2d TLS = new TopologyLineSegment2d(LS, true, true, id);
                            if (WithLayerName)
                                TLS.Layer = H.Layer;
                            LSColl.Add(TLS);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges the other hatches into H. Every hatch is grown by OffsetValue, the results are
        /// united with the nonzero rule, and the union is shrunk back by the same amount. The
        /// offset makes boundaries that touch or lie less than about 0.001 apart overlap before the
        /// union. H's loops are replaced only when the result has loops and is a single outer
        /// polygon, or when EnableMultiPolygon allows several. Returns true only in that case. The
        /// other hatches are opened for read only.
        /// </summary>
        public static bool Join(this Hatch H, ObjectIdCollection HatchIdColl, Transaction acTrans, bool EnableMultiPolygon)
        {

            bool ret = false;
            bool MP = false;
            // At 1e9 per drawing unit, 0.0005 drawing units becomes an offset of 500000 integer
            // units.
            long DoubleToLongMultiplier = 1000000000;
            double OffsetValue = DoubleToLongMultiplier * 0.0005;
            List<List<IntPoint>> Paths = H.ToClippPaths(DoubleToLongMultiplier);
            // The constructor sets a miter limit of 2 and an arc tolerance of 0.25. MiterLimit is
            // then raised to 50, so sharp corners are squared off only when a miter would exceed
            // 50 times the offset.
            ClipperOffset co = new ClipperOffset(2, 0.25);
            co.MiterLimit = 50;
            co.AddPaths(Paths, JoinType.jtMiter, EndType.etClosedPolygon);

            List<List<IntPoint>> solution1 = new List<List<IntPoint>>();
            co.Execute(ref solution1, OffsetValue);

            Clipper clp = new Clipper(0);
            // H goes in as the subject and every other hatch as a clip; ctUnion takes both, so the
            // split only labels where each hatch came from.
            clp.AddPaths(solution1, PolyType.ptSubject, true);

            foreach (ObjectId id in HatchIdColl)
            {
                Hatch H2 = (Hatch)acTrans.GetObject(id, OpenMode.ForRead);
                List<List<IntPoint>> Paths2 = H2.ToClippPaths(DoubleToLongMultiplier);
                // The same ClipperOffset is reused, so it must be cleared, or earlier paths would
                // be offset again.
                co.Clear();
                co.AddPaths(Paths2, JoinType.jtMiter, EndType.etClosedPolygon);

                List<List<IntPoint>> solution2 = new List<List<IntPoint>>();
                co.Execute(ref solution2, OffsetValue);

                clp.AddPaths(solution2, PolyType.ptClip, true);
            }

            List<List<IntPoint>> solution = new List<List<IntPoint>>();
            clp.Execute(ClipType.ctUnion, solution, PolyFillType.pftNonZero);

            if (solution.Count > 0)
            {
                co.Clear();
                co.AddPaths(solution, JoinType.jtMiter, EndType.etClosedPolygon);
                PolyTree solutionx = new PolyTree();
                // Shrinking by the same offset restores the original extent; the output goes into
                // a PolyTree, so holes stay nested under their outer contours for ToHatchLoops.
                co.Execute(ref solutionx, -OffsetValue);

                HashSet<HatchLoop> Loops = solutionx.ToHatchLoops(out MP, DoubleToLongMultiplier);
                if (Loops.Count > 0)
                    if (!MP || (MP & EnableMultiPolygon))
                    {
                        // Only if the merged geometry will be written does H need write access.
                        if (!H.IsWriteEnabled) H.UpgradeOpen();
                        int n = H.NumberOfLoops;
                        // Associative is turned off before the loops change, so the hatch is no
                        // longer tied to boundary objects.
                        H.Associative = false;
                        // n is read once because NumberOfLoops drops with each removal; removing
                        // index 0 n times empties the hatch.
                        for (int i = 0; i < n; i++)
                        {
                            H.RemoveLoopAt(0);
                        }
                        foreach (HatchLoop loop in Loops)
                        {
                            H.AppendLoop(loop);
                        }
                        // The hatch is evaluated again so its pattern follows the new loops.
                        H.EvaluateHatch(true);
                        ret = true;
                    }
            }
            return ret;
        }

        /// <summary>
        /// Splits a hatch's loops into groups, each with one outer loop and its holes, using the
        /// same flag rules as ToClippPaths. Keys are 0, 1, 2… because each new group is keyed by
        /// the current count. An outer loop starts a new group as an External polyline loop. A hole
        /// goes into the most recent group as an Outermost polyline loop. Orientation is not
        /// changed here.
        /// </summary>
        public static Dictionary<int, HashSet<HatchLoop>> GetSingleHatchLoopGroups(this Hatch H)
        {
            Dictionary<int, HashSet<HatchLoop>> Hs = new Dictionary<int, HashSet<HatchLoop>>();
            long DoubleToLongMultiplier = 1000000000;

            int n = H.NumberOfLoops;
            List<IntPoint> OutPath = new List<IntPoint>();

            bool LoOrient = true;
            bool HiOrient = true;

            for (int i = 0; i < n; i++)
            {
                HatchLoop hl = H.GetLoopAt(i);

                List<IntPoint> InPath = hl.ToClippPath(DoubleToLongMultiplier);

                bool Int = hl.LoopType.HasFlag(HatchLoopTypes.External);
                bool ResetIn = hl.LoopType.HasFlag(HatchLoopTypes.Outermost);

                if (Int)
                {
                    if (LoOrient)
                    {
                        HashSet<HatchLoop> NewHS = new HashSet<HatchLoop>();
                        var NewLoop = InPath.ToHatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                        NewHS.Add(NewLoop);
                        Hs.Add(Hs.Keys.Count, NewHS);
                        OutPath = InPath;
                        LoOrient = false;
                    }
                    else
                    {
                        // An External loop inside the current outer path joins the last group as a
                        // hole; one outside it starts a new group and becomes the new reference.
                        if (InPath.IsInClipperPolygon(OutPath))
                        {
                            var NewLoop = InPath.ToHatchLoop(HatchLoopTypes.Polyline | HatchLoopTypes.Outermost, DoubleToLongMultiplier);
                            Hs[Hs.Keys.Count -1].Add(NewLoop);
                        }
                        else
                        {
                            HashSet<HatchLoop> NewHS = new HashSet<HatchLoop>();
                            var NewLoop = InPath.ToHatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                            NewHS.Add(NewLoop);
                            Hs.Add(Hs.Keys.Count, NewHS);
                            OutPath = InPath;
                        }
                    }
                }
                else if (ResetIn)
                {
                    LoOrient = true;
                    var NewLoop = InPath.ToHatchLoop(HatchLoopTypes.Polyline | HatchLoopTypes.Outermost, DoubleToLongMultiplier);
                    Hs[Hs.Keys.Count - 1].Add(NewLoop);
                }
                else
                {
                    // A loop with neither flag alternates: the first starts a group, the next is
                    // added to it as a hole, and so on.
                    if (HiOrient)
                    {
                        HashSet<HatchLoop> NewHS = new HashSet<HatchLoop>();
                        var NewLoop = InPath.ToHatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                        NewHS.Add(NewLoop);
                        Hs.Add(Hs.Count, NewHS);
                        HiOrient = false;
                    }
                    else
                    {
                        var NewLoop = InPath.ToHatchLoop(HatchLoopTypes.Polyline | HatchLoopTypes.Outermost, DoubleToLongMultiplier);
                        Hs[Hs.Keys.Count - 1].Add(NewLoop);
                        HiOrient = true;
                    }
                }
            }


            return Hs;
        }

        /// <summary>
        /// Cuts hatch H with a polyline and returns the pieces as new, non-associative hatches that
        /// are not added to any database; H itself is not changed. The hatch is shrunk by
        /// OffsetValue. The polyline is turned into a band of half-width OffsetValue, and the band
        /// is subtracted from the shrunken hatch. The pieces are then grown back by the same
        /// offset. If the cut leaves at most one outer contour, the list is empty.
        /// </summary>
        public static List<Hatch> Split(this Hatch H, Polyline poly, Transaction acTrans)
        {
            List<Hatch> Hs = new List<Hatch>();
            long DoubleToLongMultiplier = 1000000000;
            double OffsetValue = DoubleToLongMultiplier * 0.0005;
            List<List<IntPoint>> Paths = H.ToClippPaths(DoubleToLongMultiplier);
            ClipperOffset co = new ClipperOffset(2, 0.25);
            co.MiterLimit = 50;
            co.AddPaths(Paths, JoinType.jtMiter, EndType.etClosedPolygon);

            List<List<IntPoint>> solution1 = new List<List<IntPoint>>();
            co.Execute(ref solution1, -OffsetValue);

            Polyline PL = new Polyline();
            for (int i = 0; i < poly.NumberOfVertices; i++)
            {
                // The vertices are copied so that RemoveBulges changes only PL and never the
                // caller's polyline.
                PL.AddVertexAt(i, poly.GetPoint2dAt(i), poly.GetBulgeAt(i), 0, 0);
            }
            PL.Closed = poly.Closed;
            PL.RemoveBulges(0.001);


            co.Clear();
            // A path whose first and last points are equal is offset as a closed line, which gives
            // a ring-shaped band. Otherwise the ends are squared off, so the band reaches
            // OffsetValue past each end.
            List<IntPoint> ClipPath = PL.ToClippPath(DoubleToLongMultiplier);
            if(ClipPath[0] == ClipPath[ClipPath.Count-1])
                co.AddPath(ClipPath, JoinType.jtMiter, EndType.etClosedLine);
            else
                co.AddPath(ClipPath, JoinType.jtMiter, EndType.etOpenSquare);

            List<List<IntPoint>> solution2 = new List<List<IntPoint>>();
            co.Execute(ref solution2, OffsetValue);


            Clipper clp = new Clipper(0);
            clp.AddPaths(solution1, PolyType.ptSubject, true);
            clp.AddPaths(solution2, PolyType.ptClip, true);

            PolyTree solutionx = new PolyTree();
            // The difference keeps what is outside the band, so each side of the cut becomes a
            // separate outer contour in the tree.
            clp.Execute(ClipType.ctDifference, solutionx, PolyFillType.pftNonZero);

            // Only a cut that produces more than one outer path yields new hatches; holes are not
            // counted. Otherwise the result list is empty.
            if (CountOuterNodes(solutionx) > 1)
            {
                foreach (PolyNode n in solutionx.Childs)
                {
                    List<List<List<IntPoint>>> LstClippPaths = n.ToSingleClippPathsList();
                    foreach (var item in LstClippPaths)
                    {
                        co.Clear();
                        // Each single polygon is grown back by OffsetValue, undoing the earlier
                        // shrink and closing the gap the band left along the cut.
                        co.AddPaths(item, JoinType.jtMiter, EndType.etClosedPolygon);

                        PolyTree solution = new PolyTree();
                        co.Execute(ref solution, OffsetValue);
                        // Total counts every node in the tree, so 0 means the polygon vanished
                        // when it was grown back.
                        if (solution.Total >= 1)
                        {
                            foreach (PolyNode item2 in solution.Childs)
                            {
                                int MP;
                                HashSet<HatchLoop> loops = item2.ToHatchLoops(out MP, DoubleToLongMultiplier);
                                Hatch NH = new Hatch();
                                foreach (HatchLoop loop in loops)
                                {
                                    NH.AppendLoop(loop);
                                }
                                NH.Associative = false;
                                Hs.Add(NH);
                            }
                        }
                    }
                }
            }
            return Hs;
        }

        /// <summary>
        /// Counts non-hole nodes at every depth, not just at the top. An outer contour with a hole
        /// that holds an island gives 2.
        /// </summary>
        private static int CountOuterNodes(PolyNode node)
        {
            int count = 0;
            foreach (var child in node.Childs)
            {
                if (!child.IsHole)
                {
                    count++;
                }
                count += CountOuterNodes(child);
            }
            return count;
        }

        /// <summary>
        /// Joins the strings with "|". An empty item is written as the pair of quote marks „“, so
        /// it stays visible: ["a", "", "b"] gives "a|„“|b". An empty list gives "".
        /// </summary>
        public static string GetString(this List<string> ListString)
        {
            string ret = "";

            for (int i = 0; i < ListString.Count; i++)
            {
                string item = ListString[i];
                if (item.Length == 0) item = "„" + item + "“";
                if (i == 0)
                {
                    ret = item;
                }
                else
                {
                    ret = ret + "|" + item;
                }
            }
            return ret;
        }

        /// <summary>
        /// Pulls the first number out of free text and formats it with afterDecimal digits. Commas
        /// become dots, and everything before the first digit is dropped, a minus sign included.
        /// The end is then cut one character at a time until the rest parses. For example,
        /// "ab12,5kg" becomes "12.5kg", then "12.5", and the result is "12.50". Text with no digits
        /// ends up as "".
        /// </summary>
        public static string NumberAsStringFormString(this string txt, int afterDecimal = 2)
        {
            string ret = txt.Replace(',', '.');
            int l = ret.Length;

            for (int i = 0; i <= l-1; i++)
            {
                if (int.TryParse(ret.Substring(i, 1), NumberStyles.None, CultureInfo.InvariantCulture, out int d))
                {
                    ret = ret.Substring(i, l - i);
                    break;
                }
            }
            l = ret.Length;

            // The first pass takes the whole string; each later pass shortens it by one character,
            // and the empty string on the last pass never parses.
            for (int i = 0; i <= l; i++)
            {
                ret = ret.Substring(0, l - i);
                if (double.TryParse(ret, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double d))
                {
                    ret = d.AsString(afterDecimal);
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Parses after turning commas into dots, so "1,5" and "1.5" both give 1.5. Only a leading
        /// sign and one decimal point are allowed: whitespace, exponents and thousands separators
        /// fail, as does "1,000.5", which becomes "1.000.5". On failure succeded is false and 0 is
        /// returned.
        /// </summary>
        public static double ToMyDouble(this string txt, out bool succeded)
        {
            txt = txt.Replace(',', '.');
            succeded = double.TryParse(txt, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double d);
            return d;
        }

        /// <summary>
        /// NumberStyles.None accepts digits only, so "-3", "+3" and " 3" fail and return 0 with
        /// succeded false.
        /// </summary>
        public static int ToMyInteger(this string txt, out bool succeded)
        {
            succeded = int.TryParse(txt, NumberStyles.None, CultureInfo.InvariantCulture, out int i);
                return i;
        }

        /// <summary>
        /// Truncates toward zero: 2.7 gives 2 and -2.7 gives -2.
        /// </summary>
        public static double Fix(this double value)
        {
            return Math.Truncate(value);
        }

        /// <summary>
        /// Fixed-point text with the invariant culture, so the separator is always a dot: 3.14159
        /// with 2 gives "3.14".
        /// </summary>
        public static string AsString(this double value, int digitsAfterDecimal = 2)
        {
            return value.ToString("F" + digitsAfterDecimal.ToString(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when the text passes the ToMyDouble rules, commas counting as decimal points.
        /// </summary>
        public static bool IsNumeric(this string value)
        {
            bool d;
            value.ToMyDouble(out d);
            return d;
        }

        /// <summary>
        /// Cuts the string into chunkSize pieces, and the last may be shorter: "abcdefg" with 3
        /// gives "abc", "def", "g". An empty string gives an empty list.
        /// </summary>
        public static List<string> SplitByChunkSize(this string str, int chunkSize)
        {
            List<string> lst = new List<string>();
            int l = str.Length;
            for (int i = 0; i < l; i = i + chunkSize)
            {
                if (i + chunkSize > l) chunkSize = l - i;
                lst.Add(str.Substring(i, chunkSize));
            }
            return lst;
        }

        public static double ConvertDegreesToRadians(this double degrees)
        {
            return (Math.PI / 180) * degrees;
        }

        public static double ConvertRadiansToDegrees(this double radians)
        {
            return (180.0 / Math.PI) * radians;
        }

        /// <summary>
        /// Inverse transverse Mercator projection. It takes xy[0] as easting and xy[1] as northing
        /// in metres, and returns latitude in BL[0] and longitude in BL[1], both in degrees. The
        /// projection uses central meridian 24°, scale factor 0.9998, false easting 500000 and no
        /// false northing. Latitude is the footpoint latitude corrected by the Q series, and
        /// longitude is the central meridian plus the W, V, U, Ta2 series, all in radians until the
        /// final conversion.
        /// </summary>
        public static double[] ConvertLKS94ToWGS84(this double[] xy)
        {
            // Return array
            double[] BL = new double[2];
            double Pi = Math.PI;

            double EastingX = xy[0];
            double NorthingY = xy[1];
            double aa = 6378137;
            double ff = 0.0033528106647474805;
            double m = 0.9998;
            double f0 = 24;
            double FE = 500000;
            double EW = 1;

            double bb = aa * (1 - ff);
            // e holds the squared eccentricity, not the eccentricity itself.
            double e = (Math.Pow(aa, 2) - Math.Pow(bb, 2)) / Math.Pow(aa, 2);        //EKK-de (2.14)   
            double n = (aa - bb) / (aa + bb);                                       //EKK-de (2.17)
            double mzb = aa * (1 - n) * (1 - n * n) * (1 + 9.0 / 4 * n * n + 225.0 / 64 * Math.Pow(n, 4)) * (Pi / 180); // pöördemeridiaani kaar f0-ni (2.5)

            double deltaN = NorthingY - 0;                                      // (2.49)
            double locy = deltaN * EW;

            double Ncc = locy / m;
            // Dividing the scaled northing by the arc length per radian gives the rectifying
            // latitude in radians.
            double fcc = ((Pi/180) / (mzb)) * Ncc;
            // The sine series turns the rectifying latitude into the footpoint latitude, on which
            // every later term is based.
            double NccC = fcc + ((3 * n / 2 - 27 * Math.Pow(n,3) / 32) * Math.Sin(2 * fcc) + ((21 * n * n / 16) - 55 * Math.Pow(n, 4) / 32) * Math.Sin(4 * fcc) + (151 * (Math.Pow(n, 3)) / 96) * Math.Sin(6 * fcc) + (1097 * Math.Pow(n, 4) / 512) * Math.Sin(8 * fcc));
            // NU is the meridian radius of curvature at the footpoint; the next value, RhoA, is
            // the radius in the prime vertical.
            double NU = aa * (1 - e) / (Math.Pow((1 - e * Math.Sin(NccC) * Math.Sin(NccC)), 1.5));
            //(2.11)
            double RhoA = (aa / Math.Sqrt(1 - e * Math.Sin(NccC) * Math.Sin(NccC)));
            //(2.13)
            double Psia = RhoA / NU;
            //(2.17)
            double Ta = Math.Tan(NccC);
            // The easting is taken relative to the false easting, so a point on the central
            // meridian gives 0 and no longitude offset.
            double deltaE = (EastingX - FE) * EW;
            double deltaEd = deltaE / (m * RhoA);
            //(2.19)
            double Q1a = Ta / (m * NU) * (deltaE * deltaEd / 2);
            //(2.20)
            double Q2a = Ta / (m * NU) * (deltaE * Math.Pow(deltaEd, 3) / 24) * (-4 * Psia * Psia + 9 * Psia * (1 - Math.Pow(Ta, 2)) + 12 * Math.Pow(Ta, 2));
            //(2.21)
            double Q3a = Ta / (m * NU) * (deltaE * Math.Pow(deltaEd, 5) / 720)
                * (8 * Math.Pow(Psia, 4) * (11 - 24 * Math.Pow(Ta, 2)) - 12 * Math.Pow(Psia, 3) * (21 - 71 * Math.Pow(Ta, 2)) + 15 * Psia * Psia
                * (15 - 98 * Math.Pow(Ta, 2) + 15 * Math.Pow(Ta, 4)) + 180 * Psia * (5 * Ta * Ta - 3 * Math.Pow(Ta, 4)) + 360 * Math.Pow(Ta, 4));
            //(2.22)
            double Q4a = Ta / (m * NU) * (deltaE * Math.Pow(deltaEd, 7) / 40320) * (1385 + 3633 * Math.Pow(Ta, 2) + 4095 * Math.Pow(Ta, 4) + 1575 * Math.Pow(Ta, 6));
            //(2.18)
            double Bf = NccC - Q1a + Q2a - Q3a + Q4a;

            BL[0] = ConvertRadiansToDegrees(Bf);

            //(2.23)
            double SecNccC = 1 / Math.Cos(NccC);
            //(2.25)
            double Wa = deltaEd * SecNccC;
            //(2.26)
            double Va = Math.Pow(deltaEd, 3) / 6 * SecNccC * (Psia + 2 * Math.Pow(Ta, 2));
            //(2.27)
            double Ua = Math.Pow(deltaEd, 5) / 120 * SecNccC * (-4 * Math.Pow(Psia, 3) * (1 - 6 * Math.Pow(Ta, 2)) + Math.Pow(Psia, 2) * (9 - 68 * Math.Pow(Ta, 2)) + 72 * Psia * Math.Pow(Ta, 2) + 24 * Math.Pow(Ta, 4));
            //(2.28)
            double Ta2 = Math.Pow(deltaEd, 7) / 5040 * SecNccC * (61 + 662 * Math.Pow(Ta, 2) + 1320 * Math.Pow(Ta, 4) + 720 * Math.Pow(Ta, 6));

            //(2.24)
            double lf = Wa - Va + Ua - Ta2;
            //(2.40)
            double cent = f0;
            // The longitude series gives a difference from the central meridian, so that meridian
            // is added in radians before the conversion to degrees.
            double centRad = ConvertDegreesToRadians(cent);
            double GB = centRad + lf;

            BL[1] = ConvertRadiansToDegrees(GB);

            return BL;
        }

        /// <summary>
        /// Builds Clipper paths from an outer polyline and its inner polylines: the outer path is
        /// made positive and each inner path negative. If the outer ObjectId is not valid, the list
        /// is empty and the inner polylines are not read.
        /// </summary>
        public static List<List<IntPoint>> ToClippPaths(this PolylinesPolygon PolPolyg, Transaction acTrans)
        {
            List<List<IntPoint>> Paths = new List<List<IntPoint>>();

            if(PolPolyg.OuterPolyline.IsValid)
            {
                Polyline OuterPL = (Polyline)acTrans.GetObject(PolPolyg.OuterPolyline, OpenMode.ForRead);
                List<IntPoint> OutPath = OuterPL.ToClippPath();
                bool orient = Clipper.Orientation(OutPath);
                if (!orient) OutPath.Reverse();
                Paths.Add(OutPath);

                foreach (ObjectId id in PolPolyg.InnerPolylines)
                {
                    Polyline InnerPL = (Polyline)acTrans.GetObject(id, OpenMode.ForRead);
                    List<IntPoint> InPath = InnerPL.ToClippPath();
                    orient = Clipper.Orientation(InPath);
                    if (orient) InPath.Reverse();
                    Paths.Add(InPath);
                }
            }
            return Paths;
        }

        /// <summary>
        /// Reverses the scaling used to build paths: 1234567 with the default 100000 gives
        /// 12.34567. The multiplier must match the one used to make the path.
        /// </summary>
        public static Point2d ToPoint2d(this IntPoint intp, long DoubleToLongMultiplier = 100000)
        {
            Point2d p = new Point2d((double)intp.X / DoubleToLongMultiplier, (double)intp.Y / DoubleToLongMultiplier);
            return p;
        }

        /// <summary>
        /// Clipper.PointInPolygon returns 0 outside, 1 inside and -1 on the boundary, so a point on
        /// an edge counts as inside.
        /// </summary>
        public static bool IsInClipperPolygon(this IntPoint intp, List<IntPoint> ClippPath)
        {
            bool In = false;
            int inval = Clipper.PointInPolygon(intp, ClippPath);
            if (inval != 0) In = true;

            return In;
        }

        /// <summary>
        /// True when every vertex lies inside or on the outer path. An empty inner path gives true.
        /// Only vertices are tested, so an edge that crosses out between two inside vertices goes
        /// unnoticed.
        /// </summary>
        public static bool IsInClipperPolygon(this List<IntPoint> internalClippPath, List<IntPoint> externalClippPath)
        {
            foreach (var item in internalClippPath)
            {
                if (!item.IsInClipperPolygon(externalClippPath)) return false;
            }
            return true;
        }

        /// <summary>
        /// Makes a polyline with straight segments, always dividing by the default 100000 whatever
        /// multiplier built the path.
        /// </summary>
        public static Polyline ToPolyline(this List<IntPoint> ClippPath)
        {
            Polyline PL = new Polyline();
            for (int i = 0; i < ClippPath.Count; i++)
            {
                PL.AddVertexAt(i, ClippPath[i].ToPoint2d() , 0, 0, 0);
            }
            return PL;
        }

        /// <summary>
        /// Builds a polyline hatch loop with the default 100000 multiplier and adds the first point
        /// again at the end when the path is not already closed.
        /// </summary>
        public static HatchLoop ToHatchLoop(this List<IntPoint> ClippPath)
        {
            HatchLoop HatchLoop = new HatchLoop(HatchLoopTypes.Polyline); 
            for (int i = 0; i < ClippPath.Count; i++)
            {
                HatchLoop.Polyline.Add(new BulgeVertex(ClippPath[i].ToPoint2d(), 0));
            }
            if (ClippPath[0] != ClippPath[ClippPath.Count - 1])
            { 
                HatchLoop.Polyline.Add(new BulgeVertex(ClippPath[0].ToPoint2d(), 0));
            }
            return HatchLoop;
        }

        /// <summary>
        /// Unlike the overload above, this one never repeats the closing point: for a closed path
        /// the last duplicate is dropped, and an open path keeps all its points. A square given as
        /// four distinct points gives four vertices either way, and a one-point path gives none.
        /// </summary>
        public static HatchLoop ToHatchLoop(this List<IntPoint> ClippPath, HatchLoopTypes HatchLoopType, long DoubleToLongMultiplier = 100000)
        {
            HatchLoop HatchLoop = new HatchLoop(HatchLoopType);
            int n = ClippPath.Count - 1;
            bool closed = ClippPath[0] == ClippPath[n];
            for (int i = 0; i < n; i++)
            {
                HatchLoop.Polyline.Add(new BulgeVertex(ClippPath[i].ToPoint2d(DoubleToLongMultiplier), 0));
            }
            if (!closed)
            {
                HatchLoop.Polyline.Add(new BulgeVertex(ClippPath[n].ToPoint2d(DoubleToLongMultiplier), 0));
            }
            return HatchLoop;
        }

        /// <summary>
        /// Builds one database hatch from a PolyTree: each top-level contour becomes a loop, and so
        /// do its direct children, its holes. Deeper nodes are not used. Contours that have two or
        /// fewer points after cleaning are skipped, and when an outer contour is skipped its holes
        /// are skipped with it. The hatch is created, added to CurSpace and registered with the
        /// transaction only when the first usable contour appears, so null is returned when there
        /// is none.
        /// </summary>
        public static Hatch ToDBHatch(this PolyTree Iskarpa, Transaction acTrans, BlockTableRecord CurSpace, double Tolerance)
        {
            Hatch ns = null;
            // The cleaning distance is in integer units and assumes paths scaled by 100000:
            // Tolerance 0.001 gives 101.41, about 0.001 drawing units.
            double Tol = (100000 * Tolerance + 1.41);
            foreach (PolyNode pn in Iskarpa.Childs)
            {
                var CleanContour = pn.Contour;
                CleanContour = Clipper.CleanPolygon(CleanContour, Tol);
                if (CleanContour.Count > 2)
                {
                    if (ns == null)
                    {
                        ns = new Hatch();
                        CurSpace.AppendEntity(ns);
                        acTrans.AddNewlyCreatedDBObject(ns, true);
                    }
                    HatchLoop HatchLoop = CleanContour.ToHatchLoop();

                    ns.AppendLoop(HatchLoop);

                    foreach (PolyNode cpn in pn.Childs)
                    {
                        CleanContour = cpn.Contour;
                        CleanContour = Clipper.CleanPolygon(CleanContour, Tol);
                        if (CleanContour.Count > 2)
                        {
                            HatchLoop = CleanContour.ToHatchLoop();
                            ns.AppendLoop(HatchLoop);
                        }
                    }
                }
            }
            
            return ns;
        }

        /// <summary>
        /// Collects the loops of every top-level node. IsMultiPolygon is true when more than one
        /// non-hole contour exists anywhere in the tree, an island inside a hole included.
        /// </summary>
        public static HashSet<HatchLoop> ToHatchLoops(this PolyTree polyTree, out bool IsMultiPolygon, long DoubleToLongMultiplier = 100000)
        {
            HashSet<HatchLoop> HS = new HashSet<HatchLoop>();
            IsMultiPolygon = false;
            int ExternalLoopCount = 0;
            foreach (var polyNode in polyTree.Childs)
            {
                int CurCount;
                var ls = polyNode.ToHatchLoops(out CurCount, DoubleToLongMultiplier);
                ExternalLoopCount = ExternalLoopCount + CurCount;
                foreach (HatchLoop item in ls)
                {
                    HS.Add(item);
                }
            }
            if (ExternalLoopCount > 1) IsMultiPolygon = true;
            return HS;
        }

        /// <summary>
        /// Converts a node and its descendants into hatch loops, holes flagged Outermost and outer
        /// contours External, and counts the outer contours in ExternalLoopCount. If a node's
        /// contour collapses to two points or fewer when cleaned, the node is skipped with all its
        /// descendants.
        /// </summary>
        public static HashSet<HatchLoop> ToHatchLoops(this PolyNode polyNode, out int ExternalLoopCount, long DoubleToLongMultiplier = 100000)
        {
            HashSet<HatchLoop> HS = new HashSet<HatchLoop>();
            ExternalLoopCount = 0;
            // The cleaning distance grows with the square root of the multiplier: 1e9 gives about
            // 447 integer units, about 4.5e-7 drawing units, and 100000 gives about 4.47.
            double Tol = Math.Sqrt(DoubleToLongMultiplier * 0.0002);

            var CleanContour = polyNode.Contour;
            CleanContour = Clipper.CleanPolygon(CleanContour, Tol);

            if (CleanContour.Count > 2)
            {
                if (polyNode.IsHole)
                {
                    HS.Add(CleanContour.ToHatchLoop(HatchLoopTypes.Polyline | HatchLoopTypes.Outermost, DoubleToLongMultiplier));
                }
                else
                {
                    HS.Add(CleanContour.ToHatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier));
                    ExternalLoopCount = ExternalLoopCount + 1;
                }

                foreach (PolyNode pn in polyNode.Childs)
                {
                    int i;
                    var ls = pn.ToHatchLoops(out i, DoubleToLongMultiplier);
                    foreach (HatchLoop item in ls)
                    {
                        HS.Add(item);
                    }
                    ExternalLoopCount += i;
                }
            }
            return HS;
        }

        /// <summary>
        /// Flattens a node and all its descendants into a list, parent first and then each child's
        /// subtree in order. Orientation and cleaning are left unchanged.
        /// </summary>
        public static List<List<IntPoint>> ToClippPaths(this PolyNode polyNode)
        {
            var Paths = new List<List<IntPoint>>();

            Paths.Add(polyNode.Contour);
            foreach (PolyNode i in polyNode.Childs)
            {
                var temp = i.ToClippPaths();
                Paths.AddRange(temp);
            }
            return Paths;
        }
        
    }
}
