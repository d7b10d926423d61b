/*
 * Classification type backed by a script class stored in the scripting solution's "Classification"
 * folder. Validate requires a class name and, only when running in the act assembly, checks that
 * the class exists. StoreItems captures the script text, UpdateFromStored writes it back as a new
 * document, a renamed copy or an overwrite, and UnStoreItems drops the captured text.
 */
using CECommon.Interfaces;
using CECommon.Settings;
using CECommon;
using System;
using System.Collections.Generic;
using CEScripting;
using CECommon.BaseClasses;


namespace CEActClassification.Settings
{
    [Serializable]
    public class ClassificationTypeScript : ActivityProcessTypeScript
    {
        public const string FolderName = "Classification";
        public const string DefaultName = "SampleClassification";


        public override List<ValidateResult> Validate()
        {
            List<ValidateResult> vr = new List<ValidateResult>();
            if (string.IsNullOrWhiteSpace(ScriptClass)) vr.Add(new ValidateResult("Classification script class cannot be empty"));

            // The existence check runs only when Global.ExecutingAssembly is ActAssembly;
            // elsewhere only the empty-name check applies.
            if (Global.ExecutingAssembly == ExecutingAssembly.ActAssembly && !Scripting.ClassNameExists(ScriptClass))
            {
                vr.Add(new ValidateResult("Classification script class is selected but cannot be found in the script solution.", ValidateResult.Weights.Error));
            }

            return vr;
        }

        /// <summary>
        /// Script source captured by StoreItems; null when nothing is stored.
        /// </summary>
        public string StoredScript { get; set; }

        public override void StoreItems()
        {
            StoredScript = Scripting.DocumentLoadAndGetText(ScriptClass, FolderName, "", true, true);
        }

        public override void UnStoreItems()
        {
            StoredScript = null;
        }

        public override void UpdateFromStored(RulePasteLogic logic)
        {
            switch (logic)
            {
                case (RulePasteLogic.New):
                    // The returned name is discarded, so ScriptClass keeps its current value.
                    Scripting.AddDocument(FolderName, ScriptClass, StoredScript, false, true);
                    break;
                case (RulePasteLogic.Copy):
                    // ScriptClass takes the name returned by AddDocument so the settings point at
                    // the added copy.
                    ScriptClass = Scripting.AddDocument(FolderName, ScriptClass, StoredScript, true, true);
                    break;
                case (RulePasteLogic.Overwrite):
                    Scripting.OverwriteDocument(FolderName, ScriptClass, StoredScript);
                    break;
            }
        }
    }
}
