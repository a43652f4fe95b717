/*
 * Ranks task lengths from very short to very long, with Unknown first.
 */
namespace ListViewDragDropManagerDemo
{
	internal enum TaskDuration
	{
		Unknown,
		VeryShort,
		Short,
		Medium,
		Long,
		VeryLong
	}
}
