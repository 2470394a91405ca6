/*
 * Maps an axis-aligned rectangle on screen to the button value it stands for.
 */
namespace Anagrams
{
	class RectangularButtonMapping : ButtonMapping
	{
		int x1; //  (x1, y2)       (x2,y2)
		int x2; //       +--------+
		int y1; // 		 |        |
		int y2; // 	(x1, y1)  +--------+ (x2, y1)
		
		public RectangularButtonMapping(int x1Val, int y1Val, int x2Val, int y2Val, string buttonVal)
		{
			x1 = x1Val;
			y1 = y1Val;
			x2 = x2Val;
			y2 = y2Val;
			buttonValue = buttonVal;
		}

		/// <summary>
		/// Every edge is inclusive. This needs x1 &lt;= x2 and y1 &lt;= y2: with x1 = 10 and x2 =
		/// 5, no x can pass both tests.
		/// </summary>
		public override bool contains(int xVal, int yVal)
		{
			if (xVal >= x1 & xVal <= x2 & yVal >= y1 & yVal <= y2)
				return true;
			else
				return false;
		}
	}
}
