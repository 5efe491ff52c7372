using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SkaiTopas
{
    /// <summary>
    /// Places a block reference in two steps: its position, then its rotation around that position.
    /// </summary>
    public class BlockMovingRotating : EntityJig
    {
        #region Static Methods

        /// <summary>
        /// Returns true only when both the position and the rotation were given; a cancel, a
        /// keyword or an error at either step gives false.
        /// </summary>
        public static bool Jig(BlockReference ent)
        {
            // Any exception from the editor lookup, the drag or the jig ends here with false, so
            // callers see it the same way as a cancel.
            try
            {
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

                // The jig changes ent itself. Whether to add it to the drawing, or drop it on
                // false, is up to the caller.
                BlockMovingRotating jigEx = new BlockMovingRotating(ent);
                PromptResult res;
                // Each pass drags one step. The counter goes 1, then 2, then 3, so Drag runs at
                // most twice.
                do
                {
                    res = ed.Drag(jigEx);
                    if (res.Status == PromptStatus.Keyword ||
                        res.Status == PromptStatus.Cancel || res.Status == PromptStatus.Error)
                    {
                        break;
                    }
                } while (++jigEx.mCurJigFactorNumber <= 2);

                // res holds the status of the last drag, so true means the rotation step ended
                // with OK.
                return res.Status == PromptStatus.OK;
            }
            catch
            {
                return false;
            }
        }

        #endregion Static Methods

        #region Public Fields

        /// <summary>
        /// 1 is the position step and 2 the rotation step. Any other value makes Update return
        /// false and Sampler return OK without prompting.
        /// </summary>
        public int mCurJigFactorNumber = 1;

        #endregion Public Fields

        #region Public Constructors

        public BlockMovingRotating(BlockReference ent) : base(ent)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        protected override bool Update()
        {
            switch (mCurJigFactorNumber)
            {
                // Only the current step's value is applied, so the point picked in step 1 stays
                // put while rotating.
                case 1:
                    (Entity as BlockReference).Position = mPosition;
                    break;
                case 2:
                    (Entity as BlockReference).Rotation = mRotation;
                    break;
                default:
                    return false;
            }
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            switch (mCurJigFactorNumber)
            {
                case 1:
                    {
                        JigPromptPointOptions jigOpts = new JigPromptPointOptions("\nPick point location: ");
                        PromptPointResult res = prompts.AcquirePoint(jigOpts);
                        if (res.Status != PromptStatus.OK)
                        {
                            return SamplerStatus.Cancel;
                        }
                        // Point3d.Equals compares exactly. NoChange skips the redraw while the
                        // cursor has not moved.
                        if (res.Value.Equals(mPosition))
                        {
                            return SamplerStatus.NoChange;
                        }
                        mPosition = res.Value;
                        break;
                    }
                case 2:
                    {
                        JigPromptAngleOptions jigOpts = new JigPromptAngleOptions("\nSpecify rotation: ");
                        // The angle is measured from the picked insertion point, so the
                        // rubber-band line starts there.
                        jigOpts.BasePoint = mPosition;
                        jigOpts.UseBasePoint = true;
                        PromptDoubleResult res = prompts.AcquireAngle(jigOpts);
                        if (res.Status != PromptStatus.OK)
                        {
                            return SamplerStatus.Cancel;
                        }
                        if (res.Value == mRotation)
                        {
                            return SamplerStatus.NoChange;
                        }
                        mRotation = res.Value;
                        break;
                    }
                default:
                    return SamplerStatus.OK;
            }
            return SamplerStatus.OK;
        }

        #endregion Protected Methods

        #region Private Fields

        /// <summary>
        /// Both start at their defaults, the origin and 0, not at the reference's own values. A
        /// first sample equal to them gives NoChange.
        /// </summary>
        Point3d mPosition;
        double mRotation;

        #endregion Private Fields
    }
}
