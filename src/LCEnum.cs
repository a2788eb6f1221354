/*
 * Holds the learning-centre program and role enums, with Undefined first so it is the default zero
 * value.
 */
using UnityEngine;

public class LCEnum {
    public enum ProgramType {
        Undefined, FullVersion, Explorer, HourOfCode
    }

	public enum ChapterType {
		Level1 = 1, Level2 = 2
	}

	public enum UserRole {
		Undefined, Teacher, Student
	}
}
