/*
 * Names up to three item dimensions, with None as the zero default.
 */
namespace Em.Strategies
{
	using System.Drawing;
	
	public enum ItemDimension
	{
		None,
		Size,
		Color,
		Third
	}
}
