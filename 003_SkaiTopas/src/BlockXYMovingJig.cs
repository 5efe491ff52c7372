/*
 * Drags a block reference to a picked insertion point and, while it moves, writes the point's
 * coordinates into the attributes tagged X and Y. The constructor records where each attribute
 * definition sits in the block definition. Update moves the reference and puts every attribute
 * back at its recorded position, transformed by the block's current transform. Sampler supplies
 * the cursor point, and Run performs one drag and reports whether it ended with OK. The
 * transaction passed in must stay open for the whole drag, because Update opens the attributes
 * through it.
 */
using zApp = Autodesk.AutoCAD.ApplicationServices.Application;
using ze = Autodesk.AutoCAD.EditorInput;
using zdb = Autodesk.AutoCAD.DatabaseServices;
using zg = Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace SkaiTopas
{
    public class BlockXYMovingJig : ze.EntityJig
    {
        /// <summary>
        /// Attribute definition positions keyed by tag, in block definition coordinates. A tag
        /// repeated in the definition makes the constructor throw, because Dictionary.Add rejects
        /// duplicates.
        /// </summary>
        private Dictionary<string, zg.Point3d> _attPos;
        private zdb.Transaction _tr;
        private zg.Point3d mPosition;
        private string nDecimal = "2";

        /// <summary>
        /// Drag stage. Only stage 1 exists, and Run moves it to 2 after the first drag, after which
        /// Update returns false.
        /// </summary>
        private int mCurJigFactorNumber = 1; // LocYOnly = 1

        public BlockXYMovingJig(zdb.Transaction tr, zdb.BlockReference br) : base(br)
        {
            _attPos = new Dictionary<string, zg.Point3d>();
            _tr = tr;

            // Find all AttributeDefinition objects in the block definition, save their relative positions
            zdb.BlockTableRecord btr = _tr.GetObject(br.BlockTableRecord, zdb.OpenMode.ForRead) as zdb.BlockTableRecord;
            if (btr.HasAttributeDefinitions)
            {
                foreach (zdb.ObjectId id in btr)
                {
                    zdb.DBObject obj = tr.GetObject(id, zdb.OpenMode.ForRead);

                    // If it's an attribute definition - save values
                    zdb.AttributeDefinition attDef = obj as zdb.AttributeDefinition;
                    if (attDef != null)
                    {
                        _attPos.Add(attDef.Tag, attDef.Position);
                    }
                }
            }
            // Luprec is the drawing's linear precision, so with a value of 2 a coordinate of
            // 1234.5 is written as 1234.50.
            nDecimal = br.Database.Luprec.ToString();
        }

        protected override bool Update()
        {
            switch (mCurJigFactorNumber)
            {
                case 1: // LocYOnly = 1
                    zdb.BlockReference refObj = Entity as zdb.BlockReference;
                    refObj.Position = mPosition;
                    if (refObj.AttributeCollection.Count > 0)
                    {
                        foreach (zdb.ObjectId attId in refObj.AttributeCollection)
                        {
                            zdb.DBObject obj = _tr.GetObject(attId, zdb.OpenMode.ForRead);

                            zdb.AttributeReference attRef = obj as zdb.AttributeReference;
                            if (attRef != null)
                            {
                                attRef.UpgradeOpen();
                                // The tag X receives the point's Y coordinate and the tag Y
                                // receives its X coordinate. InvariantCulture keeps a dot as the
                                // decimal separator.
                                if (attRef.Tag == "X") attRef.TextString = mPosition.Y.ToString("F" + nDecimal, System.Globalization.CultureInfo.InvariantCulture);
                                if (attRef.Tag == "Y") attRef.TextString = mPosition.X.ToString("F" + nDecimal, System.Globalization.CultureInfo.InvariantCulture);
                                // Recomputes the attribute's place from its definition position
                                // through BlockTransform, so it follows the block's position,
                                // rotation and scale. For example, a definition at (1,0,0) in an
                                // unrotated, unscaled block at (100,200,0) lands at (101,200,0). A
                                // tag missing from the recorded definitions throws here.
                                attRef.Position = _attPos[attRef.Tag].TransformBy(refObj.BlockTransform);
                            }
                        }
                    }
                    break;
                default:
                    return false;
            }
            return true;
        }

        protected override ze.SamplerStatus Sampler(ze.JigPrompts prompts)
        {
            switch (mCurJigFactorNumber)
            {
                case 1:
                    ze.JigPromptPointOptions jigOpts = new ze.JigPromptPointOptions("\nĮterpimo taškas: ");

                    ze.PromptPointResult res = prompts.AcquirePoint(jigOpts);
                    if (res.Status == ze.PromptStatus.Cancel)
                    {
                        return ze.SamplerStatus.Cancel;
                    }

                    // Only update if the position changed
                    if (res.Value.Equals(mPosition))
                    {
                        // Returning NoChange spares a redraw when the cursor has not moved.
                        return ze.SamplerStatus.NoChange;
                    }
                    else
                    {
                        mPosition = res.Value;
                        return ze.SamplerStatus.OK;
                    }
                default:
                    return ze.SamplerStatus.OK;
            }
        }

        public bool Run()
        {
            try
            {
                ze.Editor ed = zApp.DocumentManager.MdiActiveDocument.Editor;
                ze.PromptResult res;

                for (; ; )
                {
                    res = ed.Drag(this);
                    if (res.Status == ze.PromptStatus.Keyword ||
                        res.Status == ze.PromptStatus.Cancel ||
                        res.Status == ze.PromptStatus.Error)
                        break;
                    // The stage passes 1 after the first drag, so the loop ends after a single
                    // Drag call in every case.
                    if (++mCurJigFactorNumber > 1) // 1 = LocYOnly
                        break;
                }
                // True only when a point was accepted; keyword, cancel and error all give false.
                return res.Status == ze.PromptStatus.OK;
            }
            catch
            {
                // Any exception during the drag is swallowed and reported as false, the same as a
                // cancel.
                return false;
            }
        }
    }
}
