// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.EditorInput selection sets, selection filters
// and the options and result of a selection prompt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>How an object came into a selection set.</summary>
    public enum SelectionMethod { NonGraphical = 0, PickPoint = 1, Window = 2, Crossing = 3, Fence = 4, SubEntity = 5 }

    /// <summary>One object of a selection set.</summary>
    public partial class SelectedObject
    {
        public SelectedObject(ObjectId id, SelectionMethod method, IntPtr gsMarker)
        {
            ObjectId = id;
            SelectionMethod = method;
        }

        public ObjectId ObjectId { get; }

        public SelectionMethod SelectionMethod { get; }
    }

    /// <summary>The objects chosen by a selection.</summary>
    public partial class SelectionSet : IEnumerable<SelectedObject>
    {
        private readonly List<SelectedObject> m_objects;

        internal SelectionSet(IEnumerable<SelectedObject> objects)
        {
            m_objects = objects.ToList();
        }

        /// <summary>A selection set of these objects, as a picked (non-graphical) selection.</summary>
        public static SelectionSet FromObjectIds(ObjectId[] ids) =>
            new SelectionSet(ids.Select(id => new SelectedObject(id, SelectionMethod.NonGraphical, IntPtr.Zero)));

        public int Count => m_objects.Count;

        public SelectedObject this[int index] => m_objects[index];

        public ObjectId[] GetObjectIds() => m_objects.Select(o => o.ObjectId).ToArray();

        public IEnumerator<SelectedObject> GetEnumerator() => m_objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => m_objects.GetEnumerator();
    }

    /// <summary>A filter of a selection: DXF group codes with the values an object must have, and the
    /// -4 operators &lt;AND AND&gt;, &lt;OR OR&gt;, &lt;XOR XOR&gt;, &lt;NOT NOT&gt; (the list as a whole is an AND).</summary>
    public partial class SelectionFilter
    {
        private readonly TypedValue[] m_values;

        public SelectionFilter(TypedValue[] value)
        {
            m_values = (TypedValue[])(value ?? new TypedValue[0]).Clone();
        }
    }

    public delegate void SelectionTextInputEventHandler(object sender, SelectionTextInputEventArgs e);

    /// <summary>A keyword typed at a selection prompt.</summary>
    public partial class SelectionTextInputEventArgs : EventArgs
    {
        internal SelectionTextInputEventArgs(string input)
        {
            Input = input;
        }

        /// <summary>The keyword (its global name) or the text typed.</summary>
        public string Input { get; }
    }

    public partial class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "\nSelect objects: ";

        public string MessageForRemoval { get; set; } = "\nRemove objects: ";

        public KeywordCollection Keywords { get; } = new KeywordCollection();

        /// <summary>When false an object picked twice is in the set once.</summary>
        public bool AllowDuplicates { get; set; }

        /// <summary>When true the prompt ends after the first selection.</summary>
        public bool SingleOnly { get; set; }

        /// <summary>Raised when the user types a keyword (or, with no keyword matching, any text).</summary>
        public event SelectionTextInputEventHandler KeywordInput;

        /// <summary>Raises KeywordInput; false when nobody listens.</summary>
        internal bool RaiseKeywordInput(string input)
        {
            SelectionTextInputEventHandler handler = KeywordInput;
            if (handler == null)
            {
                return false;
            }
            handler(this, new SelectionTextInputEventArgs(input));
            return true;
        }
    }

    public partial class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }

        /// <summary>The selection set (null unless Status is OK).</summary>
        public SelectionSet Value { get; }
    }
}
