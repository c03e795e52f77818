/*
 * Console variable bit flags, so FLOAT | READONLY combines to 5.
 */
using System;

[Flags]
public enum ConsoleVarFlags
{
	NONE      = 0,
	FLOAT     = 1,
	STRING    = 2,
	READONLY  = 4,
	NOWRITECFG  = 8,
	HIDDEN    = 16
}
