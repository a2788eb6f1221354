/*
 * Base component whose subclasses log through five static helpers, each fixing one Log.Level from
 * Trivial up to Critical. Every message first passes through LogableClass.AddClassMethodToMsg,
 * then goes to Log.Record with the given category, which defaults to General.
 */
using UnityEngine;

namespace Dallatix
{
    public class LogableMonoBahaviour : MonoBehaviour
    {
        /// <summary>
        /// The helpers are static, so static members of subclasses can call them too; only cat may
        /// be overridden per call.
        /// </summary>
        protected static void CPLOG_Trace    (string message, Log.Category cat = Log.Category.General) { Log.Record(cat, Log.Level.Trivial, LogableClass.AddClassMethodToMsg(message)); }
        protected static void CPLOG_Minor    (string message, Log.Category cat = Log.Category.General) { Log.Record(cat, Log.Level.Minor, LogableClass.AddClassMethodToMsg(message)); }
        protected static void CPLOG_Normal   (string message, Log.Category cat = Log.Category.General) { Log.Record(cat, Log.Level.Normal, LogableClass.AddClassMethodToMsg(message)); }
        protected static void CPLOG_Important(string message, Log.Category cat = Log.Category.General) { Log.Record(cat, Log.Level.Important, LogableClass.AddClassMethodToMsg(message)); }
        protected static void CPLOG_Critical (string message, Log.Category cat = Log.Category.General) { Log.Record(cat, Log.Level.Critical, LogableClass.AddClassMethodToMsg(message)); }
    }
}
