/*
 * Ordered list of SQL update script file names for the game database, one entry per update step,
 * in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameDBUpdateDetails {
    public static List<string> GameDBUpdateSQLFileNameList = new List<string>() {
        "update_from_0_to_1.sql",
        "update_from_1_to_2.sql",
        "update_from_2_to_3.sql",
        "update_from_3_to_4.sql",
        "update_from_4_to_5.sql",
    };
}
