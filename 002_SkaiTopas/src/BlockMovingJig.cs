using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using System;
using Teigha.Colors;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace SkaiTopas
{
    /// <summary>
    /// Drags a single block reference. Only one jig factor is ever sampled: the new insertion
    /// point.
    /// </summary>
    public class BlockMovingJig : EntityJig
    {
        private Point3d mPosition;
        private string mPrompt;
        /// <summary>
        /// Jig raises this after each drag. Once it passes 1, Update returns false and Sampler
        /// returns OK without prompting.
        /// </summary>
        public int mCurJigFactorNumber = 1;      // 1 - postūmio taško nustatymas

        public BlockMovingJig(Entity ent, string prompt) :
                     base(ent)
        {
            mPrompt = prompt;
        }

        protected override bool Update()
        {
            switch (mCurJigFactorNumber)
            {
                // postūmio taško nustatymas
                case 1:
                    ((BlockReference)Entity).Position = mPosition;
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
                    JigPromptPointOptions jigOpts = new JigPromptPointOptions(mPrompt);
                    jigOpts.UserInputControls =
                    Bricscad.EditorInput.UserInputControls.GovernedByOrthoMode;

                    PromptPointResult res1 = prompts.AcquirePoint(jigOpts);
                    // Esc or an empty Enter ends the drag as cancelled.
                    if (res1.Status == PromptStatus.Cancel
                        || res1.Status == PromptStatus.None)
                    {
                        return SamplerStatus.Cancel;
                    }
                    else if (res1.Value.Equals(mPosition))
                    {
                        // Returning NoChange for an unchanged point skips a redundant Update and
                        // redraw.
                        return SamplerStatus.NoChange;
                    }
                    else
                    {
                        mPosition = res1.Value;
                        return SamplerStatus.OK;
                    }


                default: return SamplerStatus.OK;
            }

        }

        /// <summary>
        /// Parodo jigo dialogą, su galimybe palikti rezultatą nepakkeistą, jei momentinė klaida
        /// </summary>
        public static bool Jig(BlockReference ent, String prompt)
        {
            try
            {
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                BlockMovingJig collectionJig = new BlockMovingJig(ent, prompt);
                PromptResult res;

                // Drag is called exactly once, because every status leaves the loop on the first
                // pass.
                for (; ; )
                {
                    //Performs jig operation -
                    //Loops through jig sampler to process values
                    res = ed.Drag(collectionJig);

                    //Checks status of jig operation, to break or continue loop
                    if (res.Status == PromptStatus.Cancel ||
                        res.Status == PromptStatus.Error ||
                        res.Status == PromptStatus.Keyword)
                        //An exception occurred or user cancelled jig operation
                        break;

                    collectionJig.mCurJigFactorNumber++;
                    if (collectionJig.mCurJigFactorNumber > 1)
                        break;
                }

                // Keyword, Error and Cancel all count as failure here.
                return res.Status == PromptStatus.OK;
            }
            catch
            {// Pasitaiko kai labai greitai besukant pelės ratuką, nepaskutinio veikmo perkelimo taškinis piešinys paliekamas ekrane
             // dabar tiesiog jei pasitaiko toks keistas bugas, leidžiama operaciją laikyti nesėkminga  
                return false;
            }
        }
    }
}
