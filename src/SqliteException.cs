/*
 * Exception that carries only a message, for SQLite failures.
 */
using UnityEngine;
using System;


public class SqliteException : Exception {
	public SqliteException(string message) : base(message) {

	}

}
