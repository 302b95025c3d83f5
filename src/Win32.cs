// A plain stand-in for the Windows kernel call GetDriveType (kernel32.dll), written for this
// project: it always answers 3, a fixed drive.
using UnityEngine;

public static class Win32
{
	public static uint GetDriveType(string rootPathName)
	{
		return 3;
	}
}
