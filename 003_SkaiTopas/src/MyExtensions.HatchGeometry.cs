/*
 * Extension methods that turn hatch and polyline geometry into Clipper integer paths and back, so
 * hatches can be merged, split and regrouped; small string, number and coordinate helpers sit
 * alongside them. Drawing coordinates are multiplied into long integers: the hatch join, split and
 * grouping code uses 1e9, and 100000 is the default elsewhere. The same multiplier must be passed
 * back when converting to Point2d or HatchLoop, or shapes come out scaled. Join and Split grow or
 * shrink paths by a small offset and run a Clipper union or difference into a PolyTree;
 * ToHatchLoops then makes loops from the tree, holes as Outermost and other contours as External.
 * Database objects are read through the caller's Transaction; Join rewrites the given hatch in
 * place, Split returns new unsaved hatches and ToDBHatch adds its hatch to a space.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Merges this hatch with the hatches in HatchIdColl. Every outline is grown by Tolerance,
        /// the outlines are united, and the result is shrunk back, so gaps and overlaps narrower
        /// than about twice the offset vanish. Returns true only when the loops of H were replaced.
        /// H is left untouched and false is returned when the union is empty, when no loops
        /// survive, or when the result has several outer outlines while EnableMultiPolygon is
        /// false.
        /// </summary>
        public static bool Join(this Hatch H, ObjectIdCollection HatchIdColl, Transaction acTrans, bool EnableMultiPolygon)
        {
            bool Success = false;
            bool IsMultiPolygon = false;
            // Drawing units are multiplied by 1e9 before rounding to Clipper's long coordinates,
            // so 0.0005 units becomes 500000 integer units; the same multiplier is passed to every
            // conversion back to drawing space.
            long DoubleToLongMultiplier = 1000000000;
            var Tolerance = DoubleToLongMultiplier * 0.0005;

            var PTS = ToClippPaths(H, DoubleToLongMultiplier);
            // The miter limit given here is overwritten to 50 below; the arc tolerance 0.25 is in
            // integer units.
            var offset = new ClipperLib.ClipperOffset(2, 0.25);
            // A high miter limit keeps sharp corners pointed instead of squared off, so growing
            // and then shrinking returns corners close to their original shape.
            offset.MiterLimit = 50;
            offset.AddPaths(PTS, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etClosedPolygon);
            var MyPts = new List<List<ClipperLib.IntPoint>>();
            // Outward offset of this hatch's own loops; it becomes the subject of the union below.
            offset.Execute(ref MyPts, Tolerance);
            
            var ClippCore = new ClipperLib.Clipper(0);
            ClippCore.AddPaths(MyPts, ClipperLib.PolyType.ptSubject, true);

            // Each other hatch is opened for read and grown by the same amount, so every outline
            // gets the same expansion before the union.
            foreach (ObjectId Hid in HatchIdColl)
            {
                var DBH = (Hatch)acTrans.GetObject(Hid, OpenMode.ForRead, false);
                var pts = ToClippPaths(DBH, DoubleToLongMultiplier);
                // Clear drops the previous hatch's paths; without it each offset would again
                // include all earlier hatches.
                offset.Clear();
                offset.AddPaths(pts, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etClosedPolygon);
                var Wpoints = new List<List<ClipperLib.IntPoint>>();
                offset.Execute(ref Wpoints, Tolerance);

                ClippCore.AddPaths(Wpoints, ClipperLib.PolyType.ptClip, true);
            }

            var ClipperPoints = new List<List<ClipperLib.IntPoint>>();
            // NonZero fill counts overlapping areas once, so the union gives the combined outline
            // with holes only where no hatch covers.
            ClippCore.Execute(ClipperLib.ClipType.ctUnion, ClipperPoints, ClipperLib.PolyFillType.pftNonZero);

            // An empty union leaves H unchanged and Success false.
            if (ClipperPoints.Count > 0)
            {
                offset.Clear();
                offset.AddPaths(ClipperPoints, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etClosedPolygon);
                var result = new ClipperLib.PolyTree();
                // Shrinking by the same Tolerance undoes the earlier growth; output into a
                // PolyTree keeps the outer/hole nesting that ToHatchLoops needs to set loop types.
                offset.Execute(ref result, -Tolerance);

                // IsMultiPolygon becomes true when the result has more than one non-hole contour,
                // that is, the merged hatches did not touch even after the offset.
                var DbHatchLoops = ToHatchLoops(result, out IsMultiPolygon, DoubleToLongMultiplier);
                if (DbHatchLoops.Count > 0)
                {
                    if (!IsMultiPolygon || (IsMultiPolygon && EnableMultiPolygon) )
                    {
                        if (!H.IsWriteEnabled)
                        {
                            H.UpgradeOpen();
                        }

                        // The count is read before removal because NumberOfLoops drops with every
                        // RemoveLoopAt.
                        int LoopNr = H.NumberOfLoops;
                        // Associativity is switched off first because the new loops are plain
                        // polylines not tied to any boundary objects.
                        H.Associative = false;
                        for (int i = 0; i < LoopNr; i++)
                        {
                            // Removing index 0 each time works because the remaining loops shift
                            // down; removing at i would skip every other loop.
                            H.RemoveLoopAt(0);
                        }

                        foreach (HatchLoop LP in DbHatchLoops)
                        {
                            H.AppendLoop(LP);
                        }

                        // Recomputes the hatch fill for the new loops.
                        H.EvaluateHatch(true);
                        Success = true;
                    }
                }
            }

            return Success;
        }

        /// <summary>
        /// Splits the loops of this hatch into groups keyed 0, 1, 2… in creation order. Each group
        /// starts with one External loop and then holds the loops added after it as Outermost. An
        /// External-flagged loop starts a new group unless a group is open and all of its vertices
        /// lie inside or on that group's outer path. An Outermost-flagged loop joins the current
        /// group and makes the next External loop start a new one. Loops with neither flag
        /// alternate between starting a group and joining it. All loops are new polyline loops
        /// built at scale 1e9.
        /// </summary>
        public static Dictionary<int, HashSet<HatchLoop>> GetSingleHatchLoopGroups(this Hatch H)
        {
            Dictionary<int, HashSet<HatchLoop>> HatchLoopCollDic = new Dictionary<int, HashSet<HatchLoop>>();

            long DoubleToLongMultiplier = 1000000000;

            int NumHatchLoops = H.NumberOfLoops;

            List<ClipperLib.IntPoint> ExternalClippPath = new List<ClipperLib.IntPoint>();
            // True means the next External loop must start a new group; it is cleared as soon as a
            // group starts.
            bool GetExternalPolygonOfGroup = true;
            // Toggle for loops with neither flag: while true the loop starts a group, while false
            // it joins the open group and sets the toggle back to true.
            bool GetExternalPolygonOfInnerGroup = true;

            for (int i = 0; i < NumHatchLoops; i++)
            {
                var HLoop = H.GetLoopAt(i);

                var ClipperPolygon = ToClippPath(HLoop, DoubleToLongMultiplier);

                var ThisIsAnExternalPath = HLoop.LoopType.HasFlag(HatchLoopTypes.External);
                var ThisIsInternalPath = HLoop.LoopType.HasFlag(HatchLoopTypes.Outermost);

                if (ThisIsAnExternalPath)
                {
                    // A later External loop whose vertices all lie inside or on the current
                    // group's outer path stays in that group; any vertex outside starts a new
                    // group.
                    if (!GetExternalPolygonOfGroup && !ClipperPolygon.IsInClipperPolygon(ExternalClippPath))
                    {
                        GetExternalPolygonOfGroup = true;
                    }

                    if (GetExternalPolygonOfGroup)
                    {
                        HashSet<HatchLoop> NextHlGroup = new HashSet<HatchLoop>(); // It inside a single HatcLoop group probaly there are more HatchLoops
                        var ExternalHl = ToHatchLoop(ClipperPolygon, HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                        NextHlGroup.Add(ExternalHl);
                        // Keys are added as 0, 1, 2…, so Keys.Count − 1 below always addresses the
                        // newest group.
                        HatchLoopCollDic.Add(HatchLoopCollDic.Keys.Count, NextHlGroup);
                        
                        // Kept so later External loops can be tested for containment against this
                        // group's outer path.
                        ExternalClippPath = ClipperPolygon;
                        GetExternalPolygonOfGroup = false;
                        // NewLoopGroup Started
                    }
                    else
                    {
                        // Nested External loops are stored with the Outermost type so each group
                        // keeps a single External loop.
                        var firstLoopInTheList = ToHatchLoop(ClipperPolygon, HatchLoopTypes.Polyline | HatchLoopTypes.Outermost, DoubleToLongMultiplier);
                        HatchLoopCollDic[HatchLoopCollDic.Keys.Count - 1].Add(firstLoopInTheList);
                    }
                }
                else
                {
                    if (ThisIsInternalPath)
                    {
                        // After an Outermost loop, the next External loop starts a fresh group
                        // without a containment test.
                        GetExternalPolygonOfGroup = true;
                        var firstLoopInTheList = ToHatchLoop(ClipperPolygon, HatchLoopTypes.Polyline | HatchLoopTypes.Outermost, DoubleToLongMultiplier);
                        HatchLoopCollDic[HatchLoopCollDic.Keys.Count - 1].Add(firstLoopInTheList);
                    }
                    else
                    {
                        if (GetExternalPolygonOfInnerGroup)// It was not an external polygon
                        {
                            HashSet<HatchLoop> NextHlGroup = new HashSet<HatchLoop>(); // It inside a single HatcLoop group probaly there are more HatchLoops
                            var firstLoopInTheList = ToHatchLoop(ClipperPolygon, HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                            NextHlGroup.Add(firstLoopInTheList);
                            // Count equals Keys.Count here, which keeps the keys consecutive.
                            HatchLoopCollDic.Add(HatchLoopCollDic.Count, NextHlGroup);
                            GetExternalPolygonOfInnerGroup = false;
                            // NewLoopGroup Started
                        }
                        else
                        {
                            var firstLoopInTheList = ToHatchLoop(ClipperPolygon, HatchLoopTypes.Polyline | HatchLoopTypes.Outermost, DoubleToLongMultiplier);
                            HatchLoopCollDic[HatchLoopCollDic.Keys.Count - 1].Add(firstLoopInTheList);

                            GetExternalPolygonOfInnerGroup = true;
                        }
                    }
                }
            }

            return HatchLoopCollDic;
        }

        /// <summary>
        /// Cuts this hatch along poly and returns the pieces as new Hatch objects that are not
        /// added to any database. The hatch is shrunk by Tolerance, a band reaching Tolerance to
        /// each side of the polyline is subtracted, and each remaining piece is grown back by
        /// Tolerance. When fewer than two outer pieces remain, for example when the line misses the
        /// hatch or only notches it, the returned list is empty.
        /// </summary>
        public static List<Hatch> Split(this Hatch H,Polyline poly, Transaction acTrans)
        {
            List<Hatch> ResultHatches = new List<Hatch>();
            long DoubleToLongMultiplier = 1000000000;
            var Tolerance = DoubleToLongMultiplier * 0.0005;

            var PTS = ToClippPaths(H, DoubleToLongMultiplier);

            var offset = new ClipperLib.ClipperOffset(2, 0.25);
            offset.MiterLimit = 50;
            offset.AddPaths(PTS, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etClosedPolygon);
            var MyPts = new List<List<ClipperLib.IntPoint>>();
            // The negative delta shrinks the hatch first, so after the band is removed and the
            // pieces grow back by the same amount they end near their original edges.
            offset.Execute(ref MyPts, -Tolerance);
            
            // Vertices and bulges are copied into a new polyline, so RemoveBulges works on the
            // copy and the caller's polyline is not passed to it.
            var polypoly = new Polyline();
            for (int i = 0; i < poly.NumberOfVertices; i++)
            {
                polypoly.AddVertexAt(i, poly.GetPoint2dAt(i), poly.GetBulgeAt(i), 0, 0);
            }
            polypoly.Closed = poly.Closed;
            RemoveBulges(polypoly, 0.0010);
            offset.Clear();
            var PolyClippPath = ToClippPath(polypoly, DoubleToLongMultiplier);
            // Equal first and last integer points mean the path closes on itself, so it is offset
            // as a closed ring band; otherwise it is offset as an open line with square caps
            // reaching Tolerance past each end.
            if (PolyClippPath[0] == PolyClippPath[PolyClippPath.Count-1])
            {
                offset.AddPath(PolyClippPath, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etClosedLine);
            }
            else
            {
                offset.AddPath(PolyClippPath, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etOpenSquare);
            }

            var OffsetPath = new List<List<ClipperLib.IntPoint>>();
            // Produces a strip about 2 × Tolerance wide, 0.001 drawing units at this scale, which
            // is subtracted from the hatch below.
            offset.Execute(ref OffsetPath, Tolerance);
            var clipp = new ClipperLib.Clipper(0);
            clipp.AddPaths(MyPts, ClipperLib.PolyType.ptSubject, true);
            clipp.AddPaths(OffsetPath, ClipperLib.PolyType.ptClip, true);


            var cliped = new ClipperLib.PolyTree();
            // Difference keeps the hatch area outside the strip; the PolyTree keeps holes attached
            // to their outer contours.
            clipp.Execute(ClipperLib.ClipType.ctDifference, cliped, ClipperLib.PolyFillType.pftNonZero);

            // Only outer paths are counted, holes are not.
            if (CountOuterNodes(cliped) > 1) // more than one segment
            {
                // Each top-level child and its nested contours are regrouped by orientation, so an
                // island inside a hole becomes a separate piece.
                foreach (var acpoly in cliped.Childs)
                {
                    var acPolys = acpoly.ToSingleClippPathsList();
                    foreach (var acPoly in acPolys)
                    {
                        offset.Clear();
                        offset.AddPaths(acPoly, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etClosedPolygon);
                        var result = new ClipperLib.PolyTree();
                        // Grows the piece back by Tolerance; the PolyTree output rebuilds the
                        // outer/hole nesting for ToHatchLoops.
                        offset.Execute(ref result, Tolerance);
                        if (result.Total >= 1)
                        {
                            // Each top-level contour of the grown piece becomes its own hatch,
                            // with its holes as Outermost loops.
                            foreach (var BoundedPoly in result.Childs)
                            {
                                int ExternalLoopNr;
                                var DbHatchLoops = ToHatchLoops(BoundedPoly, out ExternalLoopNr, DoubleToLongMultiplier);
                                // The new hatch is returned without being appended to a space or
                                // registered with acTrans.
                                var SplittedHatch = new Hatch();
                                foreach (var loop in DbHatchLoops)
                                {
                                    SplittedHatch.AppendLoop(loop);
                                }
                                SplittedHatch.Associative = false;
                                ResultHatches.Add(SplittedHatch);
                            }
                        }
                    }
                    
                }
            }

            return ResultHatches;
        }

        /// <summary>
        /// Counts non-hole nodes at every depth, so an island inside a hole counts as a separate
        /// outer piece; the node passed in is not counted itself. Example: a square with a hole
        /// that holds an island gives 2.
        /// </summary>
        private static int CountOuterNodes(ClipperLib.PolyNode node)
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
        /// Joins the items with "|" and shows each empty item as a pair of quote marks so it stays
        /// visible; for example ["a","","b"] gives a|„“|b, and an empty list gives "".
        /// </summary>
        public static string GetString(this List<string> ListString)
        {
            string Result = "";
            for (int i = 0; i < ListString.Count; i++)
            {
                string Item = ListString[i];
                if (Item.Length == 0)
                {
                    Item = "„" + Item + "“";
                }

                if (i == 0)
                {
                    Result = Item;
                }
                else
                {
                    Result = Result + "|" + Item;
                }
            }

            return Result;
        }

        /// <summary>
        /// Extracts the first number from mixed text and returns it formatted with afterDecimal
        /// decimals, or "" when no number is found. Commas become dots before any parsing.
        /// Characters are then cut from the end until the rest parses. Example: "approx 12,5 kg" →
        /// "12.5 kg" → "12.5 k" → "12.5 " → "12.5" → "12.50".
        /// </summary>
        public static string NumberAsStringFormString(this string txt, int afterDecimal = 2)
        {
            string Text = txt.Replace(',', '.');
            int TextLength = Text.Length;

            // Drop everything before the first digit
            for (int i = 0; i <= TextLength - 1; i++)
            {
                int Digit;
                // NumberStyles.None on one character accepts only 0–9, so a leading minus sign or
                // point is dropped along with any letters.
                if (int.TryParse(Text.Substring(i, 1), NumberStyles.None, CultureInfo.InvariantCulture, out Digit))
                {
                    Text = Text.Substring(i, TextLength - i);
                    break;
                }
            }

            // Shorten from the end until the rest is a number
            TextLength = Text.Length;
            // Runs down to i = TextLength so the empty string is tried last; if nothing parses,
            // Text ends as "".
            for (int i = 0; i <= TextLength; i++)
            {
                Text = Text.Substring(0, TextLength - i);
                double Number;
                // Spaces, thousands separators and exponents are not accepted, so "1.5e3" is cut
                // back to "1.5".
                if (double.TryParse(Text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out Number))
                {
                    Text = Number.AsString(afterDecimal);
                    break;
                }
            }

            return Text;
        }

        /// <summary>
        /// Accepts a comma or a dot as the decimal separator and an optional leading sign; spaces,
        /// thousands separators and exponents fail. On failure succeded is false and 0 is returned.
        /// </summary>
        public static double ToMyDouble(this string txt, out bool succeded)
        {
            txt = txt.Replace(',', '.');
            double Result;
            succeded = double.TryParse(txt, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out Result);
            return Result;
        }

        /// <summary>
        /// Accepts plain digits only: "-5", "+5" or " 5" fail and return 0, and values above
        /// int.MaxValue fail too.
        /// </summary>
        public static int ToMyInteger(this string txt, out bool succeded)
        {
            int Result;
            succeded = int.TryParse(txt, NumberStyles.None, CultureInfo.InvariantCulture, out Result);
            return Result;
        }

        /// <summary>
        /// Drops the fraction toward zero: 2.7 → 2 and -2.7 → -2.
        /// </summary>
        public static double Fix(this double value)
        {
            return Math.Truncate(value);
        }

        /// <summary>
        /// Fixed-point text with a dot separator in any culture: 3.14159 with 2 gives "3.14", and 2
        /// with 3 gives "2.000".
        /// </summary>
        public static string AsString(this double value,int digitsAfterDecimal = 2)
        {
            return value.ToString("F" + digitsAfterDecimal.ToString(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when ToMyDouble accepts the text, so "3,5" counts as numeric but "1e5" does not.
        /// </summary>
        public static bool IsNumeric(this string value)
        {
            bool Succeded = false;
            value.ToMyDouble(out Succeded);
            return Succeded;
        }

        /// <summary>
        /// Cuts the string into consecutive pieces of chunkSize characters, the last one possibly
        /// shorter: "abcdefg" with 3 gives "abc", "def", "g", and an empty string gives an empty
        /// list.
        /// </summary>
        public static List<string> SplitByChunkSize(this string str, int chunkSize)
        {
            List<string> Chunks = new List<string>();
            int TextLength = str.Length;
            for (int Start = 0; Start < TextLength; Start += chunkSize)
            {
                if (Start + chunkSize > TextLength)
                {
                    // Only the final chunk reaches here; shrinking chunkSize keeps Substring
                    // inside the string, and the loop ends after this chunk.
                    chunkSize = TextLength - Start;
                }

                Chunks.Add(str.Substring(Start, chunkSize));
            }

            return Chunks;
        }

        public static double ConvertDegreesToRadians(this double degrees)
        {
            // 180 → π, 90 → π/2.
            return (Math.PI / 180) * degrees;
        }

        public static double ConvertRadiansToDegrees(this double radians)
        {
            // π → 180.
            return (180 / Math.PI) * radians;
        }

        /// <summary>
        /// Converts LKS94 easting/northing to WGS84 latitude/longitude in degrees.
        /// </summary>
        public static double[] ConvertLKS94ToWGS84(this double[] xy)
        {
            double[] LatLon = new double[2];

            double Easting = xy[0];
            double Northing = xy[1];
            // Multiplier from input units to metres; 1 means the coordinates are already metres.
            int Units = 1;
            // Scale factor on the central meridian of the projection.
            double ScaleFactor = 0.9998;
            double SemiMajorAxis = 6378137;
            double Flattening = 0.0033528106647474805;
            // The semi-minor axis and squared eccentricity follow from the semi-major axis and the
            // flattening.
            double SemiMinorAxis = SemiMajorAxis * (1 - Flattening);
            double EccentricitySq = (SemiMajorAxis * SemiMajorAxis - SemiMinorAxis * SemiMinorAxis) / (SemiMajorAxis * SemiMajorAxis);
            // Third flattening n, the small parameter of the series below.
            double N = (SemiMajorAxis - SemiMinorAxis) / (SemiMajorAxis + SemiMinorAxis);
            // Metres of meridian arc per degree of rectifying latitude, from a series in n.
            double MeridianDegree = SemiMajorAxis * (1 - N) * (1 - N * N) * (1 + 9.0 / 4.0 * N * N + 225.0 / 64.0 * Math.Pow(N, 4)) * (Math.PI / 180);

            double NorthingM = Northing * Units;
            // Removes the 500000 m false easting, so EastingM is the signed distance from the
            // central meridian.
            double EastingM = (Easting - 500000) * Units;

            double MeridianDistance = NorthingM / ScaleFactor;
            // Arc length divided by metres per degree gives degrees, and the π/180 factor turns
            // that into the rectifying latitude μ in radians.
            double Mu = MeridianDistance * Math.PI / (180 * MeridianDegree);

            // Footpoint latitude: the latitude on the central meridian at the same northing, found
            // from μ by a sine series in n.
            double FootLat = Mu
                + (3 * N / 2 - 27 * Math.Pow(N, 3) / 32) * Math.Sin(2 * Mu)
                + (21 * N * N / 16 - 55 * Math.Pow(N, 4) / 32) * Math.Sin(4 * Mu)
                + 151 * Math.Pow(N, 3) / 96 * Math.Sin(6 * Mu)
                + 1097 * Math.Pow(N, 4) / 512 * Math.Sin(8 * Mu);

            // Meridian (Rho) and prime-vertical (Nu) radii of curvature at the footpoint latitude;
            // Psi is their ratio and feeds the correction terms.
            double Rho = SemiMajorAxis * (1 - EccentricitySq) / Math.Pow(1 - EccentricitySq * Math.Sin(FootLat) * Math.Sin(FootLat), 1.5);
            double Nu = SemiMajorAxis / Math.Sqrt(1 - EccentricitySq * Math.Sin(FootLat) * Math.Sin(FootLat));
            double Psi = Nu / Rho;
            double T = Math.Tan(FootLat);
            // X is the easting expressed as an angle at the footpoint; the latitude and longitude
            // corrections are series in powers of it.
            double X = EastingM / (ScaleFactor * Nu);

            double LatTerm1 = T / (ScaleFactor * Rho) * (EastingM * X / 2);
            double LatTerm2 = T / (ScaleFactor * Rho) * (EastingM * Math.Pow(X, 3) / 24)
                * (-4 * Psi * Psi + 9 * Psi * (1 - T * T) + 12 * T * T);
            double LatTerm3 = T / (ScaleFactor * Rho) * (EastingM * Math.Pow(X, 5) / 720)
                * (8 * Math.Pow(Psi, 4) * (11 - 24 * T * T)
                - 12 * Math.Pow(Psi, 3) * (21 - 71 * T * T)
                + 15 * Psi * Psi * (15 - 98 * T * T + 15 * Math.Pow(T, 4))
                + 180 * Psi * (5 * T * T - 3 * Math.Pow(T, 4))
                + 360 * Math.Pow(T, 4));
            double LatTerm4 = T / (ScaleFactor * Rho) * (EastingM * Math.Pow(X, 7) / 40320)
                * (1385 + 3633 * T * T + 4095 * Math.Pow(T, 4) + 1575 * Math.Pow(T, 6));

            // The correction terms alternate in sign; on the central meridian (EastingM = 0) all
            // of them vanish and the latitude equals FootLat.
            double LatitudeRad = FootLat - LatTerm1 + LatTerm2 - LatTerm3 + LatTerm4;
            double Latitude = LatitudeRad.ConvertRadiansToDegrees();

            double SecLat = 1 / Math.Cos(FootLat);
            double LonTerm1 = X * SecLat;
            double LonTerm2 = Math.Pow(X, 3) / 6 * SecLat * (Psi + 2 * T * T);
            double LonTerm3 = Math.Pow(X, 5) / 120 * SecLat
                * (-4 * Math.Pow(Psi, 3) * (1 - 6 * T * T) + Psi * Psi * (9 - 68 * T * T) + 72 * Psi * T * T + 24 * Math.Pow(T, 4));
            double LonTerm4 = Math.Pow(X, 7) / 5040 * SecLat
                * (61 + 662 * T * T + 1320 * Math.Pow(T, 4) + 720 * Math.Pow(T, 6));

            // Longitude offset from the central meridian in radians; it is zero when EastingM is
            // 0.
            double LonDiff = LonTerm1 - LonTerm2 + LonTerm3 - LonTerm4;
            // 24° is the central meridian used by this projection.
            double CentralMeridian = 24;
            double LongitudeRad = CentralMeridian.ConvertDegreesToRadians() + LonDiff;
            double Longitude = LongitudeRad.ConvertRadiansToDegrees();

            // Output order is [latitude, longitude] in degrees, the reverse of the [easting,
            // northing] input.
            LatLon[0] = Latitude;
            LatLon[1] = Longitude;
            return LatLon;
        }

        /// <summary>
        /// Reads the outer polyline and hole polylines of PolPolyg and returns Clipper paths at
        /// scale 100000, outer path first. Each path is reversed where needed so the outer path has
        /// positive Clipper orientation and every hole negative orientation. If the outer polyline
        /// id is not valid, the holes are ignored and the list is empty.
        /// </summary>
        public static List<List<ClipperLib.IntPoint>> ToClippPaths(this PolylinesPolygon PolPolyg, Transaction acTrans)
        {
            List<List<ClipperLib.IntPoint>> ClippPaths = new List<List<ClipperLib.IntPoint>>();

            if (PolPolyg.OuterPolyline.IsValid)
            {
                var Opoly = (Polyline)acTrans.GetObject(PolPolyg.OuterPolyline, OpenMode.ForRead, false);
                var ClippPath = ToClippPath(Opoly, 100000);
                if (!ClipperLib.Clipper.Orientation(ClippPath))
                {
                    ClippPath.Reverse();
                }

                ClippPaths.Add(ClippPath);

                foreach (ObjectId Hole in PolPolyg.InnerPolylines)
                {
                    var Ipoly = (Polyline)acTrans.GetObject(Hole, OpenMode.ForRead, false);
                    var ClippPath2 = ToClippPath(Ipoly, 100000);
                    if (ClipperLib.Clipper.Orientation(ClippPath2))
                    {
                        ClippPath2.Reverse();
                    }

                    ClippPaths.Add(ClippPath2);
                }
            }

            return ClippPaths;
        }

        public static Point2d ToPoint2d(this ClipperLib.IntPoint intp, long DoubleToLongMultiplier = 100000)
        {
            // The multiplier must match the one used when scaling to integers: X = 150000 at
            // 100000 gives 1.5, but at 1e9 it would give 0.00015.
            var Pt = new Point2d(((double)intp.X / (double)DoubleToLongMultiplier), ((double)intp.Y / (double)DoubleToLongMultiplier));
            return Pt;
        }

        public static bool IsInClipperPolygon(this ClipperLib.IntPoint intp, List<ClipperLib.IntPoint> ClippPath)
        {
            bool Result = false;
            // PointInPolygon gives 0 outside, 1 inside and −1 on the boundary, so boundary points
            // count as inside.
            var PP = ClipperLib.Clipper.PointInPolygon(intp, ClippPath);

            if (PP != 0)
            {
                Result = true;
            }

            return Result;
        }

        /// <summary>
        /// True when every vertex of the inner path is inside or on the outer path; edges are not
        /// checked, and an empty inner path gives true.
        /// </summary>
        public static bool IsInClipperPolygon(this List<ClipperLib.IntPoint> internalClippPath, List<ClipperLib.IntPoint> externalClippPath)
        {
            foreach (var point in internalClippPath)
            {
                if (!point.IsInClipperPolygon(externalClippPath))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a lightweight polyline at scale 100000 with straight segments; Closed is not set.
        /// </summary>
        public static Polyline ToPolyline(this List<ClipperLib.IntPoint> ClippPath)
        {
            var Poly = new Polyline();
            for (int i = 0; i < ClippPath.Count; i++)
            {
                Poly.AddVertexAt(i, ClippPath[i].ToPoint2d(), 0, 0, 0);
            }

            return Poly;
        }

        /// <summary>
        /// Polyline loop at scale 100000 with straight segments; when the path's first and last
        /// points differ, the first point is repeated at the end so the loop closes.
        /// </summary>
        public static HatchLoop ToHatchLoop(this List<ClipperLib.IntPoint> ClippPath)
        {
            var HLoop = new HatchLoop(HatchLoopTypes.Polyline);
            for (int i = 0; i < ClippPath.Count; i++)
            {
                HLoop.Polyline.Add(new BulgeVertex(ClippPath[i].ToPoint2d(), 0));
            }
            if(ClippPath[0] != ClippPath[ClippPath.Count-1])
            {
                // Close open polylines.
                HLoop.Polyline.Add(new BulgeVertex(ClippPath[0].ToPoint2d(), 0));
            }
            return HLoop;
        }

        /// <summary>
        /// Works like the overload above but with a chosen loop type and scale; every point of the
        /// path is added, then the first point again if it differs from the last.
        /// </summary>
        public static HatchLoop ToHatchLoop(this List<ClipperLib.IntPoint> ClippPath, HatchLoopTypes HatchLoopType, long DoubleToLongMultiplier = 100000)
        {
            var HLoop = new HatchLoop(HatchLoopType);
            var PointsCount = ClippPath.Count - 1;
            var ClippPathDuplicate = ClippPath[0] == ClippPath[PointsCount];
            for (int i = 0; i < PointsCount; i++)
            {
                HLoop.Polyline.Add(new BulgeVertex(ClippPath[i].ToPoint2d(DoubleToLongMultiplier), 0));
            }
            // The last point is added after the loop, so all Count points end up in the loop.
            HLoop.Polyline.Add(new BulgeVertex(ClippPath[PointsCount].ToPoint2d(DoubleToLongMultiplier), 0));
            if (!ClippPathDuplicate)
            {
                // Close open polylines.
                HLoop.Polyline.Add(new BulgeVertex(ClippPath[0].ToPoint2d(DoubleToLongMultiplier), 0));
            }
            return HLoop;
        }

        /// <summary>
        /// Builds one hatch from the top-level contours of the tree and their direct children. Each
        /// contour is cleaned first, and contours left with two points or fewer are skipped. The
        /// children of a skipped contour are skipped with it, and deeper nodes such as islands
        /// inside holes are not used. Returns null when no contour survives; otherwise the hatch is
        /// appended to CurSpace and registered with acTrans.
        /// </summary>
        public static Hatch ToDBHatch(this ClipperLib.PolyTree Iskarpa, Transaction acTrans,
            BlockTableRecord CurSpace, double Tolerance)
        {
            Hatch HatchLines = null; // No need to create because It may be not needed

            // Tolerance is in drawing units while the paths are at scale 100000, so the value is
            // converted to integer units; example: 0.001 gives 101.41.
            double mult = 100000 * Tolerance + 1.41;

            foreach (var FirstLvlPoly in Iskarpa.Childs)
            {
                var RawPoint = FirstLvlPoly.Contour;
                var ClippPath = ClipperLib.Clipper.CleanPolygon(RawPoint, mult);

                if (ClippPath.Count > 2)
                {
                    if (HatchLines == null)
                    {
                        HatchLines = new Hatch();

                        // The hatch is created and registered only when the first usable contour
                        // appears, so nothing is added to the drawing when no contour survives.
                        CurSpace.AppendEntity(HatchLines);

                        acTrans.AddNewlyCreatedDBObject(HatchLines, true);
                    }

                    // Loops get the default polyline type and scale 100000.
                    var HatchLoop = ClippPath.ToHatchLoop();

                    HatchLines.AppendLoop(HatchLoop);

                    foreach (var ASkyle in FirstLvlPoly.Childs)
                    {
                        RawPoint = ASkyle.Contour;
                        ClippPath = ClipperLib.Clipper.CleanPolygon(RawPoint, mult);

                        if (ClippPath.Count > 2)
                        {
                            HatchLoop = ClippPath.ToHatchLoop();

                            HatchLines.AppendLoop(HatchLoop);
                        }
                    }
                }
            }

            return HatchLines;
        }

        /// <summary>
        /// Collects the loops of every node in the tree and sets IsMultiPolygon when more than one
        /// non-hole contour survives cleaning, counting non-hole contours at every depth.
        /// </summary>
        public static HashSet<HatchLoop> ToHatchLoops(this ClipperLib.PolyTree polyTree,out bool IsMultiPolygon, long DoubleToLongMultiplier = 100000)
        {
            HashSet<HatchLoop> hatchLoops = new HashSet<HatchLoop>();
            IsMultiPolygon = false;
            int ExternalLoopNr = 0;
            foreach (ClipperLib.PolyNode polyNode in polyTree.Childs)
            {
                int ThisPolyExternalLoopNr;
                var npolyNode = ToHatchLoops(polyNode, out ThisPolyExternalLoopNr, DoubleToLongMultiplier);
                ExternalLoopNr += ThisPolyExternalLoopNr;
                foreach (var Hloop in npolyNode)
                {
                    hatchLoops.Add(Hloop);
                }
            }

            if (ExternalLoopNr > 1)
            {
                IsMultiPolygon = true;
            }

            return hatchLoops;
        }

        /// <summary>
        /// Converts this node and its descendants into hatch loops, holes as Outermost and other
        /// contours as External. ExternalLoopCount returns how many External loops were made. A
        /// contour with two points or fewer after cleaning is dropped together with all its
        /// descendants.
        /// </summary>
        public static HashSet<HatchLoop> ToHatchLoops(this ClipperLib.PolyNode polyNode, out int ExternalLoopCount, long DoubleToLongMultiplier = 100000)
        {
            HashSet<HatchLoop> hatchLoops = new HashSet<HatchLoop>();
            ExternalLoopCount = 0;

            // The cleaning distance grows with the square root of the scale: 1e9 gives about 447
            // integer units (≈4.5e-7 drawing units), and 100000 gives about 4.5 (≈4.5e-5).
            double Tolerance = Math.Sqrt(DoubleToLongMultiplier * 0.0002);

            var RawPointX = polyNode.Contour;

            // CleanPolygon removes vertices too close to a neighbour or nearly collinear, which
            // can reduce thin slivers below three points.
            var RawPoint = ClipperLib.Clipper.CleanPolygon(RawPointX, Tolerance);

            if (RawPoint.Count > 2)
            {
                if (polyNode.IsHole == true)
                {
                    var HatchLoop = RawPoint.ToHatchLoop(HatchLoopTypes.Polyline | HatchLoopTypes.Outermost, DoubleToLongMultiplier);
                    hatchLoops.Add(HatchLoop);
                    
                }
                else
                {
                    var HatchLoop = RawPoint.ToHatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                    hatchLoops.Add(HatchLoop);
                    ExternalLoopCount = ExternalLoopCount + 1;
                }

                foreach (var polyNode2 in polyNode.Childs)
                {
                    int CurPolyNodeExternalLoopNr;
                    var nHatchLoops = ToHatchLoops(polyNode2, out CurPolyNodeExternalLoopNr, DoubleToLongMultiplier);
                    foreach (var Hloop in nHatchLoops)
                    {
                        hatchLoops.Add(Hloop);
                    }

                    ExternalLoopCount = ExternalLoopCount + CurPolyNodeExternalLoopNr; 
                }
            }

            return hatchLoops;
        }

        /// <summary>
        /// Flattens the node and all its descendants depth-first, each node's contour placed before
        /// those of its children.
        /// </summary>
        public static List<List<ClipperLib.IntPoint>> ToClippPaths(this ClipperLib.PolyNode polyNode)
        {
            List<List<ClipperLib.IntPoint>> ClippPaths = new List<List<ClipperLib.IntPoint>>();
            ClippPaths.Add(polyNode.Contour);
            foreach (var item in polyNode.Childs)
            {
                var Clpp = item.ToClippPaths();
                ClippPaths.AddRange(Clpp);
            }

            return ClippPaths;
        }

        /// <summary>
        /// Splits the flattened contours into separate polygons. Each path with positive
        /// orientation starts a new group, and each following negative path is added as a hole of
        /// the latest group. The first path is the node's own contour, so when called on an outer
        /// node it opens the first group.
        /// </summary>
        public static List<List<List<ClipperLib.IntPoint>>> ToSingleClippPathsList(this ClipperLib.PolyNode polyNode)
        {
            List<List<List<ClipperLib.IntPoint>>> MyClipperPaths = new List<List<List<ClipperLib.IntPoint>>>();
            
            var ClippPaths = polyNode.ToClippPaths();

            foreach (var clpath in ClippPaths)
            {
                bool IsExternalPoly = ClipperLib.Clipper.Orientation(clpath);
                if (IsExternalPoly)
                {
                    MyClipperPaths.Add(new List<List<ClipperLib.IntPoint>>());
                    MyClipperPaths[MyClipperPaths.Count - 1].Add(clpath);
                }
                else
                {
                    MyClipperPaths[MyClipperPaths.Count - 1].Add(clpath);
                }
            }

            return MyClipperPaths;
        }

        /// <summary>
        /// Returns the ids of points lying within Tolerance of any given polyline. MLINE entities
        /// are first converted by GetAsNewPolyline, and every other id is cast to Polyline. Returns
        /// an empty set when either collection is empty.
        /// </summary>
        public static HashSet<ObjectId> GetPointsOnPolyline(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_PolylineObjects,
            double Tolerance, Transaction acTrans)
        {
            HashSet<ObjectId> Points = new HashSet<ObjectId>();

            if (M_PointObjects.Count > 0 && G_PolylineObjects.Count > 0)
            {
                HashSet<TopologyPoint2d> MPointSet = new HashSet<TopologyPoint2d>();
                foreach (ObjectId item in M_PointObjects)
                {
                    MPointSet.Add(new TopologyPoint2d(item, acTrans));
                }

                // The same value serves as both the vector and the point equality tolerance.
                var Tolerancee = new Tolerance(Tolerance, Tolerance);

                foreach (var PointX in MPointSet)
                {
                    bool IsOnLine = false;
                    foreach (ObjectId LineObjId in G_PolylineObjects)
                    {
                        Polyline Line;
                        if (LineObjId.ObjectClass.DxfName == "MLINE")
                        {
                            Line = GetAsNewPolyline(LineObjId, acTrans);
                        }
                        else
                        {
                            Line = (Polyline)acTrans.GetObject(LineObjId, OpenMode.ForRead);
                        }

                        if (IsOnPolyline(PointX.Position, Line, Tolerancee))
                        {
                            IsOnLine = true;
                            // One match is enough, so the remaining lines are skipped for this
                            // point.
                            break;
                        }
                    }

                    if (IsOnLine)
                    {
                        Points.Add(PointX.ObjectId);
                    }
                }
            }

            return Points;
        }
    }
}
