// Stands in for CoreGraphics' geometry (CGSize, CGRect), laid out as the native CGFloat structures.
namespace CoreGraphics
{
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

		public double X;
		public double Y;
		public CGSize Size;

		public CGRect(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Size = new CGSize(width, height);
		}

		public double Width { get => Size.Width; set => Size.Width = value; }
		public double Height { get => Size.Height; set => Size.Height = value; }
	}
}
