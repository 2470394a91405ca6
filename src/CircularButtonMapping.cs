/*
 * Maps a circular screen area to the button value it stands for, so a point can be tested against
 * it.
 */
using System;

namespace Anagrams
{
	class CircularButtonMapping : ButtonMapping
	{
		int x;
		int y;
		int radius;

		public CircularButtonMapping(int xVal, int yVal, int radiusVal, string buttonVal)
		{
			x = xVal;
			y = yVal;
			radius = radiusVal;
			buttonValue = buttonVal;
		}

		/// <summary>
		/// True when the point lies inside or on the circle: centre (10,10), radius 5, point
		/// (13,14) is 5 away and counts.
		/// </summary>
		public override bool contains(int x1, int y1)
		{
			if (radius >= Math.Sqrt((Math.Pow(x - x1, 2) + Math.Pow(y - y1, 2))))
				return true;
			else
				return false;
		}

	}
}
