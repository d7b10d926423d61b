/*
 * A locator-based classification type whose locator is looked up by id in the global collection on
 * every read. UpdateFromStored puts a stored locator back into that collection according to the
 * paste logic and takes its id. Validate reports an error when no locator resolves.
 */
using System;
using System.Collections.Generic;

using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CEActExtraction.Settings;
using CEActExtraction.Settings.ExtractionTypes;


namespace CEActClassification.Settings
{
    [Serializable]
    public class ClassificationTypeLocator : ActivityProcessTypeLocator
    {
        public override ILocator Locator
        {
            // Setting null resets the id to an empty Guid. Reading with an empty id returns null
            // without a lookup.
            get { return locatorId != default(Guid) ? LocatorsCollection.GetItem(locatorId) : null; }
            set { if (value != null) locatorId = value.Id; else locatorId = default(Guid); }
        }

        public override void UpdateFromStored(RulePasteLogic logic)
        {
            //Locator
            if (StoredLocator != null)
            {
                // New and Copy take the stored locator's id, while Overwrite leaves LocatorId
                // unchanged. A logic value that matches no case adds nothing.
                switch (logic)
                {
                    case (RulePasteLogic.New):
                        //Add with new GUID and update dependent extraction fields
                        LocatorsCollection.AddItemGlobal(StoredLocator as BaseLocator, false);
                        LocatorId = StoredLocator.Id;
                        break;
                    case (RulePasteLogic.Copy):
                        //Add with another name (if required) but keep GUID
                        LocatorsCollection.AddItemGlobal(StoredLocator as BaseLocator, true);
                        LocatorId = StoredLocator.Id;
                        break;
                    case (RulePasteLogic.Overwrite):
                        LocatorsCollection.ReplaceItemGlobal(StoredLocator as BaseLocator);
                        break;
                }

                // Runs for every logic value once the locator itself is placed.
                StoredLocator.UpdateFromStored(logic);
            }
        }

        public override List<ValidateResult> Validate()
        {
            List<ValidateResult> vr = new List<ValidateResult>();

            if (Locator == null) vr.Add(new ValidateResult("Classification locator type has no valid locator set"));

            return vr;
        }
    }
}
