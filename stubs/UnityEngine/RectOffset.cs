// Stands in for UnityEngine.RectOffset: the four edge offsets of a rectangle (padding of layout groups).
namespace UnityEngine
{
	public class RectOffset
	{
		int m_Left;
		int m_Right;
		int m_Top;
		int m_Bottom;

		public int left { get { return m_Left; } set { m_Left = value; } }
		public int right { get { return m_Right; } set { m_Right = value; } }
		public int top { get { return m_Top; } set { m_Top = value; } }
		public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
	}
}
