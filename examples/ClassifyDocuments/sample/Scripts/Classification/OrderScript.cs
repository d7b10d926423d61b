/*
 * Sample classification script that assigns the type "Order" when the document text contains
 * "order" in any letter case, and returns an empty list otherwise.
 */
using System;
using System.Collections.Generic;
using CEScriptObjects;

public class OrderScript : ClassificationScriptBase
{
    public override List<string> Classify(SCDocument document, List<string> documentTypeNames)
    {
        LogMsg("Looking for an order in " + document.OriginalFileName);
        return document.Text.Contains("order", StringComparison.OrdinalIgnoreCase) ? new List<string> { "Order" } : new List<string>();
    }
}
