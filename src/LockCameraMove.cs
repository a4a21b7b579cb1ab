/*
 * While activated, the player cannot move the camera; cutscenes hold it.
 */
using System;

public class LockCameraMove
{
	public static bool activated;
}
