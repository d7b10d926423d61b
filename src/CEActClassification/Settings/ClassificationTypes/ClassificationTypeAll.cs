/*
 * Classification type that adds no settings of its own beyond what ActivityProcessType provides.
 */
using System;

using CECommon.Interfaces;
using CECommon.Settings;
using CEActExtraction.Settings;


namespace CEActClassification.Settings
{
    [Serializable]
    public class ClassificationTypeAll : ActivityProcessType
    {
    }
}
