/*
 * Knows every unit on the map.
 */
using System;
using System.Collections.Generic;

public class UnitManager
{
	public static List<Unit> units = new List<Unit>();

	/// <summary>
	/// The unit with that id, or null when there is none.
	/// </summary>
	public static Unit GetUnitByID(int id)
	{
		return units.Find(u => u.id == id);
	}
}
