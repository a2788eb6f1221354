/*
 * Holds the ordered list of SQL update script file names for the PixelLog database.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dallatix.PixelLog
{
    public class PixelLogDBUpdateDetails
    {
        public static List<string> PLLogDBUpdateSQLFileNameList = new List<string>() {
            "update_from_0_to_1.sql"
        };
    }
}
