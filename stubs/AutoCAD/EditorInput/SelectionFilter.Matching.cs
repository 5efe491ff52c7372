// Stand-in for the CAD system's .NET API: how a SelectionFilter tests an entity. Group codes: 0 type (DXF name),
// 1 text, 2 block name, 6 linetype, 7 text style, 8 layer, 60 visibility, 62 colour index, 67 paper space,
// 1000 XData text, 1001 XData application; -4 operators <AND AND>, <OR OR>, <XOR XOR>, <NOT NOT>.
// Names are compared as the CAD's wildcards (wcmatch): * ? # @ . [..] ~ ` and "," between alternatives.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class SelectionFilter
    {
        /// <summary>True if the object is an entity that passes the filter.</summary>
        internal bool Matches(ObjectId id)
        {
            var entity = id.Target as Entity;
            if (entity == null)
            {
                return false;
            }
            int index = 0;
            List<bool> items = Sequence(entity, ref index, null);
            return items.All(b => b);
        }

        /// <summary>Evaluates the items up to the closer ("AND>" etc.; null for the end of the list).</summary>
        private List<bool> Sequence(Entity entity, ref int index, string closer)
        {
            var items = new List<bool>();
            while (index < m_values.Length)
            {
                TypedValue tv = m_values[index];
                if (tv.TypeCode == -4)
                {
                    string op = Convert.ToString(tv.Value, CultureInfo.InvariantCulture).Trim().ToUpperInvariant();
                    if (op.EndsWith(">", StringComparison.Ordinal))
                    {
                        if (op != closer)
                        {
                            throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Selection filter: \"" + op + "\" closes nothing open.");
                        }
                        index++;
                        return items;
                    }
                }
                items.Add(Item(entity, ref index));
            }
            if (closer != null)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Selection filter: \"" + closer + "\" missing.");
            }
            return items;
        }

        /// <summary>Evaluates one item: a test, or an operator with what it holds.</summary>
        private bool Item(Entity entity, ref int index)
        {
            TypedValue tv = m_values[index++];
            if (tv.TypeCode != -4)
            {
                return Test(entity, tv.TypeCode, tv.Value);
            }
            string op = Convert.ToString(tv.Value, CultureInfo.InvariantCulture).Trim().ToUpperInvariant();
            switch (op)
            {
                case "<AND":
                    return Sequence(entity, ref index, "AND>").All(b => b);
                case "<OR":
                    return Sequence(entity, ref index, "OR>").Any(b => b);
                // AutoCAD's <XOR takes exactly two operands; this stub accepts any number of items
                // and passes when exactly one of them is true.
                case "<XOR":
                    return Sequence(entity, ref index, "XOR>").Count(b => b) == 1;
                // AutoCAD's <NOT takes a single operand; this stub accepts several and negates
                // their AND.
                case "<NOT":
                    return !Sequence(entity, ref index, "NOT>").All(b => b);
                // AutoCAD also accepts relational operators such as "<", "=" or "!=" under code -4
                // ahead of a numeric test; this stub throws for them here, and one ending in ">"
                // already throws in Sequence.
                default:
                    throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Selection filter: operator \"" + op + "\" is not known.");
            }
        }

        /// <summary>True if the entity has the value under the group code.</summary>
        private static bool Test(Entity entity, int code, object value)
        {
            string pattern = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            switch (code)
            {
                case 0:
                    return WildcardMatch(entity.ObjectId.ObjectClass.DxfName, pattern);
                case 1:
                    if (entity is DBText text)
                    {
                        return WildcardMatch(text.TextString, pattern);
                    }
                    if (entity is MText mtext)
                    {
                        return WildcardMatch(mtext.Contents, pattern);
                    }
                    return false;
                case 2:
                    return entity is BlockReference reference && WildcardMatch(reference.Name, pattern);
                case 6:
                    return WildcardMatch(entity.Linetype, pattern);
                case 7:
                    if (entity is DBText styledText)
                    {
                        return WildcardMatch(styledText.TextStyleName, pattern);
                    }
                    if (entity is MText styledMText)
                    {
                        return WildcardMatch((styledMText.TextStyleId.Target as SymbolTableRecord)?.Name, pattern);
                    }
                    return false;
                case 8:
                    return WildcardMatch(entity.Layer, pattern);
                case 60:
                    return NumberEquals(entity.Visible ? 0 : 1, value);
                case 62:
                    return NumberEquals(entity.ColorIndex, value);
                case 67:
                    {
                        var owner = entity.OwnerId.Target as BlockTableRecord;
                        bool paper = owner != null && !string.Equals(owner.Name, BlockTableRecord.ModelSpace, StringComparison.OrdinalIgnoreCase);
                        return NumberEquals(paper ? 1 : 0, value);
                    }
                case 1000:
                case 1001:
                    {
                        ResultBuffer xdata = entity.XData;
                        if (xdata == null)
                        {
                            return false;
                        }
                        return xdata.AsArray().Any(x => x.TypeCode == code
                                                        && WildcardMatch(Convert.ToString(x.Value, CultureInfo.InvariantCulture), pattern));
                    }
                // Any other group code, such as 10 for a point or 40 for a radius, makes the test
                // fail in this stub, while AutoCAD filters on those codes too.
                default:
                    return false;
            }
        }

        private static bool NumberEquals(double actual, object value)
        {
            try
            {
                return Math.Abs(actual - Convert.ToDouble(value, CultureInfo.InvariantCulture)) < 1e-10;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>The CAD's wildcard match (case-insensitive); "," separates alternatives, a leading ~ negates.</summary>
        internal static bool WildcardMatch(string text, string pattern)
        {
            text = text ?? "";
            foreach (string alternative in SplitAlternatives(pattern ?? ""))
            {
                bool negate = alternative.StartsWith("~", StringComparison.Ordinal);
                string p = negate ? alternative.Substring(1) : alternative;
                if (MatchHere(text.ToUpperInvariant(), 0, p.ToUpperInvariant(), 0) != negate)
                {
                    return true;
                }
            }
            return false;
        }

        private static IEnumerable<string> SplitAlternatives(string pattern)
        {
            var current = new System.Text.StringBuilder();
            bool inSet = false;
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '`' && i + 1 < pattern.Length)
                {
                    current.Append(c).Append(pattern[++i]);
                    continue;
                }
                if (c == '[')
                {
                    inSet = true;
                }
                else if (c == ']')
                {
                    inSet = false;
                }
                if (c == ',' && !inSet)
                {
                    yield return current.ToString();
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            yield return current.ToString();
        }

        private static bool MatchHere(string text, int ti, string p, int pi)
        {
            while (pi < p.Length)
            {
                char c = p[pi];
                if (c == '*')
                {
                    for (int k = ti; k <= text.Length; k++)
                    {
                        if (MatchHere(text, k, p, pi + 1))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                if (ti >= text.Length)
                {
                    return false;
                }
                char t = text[ti];
                switch (c)
                {
                    case '?':
                        break;
                    case '#':
                        if (!char.IsDigit(t))
                        {
                            return false;
                        }
                        break;
                    case '@':
                        if (!char.IsLetter(t))
                        {
                            return false;
                        }
                        break;
                    case '.':
                        if (char.IsLetterOrDigit(t))
                        {
                            return false;
                        }
                        break;
                    case '[':
                        {
                            int end = p.IndexOf(']', pi + 1);
                            if (end < 0)
                            {
                                if (t != c)
                                {
                                    return false;
                                }
                                break;
                            }
                            string set = p.Substring(pi + 1, end - pi - 1);
                            bool negate = set.StartsWith("~", StringComparison.Ordinal);
                            if (negate)
                            {
                                set = set.Substring(1);
                            }
                            bool inSet = false;
                            for (int k = 0; k < set.Length; k++)
                            {
                                if (k + 2 < set.Length && set[k + 1] == '-')
                                {
                                    inSet |= t >= set[k] && t <= set[k + 2];
                                    k += 2;
                                }
                                else
                                {
                                    inSet |= t == set[k];
                                }
                            }
                            if (inSet == negate)
                            {
                                return false;
                            }
                            pi = end;
                            break;
                        }
                    case '`':
                        if (pi + 1 < p.Length)
                        {
                            pi++;
                        }
                        if (t != p[pi])
                        {
                            return false;
                        }
                        break;
                    default:
                        if (t != c)
                        {
                            return false;
                        }
                        break;
                }
                ti++;
                pi++;
            }
            return ti == text.Length;
        }
    }
}
