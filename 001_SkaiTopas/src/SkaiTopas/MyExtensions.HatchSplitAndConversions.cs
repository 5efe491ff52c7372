/*
 * Converts between hatch loops, Clipper integer paths and AutoCAD polylines, and also supplies
 * small string, number, angle and coordinate helpers. Geometry is scaled to Clipper integers by
 * multiplying by a factor (1,000,000,000 in the splitting code, 100,000 by default elsewhere) and
 * scaled back with ToPoint2d. Split shrinks a hatch's paths, cuts a thin band along a polyline out
 * of them, grows each piece back and builds loops through ToSingleClippPathsList and the PolyNode
 * ToHatchLoops. The PolyTree converters read Clipper's outer/hole nesting to decide which loops
 * get the External flag and which get the Outermost flag. The point-on-polyline test and the
 * error-marker drawers work inside a caller's open transaction.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using ClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {

        /// <summary>
        /// Walks the hatch's loops in order and groups them into keys 0, 1, 2…, each key holding
        /// one External loop plus the Outermost loops attached to it. An External loop opens a new
        /// group unless the previous group is still open and every vertex of this loop lies inside
        /// or on that group's first contour, in which case it joins as Outermost. A loop flagged
        /// Outermost always joins the latest group and forces the next External loop to open a new
        /// one. Loops with neither flag pair up: the first opens a group, the second joins it.
        /// Joining needs an earlier loop to have opened a group.
        /// </summary>
        public static Dictionary<int, HashSet<HatchLoop>> GetSingleHatchLoopGroups(this Hatch H)
        {
            Dictionary<int, HashSet<HatchLoop>> SingleHatchLoopGroups = new Dictionary<int, HashSet<HatchLoop>>();



            // Scales drawing units to Clipper integers; 1.5 units becomes 1,500,000,000.
            long DoubleToLongMultiplier = 1000000000;


            int NumOfLoops = H.NumberOfLoops;

            List<IntPoint> ContourHatchPath = new List<IntPoint>();

            // StartNewArea governs External loops and StartNewGroup governs loops with neither
            // flag; the two toggle independently.
            bool StartNewArea = true;
            bool StartNewGroup = true;
            for (int i = 0; i < NumOfLoops; i++)
            {
                HatchLoop Loop = H.GetLoopAt(i);
                List<IntPoint> LoopClippPath = Loop.ToClippPath(DoubleToLongMultiplier);

                bool LoopIsExternal = Loop.LoopType.HasFlag(HatchLoopTypes.External);
                bool LoopIsHole = Loop.LoopType.HasFlag(HatchLoopTypes.Outermost);

                if (LoopIsExternal) // External OP-Performance-Special, groups all islands with hole into one composite area
                {
                    // Containment is checked only against the group's opening contour, not against
                    // the loops already added to it.
                    if (!StartNewArea && !LoopClippPath.IsInClipperPolygon(ContourHatchPath))
                    {
                        StartNewArea = true;
                    }

                    if(StartNewArea)
                    {
                        HashSet<HatchLoop> theHatchLoops = new HashSet<HatchLoop>();
                        HatchLoop nreHatchLoop = LoopClippPath.ToHatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                        theHatchLoops.Add(nreHatchLoop);
                        // Keys are always the count at insertion time, so they stay 0..n-1 and
                        // Count - 1 is always the latest group.
                        SingleHatchLoopGroups.Add(SingleHatchLoopGroups.Keys.Count, theHatchLoops);


                        // Later External loops are tested against this contour until a
                        // non-contained loop or an Outermost loop opens a new area.
                        ContourHatchPath = LoopClippPath;
                        StartNewArea = false;
                    }
                    else
                    {
                        HatchLoop nreHatchLoop = LoopClippPath.ToHatchLoop(HatchLoopTypes.Outermost | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                        SingleHatchLoopGroups[SingleHatchLoopGroups.Keys.Count - 1].Add(nreHatchLoop);                            
                    }
                    continue;
                }
                if (LoopIsHole)
                {
                    StartNewArea = true;

                    HatchLoop nreHatchLoop = LoopClippPath.ToHatchLoop(HatchLoopTypes.Outermost | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                    SingleHatchLoopGroups[SingleHatchLoopGroups.Keys.Count - 1].Add(nreHatchLoop);

                }
                else
                {

                    if (StartNewGroup)
                    {
                        HashSet<HatchLoop> theHatchLoops = new HashSet<HatchLoop>();
                        HatchLoop nreHatchLoop = LoopClippPath.ToHatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                        theHatchLoops.Add(nreHatchLoop);
                        SingleHatchLoopGroups.Add(SingleHatchLoopGroups.Count, theHatchLoops);

                        StartNewGroup = false;
                    }
                    else
                    {
                        HatchLoop nreHatchLoop = LoopClippPath.ToHatchLoop(HatchLoopTypes.Outermost | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                        SingleHatchLoopGroups[SingleHatchLoopGroups.Keys.Count - 1].Add(nreHatchLoop);


                        StartNewGroup = true;
                    }
                }

            }

            return SingleHatchLoopGroups;
        }


        /// <summary>
        /// Returns new, non-associative hatches that are not yet in the database, one per piece,
        /// when the cut yields more than one outer region; otherwise returns an empty list. The
        /// 0.0005-unit margin trace: hatch paths shrink by 0.0005, a band reaching 0.0005 on each
        /// side of the cut line is removed, then each piece grows back by 0.0005. Its outer edges
        /// therefore return to roughly their original place, and its cut edges land back on the cut
        /// line, so neighbouring pieces meet without overlapping.
        /// </summary>
        public static List<Hatch> Split(this Hatch H, Polyline poly , Transaction acTrans)
        {

            List<Hatch> Result = new List<Hatch>();
            long DoubleToLongMultiplier = 1000000000;
            // 1,000,000,000 × 0.0005 = 500,000 Clipper units, i.e. 0.0005 drawing units.
            double SplitAreaOffset = DoubleToLongMultiplier * 0.0005;

            List<List<IntPoint>> H_ClippPath = H.ToClippPaths(DoubleToLongMultiplier);
           
            // Arc tolerance 0.25 units; the miter limit of 2 set here is replaced by 50 below,
            // which keeps sharp corners mitred instead of squared during offsetting.
            ClipperOffset clippOffset = new ClipperOffset(2,0.25);
            clippOffset.MiterLimit = 50;
            clippOffset.AddPaths(H_ClippPath, JoinType.jtMiter, EndType.etClosedPolygon);

            List<List<IntPoint>> H_ClippPath_Offsetted = new List<List<IntPoint>>();
            // A negative delta shrinks outer paths and widens holes.
            clippOffset.Execute(ref H_ClippPath_Offsetted, -SplitAreaOffset);

            // The cutting polyline's vertices and bulges are copied into a new polyline so
            // RemoveBulges acts on the copy and not on the caller's entity.
            Polyline Poly_for_clipper = new Polyline();
            for (int i = 0; i < poly.NumberOfVertices; i++)
            {
                Poly_for_clipper.AddVertexAt(i, poly.GetPoint2dAt(i), poly.GetBulgeAt(i), 0, 0);
            }
            Poly_for_clipper.Closed = poly.Closed;
            Poly_for_clipper.RemoveBulges(0.001);

            // The same offset object is reused; Clear drops the hatch paths added above.
            clippOffset.Clear();
            List<IntPoint> Poly_ClippPath = Poly_for_clipper.ToClippPath(DoubleToLongMultiplier);
            // A path whose first and last points match is offset as a closed line, giving a
            // ring-shaped band on both sides; any other path becomes an open band with square
            // ends.
            if (Poly_ClippPath[0] == Poly_ClippPath[Poly_ClippPath.Count - 1])
            {
                clippOffset.AddPath(Poly_ClippPath, JoinType.jtMiter, EndType.etClosedLine);
            }
            else
            {
                clippOffset.AddPath(Poly_ClippPath, JoinType.jtMiter, EndType.etOpenSquare);
            }
            List<List<IntPoint>> poly_OffsettedClippPath = new List<List<IntPoint>>();
            clippOffset.Execute(ref poly_OffsettedClippPath, SplitAreaOffset);

            Clipper acclipper = new Clipper();
            acclipper.AddPaths(H_ClippPath_Offsetted, PolyType.ptSubject, true);
            acclipper.AddPaths(poly_OffsettedClippPath, PolyType.ptClip, true);


            PolyTree Iskarpa = new PolyTree();
            // Subtracting the band leaves the shrunk hatch area cut apart wherever the band
            // crosses it; nonzero filling treats all band pieces as solid.
            acclipper.Execute(ClipType.ctDifference, Iskarpa, PolyFillType.pftNonZero);


            // Only outer paths are counted, holes are not, so a single piece with a hole does not
            // pass. When this is false, an empty list is returned.
            if (CountOuterNodes(Iskarpa) > 1)
            {
                // Each top-level node is an outer region; its holes and nested islands are
                // regrouped so every outer contour carries only its own holes.
                foreach (PolyNode pItm in Iskarpa.Childs)
                {
                    List<List<List<IntPoint>>> IskarpaGroup = pItm.ToSingleClippPathsList();
                    foreach (List<List<IntPoint>> pGrp in IskarpaGroup)
                    {

                        clippOffset.Clear();
                        clippOffset.AddPaths(pGrp, JoinType.jtMiter, EndType.etClosedPolygon);
                        PolyTree IskarpaGrpOffsetted = new PolyTree();
                        // The positive delta grows outer contours and shrinks holes by the same
                        // 0.0005 units removed earlier.
                        clippOffset.Execute(ref IskarpaGrpOffsetted, SplitAreaOffset);
                        if (IskarpaGrpOffsetted.Total >= 1)
                        {
                            foreach (PolyNode pItmOffsetted in IskarpaGrpOffsetted.Childs)
                            {
                                int ExternalLoopsCount;
                                // The loop count from this call is not used here; only the loops
                                // are.
                                HashSet<HatchLoop> HatchLoops = pItmOffsetted.ToHatchLoops(out ExternalLoopsCount, DoubleToLongMultiplier);

                                Hatch newH = new Hatch();
                                foreach (HatchLoop loop in HatchLoops)
                                {
                                    newH.AppendLoop(loop);
                                }
                                newH.Associative = false;
                                Result.Add(newH);
                            }
                        }
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Counts non-hole nodes at every depth below the given node, so an island inside a hole
        /// counts alongside top-level regions. A tree with one region and one hole gives 1; two
        /// separate regions give 2.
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
        /// Joins the strings with "|" and replaces each empty entry with the pair „“ so it stays
        /// visible. ["a", "", "b"] gives a|„“|b; an empty list gives "".
        /// </summary>
        public static string GetString(this List<string> ListString)
        {
            string Result = "";

            for (int i = 0; i < ListString.Count; i++)
            {
                string pStr = ListString[i];
                if (pStr.Length == 0)
                {
                    pStr = "„" + pStr + "“" ;
                }
                if (i == 0)
                {
                    Result = pStr;
                }
                else
                {
                    Result = Result + "|" + pStr;
                }
            }
            return Result;
        }

        /// <summary>
        /// Pulls the first number out of free text and reformats it with afterDecimal digits.
        /// Commas become dots, everything before the first digit is dropped, then characters are
        /// cut from the end until the rest parses. "Area: 12,5 m2" becomes "12.5 m2", is trimmed to
        /// "12.5" and returns "12.50". Text with nothing parseable returns "".
        /// </summary>
        public static string NumberAsStringFormString(this string txt, int afterDecimal = 2)
        {

            string Result = txt.Replace(',', '.');

            int length = Result.Length;

            for (int i = 0; i <= length - 1; i++)
            {
                int tempOut;
                // NumberStyles.None accepts a single digit only, so this finds the first of the
                // characters 0–9.
                if (int.TryParse(Result.Substring(i, 1), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out tempOut))
                {
                    Result = Result.Substring(i, length - i);

                    break;
                }

            }
            length = Result.Length;
            // Each pass shortens Result by one more character; by the last pass the length is 0,
            // and "" fails to parse, so the loop can end without a match.
            for (int i = 0; i <= length; i++)
            {
                Result = Result.Substring(0, length - i);

                double tempOutD;
                // Leading or trailing spaces, exponents and thousands separators are not allowed,
                // so "12.5 " fails and only "12.5" parses.
                bool isNumberD = double.TryParse(Result, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out tempOutD);
                if (isNumberD)
                {
                    Result = tempOutD.AsString(afterDecimal);
                    break;
                }
            }
            return Result;
        }


        /// <summary>
        ///  CultureInfo.InvariantCulture, and allows Decimal Sign
        /// </summary>
        public static double ToMyDouble(this string txt, out bool succeded)
        {
            // Commas are turned into dots, so "1,5" parses as 1.5 but "1,234.5" becomes "1.234.5"
            // and fails.
            txt = txt.Replace(',', '.');

            double Result;
            // On failure Result is 0 and succeded is false.
            succeded = double.TryParse(txt, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out Result);
            return Result;
        }

        /// <summary>
        ///  CultureInfo.InvariantCulture, and does not allow Decimal Sign
        /// </summary>
        public static int ToMyInteger(this string txt, out bool succeded)
        {
            int Result;
            // NumberStyles.None accepts digits only: "42" succeeds while "-3", "+3" and " 3" fail
            // with Result 0.
            succeded = int.TryParse(txt, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out Result);
            return Result;
        }

        /// <summary>
        /// Drops the fractional part toward zero: 2.7 gives 2 and -2.7 gives -2.
        /// </summary>
        public static double Fix(this double value)
        {
            return Math.Truncate(value);
        }

        /// <summary>
        /// Fixed-point with a dot separator regardless of the current culture: 3.14159 with the
        /// default gives "3.14".
        /// </summary>
        public static string AsString(this double value, int digitsAfterDecimal = 2)
        {
            return value.ToString("F" + digitsAfterDecimal.ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Uses the same rules as ToMyDouble, so a comma decimal separator counts as numeric.
        /// </summary>
        public static bool IsNumeric(this string value)
        {
            bool Result = false;
            value.ToMyDouble(out Result);
            return Result;
        }

        /// <summary>
        /// Cuts the string into consecutive pieces of chunkSize characters, shortening only the
        /// last one: "abcdefg" with 3 gives "abc", "def", "g". An empty string gives an empty list.
        /// </summary>
        public static List<string> SplitByChunkSize(this string str, int chunkSize)
        {
            List<string> Result = new List<string>();
            int ObjectCharLenth = str.Length;
            for (int i = 0; i < ObjectCharLenth; i += chunkSize)
            {
                if (i + chunkSize > ObjectCharLenth)
                {
                    chunkSize = ObjectCharLenth - i;
                }
                Result.Add(str.Substring(i, chunkSize));
            }
            return Result;
        }

        /// <summary>
        /// 180 degrees gives π.
        /// </summary>
        public static double ConvertDegreesToRadians(this double degrees)
        {
            return (Math.PI / 180) * degrees;
        }

        /// <summary>
        /// π gives 180 degrees.
        /// </summary>
        public static double ConvertRadiansToDegrees(this double radians)
        {
            return (180 / Math.PI) * radians;
        }

        /// <summary>
        /// Inverse Transverse Mercator for LKS94 using GRS80 ellipsoid constants, central meridian
        /// 24°, scale 0.9998 and false easting 500,000. xy[0] is read as easting and xy[1] as
        /// northing; the result holds latitude then longitude, both in degrees.
        /// </summary>
        public static double[] ConvertLKS94ToWGS84(this double[] xy)
        {
            double[] Result = new double[2];

            double GEO_PI = Math.PI;

            double X = xy[0];
            double Y = xy[1];
            // Unit multiplier applied to both inputs; at 1 the coordinates are taken as metres.
            int m = 1;

            //koordinsistēmas parametri
            double ko = 0.9998;
            double Ro = 6378137;
            double flattening = 1 / 298.257222101;
            //elipsoīda pusass
            double a = Ro;
            double b = a * (1 - flattening);
            //ekscenritāte un otrais ekscenritātes pakāpnis
            double e1 = (Math.Pow(a, 2) - Math.Pow(b, 2)) / (Math.Pow(a, 2));
            double E = Math.Sqrt(e1);
            double e2 = (Math.Pow(a, 2) - Math.Pow(b, 2)) / (Math.Pow(b, 2));
            double E_ = Math.Sqrt(e2);
            double n = (a - b) / (a + b);
            // Meridian arc length of one degree of latitude, built from the series in n.
            double MoLL = a * (1 - n) * (1 - Math.Pow(n, 2)) * (1 + 9.0 / 4 * Math.Pow(n, 2) + 225.0 / 64 * Math.Pow(n, 4)) * (GEO_PI / 180);

            //aprēķina brīvo ģeogrāfisko koordinātu transformācijas lielumus un koeficientus
            double XAj = (Y - 0) * m;
            double YAj = (X - 500000) * m;
            double XAij = XAj / ko;
            // Rectifying latitude in radians: the scaled northing divided by the arc length per
            // degree, then converted from degrees.
            double XAR = XAij * GEO_PI / (180 * MoLL);
            // Footpoint latitude: the rectifying latitude corrected by the sin 2φ…sin 8φ series in
            // n.
            double spFi = XAR + ((3 * n / 2) - (27 * Math.Pow(n, 3) / 32)) * Math.Sin(2 * (XAR)) + ((21 * Math.Pow(n, 2) / 16) - (55 * Math.Pow(n, 4) / 32)) * Math.Sin(4 * (XAR))
                + (151 * Math.Pow(n, 3) / 96) * Math.Sin(6 * (XAR)) + (1097 * Math.Pow(n, 4) / 512) * Math.Sin(8 * (XAR));
            // M is the meridional radius of curvature and N the prime-vertical radius at the
            // footpoint latitude; w is their ratio.
            double M = a * (1 - e1) / Math.Pow((1 - e1 * Math.Sin(spFi) * Math.Sin(spFi)), 1.5);
            double N = a / Math.Sqrt(1 - e1 * Math.Sin(spFi) * Math.Sin(spFi));
            double w = N / M;
            double TFi = Math.Tan(spFi);

            //aprēķina ģeogrāfiskās koordinātas (grādos)
            double YAjk = (YAj) / (ko * N);
            double spFi1 = TFi / (ko * M) * (YAj * YAjk / 2);
            double spFi2 = TFi / (ko * M) * (YAj * Math.Pow(YAjk, 3) / 24)
                * (-4 * Math.Pow(w, 2) + 9 * w * (1 - Math.Pow(TFi, 2)) + 12 * Math.Pow(TFi, 2));
            double spFi3 = TFi / (ko * M) * (YAj * Math.Pow(YAjk, 5) / 720)
                * (8 * Math.Pow(w, 4) * (11 - 24 * Math.Pow(TFi, 2)) - 12 * Math.Pow(w, 3) * (21 - 71 * Math.Pow(TFi, 2))
                + 15 * Math.Pow(w, 2) * (15 - 98 * Math.Pow(TFi, 2) + 15 * Math.Pow(TFi, 4)) + 180 * w * (5 * Math.Pow(TFi, 2) - 3 * Math.Pow(TFi, 4)) + 360 * Math.Pow(TFi, 4));
            double spFi4 = TFi / (ko * M) * (YAj * Math.Pow(YAjk, 7) / 40320)
                * (1385 + 3633 * Math.Pow(TFi, 2) + 4095 * Math.Pow(TFi, 4) + 1575 * Math.Pow(TFi, 6));
            // The four correction terms alternate in sign and use odd powers of the easting ratio,
            // so a point on the central meridian (easting 500,000) keeps the footpoint latitude.
            double spFiRes = spFi - spFi1 + spFi2 - spFi3 + spFi4;
            Double RadToDeg = ConvertRadiansToDegrees(spFiRes);

            //aprēķina ģeogrāfiskās koordinātas (grādos)
            double SekFi = 1 / Math.Cos(spFi);

            double laXAj = YAjk * SekFi;
            double laXAj1 = Math.Pow(YAjk, 3) / 6 * SekFi * (w + 2 * Math.Pow(TFi, 2));
            double laXAj2 = Math.Pow(YAjk, 5) / 120 * SekFi * (-4 * Math.Pow(w, 3) * (1 - 6 * Math.Pow(TFi, 2)) + Math.Pow(w, 2) * (9 - 68 * Math.Pow(TFi, 2)) +
                72 * w * Math.Pow(TFi, 2) + 24 * Math.Pow(TFi, 4));
            double laXAj3 = Math.Pow(YAjk, 7) / 5040 * SekFi * (61 + 662 * Math.Pow(TFi, 2) + 1320 * Math.Pow(TFi, 4) + 720 * Math.Pow(TFi, 6));
            // Longitude offset from the central meridian in radians; it is zero when the easting
            // is 500,000.
            double deltaL = laXAj - laXAj1 + laXAj2 - laXAj3;


            double ldoG = 24; // longitude
            double leDoR = ConvertDegreesToRadians(ldoG);
            double leRadians = leDoR + deltaL;
            double leToDeg = ConvertRadiansToDegrees(leRadians);


            Result[0] = RadToDeg;
            Result[1] = leToDeg;

            return Result;
        }







        /// <summary>
        /// Reads the outer polyline and its inner polylines into Clipper paths, making the outer
        /// counter-clockwise (positive orientation) and each inner clockwise. Clipper then treats
        /// the inners as holes. If the outer id is not valid, the result is empty and the inners
        /// are skipped.
        /// </summary>
        public static List<List<IntPoint>> ToClippPaths(this PolylinesPolygon PolPolyg, Transaction acTrans)
        {
            List<List<IntPoint>> Result = new List<List<IntPoint>>();

            if (PolPolyg.OuterPolyline.IsValid)
            {
                Polyline pPoly = (Polyline)acTrans.GetObject(PolPolyg.OuterPolyline, OpenMode.ForRead);
                List<IntPoint> points = pPoly.ToClippPath();

                if (!Clipper.Orientation(points)) // Points need to be counter clockwise for clipper
                {
                    points.Reverse();
                }

                Result.Add(points);

                foreach (ObjectId Inner in PolPolyg.InnerPolylines)
                {
                    pPoly = (Polyline)acTrans.GetObject(Inner, OpenMode.ForRead);
                    points = pPoly.ToClippPath();
                    if (Clipper.Orientation(points))
                    {
                        points.Reverse();
                    }

                    Result.Add(points);
                }
            }
            return Result;
        }
        /// <summary>
        /// Divides both coordinates by the multiplier: (150000, -50000) with the default gives
        /// (1.5, -0.5).
        /// </summary>
        public static Point2d ToPoint2d(this IntPoint intp, long DoubleToLongMultiplier = 100000)
        {
            Point2d Result = new Point2d((double)intp.X / DoubleToLongMultiplier, (double)intp.Y / DoubleToLongMultiplier);
            return Result;
        }
        public static bool IsInClipperPolygon(this IntPoint intp, List<IntPoint> ClippPath)
        {
            bool Result = false;

            // Clipper returns 0 for outside, 1 for inside and -1 for on the boundary, so a point
            // on an edge counts as inside.
            int IsInPath = Clipper.PointInPolygon(intp, ClippPath);

            if(IsInPath != 0)
            {
                Result = true;
            }

            return Result;
        }
        /// <summary>
        /// Tests only the vertices: true when every one is inside or on the outer path, and true
        /// for an empty path.
        /// </summary>
        public static bool IsInClipperPolygon(this List<IntPoint> internalClippPath, List<IntPoint> externalClippPath)
        {
            foreach (IntPoint intp in internalClippPath)
            {
                if (!intp.IsInClipperPolygon(externalClippPath))
                {
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Builds an open polyline with zero bulges and widths, scaled back with the default
        /// multiplier of 100,000.
        /// </summary>
        public static Polyline ToPolyline(this List<IntPoint> ClippPath)
        {
            Polyline Result = new Polyline();
            for (int i = 0; i < ClippPath.Count; i++)
            {
                Result.AddVertexAt(i, ClippPath[i].ToPoint2d(), 0, 0, 0);
            }
            return Result;
        }
        /// <summary>
        /// Uses the default multiplier of 100,000 and a loop flagged only as Polyline. The first
        /// point is appended again when the path is not already closed, so an open square of 4
        /// points gives 5 vertices.
        /// </summary>
        public static HatchLoop ToHatchLoop(this List<IntPoint> ClippPath)
        {
            HatchLoop Result = new HatchLoop(HatchLoopTypes.Polyline);
            for (int i = 0; i < ClippPath.Count; i++)
            {
                Result.Polyline.Add(new BulgeVertex(ClippPath[i].ToPoint2d(), 0));
            }
            if (ClippPath[0] != ClippPath[ClippPath.Count - 1])
            {
                Result.Polyline.Add(new BulgeVertex(ClippPath[0].ToPoint2d(), 0));
            }
            return Result;
        }

        /// <summary>
        /// Same closing rule as the overload above but with a chosen loop type and multiplier. The
        /// loop up to the last index plus the following line together add every point once.
        /// </summary>
        public static HatchLoop ToHatchLoop(this List<IntPoint> ClippPath, HatchLoopTypes HatchLoopType, long DoubleToLongMultiplier = 100000)
        {
            HatchLoop Result = new HatchLoop(HatchLoopType);
            int ClosedLoopLastPointIndex = ClippPath.Count - 1;
            bool IsClosedLoop = ClippPath[0] == ClippPath[ClosedLoopLastPointIndex];
            for (int i = 0; i < ClosedLoopLastPointIndex; i++)
            {
                Result.Polyline.Add(new BulgeVertex(ClippPath[i].ToPoint2d(DoubleToLongMultiplier), 0));
            }
            Result.Polyline.Add(new BulgeVertex(ClippPath[ClosedLoopLastPointIndex].ToPoint2d(DoubleToLongMultiplier), 0));

            if (!IsClosedLoop)
            {
                Result.Polyline.Add(new BulgeVertex(ClippPath[0].ToPoint2d(DoubleToLongMultiplier), 0));
            }
            return Result;
        }

        /// <summary>
        /// Builds one database-resident hatch from a Clipper tree: each top-level contour and its
        /// direct child holes become loops after CleanPolygon. The hatch is created and added to
        /// CurSpace only when the first contour survives cleaning, so null is returned when none
        /// do. Holes of a dropped contour are skipped, and islands inside holes are not read.
        /// </summary>
        public static Hatch ToDBHatch(this PolyTree Iskarpa, Transaction acTrans, BlockTableRecord CurSpace, double Tolerance)
        {
            Hatch Result = null;
            // Tolerance 0.01 gives 100,000 × 0.01 + 1.41 = 1001.41 Clipper units as the clean
            // distance.
            double CleanPolygonDistance = 100000 * Tolerance + 1.41;
            foreach (PolyNode Itm in Iskarpa.Childs)
            {
                List<IntPoint> ClippPath = Itm.Contour;
                ClippPath = Clipper.CleanPolygon(ClippPath, CleanPolygonDistance);

                // Fewer than 3 points cannot form an area, so such contours are left out.
                if (ClippPath.Count > 2)
                {
                    if (Result == null)
                    {
                        Result = new Hatch();
                        CurSpace.AppendEntity(Result);
                        acTrans.AddNewlyCreatedDBObject(Result, true);
                    }

                    HatchLoop NreHatchLoop = ClippPath.ToHatchLoop();
                    Result.AppendLoop(NreHatchLoop);


                    foreach (PolyNode Hole in Itm.Childs)
                    {
                        ClippPath = Hole.Contour;
                        ClippPath = Clipper.CleanPolygon(ClippPath, CleanPolygonDistance);

                        if (ClippPath.Count > 2)
                        {
                            NreHatchLoop = ClippPath.ToHatchLoop();
                            Result.AppendLoop(NreHatchLoop);
                        }

                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Collects loops from every top-level node into one set. IsMultiPolygon is true when more
        /// than one outer (non-hole) contour survives cleaning at any depth, such as two separate
        /// regions or a region with an island inside its hole.
        /// </summary>
        public static HashSet<HatchLoop> ToHatchLoops(this PolyTree polyTree, out bool IsMultiPolygon, long DoubleToLongMultiplier = 100000)
        {
            HashSet<HatchLoop> Result = new HashSet<HatchLoop>();
            IsMultiPolygon = false;
            int TotalExternalLoopsCount = 0;
            foreach (PolyNode Itm in polyTree.Childs)
            {
                int ExternalLoopsCount;
                HashSet<HatchLoop> ItmHatchLoop = Itm.ToHatchLoops(out ExternalLoopsCount, DoubleToLongMultiplier);
                TotalExternalLoopsCount += ExternalLoopsCount;
                foreach (HatchLoop loop in ItmHatchLoop)
                {
                    Result.Add(loop);
                }
            }

            if (TotalExternalLoopsCount > 1)
            {
                IsMultiPolygon = true;
            }

            return Result;
        }

        /// <summary>
        /// Converts the node and, recursively, all its descendants: holes get the Outermost flag
        /// and outer contours get the External flag and are counted. If the node's contour shrinks
        /// below 3 points after cleaning, nothing from it or its subtree is returned.
        /// </summary>
        public static HashSet<HatchLoop> ToHatchLoops(this PolyNode polyNode, out int ExternalLoopCount, long DoubleToLongMultiplier = 100000)
        {
            HashSet<HatchLoop> Result = new HashSet<HatchLoop>();
            ExternalLoopCount = 0;

            // The clean distance grows with the square root of the scale: 1,000,000,000 gives
            // about 447 units (about 0.00000045 drawing units), and 100,000 gives about 4.47
            // units.
            double CleanPolygonDistance = Math.Sqrt((DoubleToLongMultiplier * 0.0002));

            List<IntPoint> ClippPath = polyNode.Contour;

            ClippPath = Clipper.CleanPolygon(ClippPath, CleanPolygonDistance);

            if (ClippPath.Count > 2)
            {
                if (polyNode.IsHole)
                {
                    Result.Add(ClippPath.ToHatchLoop(HatchLoopTypes.Outermost | HatchLoopTypes.Polyline, DoubleToLongMultiplier));
                }
                else
                {
                    Result.Add(ClippPath.ToHatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier));
                    ExternalLoopCount = ExternalLoopCount + 1;
                }

                foreach (PolyNode Hole in polyNode.Childs)
                {
                    int TempExternalLoopsCount;
                    HashSet<HatchLoop> HoleHatchLoops = Hole.ToHatchLoops(out TempExternalLoopsCount, DoubleToLongMultiplier);

                    foreach (HatchLoop loop in HoleHatchLoops)
                    {
                        Result.Add(loop);
                    }
                    ExternalLoopCount = ExternalLoopCount + TempExternalLoopsCount;
                }
            }
            return Result;
        }

        /// <summary>
        /// Flattens the node and its descendants depth-first, each parent before its children.
        /// </summary>
        public static List<List<IntPoint>> ToClippPaths(this PolyNode polyNode)
        {
            List<List<IntPoint>> Result = new List<List<IntPoint>>();

            Result.Add(polyNode.Contour);
            foreach (PolyNode pChild in polyNode.Childs)
            {
                List<List<IntPoint>> pChildClippPaths = pChild.ToClippPaths();
                Result.AddRange(pChildClippPaths);
            }
            return Result;
        }


        /// <summary>
        /// Splits the flattened paths into groups that each start with one positive-orientation
        /// (outer) path followed by the negative-orientation holes after it. Outer, hole, island,
        /// island-hole gives [[outer, hole], [island, island-hole]]. The first path must be an
        /// outer one, because a hole arriving before any group has nowhere to go.
        /// </summary>
        public static List<List<List<IntPoint>>> ToSingleClippPathsList(this PolyNode polyNode)
        {
            List<List<List<IntPoint>>> Result = new List<List<List<IntPoint>>>();
            List<List<IntPoint>> SoloGroup = polyNode.ToClippPaths();
            foreach (List<IntPoint> pLst in SoloGroup)
            {
                bool IsOrientation = Clipper.Orientation(pLst);
                if (IsOrientation)
                {
                    Result.Add(new List<List<IntPoint>>());
                    Result[Result.Count - 1].Add(pLst);
                }
                else
                {
                    Result[Result.Count - 1].Add(pLst);
                }
            }
            return Result;
        }

        /// <summary>
        /// Returns the ids of the points that lie within Tolerance of at least one of the given
        /// polylines. Each id in G_PolylineObjects must be either an MLINE, which is converted to a
        /// polyline, or a Polyline, which is cast directly. If either collection is empty, the
        /// result is an empty set.
        /// </summary>
        public static HashSet<ObjectId> GetPointsOnPolyline(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_PolylineObjects, double Tolerance, Transaction acTrans)
        {

            HashSet<ObjectId> Result = new HashSet<ObjectId>();
            if (M_PointObjects.Count > 0 && G_PolylineObjects.Count > 0)
            {

                HashSet<TopologyPoint2d> M_Points = new HashSet<TopologyPoint2d>();
                foreach (ObjectId Pnt in M_PointObjects)
                {
                    M_Points.Add(new TopologyPoint2d(Pnt, acTrans));
                }

                // The same value is used for both the point-equality and the vector-equality
                // tolerance.
                Tolerance Tolerance2d2 = new Tolerance(Tolerance, Tolerance);

                foreach (TopologyPoint2d Pnt in M_Points)
                {
                    bool PointIsOnAtlEnaVienaGPolyline = false;

                    foreach (ObjectId GPolyline in G_PolylineObjects)
                    {
                        Polyline pPoly;
                        if(GPolyline.ObjectClass.DxfName == "MLINE")
                        {
                            pPoly = GetAsNewPolyline(GPolyline, acTrans);
                        }
                        else
                        {
                            pPoly = (Polyline)acTrans.GetObject(GPolyline, OpenMode.ForRead);
                        }

                        if(IsOnPolyline(Pnt.Position, pPoly, Tolerance2d2))
                        {
                            PointIsOnAtlEnaVienaGPolyline = true;
                            // One matching polyline is enough, so the rest are not checked for
                            // this point.
                            break;
                        }
                    }

                    if (PointIsOnAtlEnaVienaGPolyline)
                    {
                        Result.Add(Pnt.ObjectId);
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Draws a circle marker at the point on the layer assigned to the rule, creating or
        /// updating that layer through SetTopologyLayer first. Radius is 0.25 × LTSCALE, so LTSCALE
        /// 4 gives radius 1. The returned collection holds only the new circle's id.
        /// </summary>
        public static ObjectIdCollection DrawTopologyErrorMarker(this Point3d pnt3d, TopologyRules TopologyRule, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection Result = new ObjectIdCollection();


            Database CurDB = CurSpace.Database;


            string TopologyLayerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            short TopologyLayerColorIndex = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;

            SetTopologyLayer(CurDB, acTrans, TopologyLayerName, TopologyLayerColorIndex);


            Circle circle = new Circle(pnt3d, new Vector3d(0.0, 0.0, 1.0), 0.25 * CurDB.Ltscale);

            circle.Layer = TopologyLayerName;
            circle.LineWeight = LineWeight.ByLayer;
            // Colour index 256 means ByLayer, so the marker takes the rule layer's colour.
            circle.ColorIndex = 256;


            CurSpace.AppendEntity(circle);
            acTrans.AddNewlyCreatedDBObject(circle, true);

            // Linetype is assigned after the circle is added to the space and transaction.
            circle.Linetype = "ByLayer";

            Result.Add(circle.ObjectId);

            return Result;
        }


        /// <summary>
        /// Same as the Point3d overload, with the 2D point converted by ToPoint3d for the circle
        /// centre.
        /// </summary>
        public static ObjectIdCollection DrawTopologyErrorMarker(this Point2d pnt2d, TopologyRules TopologyRule, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection Result = new ObjectIdCollection();


            Database CurDB = CurSpace.Database;


            string TopologyLayerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            short TopologyLayerColorIndex = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;

            SetTopologyLayer(CurDB, acTrans, TopologyLayerName, TopologyLayerColorIndex);


            Circle circle = new Circle(pnt2d.ToPoint3d(), new Vector3d(0.0, 0.0, 1.0), 0.25 * CurDB.Ltscale);

            circle.Layer = TopologyLayerName;
            circle.LineWeight = LineWeight.ByLayer;
            circle.ColorIndex = 256;


            CurSpace.AppendEntity(circle);
            acTrans.AddNewlyCreatedDBObject(circle, true);

            circle.Linetype = "ByLayer";

            Result.Add(circle.ObjectId);

            return Result;
        }
    }
}
