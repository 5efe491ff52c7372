/*
 * Lets the user drag a block reference to a new insertion point in the active drawing and reports
 * whether a point was picked. Jig wraps the block in this jig and passes it to the editor's Drag.
 * AutoCAD then calls Sampler to read the cursor point and Update to move the block there. Both
 * overrides switch on mCurJigFactorNumber, the step counter they share, and only step 1 does any
 * work.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SkaiTopas
{
    public class BlockMovingJig : EntityJig
    {

        #region Static Methods

        /// <summary>
        /// Returns true only when the drag ends with PromptStatus.OK; keyword, cancel and error
        /// results, and any exception thrown, give false. Update moves the entity passed in, so the
        /// caller's block keeps the last dragged position.
        /// </summary>
        public static bool Jig(BlockReference ent, string prompt)
        {
            try
            {
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

                BlockMovingJig jigEx = new BlockMovingJig(ent, prompt);
                PromptResult res;
                // The counter starts at 1 and is pre-incremented after the first drag, so 2 <= 1
                // fails and Drag runs exactly once; a higher bound would need matching cases in
                // Sampler and Update.
                do
                {
                    // run the jig..
                    res = ed.Drag(jigEx);

                    // test the result..
                    if (res.Status == PromptStatus.Keyword ||
                        res.Status == PromptStatus.Cancel || res.Status == PromptStatus.Error)
                    {
                        break;
                    }
                } while (++jigEx.mCurJigFactorNumber <= 1); // increments to the next jig
                // test whether we got everything

                return res.Status == PromptStatus.OK;
            }
            catch
            {
                return false;
            }
        }

        #endregion Static Methods

        #region Public Fields

        public int mCurJigFactorNumber = 1;

        #endregion Public Fields

        #region Private Fields

        string mPrompt;

        #endregion Private Fields

        #region Public Constructors

        public BlockMovingJig(Entity ent, string prompt) : base(ent)
        {
            mPrompt = prompt;
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Returning true tells AutoCAD the entity changed and should be redrawn; any step other
        /// than 1 returns false and leaves the block untouched.
        /// </summary>
        protected override bool Update()
        {
            switch (mCurJigFactorNumber)
            {
                case 1:
                    {
                        (Entity as BlockReference).Position = mPosition;

                        break;
                    }

                default:
                    {
                        return false;
                    }
            }
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            switch (mCurJigFactorNumber)
            {
                case 1:
                    {
                        JigPromptPointOptions jigOpts =
                            new JigPromptPointOptions(mPrompt)
                            {
                                UserInputControls =
                                    UserInputControls.NullResponseAccepted
                            };

                        // NullResponseAccepted lets Enter return PromptStatus.None, which is
                        // treated like Cancel and ends the drag; an unchanged point returns
                        // NoChange so AutoCAD skips Update and the redraw.
                        PromptPointResult res = prompts.AcquirePoint(jigOpts);

                        if (res.Status == PromptStatus.Cancel || res.Status == PromptStatus.None)
                        {
                            return SamplerStatus.Cancel;
                        }
                        if (res.Value.Equals(mPosition))
                        {
                            return SamplerStatus.NoChange;
                        }

                        mPosition = res.Value;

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
        /// Last sampled cursor point, starting as the default Point3d; Update copies it into the
        /// block's Position.
        /// </summary>
        Point3d mPosition;

        #endregion Private Fields
    }
}
