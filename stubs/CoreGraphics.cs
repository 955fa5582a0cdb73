// Stands in for CoreGraphics' geometry (CGPoint, CGSize, CGRect), laid out as the native CGFloat structures.
namespace CoreGraphics
{
	public struct CGPoint
	{
		public double X;
		public double Y;

		public CGPoint(double x, double y)
		{
			X = x;
			Y = y;
		}
	}

	public struct CGSize
	{
		public double Width;
		public double Height;

		public CGSize(double width, double height)
		{
			Width = width;
			Height = height;
		}
	}

	public struct CGRect
	{
		public static readonly CGRect Empty;

		public CGPoint Location;
		public CGSize Size;

		public CGRect(double x, double y, double width, double height)
		{
			Location = new CGPoint(x, y);
			Size = new CGSize(width, height);
		}

		public double X { get => Location.X; set => Location.X = value; }
		public double Y { get => Location.Y; set => Location.Y = value; }
		public double Width { get => Size.Width; set => Size.Width = value; }
		public double Height { get => Size.Height; set => Size.Height = value; }

		public override string ToString() => $"{{{{{X}, {Y}}}, {{{Width}, {Height}}}}}";
	}
}
