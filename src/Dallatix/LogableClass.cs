/*
 * Base class whose static helpers record a message in Log at a fixed level, prefixed with the
 * calling class and method taken from the stack trace.
 */
using System;
using System.Diagnostics;
using System.Reflection;


namespace Dallatix
{
	public class LogableClass
	{
		/// <summary>
		/// Trace maps to Log.Level.Trivial, and each other helper maps to the level of the same
		/// name; all default to the General category.
		/// </summary>
		protected static void CPLOG_Trace(string message, Log.Category cat = Log.Category.General)
		{
			Log.Record (cat, Log.Level.Trivial, AddClassMethodToMsg (message));
		}
		protected static void CPLOG_Minor(string message, Log.Category cat = Log.Category.General)
		{
			Log.Record (cat, Log.Level.Minor, AddClassMethodToMsg (message));
		}
		protected static void CPLOG_Normal(string message, Log.Category cat = Log.Category.General)
		{
			Log.Record (cat, Log.Level.Normal, AddClassMethodToMsg (message));
		}
		protected static void CPLOG_Important(string message, Log.Category cat = Log.Category.General)
		{
			Log.Record (cat, Log.Level.Important, AddClassMethodToMsg (message));
		}
		protected static void CPLOG_Critical(string message, Log.Category cat = Log.Category.General)
		{
			Log.Record (cat, Log.Level.Critical, AddClassMethodToMsg (message));
		}

		public static string AddClassMethodToMsg(string message) 
		{
			string result = message;
			// GetFrame(2) skips this method and the CPLOG_ helper, so it names the code that
			// called the helper; when called directly, it names the caller's caller instead. Any
			// exception, such as a missing frame, leaves the message unprefixed. For example,
			// "Loaded" logged from Foo.Bar becomes "Foo.Bar : Loaded".
			try{
				//called frame
				MethodBase methodObject = new StackTrace().GetFrame(2).GetMethod();
				string className = methodObject.ReflectedType.Name;
				result = className + "." + methodObject.Name + " : " + message;
			}
			catch(Exception)
			{
				
			}

			return result;
		}
	}
}
