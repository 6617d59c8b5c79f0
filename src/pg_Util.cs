/*
 * Parses a color from text such as "RGBA(1, 0.5, 0, 1)": keeps only digits, periods and commas,
 * giving "1,0.5,0,1", then reads four invariant-culture floats.
 */
using UnityEngine;
using System.Linq;
using System.Globalization;

public class pg_Util {
	public static Color ColorWithString(string value) {
		var valid = "01234567890.,";
		value = new string(value.Where(c => valid.Contains(c)).ToArray());
		var rgba = value.Split(',');
		if(rgba.Length < 4)
			return new Color(1f, 0f, 1f, 1f); // error color // magenta
		
		// Fields past the fourth are ignored.
		return new Color(float.Parse(rgba[0], CultureInfo.InvariantCulture), float.Parse(rgba[1], CultureInfo.InvariantCulture), float.Parse(rgba[2], CultureInfo.InvariantCulture), float.Parse(rgba[3], CultureInfo.InvariantCulture));
	}
}
