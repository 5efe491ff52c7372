/*
 * Provides stateless static helpers: plane bearings from coordinate pairs, a signed angle of a
 * segment against a direction in a UCS, conversion of packed degree-minute-second values to
 * decimal degrees, checks on typed property strings, and text and altitude conversions for pipe
 * diameters and elevations. Most methods only read their arguments and return a value.
 * TIOentity_DH writes shifted altitudes back into the entity's XDATA through ChangeTIOentityH and
 * adds to counters the caller passes by reference, and GetKorteleLayoutData fills the dictionary
 * it is given. CardDiameter and PipeDiameterQuantity convert in opposite directions between a text
 * such as "6x100" and its quantity and diameter.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Autodesk.AutoCAD.Geometry;

namespace SkaiTopas
{
    class MyFunctions
    {
        /// <summary>
        /// Returns the bearing in radians from (X0, Y0) to (X, Y), measured counterclockwise from
        /// the +X axis, in the range [0, 2π). The quadrant is chosen from the signs of dx and dy,
        /// and the angle to the X axis is added to or subtracted from 0, π or 2π. For example, from
        /// (0, 0) to (-1, 1), dx = -1 and dy = 1, giving π - atan(1) = 3π/4. Coincident points
        /// match no branch and return 0. DK computes the same bearing in degrees.
        /// </summary>
        public static double DKXY(double X0, double Y0, double X, double Y)
        {
            double Angle = 0;

            double dx = X - X0;
            double dy = Y - Y0;

            // The non-short-circuit & is harmless because both operands are plain comparisons.
            // Only one of the eight sign cases can be true for a given dx and dy.
            if (dx > 0 & dy > 0) {
                Angle = Math.Atan(Math.Abs(dy / dx)); //1 kirtis
            }
            if (dx < 0 & dy > 0) {
                Angle = Math.PI - Math.Atan(Math.Abs(dy / dx)); //2 kirtis
            }

            if (dx < 0 & dy < 0) {
                Angle = Math.PI + Math.Atan(Math.Abs(dy / dx)); //3 kirtis
            }

            if (dx > 0 & dy < 0) {
                Angle = 2*Math.PI - Math.Atan(Math.Abs(dy / dx)); //4 kirtis
            }

            // The axis cases come after the quadrant cases because dx or dy equal to zero matches
            // none of the strict quadrant tests above.
            if (dx > 0 & dy == 0) {
                Angle = 0;
            }

            if (dx == 0 & dy > 0) {
                Angle = Math.PI / 2;
            }

            if (dx < 0 & dy == 0) {
                Angle = Math.PI;
            }

            if (dx == 0 & dy < 0) {
                Angle = Math.PI * 1.5;
            }

            return Angle;
        }

        /// <summary>
        /// Atan for a point 
        /// </summary>
        /// <param name="y">y param</param>
        /// <param name="x">x param</param>
        /// <returns>Angle in radians</returns>
        private static double Atan(double y, double x)
        {
            // Two-argument arctangent built from Math.Atan. For x < 0, π is subtracted from
            // atan(y/x): y = 1, x = -1 gives -π/4 - π = -5π/4. When x is zero, only the sign of y
            // decides the result, and (0, 0) returns 0.
            if (x > 0)
            {
                return Math.Atan(y / x);
            }
            if (x < 0)
            {
                return Math.Atan(y / x) - Math.PI;
            }
            if (y > 0)
            {
                return Math.PI / 2;
            }
            if (y < 0)
            {
                return -Math.PI / 2;
            }
            return 0;
        }

        /// <summary>
        /// Computes angle from a normal variable vector
        /// https://stackoverflow.com/questions/2150050/finding-signed-angle-between-vectors
        /// </summary>
        /// <returns>Angle in radians (1-4 quadrant)</returns>
        public static double ComputeAngle(
            Point3d startPoint,
            Point3d endPoint,
            Vector3d xdir,
            Matrix3d ucs
            )
        {
            // Takes half of the start-to-end vector. Halving scales det and dn alike, so their
            // ratio, and with it the returned angle, is the same as for the full vector.
            Vector3d v = new Vector3d(
                (endPoint.X - startPoint.X) / 2,
                (endPoint.Y - startPoint.Y) / 2,
                (endPoint.Z - startPoint.Z) / 2
                );

            // The component of v along xdir acts as the x argument for Atan.
            var dn = v.DotProduct(xdir); //dot product between [x1, y1] and [x2, y2]
            // The component of v along the UCS Z axis crossed with xdir acts as the y argument.
            // This gives the angle its sign, depending on which side of xdir in the UCS plane v
            // lies.
            var det = v.DotProduct(Vector3d.ZAxis.TransformBy(ucs).CrossProduct(xdir)); //determinant
            return MyFunctions.Atan(det, dn);
        }

        /// <summary>
        /// Kortelės Layout duomenys programoje naudojami Dictionary su raktais:
        /// "S_zem, S_lub, S_dug, S_vv1, S_vv2, S_vv3, S_vv4, S_vv5, S_vv6, S_vv7, S_vv8, S_vv9, S_vv10, S_vv11, S_vv12, S_va1, ..., S_va12"
        /// Kai perduotame Dictionary nėra rakto "S_zem", visi šie raktai pridedami su tuščiomis reikšmėmis.
        /// </summary>
        public static Dictionary<string, string> GetKorteleLayoutData(Dictionary<string, string> kortData)
        {
            // The dictionary created here is replaced by kortData on the next line. The method
            // therefore adds keys to the caller's own instance and returns that same object.
            Dictionary<string, string> myData = new Dictionary<string, string>();

            myData = kortData;
            // Only "S_zem" is tested. If it is missing while any of the other keys is already
            // present, Dictionary.Add throws ArgumentException for the duplicate key.
            if (!myData.ContainsKey("S_zem"))
            {
                myData.Add("S_zem", "");

                myData.Add("S_lub", "");

                myData.Add("S_dug", "");

                myData.Add("S_vv1", "");
                myData.Add("S_vv2", "");
                myData.Add("S_vv3", "");
                myData.Add("S_vv4", "");
                myData.Add("S_vv5", "");
                myData.Add("S_vv6", "");
                myData.Add("S_vv7", "");
                myData.Add("S_vv8", "");
                myData.Add("S_vv9", "");
                myData.Add("S_vv10", "");
                myData.Add("S_vv11", "");
                myData.Add("S_vv12", "");

                myData.Add("S_va1", "");
                myData.Add("S_va2", "");
                myData.Add("S_va3", "");
                myData.Add("S_va4", "");
                myData.Add("S_va5", "");
                myData.Add("S_va6", "");
                myData.Add("S_va7", "");
                myData.Add("S_va8", "");
                myData.Add("S_va9", "");
                myData.Add("S_va10", "");
                myData.Add("S_va11", "");
                myData.Add("S_va12", "");
            }

            return myData;
        }

        /// <summary>
        /// Atlieka paprogramės naudotojo pasirinkto savybės reikšmės validaciją.
        /// Tinkamų savybių reikšmių tipai nurodomi savybių db SavybesTableAdapter klasės 'Tipas' lauke.
        /// </summary>
        /// <param name="PropertyName">XDATA savybės pavadinimas</param>
        /// <param name="PropertyValue">naujoji XDATA savybės reikšmė</param>
        /// <param name="ValueType">naujosios savybės reikšmės tipas pagal savybių db</param>
        /// <param name="ErrorMessage">klaidos pranešimas out parametras</param>
        public static bool ValueIsValid(string PropertyName, string PropertyValue, SkaiTopasDataSet.SavybesTipas ValueType, out string ErrorMessage)
        {
            // The result is true exactly when ErrorMessage is still null at the end. Each failing
            // branch sets a message, so the caller gets both the verdict and the text to show.
            ErrorMessage = null;
            // An empty value passes every type. A null PropertyValue throws here before any check
            // runs. Any SavybesTipas without a case below is also accepted.
            if (PropertyValue.Length > 0)
            {
                double realusisSk;
                switch (ValueType)
                {
                    case SkaiTopasDataSet.SavybesTipas.RealusisSkaicius:
                        // A comma is turned into a dot so that "12,5" and "12.5" are both accepted
                        // under the invariant culture.
                        PropertyValue = PropertyValue.Replace(',', '.');
                        // These styles allow only a leading sign and a decimal point. Thousands
                        // separators, exponents and surrounding spaces make the parse fail.
                        if (double.TryParse(
                            PropertyValue,
                            System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint,
                            System.Globalization.CultureInfo.InvariantCulture,
                            out realusisSk))
                        {
                            
                            // realusis skaicius
                            string[] PartsOfNumber = PropertyValue.Split('.');
                            // After a successful parse, exactly one separator must be present,
                            // followed by 1 to 3 digits. "12.5" and "-3.125" pass. "12" fails for
                            // having no separator, and "12.3456" fails for having four decimals.
                            if (PartsOfNumber.Length == 2)
                            {
                                if (PartsOfNumber[1].Length == 0)
                                {
                                    ErrorMessage = $"savybės „{ PropertyName }“ reikšmėje nėra dešimtainės dalies skaitmenų";
                                    // "3.25" -> 2; "3." -> 0
                                }
                                else if (PartsOfNumber[1].Length > 3)
                                {
                                    ErrorMessage = $"savybės „{ PropertyName }“ reikšmėje yra daugiau kaip 3 dešimtainės dalies skaitmenys";
                                }
                            }
                            else
                            {
                                ErrorMessage = $"savybės „{ PropertyName }“ reikšmėje nėra dešimtainės dalies skyriklio";
                            }
                        }
                        else
                        {
                            ErrorMessage = "savybės „"+ PropertyName +"“ reikšmė nėra realusis skaičius";
                        }
                        break;
                    case SkaiTopasDataSet.SavybesTipas.SveikasisSkaicius:
                        // NumberStyles.None accepts digits only, so "+5", "-5" and " 5" fail.
                        // Values above int.MaxValue also fail because the parse overflows.
                        if (int.TryParse(
                            PropertyValue, 
                            System.Globalization.NumberStyles.None, 
                            System.Globalization.CultureInfo.InvariantCulture,
                            out _))
                        {
                            // teigiamas sveikasis skaicius
                        }
                        else
                        {
                            // nėra sveikasis arba yra neigiamas
                            ErrorMessage = "savybės „" + PropertyName + "“ reikšmė nėra sveikasis skaičius arba sveikasis skaičius yra neigiamas";
                        }
                        break;
                    case SkaiTopasDataSet.SavybesTipas.KvalPazNr:
                        // Requires the literal prefix "1GKV-" followed by 1 to 4 digits.
                        // "1GKV-222" passes and "1GKV-22222" fails.
                        Match MatchKvalPazNr = Regex.Match(PropertyValue, @"^$|^1GKV-\d{1,4}$");
                        if (MatchKvalPazNr.Success)
                        {
                            // pazymejimo nr atitinka procedura
                        }
                        else
                        {
                            // pazymejimo nr neatitinka procedura
                            ErrorMessage = "savybės „" + PropertyName + "“ reikšmė neatitinka geodezininko kvalifikacijos pažymėjimo šablono (pvz.: 1GKV-222)";
                        }
                        break;
                    case SkaiTopasDataSet.SavybesTipas.TrumpojiData:
                        // DateTime.TryParse uses the current culture and comes first. The value
                        // must be a real date before its text layout is checked.
                        if (!DateTime.TryParse(PropertyValue, out _))
                        {
                            // reiksme nėra data
                            ErrorMessage = "savybės „" + PropertyName + "“ reikšmė nėra data";
                        }
                        else
                        {
                            // The pattern is anchored only at the start. "2021-02-28 10:00" passes
                            // when the culture parses it, but "28/02/2021" fails.
                            Match TrumpojiDataMatch = Regex.Match(PropertyValue, @"^\d{4}-\d{2}-\d{2}"); //sudaroma iš trijų dalių: 4 metai, 2 menesiai, 2 dienos
                            if (TrumpojiDataMatch.Success)
                            {
                                // trumposios datos formatas išlaikytas
                            }
                            else
                            {
                                // trumposios datos formatas pažeistas
                                ErrorMessage = "savybės „" + PropertyName + "“ reikšmė neatitinka trumposios datos formato (pvz.: 2021-02-28)";
                            }
                        }
                        break;
                    case SkaiTopasDataSet.SavybesTipas.MatmuoKorteleje:
                        // The value must start with a non-zero digit and have at least two digits,
                        // alone or as two such numbers joined by 'x'. "500" and "500x400" pass,
                        // while "5", "050" and "5x400" fail.
                        Match MatmuoKorteleje = Regex.Match(PropertyValue, @"^$|^[1-9]{1}\d+$|^[1-9]{1}\d+x[1-9]{1}\d+$");
                        if (MatmuoKorteleje.Success)
                        {
                            // reiksme atitinka matmens šabloną
                        }
                        else
                        {
                            // reiksme neatitinka matmens šablono
                            ErrorMessage = "savybės „" + PropertyName + "“ reikšmė neatitinka matmens šablono (pvz.: 500 arba 500x400)";
                        }
                        break;
                    case SkaiTopasDataSet.SavybesTipas.SkersmuoKorteleje:
                        // A single number of one or more digits without a leading zero passes. In
                        // the "AxB" form A may have only one or two digits, so "6x100" passes and
                        // "100x100" fails.
                        Match Skersmuo = Regex.Match(PropertyValue, @"^$|^[1-9]{1}\d*$|^[1-9]{1}\d{0,1}x[1-9]{1}\d*$");
                        if (Skersmuo.Success)
                        {
                            // reiksme atitinka skersmens šabloną
                        }
                        else
                        {
                            // reiksme neatitinka skersmens šablono
                            ErrorMessage = "savybės „" + PropertyName + "“ reikšmė neatitinka skersmens šablono (pvz.: 100 arba 6x100)";
                        }
                        break;
                }
            }

            if (ErrorMessage != null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Builds the text form of a pipe diameter that PipeDiameterQuantity splits back. ("100",
        /// "6") gives "6x100", and ("100", "1") gives "100". If either argument is empty, Diameter
        /// is returned unchanged, even when it is the empty string.
        /// </summary>
        public static string CardDiameter(string Diameter, string Quantity)
        {
            if (Quantity.Length > 0 && Diameter.Length > 0)
            {
                if (Quantity == "1")
                {
                    //1x100 == tik 100
                    return Diameter;
                }
                else
                {
                    return Quantity + "x" + Diameter;
                }
            }
            else
            {
                return Diameter;
            }
        }

        /// <summary>
        /// Reverses CardDiameter. "6x100" yields Quantity "6" and Diameter "100", "100" yields
        /// Quantity "1" and Diameter "100", and "" yields two empty strings. The parts are not
        /// checked to be numeric.
        /// </summary>
        public static void PipeDiameterQuantity(string CardDiameter, out string Diameter, out string Quantity)
        {
            if (CardDiameter.Length > 0)
            {
                string[] splitArray = CardDiameter.Split('x');

                // With more than one 'x', only the first two pieces are used. "2x3x4" yields
                // Quantity "2" and Diameter "3".
                if (splitArray.Length > 1)
                {
                    Quantity = splitArray[0];
                    Diameter = splitArray[1];
                }
                else
                {
                    Quantity = "1";
                    Diameter = CardDiameter;
                }
            }
            else
            {
                Diameter = "";
                Quantity = "";
            }
        }

        /// <summary>
        /// Returns 2 or 3. The result is 3 only when a single separator ('.' or ',') is followed by
        /// three or more digits. "3.125" gives 3. "3.1", "3." and "3" give 2, and so does "1.2.3",
        /// which splits into three parts.
        /// </summary>
        public static int DigitsAfterDecimal(string NumberAsString)
        {
            int result = 2;

            NumberAsString = NumberAsString.Replace(',', '.');

            string[] PartsOfNumber = NumberAsString.Split('.');
            if (PartsOfNumber.Length == 2)
            {
                result = PartsOfNumber[1].Length;
                // "3.25" -> 2;
                // "3." -> 0

                if (result >= 0 && result <= 2)
                {
                    result = 2;
                }
                else
                {
                    result = 3;
                }
            }
            else
            {
                result = 2;
            }

            return result;
        }

        /// <summary>
        /// Adds dh to every altitude value of one entity. Entities without a TIOrow or without an
        /// altitude are skipped and add to no counter. The counters are passed by reference so that
        /// a caller can total them over many entities.
        /// </summary>
        public static void TIOentity_DH(TIOentity TIO, double dh, ref int countOK, ref int countErr, ref int countErrIfEmpty)
        {
            if (TIO.TIOrow != null && TIO.TIOrow.HasAltitude) //tik objektai, turintys aukščio reikšmę
            {
                string SavybesName = "Altitude";
                //1 - Z reikšmės tinklo mazge pakeitimas
                ChangeTIOentityH(ref TIO, SavybesName, dh, ref countOK, ref countErr, ref countErrIfEmpty);

                // On a card, every listed property whose name starts with "H" is shifted too, in
                // addition to the "Altitude" field.
                if (TIO.TIOrow.IsKortele)
                {
                    foreach (string item in TIO.TIOrow.SavybiuSarasas)
                    {
                        if (item.StartsWith("H"))
                        {
                            ChangeTIOentityH(ref TIO, item, dh, ref countOK, ref countErr, ref countErrIfEmpty);
                        }
                    }
                }

                // Renew runs once, after all fields are edited, and is not reached for skipped
                // entities.
                TIO.Renew(false);
            }
        }

        /// <summary>
        /// Shifts one XDATA field by dh and counts the outcome. If the field parses, countOK is
        /// increased and the sum is written back. If it is empty, countErrIfEmpty is increased. Any
        /// other unparsable text increases countErr. On failure the stored value is left as it was.
        /// </summary>
        private static void ChangeTIOentityH(ref TIOentity TIO, string FieldName, double dh, ref int countOK, ref int countErr, ref int countErrIfEmpty)
        {
            string faktinis_H_Value;
            faktinis_H_Value = TIO.XDATAValueCollection[FieldName];

            double double_H = faktinis_H_Value.ToMyDouble(out bool convertedSuccessd);

            if (convertedSuccessd)
            {
                countOK++;
                double_H += dh;
                // The decimals are taken from the original text, so "12.5" plus 0.3 is written
                // with 2 decimals and "12.500" plus 0.3 with 3.
                int dhKiekSkaitmenu_H = MyFunctions.DigitsAfterDecimal(faktinis_H_Value);
                TIO.XDATAValueCollection[FieldName] = double_H.AsString(dhKiekSkaitmenu_H);
            }
            else
            {
                if (faktinis_H_Value.Length == 0)
                {
                    countErrIfEmpty++;
                }
                else
                {
                    countErr++;
                }
            }
        }

        /// <summary>
        /// Treats the fraction of kampas as packed minutes and seconds, D.MMSSss, and returns
        /// decimal degrees. For 45.015263, deg is 45 and the fraction is formatted as "0.015263".
        /// That gives min = 0.01 and sec = 0.015263, then A_min = 0.01 / 0.6 ≈ 0.016667 (1') and
        /// A_sec = 0.005263 / 0.36 ≈ 0.014619 (52.63"). The result is about 45.031286.
        /// </summary>
        public static double KeistMinutesSekundes_Desimtainiu(double kampas)
        {
            //vertė pakeitimas į desimtainą
            double deg;
            deg = kampas.Fix();
            double min_sec = kampas - deg; //lieka min ir sec forma
            // The substrings below assume this text has the form "0.dddddd", or "-0.dddddd" for a
            // negative angle. Only six decimals are kept, so seconds are resolved to hundredths.
            string min_sec6 = min_sec.AsString(6);

            double sec;
            double min;

            // A negative fraction has one more character for the sign, so each cut is one longer.
            // "-0.015263" gives min -0.01, and the same arithmetic then yields a negative result.
            if(min_sec < 0)
            {
                //neigiamas kampas
                sec = min_sec6.Substring(0, 9).ToMyDouble(out _);
                min = min_sec6.Substring(0, 5).ToMyDouble(out _); // pvz iš -0.015263 -> -0.01
            }
            else
            {
                //yra pozityvus kampas
                sec = min_sec6.Substring(0, 8).ToMyDouble(out _);
                min = min_sec6.Substring(0, 4).ToMyDouble(out _); // pvz iš 0.015263 -> 0.01
            }

            // Subtracting min leaves seconds/10000. Dividing by 0.36 converts that to
            // seconds/3600, which is degrees.
            double A_sec = (sec - min) / 0.36;
            // min holds minutes/100, so dividing by 0.6 gives minutes/60, which is degrees.
            double A_min = min / 0.6;

            return deg + A_min + A_sec;
        }

        /// <summary>
        /// Gives the same bearing as DKXY but in degrees, from T0 to T1, in [0, 360). For T0 (0, 0)
        /// and T1 (1, -1), dx = 1 and dy = -1 fall in the fourth case, giving 360 - 45 = 315.
        /// Coincident points return 0.
        /// </summary>
        public static double DK(FiksuotasTaskas T0, FiksuotasTaskas T1)
        {
            double DKXY = 0;

            double dx = T1.X - T0.X;
            double dy = T1.Y - T0.Y;



            if (dx > 0 & dy > 0)
            {
                DKXY = Math.Atan(Math.Abs(dy / dx)) * 180 / Math.PI; //1 kirtis
            }
            if (dx < 0 & dy > 0)
            {
                DKXY = 180 - Math.Atan(Math.Abs(dy / dx)) * 180 / Math.PI; //2 kirtis
            }

            if (dx < 0 & dy < 0)
            {
                DKXY = 180 + Math.Atan(Math.Abs(dy / dx)) * 180 / Math.PI; //3 kirtis
            }

            if (dx > 0 & dy < 0)
            {
                DKXY = 360 - Math.Atan(Math.Abs(dy / dx)) * 180 / Math.PI; //4 kirtis
            }

            if (dx > 0 & dy == 0)
                DKXY = 0;


            if (dx == 0 & dy > 0)
                DKXY = 90;

            if (dx < 0 & dy == 0)
                DKXY = 180;

            if (dx == 0 & dy < 0)
                DKXY = 270;


            return DKXY;
        }


        /// <summary>
        /// Reduces a full code string to its bare code value. First it removes the trailing
        /// KodoGaluneBeH, then it looks for a Kodas whose value plus description, or value alone,
        /// equals what is left. If nothing matches, the stripped text itself is returned, and an
        /// empty input returns "".
        /// </summary>
        public static string KodasIsPilnoKodo(string PilnasKodas, string KodoGaluneBeH, Dictionary<string, Kodas> KoduSarasas)
        {
            string ShortKod = "";

            if (PilnasKodas.Length > 0)
            {
                // An empty KodoGaluneBeH always matches EndsWith, but it removes zero characters,
                // so the code is unchanged.
                if (PilnasKodas.EndsWith(KodoGaluneBeH))
                    PilnasKodas = PilnasKodas.Substring(0, PilnasKodas.Length - KodoGaluneBeH.Length);

                // The first match in the dictionary's enumeration order wins. If several codes
                // match, which one is returned depends on that order.
                foreach (Kodas kodas in KoduSarasas.Values)
                {
                    if (kodas.KodoReiksme + kodas.KodoAprasymas == PilnasKodas)
                    {
                        ShortKod = kodas.KodoReiksme;
                        break;
                    }
                    else if (kodas.KodoReiksme == PilnasKodas)
                    {
                        ShortKod = kodas.KodoReiksme;
                        break;
                    }
                }
            }

            if(ShortKod.Length == 0)
            {
                ShortKod = PilnasKodas;
            }

            return ShortKod;
        }

        /// <summary>
        /// Returns the altitude parsed from PipeAltitude. A "va" reading is returned as it stands.
        /// A "vv" reading is lowered by the pipe diameter, taken in millimetres and converted to
        /// metres. IsValidResult stays false if the altitude fails to parse, if the reading is
        /// neither value, or if no positive diameter can be found. In those cases the parsed value
        /// is returned unchanged.
        /// </summary>
        public static double PipeBottomAltitude(string PipeAltitude, string Reading, string PipeOutsideDiameter, string PipeInsideDiameter, out bool IsValidResult)
        {
            IsValidResult = false;
            double Altitude = PipeAltitude.ToMyDouble(out bool result);
            if (result)
            {
                if (Reading == "va")
                {
                    IsValidResult = true;
                }
                else if (Reading == "vv")
                {
                    bool isOutsideO = PipeOutsideDiameter.IsNumeric();
                    bool isInsideD = PipeInsideDiameter.IsNumeric();

                    double diameter = 0;
                    int outsideO=0, insideD=0;

                    if (isOutsideO)
                    {
                        outsideO = PipeOutsideDiameter.ToMyInteger(out _);
                    }

                    if (isInsideD)
                    {
                        insideD = PipeInsideDiameter.ToMyInteger(out _);
                    }

                    // When both diameters are given, outside minus half the wall difference is
                    // used. That difference is divided as an integer: outside 110 and inside 95
                    // give a wall of 7 and a diameter of 103, not 102.5.
                    if (isOutsideO && isInsideD)
                    {
                        double wallThickness = (outsideO - insideD) / 2; // wall thickness
                        diameter = outsideO - wallThickness;
                    }
                    else if (isOutsideO)
                    {
                        diameter = outsideO;
                    }
                    else if (isInsideD)
                    {
                        diameter = insideD;
                    }

                    if (diameter > 0)
                    {
                        // Example: altitude 12.500, reading "vv", diameters 110 and 96. The wall
                        // is 7, the diameter is 103, and the result is 12.500 - 0.103 = 12.397.
                        Altitude -= ((diameter) / 1000);
                        IsValidResult = true;
                    }
                }
            }

            return Altitude;
        }

        /// <summary>
        /// Switches an altitude between its "va" and "vv" forms, and between "ava" and "avv", by
        /// the pipe diameter in metres, worked out as in PipeBottomAltitude. Reading is rewritten
        /// to the other form only when IsValidResult becomes true. Otherwise both Reading and the
        /// parsed altitude are returned unchanged.
        /// </summary>
        public static double ReversePipeAltitudeReading(string PipeAltitude, ref string Reading, string PipeOutsideDiameter, string PipeInsideDiameter, out bool IsValidResult)
        {
            IsValidResult = false;
            double Altitude = PipeAltitude.ToMyDouble(out bool result);
            if (result)
            {
                bool isOutsideO = PipeOutsideDiameter.IsNumeric();
                bool isInsideD = PipeInsideDiameter.IsNumeric();

                double diameter = 0;
                int outsideO = 0, insideD = 0;

                if (isOutsideO)
                {
                    outsideO = PipeOutsideDiameter.ToMyInteger(out _);
                }

                if (isInsideD)
                {
                    insideD = PipeInsideDiameter.ToMyInteger(out _);
                }

                if (isOutsideO && isInsideD)
                {
                    double wallThickness = (outsideO - insideD) / 2; // wall thickness
                    diameter = outsideO - wallThickness;
                }
                else if (isOutsideO)
                {
                    diameter = outsideO;
                }
                else if (isInsideD)
                {
                    diameter = insideD;
                }

                if (diameter > 0)
                {
                    diameter /= 1000;
                    // Going from an "a…" form to its "…v" form adds the diameter, which is the
                    // reverse of what PipeBottomAltitude subtracts. An altitude 12.397 read as
                    // "va" with a 103 mm diameter becomes 12.500 read as "vv".
                    if (Reading == "va" || Reading == "ava")
                    {
                        Altitude += diameter;
                        if (Reading == "va")
                        {
                            Reading = "vv";
                        }
                        else
                        {
                            Reading = "avv";
                        }
                        IsValidResult = true;
                    }
                    else if (Reading == "vv" || Reading == "avv")
                    {
                        // The opposite direction subtracts the same amount, so two calls with the
                        // same diameters bring back the original altitude and reading, up to
                        // floating-point rounding.
                        Altitude -= diameter;
                        if (Reading == "vv")
                        {
                            Reading = "va";
                        }
                        else
                        {
                            Reading = "ava";
                        }
                        IsValidResult = true;
                    }
                }
            }

            return Altitude;
        }
    }
}
